/*
 * Exposes a List<T> through the generic and non-generic list, collection and read-only interfaces
 * while refusing every change. Each member is an explicit interface implementation, so it is
 * reachable only through an interface reference. Reads (count, indexer get, enumeration, Contains,
 * IndexOf, CopyTo) forward to the held list. Adds, inserts, removals, clears and indexer sets
 * throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fentevo.Application.TA
{
    /// <summary>
    /// Pomocna klasa - lista samo za citanje
    /// </summary>
    internal sealed class ReadOnlyListWrapper<T> : ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
    {
        private readonly List<T> _items;
        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later changes made by the list's owner
        /// show through the wrapper. A null list is not rejected here.
        /// </summary>
        public ReadOnlyListWrapper(List<T> items) => _items = items;
        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_items).GetEnumerator();
        int ICollection.Count => _items.Count;
        bool ICollection.IsSynchronized => false;
        /// <summary>
        /// SyncRoot is the wrapper, not the inner list, so locking on it does not lock the list its
        /// owner holds.
        /// </summary>
        object ICollection.SyncRoot => this;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        object? IList.this[int index]
        {
            get => _items[index];
            set => throw new NotSupportedException();
        }
        /// <summary>
        /// Both fixed size and read-only are reported, so callers that check these flags before
        /// writing can avoid the throwing members.
        /// </summary>
        bool IList.IsFixedSize => true;
        bool IList.IsReadOnly => true;
        int IList.Add(object? value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        bool IList.Contains(object? value) => ((IList)_items).Contains(value);
        int IList.IndexOf(object? value) => ((IList)_items).IndexOf(value);
        void IList.Insert(int index, object? value) => throw new NotSupportedException();
        void IList.Remove(object? value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();
        int IReadOnlyCollection<T>.Count => _items.Count;
        T IReadOnlyList<T>.this[int index] => _items[index];
        int ICollection<T>.Count => _items.Count;
        bool ICollection<T>.IsReadOnly => true;
        void ICollection<T>.Add(T item) => throw new NotSupportedException();
        void ICollection<T>.Clear() => throw new NotSupportedException();
        bool ICollection<T>.Contains(T item) => _items.Contains(item);
        void ICollection<T>.CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        bool ICollection<T>.Remove(T item) => throw new NotSupportedException();
        T IList<T>.this[int index]
        {
            get => _items[index];
            set => throw new NotSupportedException();
        }
        int IList<T>.IndexOf(T item) => _items.IndexOf(item);
        void IList<T>.Insert(int index, T item) => throw new NotSupportedException();
        void IList<T>.RemoveAt(int index) => throw new NotSupportedException();


    }
}
