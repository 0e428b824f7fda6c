/*
 * Sends queued messages one at a time and waits for each reply before sending the next. Enqueue
 * adds to a FIFO and sends at once only if nothing is in flight. Dequeue sets the lock, arms a
 * response timer and hands the message to the listener. The listener then calls GoodResponse or
 * ReceivedErrorSendAgain, and either one releases the lock and sends the next message. If neither
 * is called, the timeout path counts strikes and calls Stop on the third. Heartbeat and
 * reconnection timers re-arm themselves each time they fire and call back into the listener.
 */
using System.Collections.Generic;
using Crestron.SimplSharp;

using ZENLETIX.SimplSharp.Library.Comm.Common;

namespace ZENLETIX.SimplSharp.Library.Comm.Equality
{
    public class CommUtil<T> : ICommManager<T>
    {
        /// <summary>
        /// Reconnection period in milliseconds, used for the first firing and for each re-arm in
        /// OnReconnectionTimeout.
        /// </summary>
        private const int RECONNECT_TIME                    = 15000;

        private CTimer responseTimer                        = null;
        private CTimer heartbeatTimer                       = null;
        private CTimer reconnectionTimer                    = null;

        private ICommUtil<T> listener                       = null;
        private Queue<T> myQueue;
        private CCriticalSection myLock                     = null;
        /// <summary>
        /// True from the moment a message is handed to the listener until a reply, an error or a
        /// timeout releases it. While it is true, Dequeue sends nothing.
        /// </summary>
        private bool locked;

        /// <summary>
        /// Counts consecutive response timeouts, capped at 3 by incrementStrikeout. Any good or
        /// error response sets it back to zero.
        /// </summary>
        private int strikecount                             = 0;
        private int retrycount                              = 0;
        private ushort _retryFailCount                      = 3;

        public bool AutoInitialize { get; set; } = false;

