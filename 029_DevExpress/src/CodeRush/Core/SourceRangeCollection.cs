/*
 * A growable array of SourceRange values tied to a text document, offering list operations and
 * edit-tracking operations that shift stored ranges when text is inserted or deleted. Storage
 * doubles when it fills, in the manner of a typical list. Sort uses the collection itself as
 * comparer (ascending by top, then bottom), and SortReverse uses ReverseSourceRangeSorter for the
 * opposite order. The shifting and overlay methods walk the array from the end, so a RemoveAt
 * inside the loop doesn't skip entries still to visit. The enumerator reads through the indexer
 * and so sees changes made during enumeration.
 */
namespace DevExpress.CodeRush.Core {
    using System;
    using System.Collections;
    using DevExpress.CodeRush.StructuralParser;

    public class SourceRangeCollection : ICollection, IEnumerable, IComparer {
        private const int DEFAULT_CAPACITY = 16;
        private TextDocument _TextDocument;
        private SourceRange[] _SourceRanges;
        private int _Size;

        public SourceRangeCollection() : this(null) { }
        public SourceRangeCollection(TextDocument textDocument) {
            _TextDocument = textDocument;
            _SourceRanges = new SourceRange[DEFAULT_CAPACITY];
        }

        /// <summary>
        /// Grows to double the current length, or to the requested size if that is larger; for
        /// example, a full array of 16 grows to 32.
        /// </summary>
        private void EnsureCapacity(int value) {
            if (_SourceRanges.Length >= value) return;
            int target = _SourceRanges.Length * 2;
            if (target < value) target = value;
            Capacity = target;
        }

        /// <summary>
        /// Returns the index the range was stored at, which is the count before the add.
        /// </summary>
        public int Add(SourceRange range) {
            if (_Size == _SourceRanges.Length) EnsureCapacity(_Size + 1);
            _SourceRanges[_Size] = range;
            return _Size++;
        }

        public void AddRange(ICollection ranges) {
            foreach (SourceRange range in ranges)
                this.Add(range);
        }

        public void Clear() {
            Array.Clear(_SourceRanges, 0, _Size);
            _Size = 0;
        }

