/*
 * FileChange describes one text edit: a file path, the range to replace and the new text.
 * FileChangeExecutor groups such changes by file, optionally inside one multi-file undo action.
 * For each file it applies the changes to the file's text buffer, in the order set by
 * ReverseFileChangeSorter, through a FileChangeProcessor. After each edit it widens any later
 * change whose range encloses the one just applied. The result ranges are collected in the order
 * of the caller's collection, adjusted through DocumentHistory, passed to the processor's
 * AfterTextBufferChanged and returned; some overloads also format or link them. BindedRange ties a
 * range to buffer edit points so it follows later edits.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement
{
    public class FileChange
    {
        private string _Path;
        private SourceRange _Range;
        private string _Text;
        private int _Order;
        private object _Data;

        /// <summary>
        /// Empty path, empty range and empty text.
        /// </summary>
        public FileChange() :
            this(string.Empty, SourceRange.Empty, string.Empty)
        {
        }
        /// <summary>
        /// Insertion form: the range starts and ends at the point, so no existing text is covered.
        /// </summary>
        public FileChange(string path, SourcePoint point, string text) :
            this(path, new SourceRange(point, point), text)
        {
        }
        public FileChange(string path, SourceRange range, string text)
        {
            _Path = path;
            _Range = range;
            _Text = text;
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use File instead.")]
        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
        /// <summary>
        /// Reads and writes the same field as the obsolete Path.
        /// </summary>
        public string File
        {
            get { return _Path; }
            set { _Path = value; }
        }
        public SourceRange Range
        {
            get { return _Range; }
            set { _Range = value; }
        }
        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }
        /// <summary>
        /// The executor stamps this with the change's position before sorting.
        /// </summary>
        public int Order
        {
            get { return _Order; }
            set { _Order = value; }
        }
        public object Data
        {
            get { return _Data; }
            set { _Data = value; }
        }
    }
    internal sealed class FileChangeExecutor
    {
        #region ChangeTextBuffer methods
        private static DevExpress.ZenmeRix.TextBuffers.ITextBuffer GetTextBuffer(string path)
        {
            DevExpress.ZenmeRix.TextBuffers.ITextBuffer textBuffer = CodeRush.TextBuffers[path];
            if (textBuffer != null)
                return textBuffer;
            else return CodeRush.TextBuffers.Open(path);
        }
        /// <summary>
        /// Null when there is no processor or buffer. The file node is the solution's, or, for a
        /// file open outside it, its document's (null when neither has it).
        /// </summary>
        private static FileSourceRange ChangeTextBuffer(string path, FileChange change, FileChangeProcessor processor)
        {
            if (processor == null)
                return null;
            DevExpress.ZenmeRix.TextBuffers.ITextBuffer textBuffer = GetTextBuffer(path);
            if (textBuffer == null)
                return null;
            // The buffer is found by the group's path, but the file node by the change's own File.
            SourceFile fileNode = GetFileNode(change.File);
            return processor.ChangeTextBuffer(textBuffer, fileNode, change);
        }
        private static SourceFile GetFileNode(string path)
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            SourceFile file = solution == null ? null : solution.FindSourceFile(path);
            TextDocument document = file == null ? CodeRush.Documents.GetTextDocument(path) : null;
            return document != null ? document.FileNode as SourceFile : file;
        }
        private static void UpdateRanges(FileSourceRangeCollection ranges, SourceRange[] oldRanges)
        {
            DocumentHistory documentHistory = new DocumentHistory();
            SourceRange[] newRanges = documentHistory.UpdateRanges(oldRanges, ranges.Ranges);
            if (newRanges == null)
                return;
            for (int i = 0; i < newRanges.Length; i++)
            {
                FileSourceRange fileSourceRange = ranges[i];
                if (fileSourceRange != null)
                    fileSourceRange.Range = newRanges[i];
            }
        }
        private static Hashtable HashElements(ICollection coll)
        {
            Hashtable hashTable = new Hashtable();
            if (coll == null)
                return hashTable;
            int count = coll.Count;
            foreach (object element in coll)
                hashTable.Add(element, null);
            return hashTable;
        }
        private static ArrayList GetHashValues(Hashtable table, ICollection keys)
        {
            ArrayList list = new ArrayList();
            foreach (object key in keys)
                if (table.ContainsKey(key))
                    list.Add(table[key]);
            return list;
        }
        private static ArrayList GetHashKeys(Hashtable table, ICollection keys)
        {
            ArrayList list = new ArrayList();
            foreach (object key in keys)
                if (table.ContainsKey(key))
                    list.Add(key);
            return list;
        }
        private static void AfterTextBufferChanged(FileSourceRangeCollection ranges, FileChangeProcessor processor)
        {
            if (ranges == null)
                return;
            int count = ranges.Count;
            for (int i = 0; i < ranges.Count; i++)
                processor.AfterTextBufferChanged(ranges[i]);
        }
        private static void MarkOrder(FileChangeCollection changes)
        {
            if (changes == null)
                return;
            int count = changes.Count;
            for (int i = count - 1; i >= 0; i--)
                changes[i].Order = i;
        }
        private static SourceRange[] GetChangedRanges(Hashtable table, FileChangeCollection changes)
        {
            ArrayList list = GetHashKeys(table, changes);
            if (list == null)
                return new SourceRange[0];
            SourceRange[] Result = new SourceRange[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                FileChange change = list[i] as FileChange;
                if (change != null)
                    Result[i] = change.Range;
            }
            return Result;
        }
        private static FileSourceRangeCollection GetChanges(Hashtable table, FileChangeCollection changes)
        {
            FileSourceRangeCollection Result = new FileSourceRangeCollection();
            ArrayList list = GetHashValues(table, changes);
            if (list == null)
                return Result;
            Result.AddRange(System.Linq.Enumerable.Cast<FileSourceRange>(list));
            return Result;
        }
        private static FileSourceRangeCollection ChangeTextBuffer(string path, FileChangeCollection changes, FileChangeProcessor processor)
        {
            FileSourceRangeCollection Result = new FileSourceRangeCollection();
            // An empty path or null changes gives an empty collection.
            if (path == null || path.Length == 0 || changes == null)
                return Result;
            Hashtable table = HashElements(changes);
            // Works on a copy so that sorting does not reorder the caller's collection.
            FileChangeCollection processedChanges = changes.Clone();
            MarkOrder(processedChanges);
            processedChanges.Sort(new ReverseFileChangeSorter());
            int count = processedChanges.Count;
            int[] changeResults = new int[count];
            for (int i = 0; i < count; i++)
            {
                FileSourceRange fileSourceRange = ChangeTextBuffer(path, processedChanges[i], processor);
                // Runs after each edit so that changes later in the sorted order that enclose this
                // one are stretched to its new extent before they are applied.
                UpdateDependentRanges(processedChanges[i], fileSourceRange, processedChanges, i);
                if (fileSourceRange != null)
                {
                    Result.Add(fileSourceRange);
                    table[processedChanges[i]] = fileSourceRange;
                }
            }
            SourceRange[] changedRanges = GetChangedRanges(table, changes);
            FileSourceRangeCollection rangeChanges = GetChanges(table, changes);
            UpdateRanges(rangeChanges, changedRanges);
            AfterTextBufferChanged(rangeChanges, processor);
            return rangeChanges;
        }

        private static void UpdateDependentRanges(FileChange fileChange, FileSourceRange fileSourceRange,
            FileChangeCollection changes, int changeIndex)
        {
            if (fileChange == null)
                return;
            if (fileSourceRange == null)
                return;
            if (changes == null || changes.Count == 0)
                return;
            if (fileChange.Range == fileSourceRange.Range)
                return;
            for (int i = changeIndex + 1; i < changes.Count; i++)
            {
                FileChange dependentChange = changes[i];
                if (dependentChange == null || dependentChange == fileChange)
                    continue;
                if (dependentChange.Range == fileChange.Range)
                    continue;
                if (dependentChange.Range.Contains(fileChange.Range))
                    UpdateDependentRange(fileChange.Range, fileSourceRange.Range, dependentChange);
            }
        }
        private static void UpdateDependentRange(SourceRange oldRange, SourceRange newRange, FileChange change)
        {
            int deltaLine = 0;
            int deltaOffset = 0;
            if (newRange.End.Line != oldRange.End.Line)
                deltaLine = newRange.End.Line - oldRange.End.Line;
            if (newRange.End.Offset != oldRange.End.Offset && change.Range.Start.Line == change.Range.End.Line)
                deltaOffset = newRange.End.Offset - oldRange.End.Offset;
            if (deltaLine != 0 || deltaOffset != 0)
                change.Range = new SourceRange(change.Range.Start.Clone(),
                    new SourcePoint(change.Range.End.Line + deltaLine, change.Range.End.Offset + deltaOffset));
        }
        #endregion

        public static FileSourceRangeCollection ChangeFile(string path, FileChangeCollection changes)
        {
            // Uses the default processor.
            return ChangeFile(path, changes, new DefaultFileChangeProcessor());
        }
        public static FileSourceRangeCollection ChangeFile(string path, FileChangeCollection changes, FileChangeProcessor processor)
        {
            // Returns null, not an empty collection, for null or empty changes; ApplyChanges
            // treats null as nothing to add.
            if (changes == null || changes.Count == 0)
                return null;
            return ChangeTextBuffer(path, changes, processor);
        }
        public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes)
        {
            // Uses undo and the default processor.
            return ApplyChanges(changes, true);
        }
        public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withUndo)
        {
            return ApplyChanges(changes, withUndo, new DefaultFileChangeProcessor());
        }
        public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withUndo, FileChangeProcessor processor)
        {
            // Supplies the default undo description.
            return ApplyChanges(changes, "Multi file change", withUndo, processor);
        }
        public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, string description, bool withUndo)
        {
            return ApplyChanges(changes, description, withUndo, false);
        }
        public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, string description, bool withUndo, bool withFormat)
        {
            // With formatting, each non-null result range is registered by file name and
            // formatted, and the collection rebuilt from the registered ranges is returned instead
            // of the raw result.
            FileSourceRangeCollection result = ApplyChanges(changes, description, withUndo, new DefaultFileChangeProcessor());
            if (withFormat)
            {
                FileBindedRangesCollection bindedFiles = new FileBindedRangesCollection();
                foreach (FileSourceRange fileSourceRange in result)
                    if (fileSourceRange != null)
                        bindedFiles.AddFormatRange(fileSourceRange.File.Name, fileSourceRange.Range);
                bindedFiles.Format();
                return bindedFiles.ToFileSourceRangeCollection();
            }
            return result;
        }
        public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, string description, bool withUndo, FileChangeProcessor processor)
        {
            FileSourceRangeCollection fileSourceRanges = new FileSourceRangeCollection();
            if (changes == null)
                return fileSourceRanges;
            GroupedFileChanges groupedFileChanges = new GroupedFileChanges();
            groupedFileChanges.AddRange(changes);
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = null;
            if (withUndo)
                compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(description); ;
            try
            {
                Hashtable groups = groupedFileChanges.Groups;
                foreach (DictionaryEntry entry in groups)
                {
                    FileSourceRangeCollection changedRanges = ChangeFile((string)entry.Key, (FileChangeCollection)entry.Value, processor);
                    if (changedRanges != null)
                        fileSourceRanges.AddRange(changedRanges);
                }
            }
            finally
            {
                if (withUndo) compoundAction.Close();
            }
            return fileSourceRanges;
        }
        public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withFormat, bool withMultiLinks)
        {
            FileBindedRangesCollection bindedFiles = new FileBindedRangesCollection();
            FileSourceRangeCollection fileSourceRanges = ApplyChanges(changes, false);
            foreach (FileSourceRange fileSourceRange in fileSourceRanges)
                if (fileSourceRange != null)
                    bindedFiles.AddFormatRange(fileSourceRange.File.Name, fileSourceRange.Range);
            foreach (FileSourceRange fileSourceRange in fileSourceRanges.GetRangesFromData())
                bindedFiles.AddLinkRange(fileSourceRange.File.Name, fileSourceRange.Range);
            if (withFormat)
                bindedFiles.Format();
            if (withMultiLinks)
                bindedFiles.AddMultiLinks();
            return bindedFiles.ToFileSourceRangeCollection();
        }
    }
    /// <summary>
    /// Holds two edit points in the buffer so the range follows later edits; Range rebuilds its
    /// cached SourceRange only when an edit point has moved.
    /// </summary>
    public class BindedRange
    {
        private DevExpress.ZenmeRix.TextBuffers.ITextEditPoint _Start;
        private DevExpress.ZenmeRix.TextBuffers.ITextEditPoint _End;
        private SourceRange _Range = SourceRange.Empty;
        public BindedRange(DevExpress.ZenmeRix.TextBuffers.ITextBuffer buffer, SourceRange range)
        {
            _Start = buffer.NewEditPoint(range.Start.Line, range.Start.Offset);
            _End = buffer.NewEditPoint(range.End.Line, range.End.Offset);
        }
        private void ValidateRange()
        {
            if (_Range.Start.Line != _Start.Line || _Range.Start.Offset != _Start.Offset
                 || _Range.End.Line != _End.Line || _Range.End.Offset != _End.Offset)
                 _Range = new SourceRange(_Start.SourcePoint, _End.SourcePoint);
        }
        public SourceRange Range
        {
            get
            {
                ValidateRange();
                return _Range;
            }
        }
    }
}
