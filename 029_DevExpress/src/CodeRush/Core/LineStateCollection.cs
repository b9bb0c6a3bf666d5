/*
 * Keeps a growable list of LineState objects that are reset and reused instead of being rebuilt.
 * Alloc first zeroes the States of every existing entry, then appends fresh entries when the list
 * is too short, so callers can index up to the requested count. Out-of-range index lookups return
 * null instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core {
    internal class LineStateCollection : ICollection {
        private List<LineState> _List;
        public LineStateCollection() {
            this._List = new List<LineState>();
        }
        /// <summary>
        /// Null and entries already present (by Contains equality) are ignored, so the same object
        /// is never listed twice.
        /// </summary>
        public void Add(LineState state) {
            if (state == null || _List.Contains(state))
                return;
            _List.Add(state);
        }

        public void Populate(int count) {
            if (count <= 0)
                return;
            for (int i = 0; i < count; i++)
                _List.Add(new LineState());
        }

        public void Remove(LineState state) {
            if (state == null || !_List.Contains(state))
                return;
            _List.Remove(state);
        }
        public void Clear() {
            _List.Clear();
        }
        /// <summary>
        /// Entries stay in place and Count is unchanged; only their States are set back to 0.
        /// </summary>
        public void CleanLineStates() {
            int count = Count;
            for (int i = 0; i < count; i++) {
                LineState lineState = this[i];
                if (lineState != null)
                    lineState.States = 0;
            }
        }

        /// <summary>
        /// Example: with 10 entries and count 20, Populate adds 20 - 10 + 256 = 266, leaving 276,
        /// so slightly larger later requests need no growth; the list never shrinks here.
        /// </summary>
        public void Alloc(int count) {
            CleanLineStates();
            int currentSize = Count;
            if (currentSize < count)
                Populate(count - currentSize + 256);
        }
        #region ICollection Members

        public void CopyTo(Array array, int index) {
        }
        public IEnumerator GetEnumerator() {
            return _List.GetEnumerator();
        }
        bool ICollection.IsSynchronized {
            get { return false; }
        }
        object ICollection.SyncRoot {
            get { return null; }
        }

        #endregion
        /// <summary>
        /// Any index below 0 or at or above Count yields null.
        /// </summary>
        public LineState this[int index] {
            get {
                if (index < 0 || index > (Count - 1))
                    return null;
                return _List[index];
            }
        }
        public int Count {
            get {
                return _List.Count;
            }
        }
    }
}
