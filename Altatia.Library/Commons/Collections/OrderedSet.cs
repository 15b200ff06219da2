/*
 * Keeps a set of distinct items that enumerates in the order they were first added. The dictionary
 * finds an item's linked-list node in one lookup, so Contains and Remove avoid walking the list,
 * while the linked list holds the order. Add, Remove and Clear each update both structures
 * together, so every stored item has exactly one node.
 */
namespace Altatia.Commons.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public sealed class OrderedSet<T> : ICollection<T>
    {
        private readonly Dictionary<T, LinkedListNode<T>> dictionary;
        private readonly LinkedList<T> storage;

        public OrderedSet()
        {
            this.dictionary = new Dictionary<T, LinkedListNode<T>>();
            this.storage = new LinkedList<T>();
        }

        public int Count
        {
            get
            {
                return this.storage.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.storage.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.storage.GetEnumerator();
        }

        public bool Contains(T item)
        {
            return this.dictionary.ContainsKey(item);
        }

        public void Add(T item)
        {
            if (!this.dictionary.ContainsKey(item))
            {
                // Adding an item that is already present is ignored, so it keeps its first
                // position; for example, adding a, b, a enumerates a, b.
                this.dictionary.Add(item, this.storage.AddLast(item));
            }
        }

        public bool Remove(T item)
        {
            LinkedListNode<T> node;
            if (this.dictionary.TryGetValue(item, out node))
            {
                this.dictionary.Remove(item);
                // Removing by node rather than by value avoids a linear search of the list.
                this.storage.Remove(node);

                return true;
            }

            return false;
        }

        public void Clear()
        {
            this.dictionary.Clear();
            this.storage.Clear();
        }

        public void CopyTo(T[] array, int index)
        {
            this.storage.CopyTo(array, index);
        }
    }
}
