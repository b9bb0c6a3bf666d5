/*
 * Holds the fragments of code that form one duplicate cluster. Callers add and remove items and
 * can sort them by file path, ignoring case, or by path and then by source range. The static sort
 * methods apply the same ordering to any list. LineCountComplexity is worked out from the items'
 * line counts the first time it is read. Index and HasConsolidationsAvailable are plain values set
 * by callers and never read here.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeCluster
    {
        /// <summary>
        /// Stored for callers; nothing in this class reads or changes it.
        /// </summary>
        int _Index;

        private int _LineCountComplexity;
        /// <summary>
        /// Starts false, so the first read of LineCountComplexity runs the calculation; nothing
        /// here sets it back to false.
        /// </summary>
        private bool _LineCountComplexityIsValid;

        List<DuplicateCodeItem> _Duplicates;
        bool _HasConsolidationsAvailable;

        public DuplicateCodeCluster()
        {
            _Duplicates = new List<DuplicateCodeItem>();
        }

        /// <summary>
        /// Computes the lines that consolidation could save, since one copy must remain. For 3
        /// fragments of 10 lines each: 30 * 2 / 3 = 20, using integer division.
        /// </summary>
        void CalcLineCountComplexity()
        { 
            // Each item's Range.LineCount is cast to int before it is added, so the total is a
            // whole number of lines.
            int codeLines = 0;
            foreach (DuplicateCodeItem item in _Duplicates)
                codeLines += (int)item.Range.LineCount;

            /// Compare. = (u – 1) / u, где u – это количество фрагментов в кластере
            if (DuplicatesCount > 0)
                codeLines = codeLines * (DuplicatesCount - 1) / DuplicatesCount;

            _LineCountComplexity = codeLines;
            _LineCountComplexityIsValid = true;
        }

        /// <summary>
        /// The cached complexity is not invalidated here or in the removal methods. Once it is
        /// read, it stays fixed.
        /// </summary>
        public void AddDuplicate(DuplicateCodeItem item)
        { 
            _Duplicates.Add(item);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0 to DuplicatesCount - 1, as
        /// List.RemoveAt does.
        /// </summary>
        public void RemoveAt(int i)
        {
            _Duplicates.RemoveAt(i);
        }

        public DuplicateCodeItem GetDuplicateItem(int index)
        {
            return _Duplicates[index];
        }
        
        /// <summary>
        /// A null item returns false without searching; otherwise the first item equal to it is
        /// removed.
        /// </summary>
        public bool Remove(DuplicateCodeItem item)
        {
            if (item == null)
                return false;

            return _Duplicates.Remove(item);
        }

        /// <summary>
        /// List.Sort is not stable, so items whose paths differ only in case may change their order
        /// relative to each other.
        /// </summary>
        public void SortByFile()
        {
            SortByFile(_Duplicates);
        }

        public void SortByFileAndRange()
        {
            SortByFileAndRange(_Duplicates);
        }

        /// <summary>
        /// Static so callers can sort their own item lists by the same rule as the cluster.
        /// </summary>
        public static void SortByFile(List<DuplicateCodeItem> items)
        {
            if (items == null)
                return;

            // A null item compares as an empty path and sorts first. The comparison ignores case.
            Comparison<DuplicateCodeItem> comparison = (first, second) =>
                                                           {
                                                               string leftFilePath = first == null
                                                                                         ? string.Empty
                                                                                         : first.FilePath;
                                                               string rightFilePath = second == null
                                                                                          ? string.Empty
                                                                                          : second.FilePath;

                                                               return string.Compare(leftFilePath, rightFilePath, true);
                                                           };

            items.Sort(comparison);
        }

        public static void SortByFileAndRange(List<DuplicateCodeItem> items)
        {
            if (items == null)
                return;

            Comparison<DuplicateCodeItem> comparison = (first, second) =>
                                                           {
                                                               string leftFilePath = first == null
                                                                                         ? string.Empty
                                                                                         : first.FilePath;
                                                               string rightFilePath = second == null
                                                                                          ? string.Empty
                                                                                          : second.FilePath;

                                                               // Paths are compared without case first; only items
                                                               // with equal paths go on to have their ranges
                                                               // compared.
                                                               int result = string.Compare(leftFilePath, rightFilePath, true);
                                                               if (result != 0)
                                                                   return result;

                                                               // This dereferences both items, so two null items,
                                                               // or a null item beside an item with an empty path,
                                                               // throw here.
                                                               SourceRange leftRange = first.Range;
                                                               SourceRange rightRange = second.Range;

                                                               // Items are ordered by range start, and ties on the
                                                               // start are broken by the range end.
                                                               result = leftRange.Start.CompareTo(rightRange.Start);
                                                               if (result != 0)
                                                                   return result;

                                                               return leftRange.End.CompareTo(rightRange.End);
                                                           };

            items.Sort(comparison);
        }

        #region Properties

        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        /// <summary>
        /// Returns the internal list itself, so adding or removing items while it is being
        /// enumerated makes the enumeration throw.
        /// </summary>
        public IEnumerable<DuplicateCodeItem> Duplicates
        {
            get { return _Duplicates; }
        }

        public int DuplicatesCount
        {
            get 
            { 
                return _Duplicates.Count; 
            }
        }

        /// <summary>
        /// Computed once, on first read, from whatever items the cluster holds at that moment.
        /// </summary>
        public int LineCountComplexity
        {
            get 
            { 
                if (!_LineCountComplexityIsValid)
                    CalcLineCountComplexity();

                return _LineCountComplexity; 
            }
        }

        /// <summary>
        /// Set by callers; this class only stores the flag.
        /// </summary>
        public bool HasConsolidationsAvailable
        {
            get 
            { 
                return _HasConsolidationsAvailable; 
            }
            set 
            { 
                _HasConsolidationsAvailable = value;
            }
        }

        #endregion
    }
}
