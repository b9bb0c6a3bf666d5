using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement
{
    /// <summary>
    /// The changes a feature (a rename, a signature change...) makes across files, grouped by the
    /// place that causes them: each replacement is a file range with the file changes it brings, a
    /// state (selected, or ignored by the user) and a mode (Prompt: offered for confirmation, or
    /// Silent: applied without being offered). Replacements keep the order they were added in; adding changes
    /// for a range already held adds to its changes. Formatting holds the ranges to format after
    /// the changes are applied.
    /// </summary>
    public class ReplacementsInfo
    {
        sealed class Replacement
        {
            public readonly FileSourceRange Range;
            public readonly FileChangeCollection Changes = new FileChangeCollection();
            public ReplacementState State = ReplacementState.Selected;
            public ConfirmChangesMode Mode = ConfirmChangesMode.Prompt;
            public Replacement(FileSourceRange range)
            {
                Range = range;
            }
        }

        readonly List<Replacement> _Replacements = new List<Replacement>();
        readonly FileFormattingCollection _Formatting = new FileFormattingCollection();

        public event EventHandler<ReplacementStateChangedEventArgs> ReplacementStateChanged;

        static FileSourceRange GetTargetRange(IElement target)
        {
            if (target == null)
                return null;
            SourceRange range = target.FirstNameRange;
            if (range.IsEmpty)
                range = target.FirstRange;
            return new FileSourceRange(target.FirstFile as SourceFile, range);
        }

        static string GetPath(FileSourceRange range)
        {
            return range.File == null ? null : range.File.FilePath;
        }

        Replacement Find(string filePath, SourceRange range)
        {
            foreach (Replacement replacement in _Replacements)
                if (string.Equals(GetPath(replacement.Range), filePath, StringComparison.OrdinalIgnoreCase) && replacement.Range.Range.Equals(range))
                    return replacement;
            return null;
        }

        Replacement Find(FileSourceRange range)
        {
            return range == null ? null : Find(GetPath(range), range.Range);
        }

        Replacement GetOrAdd(FileSourceRange range)
        {
            Replacement replacement = Find(range);
            if (replacement == null)
            {
                replacement = new Replacement(range);
                _Replacements.Add(replacement);
            }
            return replacement;
        }

        #region Adding
        public void AddReplacements(FileSourceRange range, FileChangeCollection changes)
        {
            if (range == null)
                throw new ArgumentNullException("range");
            Replacement replacement = GetOrAdd(range);
            if (changes != null)
                replacement.Changes.AddRange(changes);
        }

        /// <summary>
        /// Adds the changes that the target element (a declaration or a reference) brings, held
        /// under the target's name range.
        /// </summary>
        public void AddReplacements(IElement target, FileChangeCollection changes)
        {
            FileSourceRange range = GetTargetRange(target);
            if (range != null)
                AddReplacements(range, changes);
        }

        /// <summary>
        /// As AddReplacements(target, changes); with silent set, the replacement is applied without
        /// being offered for confirmation.
        /// </summary>
        public void AddReplacements(IElement target, FileChangeCollection changes, bool silent)
        {
            AddReplacements(target, changes);
            if (silent)
                MakeSilent(target);
        }

        /// <summary>
        /// Adds the ranges as replacements without changes of their own (ranges to link or to
        /// confirm).
        /// </summary>
        public void AddReplacements(FileSourceRangeCollection ranges)
        {
            if (ranges == null)
                return;
            foreach (FileSourceRange range in ranges)
                if (range != null)
                    GetOrAdd(range);
        }

        /// <summary>
        /// Takes over the replacements of another set, with their states and modes, and its
        /// formatting.
        /// </summary>
        public void AddReplacements(ReplacementsInfo replacements)
        {
            if (replacements == null)
                return;
            foreach (Replacement other in replacements._Replacements)
            {
                Replacement replacement = GetOrAdd(other.Range);
                replacement.Changes.AddRange(other.Changes);
                replacement.State = other.State;
                replacement.Mode = other.Mode;
            }
            _Formatting.Add(replacements._Formatting);
        }

        public void MakeSilent(IElement target)
        {
            Replacement replacement = Find(GetTargetRange(target));
            if (replacement != null)
                replacement.Mode = ConfirmChangesMode.Silent;
        }

        public void RemoveReplacements(FileSourceRange range)
        {
            Replacement replacement = Find(range);
            if (replacement != null)
                _Replacements.Remove(replacement);
        }

        public void Clear()
        {
            _Replacements.Clear();
        }
        #endregion

        #region Reading
        public bool ContainsReplacement(string filePath, SourceRange range)
        {
            return Find(filePath, range) != null;
        }

        public FileChangeCollection GetChanges(FileSourceRange range)
        {
            Replacement replacement = Find(range);
            return replacement == null ? new FileChangeCollection() : replacement.Changes.Clone();
        }

        public FileChangeCollection GetChanges(string filePath, SourceRange range)
        {
            Replacement replacement = Find(filePath, range);
            return replacement == null ? new FileChangeCollection() : replacement.Changes.Clone();
        }

        /// <summary>
        /// The changes of all selected replacements, in the order they were added.
        /// </summary>
        public FileChangeCollection GetEnabledChanges()
        {
            FileChangeCollection result = new FileChangeCollection();
            foreach (Replacement replacement in _Replacements)
                if (replacement.State == ReplacementState.Selected)
                    result.AddRange(replacement.Changes);
            return result;
        }

        public FileSourceRangeCollection GetEnabledReplacements()
        {
            return GetReplacements(ReplacementState.Selected);
        }

        public FileSourceRangeCollection GetDisabledReplacements()
        {
            return GetReplacements(ReplacementState.Ignored);
        }

        FileSourceRangeCollection GetReplacements(ReplacementState state)
        {
            FileSourceRangeCollection result = new FileSourceRangeCollection();
            foreach (Replacement replacement in _Replacements)
                if (replacement.State == state)
                    result.Add(replacement.Range);
            return result;
        }

        public ConfirmChangesMode GetReplacementMode(FileSourceRange range)
        {
            Replacement replacement = Find(range);
            return replacement == null ? ConfirmChangesMode.Default : replacement.Mode;
        }

        public ReplacementState GetReplacementState(FileSourceRange range)
        {
            Replacement replacement = Find(range);
            return replacement == null ? ReplacementState.Ignored : replacement.State;
        }

        public ReplacementState GetReplacementState(string filePath, SourceRange range)
        {
            Replacement replacement = Find(filePath, range);
            return replacement == null ? ReplacementState.Ignored : replacement.State;
        }

        /// <summary>
        /// Selects or ignores a replacement, telling ReplacementStateChanged when the state changes.
        /// </summary>
        public void SetReplacementState(string filePath, SourceRange range, ReplacementState state)
        {
            Replacement replacement = Find(filePath, range);
            if (replacement == null || replacement.State == state)
                return;
            ReplacementState oldState = replacement.State;
            replacement.State = state;
            EventHandler<ReplacementStateChangedEventArgs> handler = ReplacementStateChanged;
            if (handler != null)
                handler(this, new ReplacementStateChangedEventArgs(replacement.Range, oldState, state));
        }

        /// <summary>
        /// Each replacement with its state, in the order they were added.
        /// </summary>
        public IEnumerable<KeyValuePair<FileSourceRange, ReplacementState>> ReplacementStates
        {
            get
            {
                foreach (Replacement replacement in _Replacements)
                    yield return new KeyValuePair<FileSourceRange, ReplacementState>(replacement.Range, replacement.State);
            }
        }

        /// <summary>
        /// How many changes in how many files: "1 change in 1 file", "5 changes in 2 files" (the
        /// files are left out when there are none).
        /// </summary>
        public static string GetStatisticMessage(int fileCount, int count)
        {
            string message = count == 1 ? "1 change" : count + " changes";
            if (fileCount == 1)
                return message + " in 1 file";
            if (fileCount > 1)
                return message + " in " + fileCount + " files";
            return message;
        }

        /// <summary>
        /// The statistic message of the replacements offered for confirmation.
        /// </summary>
        public string GetPromptStatisticMessage()
        {
            List<string> files = new List<string>();
            int count = 0;
            foreach (Replacement replacement in _Replacements)
            {
                if (replacement.Mode != ConfirmChangesMode.Prompt)
                    continue;
                count++;
                string path = GetPath(replacement.Range);
                if (path != null && !files.Exists(file => string.Equals(file, path, StringComparison.OrdinalIgnoreCase)))
                    files.Add(path);
            }
            return GetStatisticMessage(files.Count, count);
        }

        public IEnumerable<FileSourceRange> Replacements
        {
            get
            {
                foreach (Replacement replacement in _Replacements)
                    yield return replacement.Range;
            }
        }

        public int Count
        {
            get { return _Replacements.Count; }
        }

        public FileFormattingCollection Formatting
        {
            get { return _Formatting; }
        }
        #endregion
    }
}
