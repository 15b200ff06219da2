namespace Altatia.Commons.Collections
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// A doubly linked node whose setters keep both directions in step.
    /// </summary>
    public sealed class Node<T> : IEnumerable<T>
    {
        private readonly T value;
        private Node<T> previous;
        private Node<T> next;

        public Node(T value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets the value represented by this list node.
        /// </summary>
        public T Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Gets the previous value in the collection or null
        /// if this is the first value.
        /// </summary>
        public Node<T> Previous
        {
            get
            {
                return this.previous;
            }
            set
            {
                // The neighbour's field is written directly, not its property, so the two setters
                // do not call each other endlessly. The old neighbour is left unchanged.
                this.previous = value;

                if (this.previous != null)
                {
                    this.previous.next = this;
                }
            }
        }

        /// <summary>
        /// Gets the next value in the collection or null if 
        /// this is the last value.
        /// </summary>
        public Node<T> Next
        {
            get
            {
                return this.next;
            }
            set
            {
                // Assigning null clears only this side of the link.
                this.next = value;

                if (this.next != null)
                {
                    this.next.previous = this;
                }
            }
        }

        /// <summary>
        /// Returns a typed <see cref="System.Collections.Generic.IEnumerator{T}"/> 
        /// object that can iterate through all value of the current list.
        /// </summary>
        /// <returns>A <see cref="System.Collections.Generic.IEnumerator{T}"/> object
        /// that can iterate thorugh all values in the current list.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Enumeration runs forward from this node, so nodes before it are not yielded. If the
            // links form a cycle, it never ends.
            var node = this;

            while (node != null)
            {
                yield return node.Value;

                node = node.Next;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.Collections.IEnumerator"/> object
        /// that can iterate through all values in the current linked list.
        /// </summary>
        /// <returns>A <see cref="System.Collections.IEnumerator"/> which
        /// can iterate the current linked list.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