        /// <summary>
        /// Tests containment, not equality: it is true when any stored range encloses the given
        /// one. IndexOf is the exact-match search.
        /// </summary>
        public bool Contains(SourceRange range) {
            for (int i = 0; i < _Size; i++) {
                if (_SourceRanges[i].Contains(range))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first Count entries are copied; spare capacity is not.
        /// </summary>
        public void CopyTo(SourceRange[] array, int startIndex) {
            if (array != null && array.Rank != 1)
                throw new ArgumentException("Multi-dimensional arrays are not supported.", "array");
            Array.Copy(_SourceRanges, 0, array, startIndex, _Size);
        }

        public int IndexOf(SourceRange range) {
            for (int i = 0; i < _Size; i++) {
                if (_SourceRanges[i].Equals(range))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// An index equal to Count appends. Otherwise the entries from index onward move up one
        /// slot first.
        /// </summary>
        public void Insert(int index, SourceRange range) {
            if (index < 0 || index > _Size) 
                throw new ArgumentOutOfRangeException("index", index, "Index out of range."); 
            if (_Size == _SourceRanges.Length) EnsureCapacity(_Size + 1);
            if (index < _Size) 
                Array.Copy(_SourceRanges, index, _SourceRanges, index + 1, _Size - index);
            _SourceRanges[index] = range;
            _Size++;
        }

        public void Remove(SourceRange range) {
            int index = IndexOf(range);
            if (index >= 0)
                RemoveAt(index);
        }

        /// <summary>
        /// After the shift, the freed last slot is reset to SourceRange.Empty.
        /// </summary>
        public void RemoveAt(int index) {
            if (index < 0 || index >= _Size) 
                throw new ArgumentOutOfRangeException("index", index, "Index out of range."); 
            _Size--;
            if (index < _Size) 
                Array.Copy(_SourceRanges, index + 1, _SourceRanges, index, _Size - index);
            _SourceRanges[_Size] = SourceRange.Empty;
        }

        public void Sort() {
            Array.Sort(_SourceRanges, 0, _Size, this);
        }

        public void SortReverse() {
            Array.Sort(_SourceRanges, 0, _Size, new ReverseSourceRangeSorter());
        }

        /// <summary>
        /// First every stored range for which range.StartsAfter is false is adjusted by
        /// AdjustForInsertion. Then the new range is merged into the first stored range that it
        /// touches end to start or start to end. It is dropped if a stored range already contains
        /// it, and appended only when neither case applies.
        /// </summary>
        public void InsertAndShift(SourceRange range) {
            for (int i = _Size-1; i >=0; i--) {
                SourceRange thisRange = _SourceRanges[i];
                if (!range.StartsAfter(thisRange)) {
                    thisRange.AdjustForInsertion(range);
                    _SourceRanges[i] = thisRange;
                }
            }
            for (int i = 0; i < this.Count; i++) {
                SourceRange thisRange = _SourceRanges[i];
                // For example, a stored range ending at position P and a new range starting at P
                // become one range from the stored top to the new bottom.
                if (range.Top == thisRange.Bottom) {
                    _SourceRanges[i] = new SourceRange(thisRange.Top, range.Bottom);
                    return;
                }
                if (range.Bottom == thisRange.Top) {
                    _SourceRanges[i] = new SourceRange(range.Top, thisRange.Bottom);
                    return;
                }
                if (thisRange.Contains(range))
                    return; // Don't add if already inside an existing range.
            }
            this.Add(range);
        }

        /// <summary>
        /// Of the stored ranges for which range.StartsAfter is false, those the deleted range
        /// contains are removed and the rest are adjusted by AdjustForDeletion. Ranges for which it
        /// is true stay untouched.
        /// </summary>
        public void DeleteAndShift(SourceRange range) {
            for (int i = _Size-1; i >= 0; i--) {
                SourceRange thisRange = _SourceRanges[i];
                if (!range.StartsAfter(thisRange)) {
                    if( range.Contains(thisRange) ) {
                        this.RemoveAt(i);
                    }
                    else {
                        thisRange.AdjustForDeletion(range);
                        _SourceRanges[i] = thisRange;
                    }
                }
            }
        }

        /// <summary>
        /// Each stored range that the new range contains is removed. Each one it intersects is
        /// merged into it by union and then removed. Because range grows with each union, a range
        /// visited later can be absorbed only because it meets an earlier union. The merged result
        /// is appended at the end, so the order is not kept sorted.
        /// </summary>
        public void Overlay(SourceRange range) {
            for (int i = _Size-1; i >= 0; i--) {
                SourceRange thisRange = _SourceRanges[i];
                if (!range.StartsAfter(thisRange)) {
                    if( range.Contains(thisRange) )
                        this.RemoveAt(i);
                    else if (range.IntersectsWith(thisRange)) {
                        range = SourceRange.Union(range,thisRange);
                        this.RemoveAt(i);
                    } 
                }
            }
            this.Add(range);
        }

        public bool Intersects(SourceRange range) {
            for (int i = 0; i < _Size; i++) {
                if (_SourceRanges[i].IntersectsWith(range))
                    return true;
            }
            return false;
        }

        public SourceRange[] ToArray() {
            SourceRange[] array = new SourceRange[this.Count];
            this.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Setting a value below Count throws. Zero or a negative value resets to the default 16
        /// slots, and any other new size copies the live entries into a fresh array.
        /// </summary>
        public int Capacity {
            get {
                return _SourceRanges.Length;
            }
            set {
                if (value != _SourceRanges.Length) {
                    if (value < _Size) 
                        throw new ArgumentOutOfRangeException("value", value, "Capacity can not be set to a value smaller than its Count."); 
                    if (value > 0) {
                        SourceRange[] newRanges = new SourceRange[value];
                        if (_Size > 0) 
                            Array.Copy(_SourceRanges, 0, newRanges, 0, _Size);
                        _SourceRanges = newRanges;
                    }
                    else
                       _SourceRanges = new SourceRange[DEFAULT_CAPACITY];
                }
            }
        }

        /// <summary>
        /// First and Last return SourceRange.Empty on an empty collection instead of throwing as
        /// the indexer does.
        /// </summary>
        public SourceRange First {
            get {
                if (_Size == 0)
                    return SourceRange.Empty;
                return _SourceRanges[0];
            }
        }

        public SourceRange Last {
            get {
                if (_Size == 0)
                    return SourceRange.Empty;
                return _SourceRanges[_Size-1];
            }
        }

        public TextDocument TextDocument {
            get {
                return _TextDocument;
            }
        }

        public SourceRange this[int index] {
            get {
                if (index < 0 || index >= _Size) 
                    throw new ArgumentOutOfRangeException("index", index, "Index out of range."); 
                return _SourceRanges[index];
            }
            set {
                if (index < 0 || index >= _Size) 
                    throw new ArgumentOutOfRangeException("index", index, "Index out of range."); 
                _SourceRanges[index] = value;
            }
        }

        /// <summary>
        /// Ascending by Top, then by Bottom; this is the order Sort uses.
        /// </summary>
        public int Compare(object x, object y) {
            SourceRange range1 = (SourceRange)x;
            SourceRange range2 = (SourceRange)y;
            if (range1.Top > range2.Top)
                return 1;
            if (range1.Top < range2.Top)
                return -1;
            if (range1.Bottom > range2.Bottom)
                return 1;
            if (range1.Bottom < range2.Bottom)
                return -1;
            return 0;
        }

        public int Count {
            get {
                return _Size;
            }
        }

        bool ICollection.IsSynchronized {
            get {
                return false;
            }
        }

        object ICollection.SyncRoot {
            get {
                return this;
            }
        }

        /// <summary>
        /// Only a SourceRange[] is accepted; any other array type fails the cast.
        /// </summary>
        void ICollection.CopyTo(Array array, int index) {
            CopyTo((SourceRange[])array, index);
        }

        public IEnumerator GetEnumerator() {
            return new SourceRangeEnumerator(this);
        }

        private class SourceRangeEnumerator : IEnumerator {
            private SourceRangeCollection _Collection;
            private int _Index;
            public SourceRangeEnumerator(SourceRangeCollection collection) {
                _Collection = collection;
                _Index = -1;
            }
            /// <summary>
            /// At the end, the index is parked at Count, so Current can tell a finished enumeration
            /// from one that has not started.
            /// </summary>
            public bool MoveNext() {
                if (_Index < _Collection.Count-1) {
                    _Index++;
                    return true;
                }
                _Index = _Collection.Count;
                return false;
            }

            public void Reset() {
                _Index = -1;
            }

            public object Current {
                get {
                    if (_Index < 0)
                        throw new InvalidOperationException("Enumeration has not started.");
                    if (_Index == _Collection.Count)
                        throw new InvalidOperationException("Enumeration is finished.");
                    return _Collection[_Index];
                }
            }
        }

    }
}
