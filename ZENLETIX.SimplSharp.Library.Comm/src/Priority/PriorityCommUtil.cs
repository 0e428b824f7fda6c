using System;
using Crestron.SimplSharp;

using ZENLETIX.SimplSharp.Library.Comm.Common;

namespace ZENLETIX.SimplSharp.Library.Comm.Priority
{
    /// <summary>
    /// The communication classes use the Priority Queue to transfer and receive from a device.
    /// The Gather method, DequeuePacer, will grab from a priority queue and send that value to the
    /// Listener when not busy
    /// </summary>
    public class PriorityCommUtil<T>: ICommManager<T>, IDisposable
    {
        /// <summary>
        /// Milliseconds between reconnection attempts, i.e. 15 seconds.
        /// </summary>
        private const int RECONNECT_TIME                    = 15000;

        private CTimer responseTimer                        = null;
        private CTimer heartbeatTimer                       = null;
        private CTimer reconnectionTimer                    = null;
        private CTimer dequeuePacerTimer                    = null;

        private ICommUtil<T> listener                       = null;
        private PriorityQueue<T> myQueue;
        private CCriticalSection myLock                     = null;
        /// <summary>
        /// True while one message has been sent and is awaiting its response, so only one message
        /// is in flight at a time.
        /// </summary>
        private bool locked;

        /// <summary>
        /// Capped at 3. Three failed responses in a row stop all communication.
        /// </summary>
        private int strikecount                             = 0;
        private int retrycount                              = 0;

        private ushort _retryFailCount                      = 3;
        private ushort _pacerTime                           = 50;

        public bool AutoInitialize { get; set; }            = false;

        private T LastMessage                               { get; set; }

        /// <summary>
        /// Retry Count for how many times to Fail before FailedResponse is called, default is 3
        /// </summary>
        public ushort RetryFailCount
        {
            get
            {
                return _retryFailCount;
            }
            set
            {
                // Zero is ignored and the previous count is kept.
                if ( value > 0 )
                    _retryFailCount                         = value;
            }
        }

        /// <summary>
        /// The Pacer time to open up the queue for processing, less than 50 will not be used
        /// </summary>
        public ushort DequeuePacerTime
        {
            get
            {
                return _pacerTime;
            }
            set
            {
                // Values below 50 are ignored and the previous time is kept.
                if ( value >= 50 )
                    _pacerTime = value;
            }
        }

        public PriorityCommUtil(ICommUtil<T> listener)
        {
            myQueue = new PriorityQueue<T>();
            this.listener = listener;
            locked = false;
            myLock = new CCriticalSection();
        }

        /// <summary>
        /// Creates a communication unit with a x priority level message queue 
        /// </summary>
        /// <param name="listener"></param>
        /// <param name="PriorityCount"></param>
        public PriorityCommUtil ( ICommUtil<T> listener, ushort PriorityCount )
        {
            myQueue                                         = new PriorityQueue<T>(PriorityCount);
            this.listener                                   = listener;
            locked                                          = false;
            myLock                                          = new CCriticalSection();
        }

        ////////////////////////////////////////////////////////////////////////////
        //Communication to send/recieve to panel, works on queuing
        ////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Enqueues to the normal queue (Priority 0)
        /// </summary>
        /// <param name="msg"></param>
        public void Enqueue ( T msg )
        {
            // putting this here so nothing can affect check below.
            try
            {
                myLock.Enter();

                myQueue.Enqueue(msg);

                // after adding, check for emptiness, if msg, it will call dequeue for proper response
                if ( locked || myQueue.Count != 1)
                    return;

                ResetDequeuePacerTimer();
            }
            catch { }
            finally
            {
                myLock.Leave();
            }
        }

        /// <summary>
        /// Enqueue to the queue at Priority Level Specified
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="Priority"></param>
        public void Enqueue ( T msg, ushort Priority )
        {
            // putting this here so nothing can affect check below.
            try
            {
                myLock.Enter();

                myQueue.Enqueue(msg, Priority);

                // after adding, check for emptiness, if msg, it will call dequeue for proper response
                if ( locked || myQueue.Count != 1 )
                    return;

                ResetDequeuePacerTimer();
            }
            catch { }
            finally
            {
                myLock.Leave();
            }
        }

