/*
 * Keeps one document's set of linked text ranges, ordered by position and keyed by integer
 * cookies, and answers queries about which links sit at, near or inside a point, selection or
 * range. Links enter through AddLinkedIdentifier, which gives each a fresh cookie and a sorted
 * slot, and leave through RemoveLinkedIdentifier; the list disposes itself when too few links
 * remain. Navigation wraps around this list and, when a multi-document container is set, moves
 * into the neighbouring lists of other files. Undo support places a marker on the document's undo
 * stack and can roll back to it while the selection in each view is saved and restored.
 */
namespace ElmeLix {
    using System.Collections;
    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.Interop.OLE.Helpers;
    using DevExpress.CodeRush.StructuralParser;
    using System;
    using System.Drawing;
    using DevExpress.CodeRush.UserControls;

    using IDataObject = System.Windows.Forms.IDataObject;

    internal class LinkedIdentifierList : DisposableObject, IEnumerable, ILinkedIdentifierList {
        /// <summary>
        /// Compare returns 0 for every pair, so any two items are reported as equal.
        /// </summary>
        class LidInsertionComparer : System.Collections.IComparer {
            #region IComparer Members
            int System.Collections.IComparer.Compare(object x, object y) {
                return 0;
            }
            #endregion
        }

        #region Private members
        /// <summary>
        /// Optional hint; when set, GdiPaint takes its border and fill colours from it.
        /// </summary>
        LidHint _LidHint;
        /// <summary>
        /// Owning storage; the constructor registers this list with it and Dispose unregisters it,
        /// and TextDocument is read through it.
        /// </summary>
        LinkedIdentifierStorage _Storage;
        /// <summary>
        /// Null means the list works in single-file mode: cross-file navigation, file paths and
        /// undo markers are all skipped.
        /// </summary>
        MultiDocumentLidContainer _MultiDocumentContainer;
        /// <summary>
        /// Links keyed by cookie and kept in document order by AddLinkedIdentifier, so index order
        /// is position order.
        /// </summary>
        HashList _Identifiers = new HashList();
        string _ID;
        LinkedIdentifierListOptions _Options;
        /// <summary>
        /// Last cookie handed out; it starts at int.MinValue, so the first link gets int.MinValue +
        /// 1.
        /// </summary>
        int _LastIdentifierCookie = int.MinValue;
        bool _Active;
        /// <summary>
        /// Active set from the last CheckActive call, compared with the next call's set to decide
        /// whether activity changed.
        /// </summary>
        LinkedIdentifier[] _PreviouslyActiveIdentifiers;
        LinkedIdentifier _ActiveLink;
        /// <summary>
        /// True while Clear runs, so RemoveLinkedIdentifier does not dispose the list partway
        /// through and Clear cannot reenter.
        /// </summary>
        bool _Clearing;
        /// <summary>
        /// Propagation group of the first link added to an empty list, updated on each switch; a
        /// switch turns on AllowOne.
        /// </summary>
        string _CurrentPropagationGroup;
        /// <summary>
        /// Marker from the undo stack; meaningful only while _UndoMarkerWasSaved is true.
        /// </summary>
        int _UndoMarker;
        bool _UndoMarkerWasSaved;
        #endregion
        #region Constructor
        /// <summary>
        /// A null storage is rejected before any field is set, so a list is never registered
        /// without storage.
        /// </summary>
        public LinkedIdentifierList(LinkedIdentifierStorage storage, string id, LinkedIdentifierListOptions options) {
            if (storage == null) {
                throw new ArgumentNullException("storage");
            }
            _Storage = storage;
            _ID = id;
            _Options = options;
            _Storage.AddLinkedIdentifierList(this);
        }
        #endregion

        /// <summary>
        /// Returns false with empty points unless the document is XAML or shown in a code or HTML
        /// code window and has a last active view. Active is the selection end and anchor the
        /// start.
        /// </summary>
        private bool GetSelectionPoints(out SourcePoint activePoint, out SourcePoint anchorPoint) {
            activePoint = SourcePoint.Empty;
            anchorPoint = SourcePoint.Empty;
            if (TextDocument == null || (!TextDocument.IsXamlDocument && 
                !CodeRush.Windows.IsCodeWindow(TextDocument.ActiveWindow) &&
                !CodeRush.Windows.IsHTMLCodeWindow(TextDocument.ActiveWindow)))
                return false;
            TextView view = TextDocument.LastActiveView;
            if (view == null)
                return false;
            int startLine, startColumn, endLine, endColumn;
            view.Selection.Get(out startLine, out startColumn, out endLine, out endColumn);
            // Rejects an end column past the line: a line of 10 characters accepts endColumn 11
            // (10 > 10 is false) but rejects 12 (11 > 10).
            if (endColumn - 1 > view.LengthOfLine(endLine)) {
                activePoint = SourcePoint.Empty;
                anchorPoint = SourcePoint.Empty;
                return false;
            }
            activePoint = new SourcePoint(endLine, endColumn);
            anchorPoint = new SourcePoint(startLine, startColumn);
            return true;
        }

