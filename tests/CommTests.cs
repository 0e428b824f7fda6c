/*
 * Checks the comm library's queues against a fake device. Listener implements ICommUtil<string>,
 * counts each callback and keeps the sent messages. Each test drives a CommUtil, PriorityCommUtil
 * or PriorityQueue through enqueues, responses and timers, then asserts on what the Listener saw.
 * The timer tests wait with Thread.Sleep, so their outcome depends on the ResponseTime and
 * HeartbeatTime the Listener reports.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZENLETIX.SimplSharp.Library.Comm.Common;
using ZENLETIX.SimplSharp.Library.Comm.Equality;
using ZENLETIX.SimplSharp.Library.Comm.Priority;

namespace Tests
{
    /// <summary>The device side of a queue: records what the queue asks of it.</summary>
    class Listener : ICommUtil<string>
    {
        /// <summary>
        /// Sent is touched only under its own lock, and SentNow returns a copy, so a test can read
        /// the list while sends may still arrive on another thread.
        /// </summary>
        public readonly List<string> Sent = new List<string>();
        public int Heartbeats, Failed, Strikeouts, Reconnects, InitializeCalls;
        /// <summary>
        /// The large defaults keep timers from firing during a quick test. The tests that exercise
        /// timers lower one of these values to 100.
        /// </summary>
        public int ResponseTime = 10000, HeartbeatTime = 10000;
        public bool Initialized;

        public void SendMessage(string msg) { lock (Sent) Sent.Add(msg); }
        public void SendHeartbeat() { Interlocked.Increment(ref Heartbeats); }
        public int GetResponseTime() { return ResponseTime; }
        public int GetHeartbeatTime() { return HeartbeatTime; }
        public bool IsInitialized() { return Initialized; }
        public void GetInitialized() { InitializeCalls++; }
        public void Strikeout() { Strikeouts++; }
        public void Reconnect() { Reconnects++; }
        public void SendTrace(string msg) { }
        public void FailedResponse() { Failed++; }

        public string[] SentNow() { lock (Sent) return Sent.ToArray(); }
    }

    public class CommTests
    {
        [Fact]
        public void CommUtil_SendsOneMessageAtATimeAndRetriesOnError()
        {
            Listener listener = new Listener();
            CommUtil<string> comm = new CommUtil<string>(listener);

            comm.Enqueue("a");
            comm.Enqueue("b");
            // Only "a" is sent; "b" waits until "a" gets a response or gives up.
            Assert.Equal(new[] { "a" }, listener.SentNow());

            // Each error resends "a", so two errors give three sends. The third error returns
            // false, gives up on "a" and sends "b".
            Assert.True(comm.ReceivedErrorSendAgain());
            Assert.True(comm.ReceivedErrorSendAgain());
            Assert.Equal(new[] { "a", "a", "a" }, listener.SentNow());
            Assert.False(comm.ReceivedErrorSendAgain());
            Assert.Equal(new[] { "a", "a", "a", "b" }, listener.SentNow());

            // A good response for "b" leaves nothing outstanding, so the queue reports ready.
            comm.GoodResponse();
            Assert.True(comm.IsReady());
            comm.Stop();
        }

        [Fact]
        public void CommUtil_ThirdMissedResponseStrikesOutAndStops()
        {
            Listener listener = new Listener { ResponseTime = 100 };
            CommUtil<string> comm = new CommUtil<string>(listener);

            // With a ResponseTime of 100, each message goes unanswered and fails in turn. After
            // the third failure the queue strikes out and stops, so "d" is never sent. The 1500 ms
            // wait leaves room for all three timeouts.
            foreach (string msg in new[] { "a", "b", "c", "d" }) comm.Enqueue(msg);
            Thread.Sleep(1500);

            Assert.Equal(3, listener.Failed);
            Assert.Equal(1, listener.Strikeouts);
            Assert.Equal(new[] { "a", "b", "c" }, listener.SentNow());
            Assert.True(comm.IsReady());
        }

        [Fact]
        public void CommUtil_HeartbeatsInitializationAndReconnection()
        {
            Listener listener = new Listener { HeartbeatTime = 100 };
            CommUtil<string> comm = new CommUtil<string>(listener);

            comm.Start();
            Thread.Sleep(550);
            comm.Stop();
            int beats = listener.Heartbeats;
            // At a heartbeat time of 100, about five beats fit into 550 ms; the range from 3 to 7
            // allows for timer jitter.
            Assert.InRange(beats, 3, 7);
            Thread.Sleep(300);
            // No beat arrives in the 300 ms after Stop.
            Assert.Equal(beats, listener.Heartbeats);

            // Initialization is requested only when AutoInitialize is on and the device is not
            // initialized. The first heartbeat, with AutoInitialize off, asks nothing; the second
            // asks once; the third, after Initialized is set, asks nothing, for a total of 1.
            comm.ReceivedHeartbeat();
            comm.AutoInitialize = true;
            comm.ReceivedHeartbeat();
            listener.Initialized = true;
            comm.ReceivedHeartbeat();
            Assert.Equal(1, listener.InitializeCalls);

            comm.StartReconnectionTimer();
            // The test expects exactly one reconnect in this 15.5 s window.
            Thread.Sleep(15500);
            comm.StopReconnectionTimer();
            Assert.Equal(1, listener.Reconnects);
        }

        [Fact]
        public void PriorityCommUtil_SendsLowerPriorityFirstAndFifoWithin()
        {
            Listener listener = new Listener();
            // There are three priority levels, 0 to 2.
            PriorityCommUtil<string> comm = new PriorityCommUtil<string>(listener, 3);

            comm.Enqueue("query1", 2);
            comm.Enqueue("query2", 2);
            comm.Enqueue("log", 1);
            comm.Enqueue("cmd", 0);
            Assert.Equal(4, comm.QueueSize());
            // QueueSize with a level counts only that level: two queries at level 2.
            Assert.Equal(2, comm.QueueSize(2));

            // A message goes out only after the previous one gets a good response. Each 300 ms
            // wait should therefore show exactly one more send, and the order runs from the lowest
            // level number up, first in first out within a level.
            for (int i = 1; i <= 4; i++)
            {
                Thread.Sleep(300);
                Assert.Equal(i, listener.SentNow().Length);
                comm.GoodResponse();
            }
            Assert.Equal(new[] { "cmd", "log", "query1", "query2" }, listener.SentNow());

            comm.Enqueue("x", 1);
            comm.Enqueue("y", 2);
            // Clear(1) removes only "x", leaving "y" at level 2.
            comm.Clear(1);
            Assert.Equal(1, comm.QueueSize());
            comm.Dispose();
        }

        [Fact]
        public void PriorityQueue_EnqueueFirstClearAndCounts()
        {
            // Trace: level 1 holds "a","b" because EnqueueFirst puts "a" ahead of "b", and level 2
            // holds "z". Calls without a level put "m","n" at level 0. Dequeue(2) takes "z", then
            // gives null on the empty level. Clear(0) drops "m","n", so Dequeue gives "a", then
            // "b", then null.
            PriorityQueue<string> queue = new PriorityQueue<string>(3);
            queue.Enqueue("b", 1);
            queue.EnqueueFirst("a", 1);
            queue.Enqueue("z", 2);
            queue.Enqueue("n");
            queue.EnqueueFirst("m");

            Assert.Equal(5, queue.Count);
            Assert.Equal(2, queue.QueueCount(1));
            Assert.Equal("z", queue.Dequeue(2));
            Assert.Null(queue.Dequeue(2));
            queue.Clear(0);
            Assert.Equal("a", queue.Dequeue());
            Assert.Equal("b", queue.Dequeue());
            Assert.Null(queue.Dequeue());
        }
    }
}
