/*
 * Typed list of CodeRange items built on CollectionBase. It adds lookups by item, by SourceRange
 * and by name, and sorts through any IComparer, such as the shared SortByPosition comparer. Each
 * lookup scans every item with ==, so its cost grows with Count.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Extractions
{
    /// <summary>
    /// Collection class that holds items
    /// of the CodeRange class (or its descendents).
    /// </summary>
    public class CodeRangeCollection : CollectionBase 
    {
        public int Add(CodeRange aCodeRange)
        {
            return List.Add(aCodeRange);
        }

        /// <summary>
        /// Returns the index of the last item appended, or -1 when the source is empty. For
        /// example, adding three items to an empty list returns 2.
        /// </summary>
        public int AddRange(CodeRangeCollection collection)
        {
            int result = -1;
            for (int i = 0; i < collection.Count; i++)
                result = Add(collection[i]);
            return result;
        }

        public int IndexOf(CodeRange aCodeRange)
        {
            for (int i = 0; i < List.Count; i++)
                if (this[i] == aCodeRange)
                    return i;

            return -1;
        }

        public void Insert(int index, CodeRange codeRange)
        {
            List.Insert(index, codeRange);
        }

        public void Remove(CodeRange codeRange)
        {
            List.Remove(codeRange);
        }

		/// <summary>
		/// Returns the stored item equal by == to the argument, or null if there is none. Contains
		/// depends on this null result.
		/// </summary>
		public CodeRange Find(CodeRange codeRange)
		{
			foreach(CodeRange aCodeRange in this)
				if (aCodeRange == codeRange)
					return aCodeRange;

			return null;
		}

        public CodeRange Find(SourceRange range)
        {
            foreach (CodeRange aCodeRange in this)
                if (aCodeRange.Range == range)
                    return aCodeRange;
            return null;
        }

        public CodeRangeCollection FindRange(string name)
        {
            CodeRangeCollection results = new CodeRangeCollection();
            foreach (CodeRange aCodeRange in this)
                if (aCodeRange.Name == name)
                    results.Add(aCodeRange);

            return results;
        }

        public CodeRange FindFirst(string name)
		{
			foreach(CodeRange aCodeRange in this)
				if (aCodeRange.Name == name)
					return aCodeRange;

			return null;
		}


		/// <summary>
		/// Scans from the end, so with items named "X" at indices 1 and 4 it returns the one at
		/// index 4.
		/// </summary>
		public CodeRange FindLast(string name)
		{
			for(int i=Count-1; i>=0; i--)
			{
				CodeRange aCodeRange = this[i];
				if (aCodeRange.Name == name)
					return aCodeRange;
			}
			return null;
		}

        public void Sort(IComparer comparer) 
        { 
            // Sorts in place, so indices returned earlier by Add or IndexOf may no longer match.
            InnerList.Sort(comparer); 
        }

        public bool Contains(CodeRange codeRange)
        {
            return Find(codeRange) != null;
        }

        /// <summary>
        /// Clears the target first, then adds these same item objects to it in order.
        /// </summary>
        public void CopyTo(CodeRangeCollection collection)
        {
            collection.Clear();
            for (int i = 0; i < Count; i++)
                collection.Add(this[i]);
        }

        /// <summary>
        /// Read-only indexer; an index outside 0..Count-1 throws.
        /// </summary>
        public CodeRange this[int index]
        {
            get { return (CodeRange)InnerList[index]; }
        }

        public static CodeRangeComparer SortByPosition = new CodeRangeComparer();
    }
}
