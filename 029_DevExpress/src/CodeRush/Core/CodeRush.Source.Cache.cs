/*
 * Keeps the parsed tree of one source file and decides whether that file must be parsed again.
 * Editors set the public change flags as edits happen, and NeedToParse weighs them against the
 * global parse-trigger mask and the suspension state. OnAboutToParse and OnAboutToIncrementalParse
 * reset the flags before each parse, so a change counts only once. A full parse also releases the
 * cached nodes, while an incremental parse keeps FileNode. LastLineChecked and LastColumnChecked
 * remember the last position looked up, and PositionMatches uses them.
 */
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    public class SourceModelCache
    {
        /// <summary>
        /// Reentrancy guard for NeedToParse; while set, a nested read returns false instead of
        /// running the check again.
        /// </summary>
        private bool _CheckingNeedToParse = false;
        /// <summary>
        /// Forces the first check to request a parse, unless parsing is suspended or an update is
        /// running.
        /// </summary>
        protected bool JustCreated;
        public bool LineChangesCommitted;
        public bool TextChanged;
        public bool TextExpanded;
        public bool Undo;
        public bool Redo;
        public bool TextReloaded;
        public bool MultiLineTextChange;
        public bool DocumentRenamed;
        public bool MacrosRedefined;

        // The root level node.
        public LanguageElement FileNode = null;
        // The node at the current source location.
        private LanguageElement _CurrentNode = null;

        // Last indexes to calculate CurrentNode.
        public int LastColumnChecked;
        public int LastLineChecked;

        public SourceModelCache()
        {
            JustCreated = true;
        }
        bool CheckNeedToParse()
        {
            // Checked before the suspension and update tests, so redefined macros request a parse
            // even while parsing is suspended.
            if (MacrosRedefined)
                return true;

            if (CodeRush.Source.ParsingSuspended)
                return false;

            if (CodeRush.Source.IsUpdating)
                return false;

            if (JustCreated)
                return true;

            // Each change flag counts only when its matching bit is set in this mask. For example,
            // TextChanged with a mask holding only LineChangesCommitted gives false, unless
            // LineChangesCommitted is also set.
            ParseTriggers trigger = SourceModelServices.ParseTrigger;

            if (LineChangesCommitted && (trigger & ParseTriggers.LineChangesCommitted) == ParseTriggers.LineChangesCommitted)
                return true;
            if (TextChanged && (trigger & ParseTriggers.TextChanged) == ParseTriggers.TextChanged)
                return true;
            if (TextExpanded && (trigger & ParseTriggers.TextExpanded) == ParseTriggers.TextExpanded)
                return true;
            if (Undo && (trigger & ParseTriggers.Undo) == ParseTriggers.Undo)
                return true;
            if (Redo && (trigger & ParseTriggers.Redo) == ParseTriggers.Redo)
                return true;
            if (TextReloaded && (trigger & ParseTriggers.TextReloaded) == ParseTriggers.TextReloaded)
                return true;
            if (MultiLineTextChange && (trigger & ParseTriggers.MultiLineTextChange) == ParseTriggers.MultiLineTextChange)
                return true;
            if (DocumentRenamed && (trigger & ParseTriggers.DocumentRenamed) == ParseTriggers.DocumentRenamed)
                return true;

            return false;
        }
        public void ClearFields()
        {
            JustCreated = false;
            MacrosRedefined = false;
            LineChangesCommitted = false;
            TextChanged = false;
            TextExpanded = false;
            Undo = false;
            Redo = false;
            TextReloaded = false;
            MultiLineTextChange = false;
            DocumentRenamed = false;

            // Make sure position lookup caches are not used.
            LastColumnChecked = -1;
            LastLineChecked = -1;
        }
        public void OnAboutToParse()
        {
            ClearFields();
            // A full parse rebuilds the tree, so both cached nodes are released first.
            DiposeCache();
        }
        public void OnAboutToIncrementalParse()
        {
            ClearFields();
            // Keeps FileNode for the incremental update and drops only the position-dependent
            // node, without cleaning it up.
            CurrentNode = null;
        }
        /// <summary>
        /// True only when a position is cached and both line and column equal it exactly.
        /// </summary>
        internal bool PositionMatches(int line, int column)
        {
            if (LastColumnChecked == -1 || LastLineChecked == -1)
                return false;
            return line == LastLineChecked && column == LastColumnChecked;
        }
        public void DiposeCache()
        {
            // Dispose FileNode
            if (FileNode != null)
            {
                FileNode.CleanUpOwnedReferences();
                FileNode = null;
            }
            // Dispose CurrentNode
            if (CurrentNode != null)
            {
                // If CurrentNode is the same object as FileNode, it is already null by this point,
                // so its cleanup is skipped.
                CurrentNode.CleanUpOwnedReferences();
                CurrentNode = null;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UsePostponedParsing
        {
            get { return CodeRush.Source.UsePostponedParsing; }
        }
        public bool NeedToParse
        {
            get
            {
                // A reentrant read reports that no parse is needed rather than recursing.
                if (_CheckingNeedToParse)
                    return false;

                _CheckingNeedToParse = true;
                SolutionElement solutionElement = CodeRush.Source.ActiveSolution;
                // Project symbol syncing is paused during the check and is restored in the finally
                // block on every exit path, including exceptions.
                if (solutionElement != null)
                    solutionElement.DisableProjectSymbolsSync();
                try
                {
                    bool need = CheckNeedToParse();
                    if (need)
                        return !CodeRush.Templates.SuppressParsingForTemplateExpansion;
                    return false;
                }
                finally
                {
                    if (solutionElement != null)
                        solutionElement.EnableProjectSymbolsSync();
                    _CheckingNeedToParse = false;
                }
            }
        }
        public LanguageElement CurrentNode
        {
            get { return _CurrentNode; }
            set { _CurrentNode = value; }
        }
    }
}
