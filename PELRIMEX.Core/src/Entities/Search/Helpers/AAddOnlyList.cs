/*
 * Base for lists that take items only through Add, which a subclass supplies; ListAdapter, for
 * example, forwards each item to a result set. Every other member, including Count and
 * enumeration, throws NotSupportedException, so it works only with code that never reads the list
 * back.
 */
using System;
using System.Collections.Generic;

namespace PELRIMEX.Core.Entities.Search.Helpers
{
    /// <summary>
    /// A list that only takes additions and hands each one on; the DAOs only ever add to it.
    /// </summary>
    public abstract class AAddOnlyList<T> : IList<T>
    {
        public abstract void Add(T objItem);

        public int IndexOf(T item) { throw new NotSupportedException(); }
        public void Insert(int index, T item) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        public T this[int index] { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public void Clear() { throw new NotSupportedException(); }
        public bool Contains(T item) { throw new NotSupportedException(); }
        public void CopyTo(T[] array, int arrayIndex) { throw new NotSupportedException(); }
        /// <summary>
        /// Even Count and IsReadOnly throw, so a caller cannot inspect the list before adding to
        /// it.
        /// </summary>
        public int Count { get { throw new NotSupportedException(); } }
        public bool IsReadOnly { get { throw new NotSupportedException(); } }
        public bool Remove(T item) { throw new NotSupportedException(); }
        public IEnumerator<T> GetEnumerator() { throw new NotSupportedException(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { throw new NotSupportedException(); }
    }
}
