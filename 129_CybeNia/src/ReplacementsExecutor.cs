/*
 * Applies a set of code replacements across files through the CodeRush API, then turns the
 * replaced ranges into linked identifiers and can select the nearest one. Run breaks existing
 * links where changes will land, applies the changes, drops a marker, links and formats. When Run
 * is given an undo description, it wraps all of this in one multi-file undo action and records the
 * resulting undo point so RollBackToUndoMarker can return to it. The public LinkReplacements
 * builds links over existing replacements without editing text, reusing the same linking path. One
 * shared instance holds the undo point, and IsActive is true while Run, LinkReplacements or
 * RollBackToUndoMarker is executing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using Replacement = DevExpress.CodeRush.Core.Replacement;

namespace CybeNia
{
    public class ReplacementsExecutor
    {
        /// <summary>
        /// Set at the start of each public operation and reset in its finally block, so it reads
        /// false again even when the operation throws.
        /// </summary>
        bool _IsActive;
        /// <summary>
        /// Full name of the document recorded by SaveMarkerUndo; RollBackToUndoMarker acts only
        /// when both this and _UndoMarker are non-empty.
        /// </summary>
        string _UndoTextBuffer;
        string _UndoMarker;
        static ReplacementsExecutor _Instance;

        #region Construction and destruction
        /// <summary>
        /// Private, so the only instance is the one created by the Instance property.
        /// </summary>
        ReplacementsExecutor() { }
        #endregion
        #region Private area
        #region Methods
        /// <summary>
        /// Groups change ranges by file, skipping changes whose file name is null or empty; for
        /// example, two changes in one file and one in another give two entries holding two ranges
        /// and one range. A null collection gives an empty dictionary.
        /// </summary>
        Dictionary<string, SourceRangeCollection> GetAffectedRanges(Replacement.FileChangeCollection fileChanges)
        {
            Dictionary<string, SourceRangeCollection> result = new Dictionary<string, SourceRangeCollection>();
            if (fileChanges == null)
                return result;
            
            foreach (Replacement.FileChange change in fileChanges)
            {
                string fileName = change.File;
                if (String.IsNullOrEmpty(fileName))
                    continue;

                SourceRangeCollection ranges = null;
                if (result.ContainsKey(fileName))
                    ranges = result[fileName];
                else
                {
                    ranges = new SourceRangeCollection();
                    result.Add(fileName, ranges);
                }
                if (ranges != null)
                    ranges.Add(change.Range);
            }
            return result;
        }
        /// <summary>
        /// Breaks every linked identifier in each listed range of the given file; returns without
        /// action for an empty path or null ranges.
        /// </summary>
        void ClearLinksInFile(string path, SourceRangeCollection ranges, bool clearAllLinksInList)
        {
            if (String.IsNullOrEmpty(path) || ranges == null)
                return;

            foreach (SourceRange range in ranges)
                CodeRush.LinkedIdentifiers.BreakAllLinksInRange(path, range);
        }
        /// <summary>
        /// Existing links are broken in every file region a change will touch, before ApplyChanges
        /// edits those regions.
        /// </summary>
        void ClearLinksFromReplacementPoints(Replacement.FileChangeCollection fileChanges)
        {
            if (fileChanges == null)
                return;

            Dictionary<string, SourceRangeCollection> ranges = GetAffectedRanges(fileChanges);
            if (ranges == null)
                return;

            foreach (string fileName in ranges.Keys)
                ClearLinksInFile(fileName, ranges[fileName], true);
        }
        void PrepareFilesForReplacement(Replacement.FileChangeCollection fileChanges)
        {
            ClearLinksFromReplacementPoints(fileChanges);
        }
        /// <summary>
        /// Converts the point into an index within text, which begins at range.Start; with the
        /// range starting at offset 100, the point at offset 103 and text "myName", the index is 3,
        /// giving 'N' and so false. Empty text or an index outside the text also gives false.
        /// </summary>
        bool IsAtLowerCaseLetter(SourceRange range, SourcePoint point, string text)
        {
            if ((text == null) || (text.Length == 0))
                return false;

            int index = point.Offset - range.Start.Offset;
            if ((index < 0) || (index >= text.Length))
                return false;

            return Char.IsLower(text[index]);
        }
        /// <summary>
        /// Checks run in order: no view or option None means no change; an empty or single-point
        /// link range means no change; no current selection or option EntireRange means change. A
        /// caret at the link start or on a lowercase letter inside it means change; otherwise a
        /// selection inside the link range is kept and any other selection is replaced.
        /// </summary>
        bool IsSelectionChangeNeeded(TextView view, LinkSelection option, SourceRange selectionRange, SourceRange range)
        {
            if ((view == null) || option == LinkSelection.None)
                return false;

            if (range.IsEmpty || range.IsPoint)
                return false;

            if (selectionRange.IsEmpty || option == LinkSelection.EntireRange)
                return true;

            if (selectionRange.IsPoint && (range.Start == selectionRange.Start))
                return true;

            // A caret outside the link range yields an out-of-range index, so this check is false
            // and the containment test decides.
            if ((view.TextDocument != null) && (selectionRange.IsPoint) && IsAtLowerCaseLetter(range, selectionRange.Start, view.TextDocument.GetText(range)))
                return true;

            if (range.Contains(selectionRange))
                return false;

            return true;
        }
        void SetSelection(TextView view, SourceRange range)
        {
            if (view == null)
                return;

            // The caret goes to the range start before the selection is set over the whole range.
            view.Caret.MoveTo(range.Start);
            view.Selection.Set(range);
        }
        void SetSelection(SourceRange selection, SourceRange linkRange, LinkSelection linkSelection)
        {
            // Reads the active view at call time, which after SelectLink may belong to a file just
            // activated.
            TextView view = CodeRush.Documents.ActiveTextView;
            if (IsSelectionChangeNeeded(view, linkSelection, selection, linkRange))
                SetSelection(view, linkRange);
        }
        void MakeVisible(SourceRange range)
        {
            if (range.IsEmpty)
                return;

            TextView v = CodeRush.Documents.ActiveTextView;
            if (v == null)
                return;
            
            const int LineOffsetToMakeVisible = 10;

            if (!v.Lines.InView(range.End.Line + LineOffsetToMakeVisible))
                v.MakeVisible(range);
        }
        void SelectLink(FileSourceRange linkRange, LinkSelection activeLinkSelection)
        {
            if ((linkRange == null) || (linkRange.File == null) || (activeLinkSelection == LinkSelection.None))
                return;

            SourceRange range = linkRange.Range;
            string fileName = linkRange.File.Name;
            SourceRange curRange = SourceRange.Empty;

            TextView v = CodeRush.Documents.ActiveTextView;
            // When another file is activated, curRange stays Empty, so the selection moves to the
            // link for any option except None.
            if (CodeRush.Documents.ActiveFileName != fileName)
                CodeRush.File.Activate(fileName);
            else
                if (v != null)
                    curRange = v.Selection.LogicalRange;

            SetSelection(curRange, range, activeLinkSelection);
            MakeVisible(range);
        }
        /// <summary>
        /// Each replaced range carries a LinkInfo array in Data; each entry becomes a range in the
        /// same file with that entry's range and affix, added to the container as a navigation
        /// field or as a linked identifier. A null input returns null with nearestLink null, and a
        /// null container is replaced by a new one. The nearest link is chosen from all ranges
        /// created here.
        /// </summary>
        IMultiDocumentLinkedIdentifierContainter LinkReplacements(FileSourceRangeCollection replacedRanges, IMultiDocumentLinkedIdentifierContainter container, out FileSourceRange nearestLink)
        {
            nearestLink = null;
            if (replacedRanges == null)
                return null;

            FileSourceRangeCollection ranges = new FileSourceRangeCollection();
            if (container == null)
                container = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();

            for (int i = 0; i < replacedRanges.Count; i++)
            {
                FileSourceRange replacedRange = replacedRanges[i];

                LinkInfo[] links = replacedRange.Data as LinkInfo[];
                if (links != null)
                {
                    for (int j = 0; j < links.Length; j++)
                    {
                        LinkInfo link = links[j];

                        FileSourceRange range = new FileSourceRange(replacedRange.File, link.Range);

                        if (link.Affix != null)
                            range.Data = link.Affix;

                        ranges.Add(range);
                        // With propagation off, links already covering the range are broken before
                        // it is added to the container.
                        if ((link.Propagation == Propagation.Off) && (range.File != null))
                            CodeRush.LinkedIdentifiers.BreakAllLinksInRange(range.File.Name, range.Range);

                        if (link.IsNavField)
                            container.AddNavField(range, link.LinkType);
                        else
                            container.Add(range, link.LinkType, link.Propagation, link.PropagationGroup, false);
                        // A disabled replacement stays linked, so that enabling it later finds its link.
                        if (!link.Enabled && (range.File != null))
                            container.DisableLink(range.File.Name, range.Range);
                    }
                }
            }
            nearestLink = FileSourceRangeHelper.GetNearestReplacementRange(ranges);
            return container;
        }
        /// <summary>
        /// Invalidation comes after SelectLink, so it applies to whichever document is active once
        /// SelectLink may have switched files.
        /// </summary>
        void LinkReplacements(FileSourceRangeCollection replacedRanges, IMultiDocumentLinkedIdentifierContainter container, LinkSelection activeLinkSelection)
        {
            FileSourceRange nearestLink;
            LinkReplacements(replacedRanges, container, out nearestLink);
            
            if (nearestLink == null)
                return;

            SelectLink(nearestLink, activeLinkSelection);

            TextDocument d = CodeRush.Documents.ActiveTextDocument;
            if (d != null)
                CodeRush.LinkedIdentifiers.Invalidate(d);
        }
        /// <summary>
        /// The order matters: changes are filtered by options, links at their targets are broken,
        /// then the changes are applied and return the replaced ranges that linking uses. The
        /// marker is dropped after editing and before any link selection moves the caret.
        /// </summary>
        void ApplyReplacementsAndLink(Replacement.ReplacementsInfo info, IMultiDocumentLinkedIdentifierContainter linkContainer, bool linkReplacements, bool dropMarker, LinkSelection activeLinkSelection, ReplacementSet options)
        {
            if (info == null)  
                return;

            Replacement.FileChangeCollection changes = info.GetChanges(options);
            PrepareFilesForReplacement(changes);
            FileSourceRangeCollection replacedRanges = CodeRush.File.ApplyChanges(changes, false, new MultiLinkFileChangeProcessor());
            if (dropMarker)
                CodeRush.Markers.Drop(MarkerStyle.UserMarker, true);
            if (linkReplacements)
                LinkReplacements(replacedRanges, linkContainer, activeLinkSelection);
        }
        void FormatReplacements(Replacement.FileFormattingCollection formatting)
        {
            if (formatting != null)
                formatting.Execute();
        }
        /// <summary>
        /// Records the top undo description and the active document's name; an empty description
        /// leaves any earlier point untouched.
        /// </summary>
        void SaveMarkerUndo()
        {
            string lastUndoDescription = CodeRush.UndoStack.LastUndoDescription;
            if (String.IsNullOrEmpty(lastUndoDescription))
                return;

            _UndoMarker = lastUndoDescription;
            _UndoTextBuffer = CodeRush.Documents.Active.FullName;
        }
        #endregion
        #endregion
        #region Public area
        #region Properties
        public static ReplacementsExecutor Instance
        {
            get
            {
                // Created lazily on first access, with no locking.
                if (_Instance == null)
                    _Instance = new ReplacementsExecutor();
                return _Instance;
            }
        }
        public bool IsActive
        {
            get { return _IsActive; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// The compound action and BeginChanges happen only for a non-empty undo description, and
        /// only then does the finally block close the action, end the changes and record the undo
        /// point, even if applying or formatting throws.
        /// </summary>
        public void Run(Replacement.ReplacementsInfo replacements, IMultiDocumentLinkedIdentifierContainter linkContainer, string undoDescription, LinkSelection activeLinkSelection, ReplacementSet options)
        {
            ICompoundAction compoundAction = null;
            if (!String.IsNullOrEmpty(undoDescription))
            {
                compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(undoDescription, true);
                CodeRush.LinkedIdentifiers.BeginChanges();
            }
            _IsActive = true;
            try
            {
                ApplyReplacementsAndLink(replacements, linkContainer, true, true, activeLinkSelection, options);
                FormatReplacements(replacements.Formatting);
            }
            finally
            {
                if (compoundAction != null)
                {
                    compoundAction.Close();
                    CodeRush.LinkedIdentifiers.EndChanges();
                    // Runs after Close, so it reads the undo description as it stands once the
                    // compound action is closed.
                    SaveMarkerUndo();
                }
                _IsActive = false;
            }
        }
        /// <summary>
        /// Turns each replacement selected by options into a single LinkInfo with the given
        /// propagation, link type and navigation flag, enabled only when its state is Enabled. Any
        /// affix held in range.Data moves into the LinkInfo, and Data is replaced by a one-element
        /// array, the form the private LinkReplacements reads. Returns a new container holding
        /// these links.
        /// </summary>
        public IMultiDocumentLinkedIdentifierContainter LinkReplacements(Replacement.ReplacementsInfo replacements, Propagation propagation, LinkType linkType, bool isNavFields, LinkSelection activeLinkSelection, ReplacementSet options)
        {
            FileSourceRangeCollection ranges = new FileSourceRangeCollection();

            _IsActive = true;
            try
            {
                foreach (FileSourceRange range in replacements.GetReplacements(options))
                {
                    ranges.Add(range);
                    ReplacementState state = replacements.GetReplacementState(range);
                    LinkInfo link = new LinkInfo();
                    link.Propagation = propagation;
                    link.PropagationGroup = null;
                    link.IsNavField = isNavFields;
                    link.LinkType = linkType;
                    link.Range = range.Range;
                    link.Enabled = state == ReplacementState.Enabled;
                    link.Affix = range.Data as LinkedIdentifierAffix;
                    range.Data = new LinkInfo[] { link };
                }

                IMultiDocumentLinkedIdentifierContainter result = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
                LinkReplacements(ranges, result, activeLinkSelection);
                return result;
            }
            finally
            {
                _IsActive = false;
            }
        }
        /// <summary>
        /// Forgets the recorded undo point without undoing anything.
        /// </summary>
        public void Clear()
        {
            _UndoMarker = null;
            _UndoTextBuffer = null;
        }
        /// <summary>
        /// Undoes the recorded document back to the saved description; exceptions are logged and
        /// not rethrown. The saved point is cleared in every case, so a second call does nothing
        /// until Run records a new one.
        /// </summary>
        public void RollBackToUndoMarker()
        {
            if (String.IsNullOrEmpty(_UndoTextBuffer) || String.IsNullOrEmpty(_UndoMarker))
                return;
            try
            {
                _IsActive = true;
                CodeRush.UndoStack.UndoTo(_UndoTextBuffer, _UndoMarker);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
            finally
            {
                _IsActive = false;
                _UndoMarker = null;
                _UndoTextBuffer = null;
            }
        }
        #endregion
        #endregion
    }
}
