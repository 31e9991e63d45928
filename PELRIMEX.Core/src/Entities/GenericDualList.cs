/*
 * Shows one IList<TReadOnly> as an IList<TEditable> without copying it: writes pass straight
 * through, and reads cast each element back to TEditable. XmlOptionRule puts a ReadOnlyCollection
 * over the same inner list, so both views see every change.
 */
using System.Collections.Generic;
using System.Linq;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Lets a list of read-only entities be filled and read as a list of their editable kind.
    /// </summary>
    public class GenericDualList<TEditable, TReadOnly> : IList<TEditable> where TEditable : TReadOnly
    {
        private readonly IList<TReadOnly> _lstInner;

        public GenericDualList(IList<TReadOnly> lstInner)
        {
            _lstInner = lstInner;
        }

        /// <summary>
        /// Getting throws InvalidCastException if the inner list holds an element that is not a
        /// TEditable, for example one added through the inner list directly.
        /// </summary>
        public TEditable this[int index] { get { return (TEditable)_lstInner[index]; } set { _lstInner[index] = value; } }
        public int Count { get { return _lstInner.Count; } }
        public bool IsReadOnly { get { return _lstInner.IsReadOnly; } }
        public void Add(TEditable item) { _lstInner.Add(item); }
        public void Clear() { _lstInner.Clear(); }
        public bool Contains(TEditable item) { return _lstInner.Contains(item); }
        /// <summary>
        /// Enumerates with the same cast: with three elements and arrayIndex 2, it writes array[2]
        /// through array[4].
        /// </summary>
        public void CopyTo(TEditable[] array, int arrayIndex) { foreach (TEditable item in this) array[arrayIndex++] = item; }
        public int IndexOf(TEditable item) { return _lstInner.IndexOf(item); }
        public void Insert(int index, TEditable item) { _lstInner.Insert(index, item); }
        public bool Remove(TEditable item) { return _lstInner.Remove(item); }
        public void RemoveAt(int index) { _lstInner.RemoveAt(index); }
        public IEnumerator<TEditable> GetEnumerator() { return _lstInner.Cast<TEditable>().GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
