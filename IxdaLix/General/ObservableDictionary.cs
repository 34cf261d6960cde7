/*
 * Wraps a Dictionary and raises DictionaryChanged after each successful change. Both Add overloads
 * report an Add carrying the new entry, both Remove overloads report a Remove carrying the old
 * entry only when something was removed, and Clear reports a Reset with no entries. Every read,
 * count and enumeration goes straight to the inner dictionary. The non-generic IDictionary and
 * ICollection members cast their object arguments and forward to the generic members, so both
 * views raise the same events. Events are raised synchronously after the inner dictionary has
 * changed, so handlers already see the new state.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace IxdaLix.General
{
    /// <summary>
    /// An observable dictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys.</typeparam>
    /// <typeparam name="TValue">The type of the values.</typeparam>
    public class ObservableDictionary<TKey, TValue> :
                IDictionary<TKey, TValue>, IDictionary,
                INotifyDictionaryChanged
    {
        /// <summary>
        /// Holds all entries. The constructors differ only in how it is created, and the copying
        /// constructor takes the given entries without raising any events.
        /// </summary>
        private readonly Dictionary<TKey, TValue> innerDictionary;

        public ObservableDictionary()
        {
            innerDictionary = new Dictionary<TKey, TValue>();
        }

        public ObservableDictionary(int capacity)
        {
            innerDictionary = new Dictionary<TKey, TValue>(capacity);
        }

        public ObservableDictionary(IEqualityComparer<TKey> comparer)
        {
            innerDictionary = new Dictionary<TKey, TValue>(comparer);
        }

        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            innerDictionary = new Dictionary<TKey, TValue>(dictionary);
        }

        public ObservableDictionary(int capacity, IEqualityComparer<TKey> comparer)
        {
            innerDictionary = new Dictionary<TKey, TValue>(capacity, comparer);
        }

        /// <summary>
        /// When true, the getter returns default(TValue) for a missing key instead of letting the
        /// inner dictionary throw. It has no effect on TryGetValue or on any other member.
        /// </summary>
        public bool SafeMode { get; set; }

        #region INotifyDictionaryChanged Members

        public event NotifyDictionaryChangedEventHandler DictionaryChanged;

        /// <summary>
        /// Protected and virtual, so a subclass can intercept every notification; with no
        /// subscribers, nothing is raised.
        /// </summary>
        protected virtual void OnDictionaryChanged(NotifyDictionaryChangedEventArgs e)
        {
            if (DictionaryChanged != null)
                DictionaryChanged(this, e);
        }

        #endregion

        #region IDictionary members

        public void Add(TKey key, TValue value)
        {
            // The inner Add runs first, so a duplicate or null key throws before any event is
            // raised.
            innerDictionary.Add(key, value);
            OnDictionaryChanged(new NotifyDictionaryChangedEventArgs(
                NotifyDictionaryChangedAction.Add,
                new DictionaryEntry(key, value)));

        }

        public bool ContainsKey(TKey key)
        {
            return innerDictionary.ContainsKey(key);
        }

        public ICollection<TKey> Keys
        {
            get { return innerDictionary.Keys; }
        }

        public bool Remove(TKey key)
        {
            //Create a Nullable DictionaryEntry
            DictionaryEntry? item = null;
            // The old value has to be captured before removal because it is gone afterwards. For a
            // missing key, item stays null and no event is raised.
            if (innerDictionary.ContainsKey(key))
                item = new DictionaryEntry(key, innerDictionary[key]);
            bool removedItem = innerDictionary.Remove(key);
            if (removedItem)
                OnDictionaryChanged(new NotifyDictionaryChangedEventArgs(
                    NotifyDictionaryChangedAction.Remove, null, item));
            return removedItem;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return innerDictionary.TryGetValue(key, out value);
        }

        public ICollection<TValue> Values
        {
            get { return innerDictionary.Values; }
        }

        public TValue this[TKey key]
        {
            get
            {
                // For example, with SafeMode on and int values, a missing key reads as 0; with it
                // off, the inner indexer throws.
                if (SafeMode && !ContainsKey(key))
                    return default(TValue);
                return innerDictionary[key];
            }
            set
            {
                // A new key reports an Add; an existing key reports a Replace carrying the new and
                // the old entry.
                TValue oldValue;
                bool replaced = innerDictionary.TryGetValue(key, out oldValue);
                innerDictionary[key] = value;
                if (replaced)
                    OnDictionaryChanged(new NotifyDictionaryChangedEventArgs(
                        NotifyDictionaryChangedAction.Replace,
                        new DictionaryEntry(key, value), new DictionaryEntry(key, oldValue)));
                else
                    OnDictionaryChanged(new NotifyDictionaryChangedEventArgs(
                        NotifyDictionaryChangedAction.Add,
                        new DictionaryEntry(key, value)));
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            innerDictionary.Add(item.Key, item.Value);
            OnDictionaryChanged(new NotifyDictionaryChangedEventArgs(
                NotifyDictionaryChangedAction.Add,
                new DictionaryEntry(item.Key, item.Value)));
        }

        /// <summary>
        /// Reset is raised even when the dictionary was already empty and carries no removed
        /// entries, so listeners have to re-read the whole contents.
        /// </summary>
        public void Clear()
        {
            innerDictionary.Clear();
            OnDictionaryChanged(new NotifyDictionaryChangedEventArgs(
                NotifyDictionaryChangedAction.Reset));
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // Matches both the key and the value, comparing the value with the default equality
            // comparer for TValue.
            return ((ICollection<KeyValuePair<TKey, TValue>>)innerDictionary).Contains(item);
        }

        public void CopyTo(
                KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)innerDictionary).CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return innerDictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<TKey, TValue>>)innerDictionary).IsReadOnly; }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when the key is present with an equal value. A key holding a
            // different value is left in place and no event fires.
            bool removedItem = ((ICollection<KeyValuePair<TKey, TValue>>)innerDictionary).Remove(item);
            if (removedItem)
                OnDictionaryChanged(new NotifyDictionaryChangedEventArgs(
                    NotifyDictionaryChangedAction.Remove, null, new DictionaryEntry(item.Key, item.Value)));
            return removedItem;
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Enumerates the inner dictionary directly, so changing the dictionary during enumeration
        /// throws, just as it does for a plain Dictionary.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return innerDictionary.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return innerDictionary.GetEnumerator();
        }

        #endregion

        #region IDictionary Members

        void IDictionary.Add(object key, object value)
        {
            // The casts throw InvalidCastException for arguments of the wrong type, before
            // anything is added or any event is raised.
            Add((TKey)key, (TValue)value);
        }

        void IDictionary.Clear()
        {
            Clear();
        }

        bool IDictionary.Contains(object key)
        {
            // The non-generic Contains tests keys only, unlike the generic Contains, which tests
            // key and value pairs.
            return ContainsKey((TKey)key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return ((IDictionary)innerDictionary).GetEnumerator();
        }

        bool IDictionary.IsFixedSize
        {
            get { return ((IDictionary)innerDictionary).IsFixedSize; }
        }

        bool IDictionary.IsReadOnly
        {
            get { return IsReadOnly; }
        }

        ICollection IDictionary.Keys
        {
            get { return ((IDictionary)innerDictionary).Keys; }
        }

        void IDictionary.Remove(object key)
        {
            // The bool result is discarded, so removing a missing key through this interface does
            // nothing and reports nothing.
            Remove((TKey)key);
        }

        ICollection IDictionary.Values
        {
            get { return ((IDictionary)innerDictionary).Values; }
        }

        object IDictionary.this[object key]
        {
            // Goes through the generic getter, so SafeMode applies here too.
            get { return this[(TKey)key]; }
            set
            {
                this[(TKey)key] = (TValue)value;
            }
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)innerDictionary).CopyTo(array, index);
        }

        int ICollection.Count
        {
            get { return Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)innerDictionary).IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)innerDictionary).SyncRoot; }
        }

        #endregion
    }
}
