/*
 * A priority queue held in a linked list kept sorted from greatest to smallest by CompareTo, so
 * Dequeue always returns the greatest item. Enqueue walks the list to find the insertion point, so
 * it costs time linear in Count.
 */
using System;
using System.Collections.Generic;

namespace Telvatia.Utils
{
    public class OrderedQueue<T> where T : IComparable
    {
        private LinkedList<T> dataset = new LinkedList<T>();

        public int Count
        {
            get { return dataset.Count ; }
        }

        public void Enqueue(T value)
        {
            LinkedListNode<T> actual = dataset.First;
            // Skips every item greater than the new one; with 5,3 queued, enqueuing 4 stops at 3,
            // giving 5,4,3. An equal item stops the walk, so a new value goes ahead of existing
            // equal ones.
            while (actual != null && actual.Value.CompareTo(value) > 0)
            {
                actual = actual.Next;
            }
            if (actual != null) dataset.AddBefore(actual, value);
            else dataset.AddLast(value);
        }

        public T Dequeue()
        {
            LinkedListNode<T> first = dataset.First;
            // An empty queue returns default(T) instead of throwing, so a null or zero result can
            // mean either empty or a stored default.
            if(first!=null)
            {
                T ret = first.Value;
                dataset.RemoveFirst();
                return ret;
            }
            else return default(T);
        }

        
    }
}