        /// <summary>
        /// Returns true only when AllowOne is not yet set and the new group differs from the
        /// recorded one. Adding to an empty list with groups A, A, B gives false (A recorded),
        /// false, then true with B recorded.
        /// </summary>
        private bool ShouldSetAllowsOne(string propagationGroup) {
            if (AllowsOne)
                return false;
            // The first group seen on an empty list is only recorded, so a single group never sets
            // AllowOne.
            if (string.IsNullOrEmpty(_CurrentPropagationGroup) && this.Count == 0) {
                _CurrentPropagationGroup = propagationGroup;
                return false;
            }
            if (_CurrentPropagationGroup != propagationGroup) {
                _CurrentPropagationGroup = propagationGroup;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches by RecentRange, not Range: a link is returned when its recent range holds either
        /// end of the given range, so partial overlaps count.
        /// </summary>
        internal LinkedIdentifier[] FindRecentLinks(SourceRange range) {
            ArrayList resultList = new ArrayList();
            foreach (LinkedIdentifier linkedIdentifier in this) {
                SourceRange lidRange = linkedIdentifier.RecentRange;
                if (lidRange.Contains(range.Start) || lidRange.Contains(range.End))
                    resultList.Add(linkedIdentifier);
            }
            return (LinkedIdentifier[])resultList.ToArray(typeof(LinkedIdentifier));
        }

        /// <summary>
        /// Scans in index order, which is document order, and returns null when every link is
        /// touched or the list is empty.
        /// </summary>
        private LinkedIdentifier FirstUnTouchedIdentifier {
            get {
                for (int i = 0; i < Count; i++)
                    if (!this[i].Touched)
                        return this[i];
                return null;
            }
        }

        /// <summary>
        /// Same scan from the last index backwards, giving the untouched link nearest the end of
        /// the document.
        /// </summary>
        private LinkedIdentifier LastUnTouchedIdentifier {
            get {
                for (int i = Count - 1; i >= 0; i--)
                    if (!this[i].Touched)
                        return this[i];
                return null;
            }
        }

        #region Destructor
        /// <summary>
        /// Clear runs only for explicit disposal, but the list is removed from storage in every
        /// case.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing)
                Clear();
            _Storage.RemoveLinkedIdentifierList(this);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Walks backwards through the container's lists until one yields a candidate: its last
        /// link, or its last untouched link when asked. The walk stops on a null list or on
        /// returning to this list.
        /// </summary>
        private LinkedIdentifier TakeIdentifierFromPreviousList(bool takeUnTouchedIdentifier) {
            LinkedIdentifier result = null;
            if (_MultiDocumentContainer == null)
                return result;
            LinkedIdentifierList list = this;
            do {
                LinkedIdentifierList previousList = _MultiDocumentContainer.GetPreviousList(list) as LinkedIdentifierList;
                // Reaching this list again means every other list was empty or fully touched, so
                // the result stays null.
                if (previousList == null || previousList == this)
                    break;
                list = previousList;
                if (takeUnTouchedIdentifier)
                    result = list.LastUnTouchedIdentifier;
                else if (list.Count > 0)
                    result = list[previousList.Count - 1];
            } while (result == null);

            return result;
        }

        /// <summary>
        /// Walks forward through the container's lists and takes the first link, or first untouched
        /// link, of the first list that has one.
        /// </summary>
        private LinkedIdentifier TakeIdentifierFromNextList(bool takeUnTouchedIdentifier) {
            LinkedIdentifier result = null;
            if (_MultiDocumentContainer == null)
                return result;
            LinkedIdentifierList list = this;
            int loopPreventer = 0;
            while (true) {
                // Caps the walk at about 10,000 lists in case the container's next-list chain
                // never reaches null or this list.
                if (loopPreventer > 10000)
                    break;
                LinkedIdentifierList nextList = _MultiDocumentContainer.GetNextList(list) as LinkedIdentifierList;
                // Also stops when the container returns the same list again, which would otherwise
                // repeat forever.
                if (nextList == null || nextList == this || nextList == list)
                    break;
                list = nextList;
                if (takeUnTouchedIdentifier)
                    result = list.FirstUnTouchedIdentifier;
                else if (list.Count > 0)
                    result = list[0];
                if (result != null)
                    break;
                loopPreventer++;
            }

            return result;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Breaks only links lying wholly inside the range.
        /// </summary>
        public void BreakLinksInRange(SourceRange range) {
            BreakLinksInRange(range, LinkedIdentifierFindOptions.None);
        }

        /// <summary>
        /// A link is disposed when the range contains it or, with TreatIntersectionAsInside, when
        /// it only overlaps it. Values are copied first so the loop is not disturbed if disposing a
        /// link removes it from _Identifiers.
        /// </summary>
        public void BreakLinksInRange(SourceRange range, LinkedIdentifierFindOptions options) {
            bool treatIntersectionAsInside = (options & LinkedIdentifierFindOptions.TreatIntersectionAsInside) == LinkedIdentifierFindOptions.TreatIntersectionAsInside;
            ArrayList targetLinks = new ArrayList(_Identifiers.Values);
            // break links from end to start to preserve predictable iteration over the hash table
            for (int i = targetLinks.Count - 1; i >= 0; i--) {
                LinkedIdentifier targetLink = (LinkedIdentifier)targetLinks[i];
                // Entries already disposed earlier in this loop are skipped so Dispose is not
                // called twice.
                if (targetLink == null || targetLink.IsDisposed)
                    continue;
                SourceRange linkRange = targetLink.Range;
                if (range.Contains(linkRange) || (treatIntersectionAsInside && range.Intersects(linkRange)))
                    targetLink.Dispose();
            }
        }

        /// <summary>
        /// _ActiveLink becomes the first active identifier or null. The result is
        /// ActiveStateChanged when the active flag flips. While active, it is also Changed if no
        /// current identifier was in the previous set: previous [A], current [C] is Changed,
        /// previous [A, B], current [B] is not.
        /// </summary>
        private CheckActiveResult CheckActive(LinkedIdentifier[] activeIdentifiers) {
            bool currentIsActive = activeIdentifiers.Length > 0;
            if (currentIsActive)
                _ActiveLink = activeIdentifiers[0];
            else
                _ActiveLink = null;
            LinkedIdentifier[] previouslyActiveIdentifiers = _PreviouslyActiveIdentifiers;

            CheckActiveResult result = (_Active != currentIsActive) ? CheckActiveResult.ActiveStateChanged : CheckActiveResult.ActiveStateNotChanged;
            _Active = currentIsActive;
            // With no previous set, only the flip of _Active decides the result.
            if (currentIsActive && previouslyActiveIdentifiers != null) {
                bool isActiveIdentifiersChanged = false;
                for (int i = 0; i < activeIdentifiers.Length; i++) {
                    for (int j = 0; j < previouslyActiveIdentifiers.Length; j++) {
                        if (previouslyActiveIdentifiers[j] == activeIdentifiers[i])  {
                            result = CheckActiveResult.ActiveStateNotChanged;
                            // The flag marks that an identifier shared with the previous set was
                            // found, which ends both loops.
                            isActiveIdentifiersChanged = true;
                            break;
                        }
                    }
                    if (isActiveIdentifiersChanged)
                        break;                    
					}
                if (!isActiveIdentifiersChanged)
                    result = CheckActiveResult.ActiveStateChanged;
                }
            

            // The current set becomes the baseline for the next call, even when empty.
            _PreviouslyActiveIdentifiers = activeIdentifiers;
            return result;
        }

        /// <summary>
        /// A link that is not in this list counts as no active link, which makes the list inactive.
        /// </summary>
        public CheckActiveResult CheckActive(LinkedIdentifier activeLink) {
            LinkedIdentifier[] activeIdentifiers = new LinkedIdentifier[] {};
            if (activeLink != null && _Identifiers.Contains(activeLink))
                activeIdentifiers = new LinkedIdentifier[] { activeLink };

            return CheckActive(activeIdentifiers);
        }
        private bool InSingleFile() {
            return _MultiDocumentContainer == null;
        }

        /// <summary>
        /// Disposes links inside the deleted range, using recent or current coordinates. An exact
        /// match is kept unless undo or redo runs in multi-file mode. If that pass meets the active
        /// link, every link in the list is disposed instead.
        /// </summary>
        public void DeleteRange(SourceRange range, bool useRecentCoordinates) {
            ArrayList linkedIdentifiers = new ArrayList(_Identifiers.Values);
            bool hasActiveLink = false;
            for (int i = 0; i < linkedIdentifiers.Count; i++) {
                LinkedIdentifier linkedIdentifier = (LinkedIdentifier)linkedIdentifiers[i];
                    // Restored links are kept regardless of the range.
                    if (linkedIdentifier.IsDisposed || linkedIdentifier.WasRestored)
                        continue;
                SourceRange identifierRange;
                if (useRecentCoordinates)
                    identifierRange = linkedIdentifier.RecentRange;
                else
                    identifierRange = linkedIdentifier.Range;
                if (range.Contains(identifierRange)) {
                    // A range equal to the link is the link's own text being replaced; outside
                    // multi-file undo or redo the link survives.
                    if (range == identifierRange) {
                        if ((CodeRush.UndoStack.IsUndoing || CodeRush.UndoStack.IsRedoing) && !InSingleFile()) {
                            // With an active link, other exactly matched links are left alone and
                            // reaching the active one stops the loop, so the whole list is
                            // disposed below.
                            if (_ActiveLink != null) {
                                if (linkedIdentifier != (LinkedIdentifier)_ActiveLink)
                                    continue;
                                    hasActiveLink = true;
                                    break;
                            }
                            linkedIdentifier.Dispose();
                        }
                        continue;
                    }
                    // the lid withing the range being deleted
                    if (
                        (CodeRush.UndoStack.IsUndoing || CodeRush.UndoStack.IsRedoing) && 
                        !InSingleFile() && 
                        _ActiveLink != null && 
                        linkedIdentifier == _ActiveLink) {
                        hasActiveLink = true;
                        break;
                    }
                    // this might happen from TextDocument.ReplaceSelectedText. In this case we don't need to dispose id
                    if (identifierRange.IsPoint && (identifierRange.Start == range.End)) {
                        continue;
                    }
                    linkedIdentifier.Dispose();
                }
            }
            // Undoing or redoing over the active link in multi-file mode drops the whole list, not
            // just that link.
            if (hasActiveLink) {
                for (int i = 0; i < linkedIdentifiers.Count; i++) {
                    LinkedIdentifier linkedIdentifier = (LinkedIdentifier)linkedIdentifiers[i];
                    if (!linkedIdentifier.IsDisposed)
                        linkedIdentifier.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns an empty array, never null, before the first CheckActive call.
        /// </summary>
        public LinkedIdentifier[] GetPreviouslyActiveIdentifiers() {
            if (_PreviouslyActiveIdentifiers == null)
                return new LinkedIdentifier[] { };
            return _PreviouslyActiveIdentifiers;
        }

        /// <summary>
        /// Uses the live selection of the last active view; no usable selection gives an empty
        /// array.
        /// </summary>
        public LinkedIdentifier[] GetActiveIdentifiers() {
            SourcePoint activePoint, anchorPoint;
            if (!GetSelectionPoints(out activePoint, out anchorPoint))
                return new LinkedIdentifier[] { };

            return GetActiveIdentifiers(activePoint, anchorPoint);
        }

        /// <summary>
        /// Returns the links whose Contains accepts both points, in document order; an empty point
        /// gives an empty array.
        /// </summary>
        public LinkedIdentifier[] GetActiveIdentifiers(SourcePoint activePoint, SourcePoint anchorPoint) {
            ArrayList lidList = new ArrayList();
            if (activePoint.IsEmpty || anchorPoint.IsEmpty)
                return new LinkedIdentifier[] { };

            for (int i = 0, c = _Identifiers.Count; i < c; i++) {
                LinkedIdentifier identifier = (LinkedIdentifier)_Identifiers[i];
                if (identifier.Contains(activePoint, anchorPoint))
                    lidList.Add(identifier);
            }
            return (LinkedIdentifier[])lidList.ToArray(typeof(LinkedIdentifier));
        }

        public DevExpress.CodeRush.Core.ILinkedIdentifier GetPreviousIdentifier(SourcePoint point) {
            return GetPreviousIdentifier(point, false);
        }

        /// <summary>
        /// Picks the link whose end is the latest one still before the point, optionally only
        /// untouched links. With ends (3,5), (7,2), (9,1) and point (8,0) it returns the link
        /// ending at (7,2).
        /// </summary>
        public DevExpress.CodeRush.Core.ILinkedIdentifier GetPreviousIdentifier(SourcePoint point, bool takeUnTouchedIdentifier) {
            DevExpress.CodeRush.Core.ILinkedIdentifier result = null;
            SourcePoint nextLinkEndPoint = SourcePoint.Empty;
            for (int i = 0; i < Count; i++) {
                LinkedIdentifier identifier = this[i];
                SourcePoint curIdentifierEndPoint = identifier.Range.End;
                if (curIdentifierEndPoint < point) {
                    // nextLinkEndPoint starts as SourcePoint.Empty, which marks that no candidate
                    // has been chosen yet.
                    if (curIdentifierEndPoint > nextLinkEndPoint || nextLinkEndPoint == SourcePoint.Empty) {
                        if (!takeUnTouchedIdentifier || !identifier.Touched) {
                            result = identifier;
                            nextLinkEndPoint = curIdentifierEndPoint;
                        }
                    }
                }
            }
            // Nothing before the point: wrap to the last (or last untouched) link here, unless a
            // previous file's list supplies one, which takes precedence.
            if (result == null) {
                if (Count > 0) {
                    if (!takeUnTouchedIdentifier)
                        result = this[Count - 1];
                    else
                        result = LastUnTouchedIdentifier;
                }
                LinkedIdentifier linkFromPrevList = TakeIdentifierFromPreviousList(takeUnTouchedIdentifier);
                if (linkFromPrevList != null)
                    result = linkFromPrevList;
            }
            return result;
        }

        public DevExpress.CodeRush.Core.ILinkedIdentifier GetNextIdentifier(SourcePoint point) {
            return GetNextIdentifier(point, false);
        }

        /// <summary>
        /// Mirror of GetPreviousIdentifier: picks the link whose start is the earliest one after
        /// the point. With starts (2,0), (5,4) and point (3,1) it returns the link starting at
        /// (5,4).
        /// </summary>
        public DevExpress.CodeRush.Core.ILinkedIdentifier GetNextIdentifier(SourcePoint point, bool takeUnTouchedIdentifier) {
            DevExpress.CodeRush.Core.ILinkedIdentifier result = null;
            SourcePoint nextLinkStartPoint = SourcePoint.Empty;
            for (int i = 0; i < Count; i++) {
                LinkedIdentifier identifier = this[i];
                SourcePoint curIdentifierStartPoint = identifier.Range.Start;
                if (curIdentifierStartPoint > point) {
                    if (curIdentifierStartPoint < nextLinkStartPoint || nextLinkStartPoint == SourcePoint.Empty) {
                        if (!takeUnTouchedIdentifier || !identifier.Touched) {
                            result = identifier;
                            nextLinkStartPoint = curIdentifierStartPoint;
                        }
                    }
                }
            }
            // Nothing after the point: wrap to the first (or first untouched) link here, unless a
            // next file's list supplies one, which takes precedence.
            if (result == null) {
                if (Count > 0) {
                    if (!takeUnTouchedIdentifier)
                        result = this[0];
                    else
                        result = FirstUnTouchedIdentifier;

                }
                LinkedIdentifier linkFromNextList = TakeIdentifierFromNextList(takeUnTouchedIdentifier);
                if (linkFromNextList != null)
                    result = linkFromNextList;
            }
            return result;
        }

        /// <summary>
        /// Requires an exact range match against RecentRange or Range; an empty range returns null
        /// at once.
        /// </summary>
        public LinkedIdentifier GetEqualLink(SourceRange range, bool useRecentRange) {
            if (range.IsEmpty) return null;
            for (int i = 0; i < Count; i++) {
                LinkedIdentifier item = this[i];
                if (useRecentRange) {
                    if (item.RecentRange == range)
                        return item;
                }
                else
                    if (item.Range == range)
                        return item;
            }
            return null;
        }

        /// <summary>
        /// Returns String.Empty in single-file mode; otherwise the container resolves the path from
        /// this list's document.
        /// </summary>
        public string GetNextFilePath() {
            if (_MultiDocumentContainer == null)
                return String.Empty;
            return _MultiDocumentContainer.GetNextFilePath(TextDocument, true);
        }

        public string GetPreviousFilePath() {
            if (_MultiDocumentContainer == null)
                return String.Empty;
            return _MultiDocumentContainer.GetPreviousFilePath(TextDocument, true);
        }

        public void UpdateAdornments() {
            UpdateAdornments(true);
        }

        /// <summary>
        /// Every link refreshes its adornment; the parameterless overload always forces recreation.
        /// </summary>
        public void UpdateAdornments(bool forseRecreation) {
            foreach (LinkedIdentifier linkedIdentifier in this)
                linkedIdentifier.UpdateLinkAdornment(forseRecreation);
        }

        public void RemoveAdornments() {
            foreach (LinkedIdentifier linkedIdentifier in this)
                linkedIdentifier.RemoveLinkAdornment();
        }

        public void GdiInvalidate() {
            foreach (LinkedIdentifier identifier in this)
                identifier.GdiInvalidate();
        }

        public void GdiPaint(EditorPaintEventArgs ea, System.Drawing.Color borderColor, System.Drawing.Color fillColor, System.Drawing.Color navLinkColor, System.Drawing.Color navFieldColor) {
            // A hint replaces both colours; the fill colour then passes through
            // LinkedIdentifierSettings.GetFillColor before painting.
            if (Hint != null) {
                borderColor = Hint.GetBorderColor(borderColor);
                fillColor = LinkedIdentifierSettings.GetFillColor(Hint.GetFillColor(fillColor));
            }
            foreach (LinkedIdentifier identifier in this)
                identifier.GdiPaint(ea, borderColor, fillColor, navLinkColor, navFieldColor);
        }

        public void GdiValidateClipRegion(EditorValidateClipRegionEventArgs ea) {
            foreach (LinkedIdentifier identifier in this)
                identifier.GdiValidateClipRegion(ea);
        }

        /// <summary>
        /// Copy of the links in document order; changing it does not change the list.
        /// </summary>
        public LinkedIdentifier[] GetLids() {
            return (LinkedIdentifier[])_Identifiers.ToArray(typeof(LinkedIdentifier));
        }

        public void InsertAffix() {
            foreach (LinkedIdentifier identifier in this)
                identifier.InsertAffix();
        }

        /// <summary>
        /// Looks only at the first link, so the list counts as nav fields when that link is one.
        /// </summary>
        bool ContainsNavFields() {
            if (Count == 0)
                return false;
            LinkedIdentifier linkedIdentifier = this[0];
            return linkedIdentifier != null && linkedIdentifier.IsNavField;
        }

        /// <summary>
        /// Works only in multi-file mode without nav fields. Any earlier marker is cleared first,
        /// which can roll back to it, and then a new marker is inserted on the undo stack.
        /// </summary>
        public void SaveUndoInfo() {
            if (_MultiDocumentContainer == null || ContainsNavFields())
                return;
            ClearUndoInfo();
            _UndoMarker = CodeRush.UndoStack.InsertMarker(TextDocument, "Link activated");
            _UndoMarkerWasSaved = true;
        }

        /// <summary>
        /// Rolls back only while the saved marker is still the last undo entry; the saved flag is
        /// reset in finally even if the rollback throws.
        /// </summary>
        public void ClearUndoInfo() {
            if (_MultiDocumentContainer == null || !_UndoMarkerWasSaved)
                return;
            try {
                if (CodeRush.UndoStack.MarkerIsLast(TextDocument, _UndoMarker)) {
                    string[] faked;
                    RollbackToSavedUndoAction(out faked);
                }
            } finally {
                _UndoMarkerWasSaved = false;
            }
        }

        /// <summary>
        /// Texts of all links, collected in document order.
        /// </summary>
        string[] GetLinksTexts() {
            ArrayList linksText = new ArrayList();
            foreach (ILinkedIdentifier link in this)
                linksText.Add(link.Text);
            return (string[])linksText.ToArray(typeof(string));
        }

        /// <summary>
        /// Returns false with an empty array when no marker is saved or the list is single-file.
        /// Link texts are read before the rollback, so they show the values from before the undo.
        /// </summary>
        public bool RollbackToSavedUndoAction(out string[] linksText) {
            linksText = new string[] { };
            if (!HasSavedUndoAction || _MultiDocumentContainer == null)
                return false;

            // Each view's selection is saved so the rollback cannot leave the caret moved; all are
            // restored and disposed in finally.
            var views = TextDocument.GetTextViews(false);
            var selections = new ISavedSelection[views.Length];
            for (int i = 0; i < views.Length; i++)
                selections[i] = views[i].Selection.Save();

            linksText = GetLinksTexts();
            CodeRush.LinkedIdentifiers.BeginLidChangeRollback();
            try {
                CodeRush.UndoStack.RollbackToMarker(TextDocument, _UndoMarker);
            } catch {
                return false;
            } finally {
                _UndoMarkerWasSaved = false;
                CodeRush.LinkedIdentifiers.CancelSelectionRestoring();
                for (int i = 0; i < views.Length; i++) {
                    selections[i].Restore();
                    selections[i].Dispose();
                }
                CodeRush.LinkedIdentifiers.EndLidChangeRollback();
            }
            return true;
        }

        /// <summary>
        /// Pushes linkText to each link whose text differs and returns true when at least one
        /// differed. Links that are not LinkedIdentifier are skipped.
        /// </summary>
        public bool ReseavePropagation(string propagationGourp, string linkText) {
            bool isNotFromPropagation = false;
            foreach (ILinkedIdentifier link in this) {
                LinkedIdentifier linkedIdentifier = link as LinkedIdentifier;
                if (linkedIdentifier == null)
                    continue;
                if (linkedIdentifier.Text != linkText) {
                    isNotFromPropagation = true;
                    linkedIdentifier.ReceivePropagation(propagationGourp, linkText);
                }
            }

            return isNotFromPropagation;
        }
        #endregion

        #region Public properties
        public bool HasSavedUndoAction {
            get { return _UndoMarkerWasSaved; }
        }
        public bool Active {
            get { return _Active; }
        }

        public LinkedIdentifier ActiveLink {
            get { return _ActiveLink; }
        }

        public TextDocument TextDocument {
            get { return _Storage.TextDocument; }
        }

        public LinkedIdentifierStorage Storage {
            get { return _Storage; }
        }

        public IMultiDocumentLinkedIdentifierContainter MultiDocumentContainer {
            get { return _MultiDocumentContainer; }
            // The as cast stores null for any container that is not a MultiDocumentLidContainer,
            // which puts the list in single-file mode.
            set { _MultiDocumentContainer = value as MultiDocumentLidContainer; }
        }
        #endregion

        #region Public indexers
        /// <summary>
        /// Index order is document order, as kept by AddLinkedIdentifier.
        /// </summary>
        public LinkedIdentifier this[int index] {
            get { return (LinkedIdentifier)_Identifiers[index]; }
        }
        #endregion
        #region IEnumerator Members
        public IEnumerator GetEnumerator() {
            return _Identifiers.GetEnumerator();
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// An unknown cookie does nothing.
        /// </summary>
        private void RemoveLinkAdornment(int cookie) {
            LinkedIdentifier identifier = _Identifiers.GetValueByKey(cookie) as LinkedIdentifier;
            if (identifier != null)
                identifier.RemoveLinkAdornment();
        }

        /// <summary>
        /// Finds the next free cookie, wrapping from int.MaxValue to int.MinValue and skipping any
        /// key still in use, then inserts the link at its sorted place and returns the cookie.
        /// </summary>
        internal int AddLinkedIdentifier(LinkedIdentifier lid) {
            do {
                if (_LastIdentifierCookie != int.MaxValue)
                    _LastIdentifierCookie++;
                else
                    _LastIdentifierCookie = int.MinValue;
            } while (_Identifiers.ContainsKey(_LastIdentifierCookie));

            SourcePoint point = lid.StartPoint;
            // When the loop never chooses a slot (empty list, or a start past every end), the link
            // is appended.
            int insertionIndex = _Identifiers.Count;
            int lowIndex = 0;
            int highIndex = _Identifiers.Count - 1;

            // Binary search for the first slot whose link ends at or after the new start while the
            // link before it ends at or before that start. With ends (1,5), (2,3), (4,1) and start
            // (3,0): mid 1 gives low 2, mid 2 fits, so index 2.
            while (lowIndex <= highIndex) {
                int midIndex = (lowIndex + highIndex) / 2;
                LinkedIdentifier midIdentifier = (LinkedIdentifier)_Identifiers[midIndex];
                // The new link starts after this one ends, so it belongs further right.
                if (point > midIdentifier.EndPoint) {
                    lowIndex = midIndex + 1;
                    continue;
                }
                if (midIndex > 0) {
                    LinkedIdentifier previousMidIdentifier = (LinkedIdentifier)_Identifiers[midIndex - 1];
                    // The new link starts before the previous link ends, so the slot lies further
                    // left.
                    if (point < previousMidIdentifier.EndPoint) {
                        highIndex = midIndex - 1;
                        continue;
                    }
                }
                insertionIndex = midIndex;
                break;
            }

            _Identifiers.Insert(insertionIndex, _LastIdentifierCookie, lid);
            return _LastIdentifierCookie;
        }

        /// <summary>
        /// Removes the link's adornment and entry. Outside Clear and disposal, the list disposes
        /// itself when no links remain, or when one remains and AllowOne is not set.
        /// </summary>
        internal void RemoveLinkedIdentifier(int cookie) {
            RemoveLinkAdornment(cookie);
            _Identifiers.Remove(cookie);
            if (!_Clearing && !IsDisposing && !IsDisposed)
                if ((Count == 1 && !AllowsOne) || Count == 0) {
                    if (Count == 1)
                        RemoveLinkAdornment(0);
                    Dispose();
                }
        }
        #endregion
        #region Public Methods
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, ITypeLinkClient client) {
            return Add(range, client, false);
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, ITextLinkClient client) {
            return Add(range, client, false);
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, ITypeLinkClient client, bool undoable) {
            return Add(range, client, string.Empty, string.Empty, undoable);
        }
        /// <summary>
        /// Builds a type-aware link with the given formatter names from the range's top and bottom
        /// and records a creation undo unit only when undoable.
        /// </summary>
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, ITypeLinkClient client, string formatIn, string formatOut, bool undoable) {
            TypeAwareLidData lidData = new TypeAwareLidData(this, range.Top, range.Bottom, client, _Storage.ColorInfo);
            lidData.InFormatterName = formatIn;
            lidData.OutFormatterName = formatOut;
            LinkedIdentifier lid = LidFactory.New(lidData);
            if (undoable)
                CodeRush.UndoStack.Add(TextDocument, new LidCreateUndoUnit(lid));
            return lid;
        }

        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, ITextLinkClient client, bool undoable) {
            return Add(range, client, string.Empty, string.Empty, undoable);
        }
        /// <summary>
        /// Same as the type-aware overload, but builds text link data from the given text client.
        /// </summary>
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, ITextLinkClient client, string formatIn, string formatOut, bool undoable) {
            LidData lidData = new TextLidData(this, range.Top, range.Bottom, client, _Storage.ColorInfo);
            lidData.InFormatterName = formatIn;
            lidData.OutFormatterName = formatOut;
            LinkedIdentifier lid = LidFactory.New(lidData);
            if (undoable)
                CodeRush.UndoStack.Add(TextDocument, new LidCreateUndoUnit(lid));
            return lid;
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range) {
            return Add(range, false);
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, bool undoable) {
            return Add(range, LinkType.General, Propagation.None, false, undoable);
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation) {
            return Add(range, type, propagation, false);
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, bool isNavField) {
            return Add(range, type, propagation, isNavField, false);
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool isNavField) {
            return Add(range, type, propagation, propagationGroup, isNavField, false);
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, bool isNavField, bool undoable) {
            return Add(range, type, propagation, null, isNavField, undoable);
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool isNavField, bool undoable) {
            return Add(range, type, propagation, propagationGroup, isNavField, string.Empty, string.Empty, undoable);
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, bool isNavField, string formatIn, string formatOut, bool undoable) {
            return Add(range, type, propagation, null, isNavField, formatIn, formatOut, undoable);
        }
        /// <summary>
        /// Link data is chosen by type, each with the current language's matching client; any other
        /// type leaves lid null. The AllowOne check runs either way, and an undo unit is added only
        /// for a created, undoable link.
        /// </summary>
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool isNavField, string formatIn, string formatOut, bool undoable) {
            LinkedIdentifier lid = null;
            LidData lidData = null;
            switch (type) {
                case LinkType.General:
                    lidData = new LidData(this, range.Top, range.Bottom, propagation, propagationGroup, isNavField, CodeRush.Language.GetLinkClient(), _Storage.ColorInfo);
                    break;
                case LinkType.Text:
                    lidData = new TextLidData(this, range.Top, range.Bottom, propagation, propagationGroup, isNavField, CodeRush.Language.GetTextLinkClient(), _Storage.ColorInfo);
                    break;
                case LinkType.TypeAware:
                    lidData = new TypeAwareLidData(this, range.Top, range.Bottom, propagation, propagationGroup, isNavField, CodeRush.Language.GetTypeLinkClient(), _Storage.ColorInfo);
                    break;
            }
            if (lidData != null) {
                lidData.InFormatterName = formatIn;
                lidData.OutFormatterName = formatOut;
                lid = LidFactory.New(lidData);
            }
            // A second propagation group makes the list keep working with a single link left.
            if (ShouldSetAllowsOne(propagationGroup))
                _Options |= LinkedIdentifierListOptions.AllowOne;
            if ((lid != null) && (undoable))
                CodeRush.UndoStack.Add(TextDocument, new LidCreateUndoUnit(lid));
            return lid;
        }
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, string formatIn, string formatOut) {
            return Add(range, formatIn, formatOut, false);
        }
        /// <summary>
        /// Builds formattable link data with the language's general link client and the given
        /// formatter names.
        /// </summary>
        public DevExpress.CodeRush.Core.ILinkedIdentifier Add(SourceRange range, string formatIn, string formatOut, bool undoable) {
            LinkedIdentifier lid = LidFactory.New(new FormattableLidData(this, range.Top, range.Bottom, CodeRush.Language.GetLinkClient(), _Storage.ColorInfo, formatIn, formatOut));
            if (undoable)
                CodeRush.UndoStack.Add(TextDocument, new LidCreateUndoUnit(lid));
            return lid;
        }
        /// <summary>
        /// Removal runs through the identifier's own Dispose.
        /// </summary>
        public void Remove(DevExpress.CodeRush.Core.ILinkedIdentifier identifier) {
            identifier.Dispose();
        }

        /// <summary>
        /// Disposes each link from a copy of the values; _Clearing keeps RemoveLinkedIdentifier
        /// from disposing the list during the loop and is reset in finally.
        /// </summary>
        public void Clear() {
            if (_Clearing)
                return;
            _Clearing = true;
            try {
                ArrayList identifiers = new ArrayList(_Identifiers.Values);
                for (int i = 0; i < identifiers.Count; i++) {
                    LinkedIdentifier identifier = (LinkedIdentifier)identifiers[i];
                    if (!identifier.IsDisposed)
                        identifier.Dispose();
                }
            } finally {
                _Clearing = false;
            }
        }

        /// <summary>
        /// Returns null, not an empty array, for an empty point; otherwise links whose current
        /// Range holds the point.
        /// </summary>
        public DevExpress.CodeRush.Core.ILinkedIdentifier[] GetLinksAtPoint(DevExpress.CodeRush.StructuralParser.SourcePoint point) {
            if (point.IsEmpty) return null;
            ArrayList result = new ArrayList();
            foreach (LinkedIdentifier lid in this)
                if (lid.Range.Contains(point))
                    result.Add(lid);
            return (DevExpress.CodeRush.Core.ILinkedIdentifier[])result.ToArray(typeof(DevExpress.CodeRush.Core.ILinkedIdentifier));
        }

        /// <summary>
        /// Same containment test as BreakLinksInRange, but the matching links are returned instead
        /// of disposed.
        /// </summary>
        public DevExpress.CodeRush.Core.ILinkedIdentifier[] Find(SourceRange range, LinkedIdentifierFindOptions options) {
            bool treatIntersectionAsInside = (options & LinkedIdentifierFindOptions.TreatIntersectionAsInside) == LinkedIdentifierFindOptions.TreatIntersectionAsInside;
            ArrayList result = new ArrayList();
            foreach (LinkedIdentifier lid in this) {
                SourceRange lidRange = lid.Range;
                if (range.Contains(lidRange) || (treatIntersectionAsInside && range.Intersects(lidRange)))
                    result.Add(lid);
            }
            return (DevExpress.CodeRush.Core.ILinkedIdentifier[])result.ToArray(typeof(DevExpress.CodeRush.Core.ILinkedIdentifier));
        }

        public DevExpress.CodeRush.Core.ILinkedIdentifier[] Find(SourceRange range) {
            return Find(range, LinkedIdentifierFindOptions.None);
        }

        /// <summary>
        /// Matches by reference only, so an equal but different link object is not found.
        /// </summary>
        public bool Contains(ILinkedIdentifierInfo link) {
            foreach (LinkedIdentifier lid in this)
                if (lid == link)
                    return true;
            return false;
        }

        /// <summary>
        /// A null group matches links with no group; otherwise string.Compare must report the group
        /// names equal.
        /// </summary>
        public ILinkedIdentifierInfo[] GetLinksInGroup(string groupName) {
            List<ILinkedIdentifierInfo> links = new List<ILinkedIdentifierInfo>();
            foreach (LinkedIdentifier link in this) {
                if (link.PropagationGroup == null && groupName == null || 
                    string.Compare(link.PropagationGroup, groupName) == 0) {
                    links.Add(link);
                }
            }
            return links.ToArray();
        }

        public void ApplyDeferredPropogations() {
            foreach (LinkedIdentifier link in this)
                link.ApplyDeferredPropogations();
        }
        #endregion

        #region ILinkedIdentifierList Members
        /// <summary>
        /// Storage recomputes activity first, so adornments are rebuilt and the GDI areas
        /// invalidated with the current active state.
        /// </summary>
        void ILinkedIdentifierList.Invalidate() {
            _Storage.CheckActive();
            UpdateAdornments();
            GdiInvalidate();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Set from the constructor options, the Options setter, or by Add when a second
        /// propagation group appears.
        /// </summary>
        public bool AllowsOne {
            get {
                return (_Options & LinkedIdentifierListOptions.AllowOne) == LinkedIdentifierListOptions.AllowOne;
            }
        }
        public int Count {
            get { return _Identifiers.Count; }
        }
        public LidHint Hint {
            get { return _LidHint; }
            set { _LidHint = value; }
        }
        public string ID {
            get {
                return _ID;
            } set {
                // Assigning the current value returns early.
                if (_ID == value)
                    return;
                _ID = value;
            }
        }
        public LinkedIdentifierListOptions Options {
            get {
                return _Options;
            }
            set {
                // Assigning the current value returns early.
                if (_Options == value)
                    return;
                _Options = value;
            }
        }
        ILinkedIdentifierStorage ILinkedIdentifierList.Storage {
            get { return _Storage; }
        }
        #endregion
    }
}