        /// <summary>
        /// Dequeues from the queue closest to Priority 0, will dequeue the priority 1
        /// queue using FIFO if queue is empty
        /// </summary>
        public void Dequeue ()
        {
            try
            {
                myLock.Enter();

                // A message that arrives while another is in flight stays queued. With no
                // listener, the message also stays queued.
                if ( locked || myQueue.Count == 0 )
                    return;

                if ( listener != null )
                {
                    // The lock and the response timer are set before sending, so a response that
                    // arrives during SendMessage finds both already in place.
                    locked = true;
                    startResponseTimer();
                    LastMessage = myQueue.Dequeue ();
                    listener.SendMessage(LastMessage);
                }
            }
            catch { }
            finally
            {
                myLock.Leave();
            }
        }

        public bool Islocked()
        {
            return locked;
        }

        /// <summary>
        /// Clears all Queues in the Priority Queue
        /// </summary>
        public void Clear ()
        {
            try
            {
                myLock.Enter ();
                myQueue.Clear ();
            }
            catch { }
            finally
            {
                myLock.Leave ();
            }
        }

        /// <summary>
        /// Clears a Specified Queue in the Priority Queue
        /// </summary>
        /// <param name="Priority"></param>
        public void Clear ( ushort Priority )
        {
            try
            {
                myLock.Enter ();
                myQueue.Clear ( Priority );
            }
            catch { }
            finally
            {
                myLock.Leave ();
            }
        }

        public bool IsReady()
        {
            // True only when nothing is in flight and every queue is empty.
            return (!locked && myQueue.Count == 0);
        }

        ////////////////////////////////////////////////////////////////////////////
        //Listener interface to get responses from the panel
        ////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// To be called to indicate good response and release lock on queue for next
        /// dequeue to fire
        /// </summary>
        public void GoodResponse ()
        {
            resetStrikeout ();
            resetRetryCount ();
            stopResponseTimer ();
            locked                              = false;
            // Unlocks and re-arms the pacer, so the next message goes out DequeuePacerTime ms
            // later.
            ResetDequeuePacerTimer ();
        }

        /// <summary>
        /// With RetryFailCount 3, the first and second errors put the message back, and the third
        /// returns false. At that point the message is dropped and the retry count resets, so a
        /// message is sent at most three times.
        /// </summary>
        public bool ReceivedErrorSendAgain ()
        {
            bool tryAgain                       = false;
            resetStrikeout ();
            incrementRetryCount ();
            stopResponseTimer ();
            if ( getRetryCount () < RetryFailCount )
            {
                tryAgain                        = true;
                try
                {
                    myLock.Enter ();
                    // The message goes back at the front so it is resent before anything queued
                    // after it.
                    myQueue.EnqueueFirst ( LastMessage );
                }
                finally
                {
                    myLock.Leave ();
                }
            }
            if ( !tryAgain ) resetRetryCount ();
            locked                              = false;
            ResetDequeuePacerTimer ();

            return tryAgain;
        }

        /// <summary>
        /// To be called when a heartbeat is received from the Panel or touchpanel error events
        /// </summary>
        public void ReceivedHeartbeat ()
        {
            // Asks the listener to initialize only when AutoInitialize is on and the listener is
            // not yet initialized.
            if ( listener != null && !listener.IsInitialized() && AutoInitialize ) listener.GetInitialized ();              
        }

        public int QueueSize ()
        {
            return myQueue.Count;
        }

        public int QueueSize ( ushort Priority )
        {
            return myQueue.QueueCount ( Priority );
        }

        ////////////////////////////////////////////////////////////////////////////
        //Failed Responses and Strikeout logic
        ////////////////////////////////////////////////////////////////////////////
        private void FailedResponse()
        {
            // The listener is told about every failure. Below three strikes, the timed out message
            // is not requeued and the queue moves on to the next one.
            incrementStrikeout();

            if ( listener != null ) listener.FailedResponse();

            if (getStrikeCount() < 3)
            {
                stopResponseTimer();
                locked = false;
                ResetDequeuePacerTimer();
            }
            else
            {//this is where you call a disconnect if strikecount maxes out.
                // On the third strike, Stop clears the queue and every timer before the listener
                // is told of the strikeout.
                Stop();

                if ( listener != null ) listener.Strikeout();
            }
        }

        private void incrementStrikeout()
        {
            if (strikecount < 3) strikecount++;
        }

        private void resetStrikeout()
        {
            strikecount = 0;
        }
        private int getStrikeCount() { return strikecount; }

        private void incrementRetryCount ()
        {
            // Capped at RetryFailCount.
            if ( retrycount < RetryFailCount )  retrycount++;
        }
        private void resetRetryCount ()
        {
            retrycount                          = 0;
        }
        private int getRetryCount () { return retrycount; }