        /// <summary>
        /// Holds the message in flight so ReceivedErrorSendAgain can put it back at the head of the
        /// queue.
        /// </summary>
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
                // Zero is ignored, so the retry limit stays at least 1.
                if ( value > 0 )
                  _retryFailCount                           = value;
            }
        }

        public CommUtil(ICommUtil<T> listener)
        {
            myQueue = new Queue<T>();
            this.listener = listener;
            locked = false;
            myLock = new CCriticalSection();
        }

        ////////////////////////////////////////////////////////////////////////////
        //Communication to send/recieve to panel, works on queuing
        ////////////////////////////////////////////////////////////////////////////

        public void Enqueue(T msg)
        {
            // putting this here so nothing can affect check below.
            try
            {
                myLock.Enter();

                myQueue.Enqueue(msg);

                // after adding, check for emptiness, if msg, it will call dequeue for proper response
                if ( locked || myQueue.Count != 1 )
                    return;

                // Reached only when nothing is in flight and this message is the only one queued.
                // Otherwise the reply to the in-flight message will trigger the next Dequeue.
                Dequeue();
            }
            catch { }
            finally
            {
                myLock.Leave();
            }
        }

        public void Dequeue()
        {
            try
            {
                myLock.Enter();

                if (locked || myQueue.Count == 0)
                    return;

                // With no listener the message stays queued and the lock stays clear.
                if (listener != null)
                {
                    locked = true;
                    // The timer is armed before SendMessage. A reply delivered during SendMessage
                    // then finds the timer and stops it, rather than the timer starting afterwards
                    // and later reporting a false timeout.
                    startResponseTimer();
                    LastMessage = myQueue.Dequeue();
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

        public void Clear()
        {
            try
            {
                myLock.Enter();
                myQueue.Clear();
            }
            catch { }
            finally
            {
                myLock.Leave();
            }
        }

        public bool IsReady()
        {
            // True only when nothing is in flight and nothing is waiting.
            return (!locked && myQueue.Count == 0);
        }

        private void EnqueueFirst(T Item)
        {
            try
            {
                myLock.Enter();

                // Puts the item at the head by copying, clearing and refilling the queue. Example:
                // [B, C] with EnqueueFirst(A) becomes [A, B, C].
                T[] tArray          = myQueue.ToArray ();
                myQueue.Clear ();
                myQueue.Enqueue ( Item );
                foreach ( T t in tArray ) myQueue.Enqueue ( t );
            }
            catch { }
            finally
            {
                myLock.Leave();
            }
        }

        ////////////////////////////////////////////////////////////////////////////
        //Listener interface to get responses from the panel
        ////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// To be called to indicate good response and release lock on queue for next 
        /// dequeue to fire
        /// </summary>
        public void GoodResponse()
        {
            resetStrikeout();
            resetRetryCount();
            stopResponseTimer();
            locked = false;
            Dequeue();
        }

        public bool ReceivedErrorSendAgain()
        {
            bool tryAgain           = false;
            resetStrikeout();
            incrementRetryCount();
            stopResponseTimer();
            // With RetryFailCount 3, the first and second errors bring retrycount to 1 and 2, so
            // the message is resent. The third brings it to 3, which fails the test, so the
            // message is dropped and the count reset. That is at most three sends in total.
            if ( getRetryCount () < RetryFailCount )
            {
                tryAgain            = true;
                EnqueueFirst ( LastMessage );
            }
            if ( !tryAgain ) resetRetryCount();
            locked                  = false;
            // Sends the requeued message, or the next waiting one when the retries are used up.
            Dequeue();

            return tryAgain;
        }

        /// <summary>
        /// To be called when a heartbeat is received from the Panel or touchpanel error events
        /// </summary>
        public void ReceivedHeartbeat()
        {
            // Asks the listener to initialize only when AutoInitialize is set and the listener
            // reports it is not yet initialized.
            if ( listener != null && !listener.IsInitialized() && AutoInitialize ) listener.GetInitialized ();     
        }

        ////////////////////////////////////////////////////////////////////////////
        //Failed Responses and Strikeout logic
        ////////////////////////////////////////////////////////////////////////////
        private void FailedResponse()
        {
            incrementStrikeout();
            if ( listener != null ) listener.FailedResponse();

            // The first two consecutive timeouts drop the timed-out message and move on to the
            // next one. The third clears everything through Stop and then reports Strikeout.
            if (getStrikeCount() < 3)
            {
                stopResponseTimer();
                locked = false;
                Dequeue();
            }
            else
            {//this is where you call a disconnect if strikecount maxes out.
                // Stop also clears the queue and stops the heartbeat and reconnection timers, so
                // nothing runs again until the listener restarts it.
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

        private void incrementRetryCount()
        {
            if ( retrycount < RetryFailCount )  retrycount++;
        }
        private void resetRetryCount ()
        {
            retrycount              = 0;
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
            // Stop runs first so that a restart discards queued messages, counters and any running
            // timers.
            Stop();
            StopReconnectionTimer();
            StartHeartbeatTimer(); 
        }

        /// <summary>
        /// Stops all timers and queues
        /// </summary>
        public void Stop()
        {
            Clear();
            resetStrikeout();
            resetRetryCount ();
            stopResponseTimer();
            StopHeartbeatTimer();
            StopReconnectionTimer();
            locked = false;
        }

        ////////////////////////////////////////////////////////////////////////////
        //Timer Code Execution
        ////////////////////////////////////////////////////////////////////////////
        private void startResponseTimer()
        {
            // Only one response timer exists at a time; a timer that already exists is left
            // running rather than restarted.
            if (responseTimer == null)
            {
                if ( listener != null ) responseTimer                 
                                        = new CTimer(OnResponseTimeout, listener.GetResponseTime ());
            }
        }

        private void stopResponseTimer()
        {
            if (responseTimer != null)
            {
                responseTimer.Stop();
                responseTimer.Dispose();
                responseTimer = null;
            }
        }

        private void OnResponseTimeout(object callback)
        {
            // The field check ignores a callback that fires after stopResponseTimer has cleared
            // the timer, so a late firing counts no strike.
            if (responseTimer != null)
                FailedResponse();
        }

        public void StartHeartbeatTimer()
        {
            if (heartbeatTimer == null)
            {
                if ( listener != null )
                {
                    heartbeatTimer      = new CTimer(OnHeartbeatEvent, listener.GetHeartbeatTime ());
                    // The first heartbeat goes out at once. The timer then fires after the
                    // listener's heartbeat interval in milliseconds.
                    listener.SendHeartbeat();
                }
            }
        }

        public void StopHeartbeatTimer()
        {
            if (heartbeatTimer != null)
            {
                heartbeatTimer.Stop();
                heartbeatTimer.Dispose();
                heartbeatTimer = null;
            }
        }

        private void OnHeartbeatEvent(object callback)
        {
            if ( heartbeatTimer != null )
            {
                // Re-arms the timer with the listener's current interval, so a changed heartbeat
                // time takes effect on the next cycle.
                heartbeatTimer.Reset ( listener.GetHeartbeatTime () );
                if ( listener != null ) listener.SendHeartbeat ();
            }
        }

        public void StartReconnectionTimer()
        {
            if (reconnectionTimer == null)
            {
                reconnectionTimer = new CTimer(OnReconnectionTimeout, RECONNECT_TIME);
            }
        }

        public void StopReconnectionTimer()
        {
            if (reconnectionTimer != null)
            {
                reconnectionTimer.Stop();
                reconnectionTimer.Dispose();
                reconnectionTimer = null;
            }
        }

        private void OnReconnectionTimeout(object callback)
        {
            if (reconnectionTimer != null)
            {
                // Keeps calling Reconnect every RECONNECT_TIME milliseconds until
                // StopReconnectionTimer, Stop or Start removes the timer.
                reconnectionTimer.Reset(RECONNECT_TIME);
                if ( listener != null ) listener.Reconnect ();
            }
        }
    }
}
