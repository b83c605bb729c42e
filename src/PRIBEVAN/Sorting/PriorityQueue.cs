/*
 * Priority queue kept as a list sorted from highest to lowest Priority. Enqueue inserts in place
 * by a linear scan, while Dequeue and Peek take from the front and return null when the queue is
 * empty. The items constructor sorts with SortByPriority, which orders the items the same way.
 */
using System;
using System.Collections.Generic;

namespace PRIBEVAN.Sorting
{
    /// <summary>
    /// A simple list based priority queue, highest priority first
    /// </summary>
    public class PriorityQueue<T> where T : class, IPriority
    {
        private SortByPriority<T> _prioritySort = null;
        private List<T> _container = null;

        public PriorityQueue()
        {
            _prioritySort = new SortByPriority<T>();
            _container = new List<T>();
        }

        public PriorityQueue(int capacity)
        {
            if (capacity < 1) capacity = 1;
            _prioritySort = new SortByPriority<T>();
            _container = new List<T>(capacity);
        }
        
        public PriorityQueue(IEnumerable<T> items) : this()
        {
            _container.AddRange(items);
            // List.Sort is not stable, so initial items of equal priority may not keep their input
            // order, unlike items added later through Enqueue.
            _container.Sort(_prioritySort);
        }

        public void Enqueue(T item)
        {
            int index = 0;
            // The scan stops at the first item of strictly lower priority, so equal priorities
            // keep arrival order; with priorities [5, 3, 3], a new 3 goes to index 3 and a new 4
            // to index 1.
            for (int n = Count; index < n; index++)
            {
                if (item.Priority > _container[index].Priority)
                {
                    break;
                }
            }
            _container.Insert(index, item);
        }

        public T Dequeue()
        {
            if (_container.Count == 0) return null;
            var item = _container[0];
            // Removing index 0 shifts every remaining item, so a dequeue costs time in proportion
            // to Count.
            _container.RemoveAt(0);
            return item;
        }

        public void Clear()
        {
            _container.Clear();
        }
        
        public T Peek()
        {
            if (_container.Count == 0) return null;
            return _container[0];
        }

        public int Count
        {
            get { return _container.Count; }
        }

        public T[] ToArray()
        {
            return _container.ToArray();
        }

        public List<T> ToList()
        {
            var list = new List<T>();
            list.AddRange(_container);
            return list;
        }

        public bool IsEmpty()
        {
            return CollectionExtension.IsNullOrEmpty(_container);
        }

        public bool Contains(T item)
        {
            return _container.Contains(item);
        }
        
        public int IndexOf(T item)
        {
            return _container.IndexOf(item);
        }
        
        public static bool IsNullOrEmpty(PriorityQueue<T> queue)
        {
            if (queue == null) return true;
            return queue.IsEmpty();
        }
    }
}