        ////////////////////////////////////////////////////////////////////////////
        //Turning CommMessenger on/off
        ////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Starts the Queue and all Timers needed for communcations
        /// </summary>
        public void Start()
        {
            // Stop runs first, so a restart begins with an empty queue and zeroed counters. The
            // heartbeat timer also sends one heartbeat at once.
            Stop();
            StopReconnectionTimer();
            StartHeartbeatTimer();
        }

        /// <summary>
        /// Stops all timers and queues
        /// </summary>
        public void Stop ()
        {
            Clear ();
            resetStrikeout ();
            resetRetryCount ();
            stopResponseTimer ();
            StopHeartbeatTimer ();
            StopReconnectionTimer ();
            StopDequeuePacerTimer ();
            locked                              = false;
        }

        ////////////////////////////////////////////////////////////////////////////
        //Timer Code Execution
        ////////////////////////////////////////////////////////////////////////////
        private void startResponseTimer()
        {
            // An existing timer is left running, so its duration is the one read when it was
            // created.
            if ( responseTimer == null)
            {
                if ( listener != null ) responseTimer
                                                = new CTimer(OnResponseTimeout, listener.GetResponseTime ());
            }
        }

        private void stopResponseTimer()
        {
            if ( responseTimer != null )
            {
                responseTimer.Stop();
                responseTimer.Dispose();
                responseTimer = null;
            }
        }

        private void OnResponseTimeout ( object callback )
        {
            // The null check skips a timeout that fires after the timer was stopped.
            if ( responseTimer != null )
                FailedResponse ();
        }

        public void StartHeartbeatTimer ()
        {
            if ( heartbeatTimer == null )
            {
                if ( listener != null )
                {
                    heartbeatTimer          = new CTimer(OnHeartbeatEvent, listener.GetHeartbeatTime ());
                    // The first heartbeat goes out immediately, and the timer schedules the next
                    // one.
                    listener.SendHeartbeat ();
                }
            }
        }

        public void StopHeartbeatTimer ()
        {
            if ( heartbeatTimer != null )
            {
                heartbeatTimer.Stop();
                heartbeatTimer.Dispose();
                heartbeatTimer = null;
            }
        }

        private void OnHeartbeatEvent ( object callback )
        {
            if ( heartbeatTimer != null && listener != null )
            {
                // The heartbeat time is read again on every tick, so a changed value takes effect
                // from the next cycle.
                heartbeatTimer.Reset ( listener.GetHeartbeatTime () );
                if ( listener != null ) listener.SendHeartbeat ();
            }
        }

        public void StartReconnectionTimer ()
        {
            if ( reconnectionTimer == null)
            {
                reconnectionTimer               = new CTimer(OnReconnectionTimeout, RECONNECT_TIME);
            }
        }

        public void StopReconnectionTimer ()
        {
            if ( reconnectionTimer != null )
            {
                reconnectionTimer.Stop();
                reconnectionTimer.Dispose();
                reconnectionTimer               = null;
            }
        }

        private void OnReconnectionTimeout ( object callback )
        {
            if ( reconnectionTimer != null )
            {
                // Reconnection repeats every 15 seconds until StopReconnectionTimer runs.
                reconnectionTimer.Reset ( RECONNECT_TIME );
                if ( listener != null ) listener.Reconnect ();
            }
        }

        private void StartDequeuePacerTimer()
        {
            if (dequeuePacerTimer == null)
            {
                dequeuePacerTimer = new CTimer(OnDequeuePacerTimeout, DequeuePacerTime);
            }
        }

        private void StopDequeuePacerTimer()
        {
            if (dequeuePacerTimer != null)
            {
                dequeuePacerTimer.Stop();
                dequeuePacerTimer.Dispose();
                dequeuePacerTimer = null;
            }
        }

        private void ResetDequeuePacerTimer()
        {
            StartDequeuePacerTimer();
            // Reset restarts the countdown, so the pacer fires DequeuePacerTime ms after the
            // latest call, for example 50 ms after the last response.
            if (dequeuePacerTimer != null)
                dequeuePacerTimer.Reset(DequeuePacerTime);
        }

        private void OnDequeuePacerTimeout(object callback)
        {
            // Dequeue checks the lock and the queue count itself, so a firing with nothing to send
            // does nothing.
            Dequeue();
        }

        public void Dispose ()
        {
            // The timers are stopped before the fields are cleared.
            stopResponseTimer ();
            StopHeartbeatTimer ();
            StopReconnectionTimer ();
            StopDequeuePacerTimer ();
            myQueue                             = null;
            listener                            = null;
            myLock                              = null;
        }
    }
}
