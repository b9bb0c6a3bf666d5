/*
 * Groups FileChange edits, builds them from a file and a set of ranges, and passes the whole set
 * to FileChangeExecutor when Apply is called. Sort and Clone let callers reorder or copy the set
 * before applying, and GetRanges reads the ranges back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement
{
    public class FileChangeCollection : CollectionBase
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Apply()
        {
            FileChangeExecutor.ApplyChanges(this);
        }
        public int Add(FileChange fileChange)
        {
            return this.List.Add(fileChange);
        }
        public void AddRange(FileChangeCollection changes)
        {
            this.InnerList.AddRange(changes);
        }
        public int IndexOf(FileChange fileChange)
        {
            return this.List.IndexOf(fileChange);
        }
        public void Insert(int index, FileChange fileChange)
        {
            this.List.Insert(index, fileChange);
        }
        public void Remove(FileChange fileChange)
        {
            this.List.Remove(fileChange);
        }
        public bool Contains(FileChange fileChange)
        {
            return this.List.Contains(fileChange);
        }
        public SourceRange[] GetRanges()
        {
            ArrayList ranges = new ArrayList();
            foreach (FileChange fileChange in this)
                ranges.Add(fileChange.Range);
            // Ranges follow the collection's current order, so sorting first changes the result;
            // an empty collection yields an empty array.
            return (SourceRange[])ranges.ToArray(typeof(SourceRange));
        }
        public FileChangeCollection Clone()
        {
            // The copy has its own list, so adding or removing items in it leaves this collection
            // unchanged.
            FileChangeCollection result = new FileChangeCollection();
            result.AddRange(this);
            return result;
        }
        public void Sort(IComparer comparer)
        {
            this.InnerList.Sort(comparer);
        }
        public static FileChangeCollection CreateInstance(SourceFile fileNode, SourceRange[] ranges, string text)
        {
            FileChangeCollection result = new FileChangeCollection();
            // Null input gives an empty collection, not null; for example, three ranges with text
            // t give three changes, each holding the file's Name, one range and t.
            if ((object)fileNode == null || ranges == null)
                return result;
            foreach (SourceRange each in ranges)
            {
                FileChange fileChange = new FileChange(fileNode.Name, each, text);
                result.Add(fileChange);
            }
            return result;
        }
        /// <summary>
        /// Builds a new array on every read.
        /// </summary>
        public SourceRange[] Ranges { get { return GetRanges(); } }
        public FileChange this[int index]
        {
            get { return (FileChange)this.List[index]; }
            set { this.List[index] = value; }
        }
    }
}
