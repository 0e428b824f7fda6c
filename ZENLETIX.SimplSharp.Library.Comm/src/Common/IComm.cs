namespace ZENLETIX.SimplSharp.Library.Comm.Common
{
    /// <summary>
    /// Interface used for Communication based on Equality and Priority
    /// </summary>
    internal interface ICommManager<T>
    {
        bool AutoInitialize { get; set; }

        void Clear();
        void Dequeue();
        void Enqueue(T msg);
        void GoodResponse();
        bool Islocked();
        bool IsReady();
        void ReceivedHeartbeat();
        void Start();
        void StartHeartbeatTimer();
        void StartReconnectionTimer();
        void Stop();
        void StopHeartbeatTimer();
        void StopReconnectionTimer();
        /// <summary>
        /// Returns true when the last message was put back at the head of the queue for resending,
        /// and false once the retry limit is reached.
        /// </summary>
        bool ReceivedErrorSendAgain();
    }

    /// <summary>
    /// Interfaces used to define the Communication behaviors between the Comm Utilities and the Device Interface
    /// </summary>
    public interface ICommUtil
    {
        void SendHeartbeat();
        /// <summary>
        /// Milliseconds to wait for a reply before the message counts as failed.
        /// </summary>
        int GetResponseTime();
        /// <summary>
        /// Milliseconds between heartbeats; read again on every tick.
        /// </summary>
        int GetHeartbeatTime();
        bool IsInitialized();
        void GetInitialized();
        void Strikeout();
        void Reconnect();
        void SendTrace(string msg);
        void FailedResponse();
    }

    public interface ICommUtil<T>: ICommUtil
    {
        void SendMessage(T msg);
    }
}
