/*
 * Stores a selection of items from another list as their integer positions, so the selection can
 * be serialized as a short comma-separated string while the items themselves are kept elsewhere.
 * ReferencedList is excluded from XML and must be set again after reading, before Dereferenced or
 * AddAll is used. Dereferenced is an item-typed view that turns each operation into an index
 * operation on this list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace IxdaLix.General
{
    public class ReferenceList<T> : List<int>, IXmlSerializable where T : class
    {
        IList<T> referencedList;
        DereferencedList dereferenced;

        public ReferenceList()
        {
            dereferenced = new DereferencedList(this);
        }

        public ReferenceList(IList<T> referencedList)
        {
            this.referencedList = referencedList;
            dereferenced = new DereferencedList(this);
        }

        [XmlIgnore]
        public IList<T> ReferencedList
        {
            get { return referencedList; }
            set { referencedList = value; }
        }

        [XmlIgnore]
        public IList<T> Dereferenced
        {
            get { return dereferenced; }
        }

        /// <summary>
        /// Selects every item, appending 0 through Count-1 of the referenced list after any indexes
        /// already present.
        /// </summary>
        public void AddAll()
        {
            AddRange(Enumerable.Range(0, ReferencedList.Count));
        }

        /// <summary>
        /// Serialized form: [2, 0, 5] becomes "2,0,5" and an empty list becomes "". Setting the
        /// property replaces all current indexes.
        /// </summary>
        private string ListString
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (int index in this)
                {
                    builder.AppendFormat("{0},", index);
                }
                if (Count > 0)
                {
                    builder.Remove(builder.Length - 1, 1);
                }
                return builder.ToString();
            }
            set
            {
                Clear();
                // An empty string must be skipped, because splitting it would yield one empty part
                // that Convert.ToInt32 cannot parse.
                if (value != string.Empty)
                {
                    string[] numbers = value.Split(new char[] { ',' });
                    foreach (string number in numbers)
                    {
                        Add(Convert.ToInt32(number));
                    }
                }
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // The whole element text is read as the index string, so each index is read back as
            // the number that was written.
            ListString = reader.ReadElementString();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteValue(ListString);
        }

        /// <summary>
        /// Has no storage of its own: every item is located through the referenced list's IndexOf,
        /// which finds the first equal item. An item not found there maps to -1.
        /// </summary>
        private class DereferencedList : IList<T>
        {
            private ReferenceList<T> referenceList;

            public DereferencedList(ReferenceList<T> referenceList)
            {
                this.referenceList = referenceList;
            }

            #region ICollection<T> Members

            public void Add(T item)
            {
                referenceList.Add(referenceList.referencedList.IndexOf(item));
            }

            public void Clear()
            {
                referenceList.Clear();
            }

            public bool Contains(T item)
            {
                return referenceList.Contains(referenceList.referencedList.IndexOf(item));
            }

            /// <summary>
            /// Writes Count items starting at arrayIndex. Array bounds are checked only by the
            /// array itself.
            /// </summary>
            public void CopyTo(T[] array, int arrayIndex)
            {
                for (int index = 0; index < referenceList.Count; index++)
                {
                    array[arrayIndex] = this[index];
                    arrayIndex++;
                }
            }

            public int Count
            {
                get { return referenceList.Count; }
            }

            public bool IsReadOnly
            {
                get { return ((IList<int>)referenceList).IsReadOnly; }
            }

            /// <summary>
            /// Removes the first stored occurrence of the item's index. It returns false when that
            /// index is not stored.
            /// </summary>
            public bool Remove(T item)
            {
                return referenceList.Remove(referenceList.referencedList.IndexOf(item));
            }
            #endregion

            #region IEnumerable<T> Members
            public IEnumerator<T> GetEnumerator()
            {
                return new ReferenceListEnumerator(referenceList);
            }

            /// <summary>
            /// Reads through the live Dereferenced indexer at each step, so changes made during
            /// enumeration show up instead of being detected.
            /// </summary>
            private class ReferenceListEnumerator : IEnumerator<T>
            {
                private ReferenceList<T> referenceList;
                private int currentIndex = -1;

                public ReferenceListEnumerator(ReferenceList<T> referenceList)
                {
                    this.referenceList = referenceList;
                }

                #region IEnumerator<T> Members

                public T Current
                {
                    // Reading Current before MoveNext uses index -1, which the underlying List
                    // rejects.
                    get { return referenceList.Dereferenced[currentIndex]; }
                }

                #endregion

                #region IDisposable Members

                public void Dispose()
                {
                }

                #endregion

                #region IEnumerator Members

                object System.Collections.IEnumerator.Current
                {
                    get { return Current; }
                }

                public bool MoveNext()
                {
                    currentIndex++;
                    return currentIndex < referenceList.Count;
                }

                public void Reset()
                {
                    currentIndex = -1;
                }

                #endregion
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return new ReferenceListEnumerator(referenceList);
            }
            #endregion

            #region IList<T> Members

            /// <summary>
            /// This returns the position within the selection, not within the referenced list. For
            /// example, with indexes [4, 1], the item at referenced position 1 gives 1.
            /// </summary>
            public int IndexOf(T item)
            {
                return referenceList.IndexOf(referenceList.referencedList.IndexOf(item));
            }

            public void Insert(int index, T item)
            {
                referenceList.Insert(index, referenceList.referencedList.IndexOf(item));
            }

            public void RemoveAt(int index)
            {
                referenceList.RemoveAt(index);
            }

            public T this[int index]
            {
                get
                {
                    // Two lookups: the stored index at this position, then the item at that index
                    // in the referenced list.
                    return referenceList.referencedList[referenceList[index]];
                }
                set
                {
                    referenceList[index] = referenceList.referencedList.IndexOf(value);
                }
            }

            #endregion
        }
    }
}
