using System.Collections.Generic;

namespace ZENLETIX.SimplSharp.Library.Comm.Priority
{
    /// <summary>
    /// Keeps one FIFO queue per priority level; level 0 is dequeued first. The number of levels is
    /// fixed when the queue is built.
    /// </summary>
    public class PriorityQueue<T>
    {
        private ushort myPriorityCount                          = 2;
        private List<Queue<T>> myQueues                         = null;

        public PriorityQueue ( ushort PriorityCount )
        {
            // A PriorityCount of 0 keeps the default of 2 levels, so there is always at least one
            // queue.
            if ( PriorityCount > 0 ) myPriorityCount             = PriorityCount;
            myQueues                                            = new List<Queue<T>>();
            for ( ushort index = 0; index < myPriorityCount; index++ ) myQueues.Add(new Queue<T>());

        }
        public PriorityQueue ()
        {
            myQueues                                            = new List<Queue<T>> ();
            for(ushort index = 0; index < myPriorityCount; index++)   myQueues.Add(new Queue<T>());
        }

        /// <summary>
        /// Adds an item to the queue in the Priority Equal to 0
        /// </summary>
        /// <param name="item"></param>
        public void Enqueue ( T item )
        {
            if ( myQueues.Count > 0 ) myQueues[0].Enqueue(item);
        }

        /// <summary>
        /// Adds an item to the queue in the specified Priority (the lower the number the sooner it is dequeued)
        /// </summary>
        /// <param name="item"></param>
        /// <param name="Priority"></param>
        public void Enqueue ( T item, ushort Priority )
        {
            // If Priority is at or above the level count, the item is dropped without any error.
            if(myQueues.Count > Priority)          myQueues[Priority].Enqueue(item);
        }

        /// <summary>
        /// Adds an item to the head of queue in Priority 0
        /// </summary>
        /// <param name="Item"></param>
        public void EnqueueFirst ( T Item )
        {
            if(myQueues.Count > 0)
            {
                // Queue<T> cannot insert at its head, so the level is copied, cleared, given the
                // new item, then refilled in the old order. For example, [a, b] plus x becomes [x,
                // a, b]. This costs time proportional to the level's size.
                T[] queue               = myQueues[0].ToArray();
                myQueues[0].Clear();
                myQueues[0].Enqueue(Item);
                foreach ( T q in queue ) myQueues[0].Enqueue(q);
            }
        }

        /// <summary>
        /// Adds an item to the head of queue in specifed Priority
        /// </summary>
        /// <param name="Item"></param>
        public void EnqueueFirst ( T Item, ushort Priority )
        {
            if ( myQueues.Count > Priority )
            {
                T[ ] queue              = myQueues[Priority].ToArray();
                myQueues[Priority].Clear();
                myQueues[Priority].Enqueue(Item);
                foreach ( T q in queue ) myQueues[Priority].Enqueue(q);
            }
        }

        /// <summary>
        /// Attempts to return the beginning of a queue, starting with Priority 0;
        /// if that queue is empty, it goes to the next Priority
        /// </summary>
        /// <returns></returns>
        public T Dequeue ()
        {
            // Levels are scanned from 0 upward. When every level is empty this returns default(T),
            // the same value as a stored default item.
            foreach ( Queue<T> q in myQueues )                  if ( q.Count > 0 ) return q.Dequeue();
            return default(T);
        }

        /// <summary>
        /// Attempts to return the beginning of a queue based on passed in Priority level
        /// </summary>
        /// <param name="Priority"></param>
        /// <returns></returns>
        public T Dequeue ( ushort Priority )
        {
            // Returns default(T) both for an empty level and for an out-of-range Priority.
            if ( myQueues.Count > Priority && myQueues[Priority].Count > 0 ) return myQueues[Priority].Dequeue ();
            return default(T);
        }

        /// <summary>
        /// Clears all queues
        /// </summary>
        public void Clear ()
        {
            foreach ( Queue<T> q in myQueues) q.Clear();
        }

        /// <summary>
        /// Clears a specific queue
        /// </summary>
        /// <param name="Priority"></param>
        public void Clear ( ushort Priority )
        {
            if ( myQueues.Count > Priority )                    myQueues[Priority].Clear ();
        }

        /// <summary>
        /// total amount of all queues in the Priority Queue, adds all queues size together for a total count
        /// </summary>
        public int Count
        {
            get
            {
                int total       = 0;
                // The sum over all levels, computed again on each read.
                foreach ( Queue<T> q in myQueues ) total        += q.Count;
                return total;
            }
        }

        /// <summary>
        /// Total amount of messages in the queue of a specified Priority
        /// </summary>
        /// <param name="Priority"></param>
        /// <returns></returns>
        public int QueueCount ( ushort Priority )
        {
            if ( myQueues.Count > Priority )                    return myQueues[Priority].Count;
            else                                                return 0;
        }
    }
}
