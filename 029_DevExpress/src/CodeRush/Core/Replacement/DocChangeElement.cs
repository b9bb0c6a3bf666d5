/*
 * Collects changes aimed at one open editor document, or at a source file with no document, and
 * applies them in a single pass. ApplyChanges clears every change's links, then runs each change
 * in the order added, making the other insertion-point changes inside its range fully pushable
 * while it runs. Afterwards it formats the method, property or accessor that held the first
 * change. A disk change skips the document and passes the file changes built from its
 * SetTextChange entries to CodeRush.File. After one apply, further applies return at once, and the
 * range, text and edit-point queries read the same change list.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement
{
    public class DocChangeElement : IDocChangeElement
    {
        /// <summary>
        /// Null for a disk change; IsDiscChange is true exactly when this field is null.
        /// </summary>
        private TextDocument _Document;
        private SourceFile _DiskFile;
        /// <summary>
        /// Maps each link text to the linked identifier list that GetDefaultLinksList created for
        /// it on first request.
        /// </summary>
        private Hashtable _DefaultLinkLists;
        private string _DocumentFullName;
        private ChangeCollection _Changes;
        /// <summary>
        /// Set once ApplyChanges has run, even if an edit threw, because it is set in a finally
        /// block; after that ApplyChanges returns at once and FormFileChanges returns an empty
        /// collection.
        /// </summary>
        private bool _TextWasChanged;
        /// <summary>
        /// On by default; when it is off, ApplyChanges skips formatting but still makes its edits.
        /// </summary>
        private bool _FormatNecessity;
        /// <summary>
        /// When set and ApplyChanges gets no context, the source is reparsed if its text changed,
        /// before any change runs.
        /// </summary>
        private bool _SingleParsing;
        /// <summary>
        /// Holds the changes whose push options BeginUpdate saved and overrode; EndUpdate restores
        /// and empties it around each single change.
        /// </summary>
        private ChangeCollection _ModifiedChanges;
        /// <summary>
        /// Shared defaults for both public constructors; it leaves the change collections null, so
        /// each public constructor must create them.
        /// </summary>
        private DocChangeElement()
        {
            _TextWasChanged = false;
            _FormatNecessity = true;
            _SingleParsing = false;
            _DefaultLinkLists = new Hashtable();
        }
        public DocChangeElement(TextDocument document) :
            this()
        {
            _Document = document;
            _DocumentFullName = document.FullName;
            _Changes = new ChangeCollection();
            _ModifiedChanges = new ChangeCollection();
        }
        /// <summary>
        /// Disk-file form: with _Document null, IsDiscChange is true and FileNode returns this
        /// file.
        /// </summary>
        public DocChangeElement(SourceFile diskFile) :
            this()
        {
            _Document = null;
            _DiskFile = diskFile;
            _DocumentFullName = diskFile.Name;
            _Changes = new ChangeCollection();
            _ModifiedChanges = new ChangeCollection();
        }
        /// <summary>
        /// True only when the document is non-null and still among the open text documents,
        /// compared by reference.
        /// </summary>
        private bool IsDocumentValid()
        {
            if (_Document == null)
                return false;
            foreach (TextDocument textDocument in CodeRush.Documents.AllTextDocuments)
                if (textDocument == _Document)
                    return true;
            return false;
        }
        /// <summary>
        /// Returns the element itself when it is a method, property or accessor; otherwise it looks
        /// for the nearest enclosing method, then property, then event accessor, in that order, and
        /// returns null when none encloses it.
        /// </summary>
        private LanguageElement GetParentMethodOrProperty(LanguageElement element)
        {
            if (element == null)
                return null;
            if (element is Method || element is Property || element is Accessor)
                return element;
            Method method = element.GetParentMethod();
            if (method != null)
                return method;
            Property property = element.GetParentProperty();
            if (property != null)
                return property;
            Accessor accessor = element.GetParentEventAccessor();
            if (accessor != null)
                return accessor;
            return null;
        }
        /// <summary>
        /// Gives null for a disk change or when the document has no linked-identifier storage; each
        /// new list is set to AllowsOne.
        /// </summary>
        private ILinkedIdentifierList CreateNewLinkList()
        {
            ILinkedIdentifierList result = null;
            if (_Document == null)
                return result;
            ILinkedIdentifierStorage storage = CodeRush.LinkedIdentifiers.GetStorage(_Document);
            if (storage == null)
                return result;
            result = storage.NewList();
            result.Options = LinkedIdentifierListOptions.AllowsOne;
            return result;
        }
        /// <summary>
        /// Only the first change is used: its start point is looked up in the file's tree, and the
        /// range of the enclosing member is returned. If any step finds nothing (no file node, no
        /// changes, empty start, no element, no member), the result is SourceRange.Empty and
        /// nothing gets formatted.
        /// </summary>
        private SourceRange GetFormatRange()
        {
            SourceRange sourceRange = SourceRange.Empty;
            if (FileNode == null)
                return sourceRange;
            if (_Changes == null || _Changes.Count == 0)
                return sourceRange;
            SourceRange changeRange = _Changes[0].GetChangeRange();
            if (changeRange.Start == SourcePoint.Empty)
                return sourceRange;
            LanguageElement elem = ((LanguageElement)FileNode).GetChildAt(changeRange.Start);
            if (elem == null)
                return sourceRange;
            LanguageElement formatElem = GetParentMethodOrProperty(elem);
            if (formatElem == null)
                return sourceRange;
            return formatElem.Range;
        }
        private void FormatCode(SourceRange range)
        {
            if (range == SourceRange.Empty || _Document == null)
                return;
            _Document.Format(range);
        }
        private SourceRange CombineRanges(SourceRange first, SourceRange second)
        {
            if (first == SourceRange.Empty && second == SourceRange.Empty)
                return SourceRange.Empty;
            if (first == SourceRange.Empty || first.Start == first.End)
                return second;
            if (second == SourceRange.Empty || second.Start == second.End)
                return first;
            first = first.LogicalRange;
            second = second.LogicalRange;
            SourcePoint start = first.Start;
            if (second.Start < start)
                start = second.Start;
            SourcePoint end = first.End;
            if (second.End > end)
                end = second.End;
            return new SourceRange(start, end);
        }
        /// <summary>
        /// Collects the zero-width changes (insertion points) inside the range; this can include
        /// the change whose range was passed, which BeginUpdate skips.
        /// </summary>
        private ChangeCollection GetSinglePointChanges(SourceRange range)
        {
            ChangeCollection result = new ChangeCollection();
            if (range.IsEmpty)
                return result;
            int count = _Changes.Count;
            for (int i = 0; i < count; i++)
            {
                SourceRange changeRange = _Changes[i].GetChangeRange();
                if ((changeRange.Start == changeRange.End) && range.Contains(changeRange))
                    result.Add(_Changes[i]);
            }
            return result;
        }
        /// <summary>
        /// The list is cleared first, so EndUpdate restores only this change's neighbours. The
        /// change itself is skipped, and the other insertion points in its range are made totally
        /// pushable so they can move with its edit.
        /// </summary>
        private void BeginUpdate(Change change)
        {
            _ModifiedChanges.Clear();
            if (change == null)
                return;
            SourceRange range = change.GetChangeRange();
            ChangeCollection selectedChanges = GetSinglePointChanges(range);
            if (selectedChanges == null)
                return;
            int count = selectedChanges.Count;
            for (int i = 0; i < count; i++)
            {
                if (selectedChanges[i] == change)
                    continue;
                selectedChanges[i].SavePushOptions();
                selectedChanges[i].MakeTotallyPushable();
                _ModifiedChanges.Add(selectedChanges[i]);
            }
        }
        /// <summary>
        /// Clearing in finally keeps modified changes from carrying over to the next change even if
        /// a restore throws.
        /// </summary>
        private void EndUpdate()
        {
            if (_ModifiedChanges == null || _ModifiedChanges.Count == 0)
                return;
            try
            {
                int count = _ModifiedChanges.Count;
                for (int i = 0; i < count; i++)
                    _ModifiedChanges[i].RestoreDefaultPushOptions();
            }
            finally
            {
                _ModifiedChanges.Clear();
            }
        }
        private void ExecuteCustomChange(Change change, DocChangeContext context)
        {
            if (change == null)
                return;
            // EndUpdate runs in finally, so neighbours get their push options back even when
            // Execute throws.
            BeginUpdate(change);
            try { change.Execute(context); }
            finally { EndUpdate(); }
        }
        public void AddChange(Change change)
        {
            // Null is ignored; duplicates are not checked, so a change added twice runs twice.
            if (change == null)
                return;
            _Changes.Add(change);
        }
        public void ApplyChanges()
        {
            ApplyChanges(null);
        }
        public void ApplyChanges(DocChangeContext context)
        {
            if (_TextWasChanged)
                return;
            if (context == null && _SingleParsing)
                CodeRush.Source.ParseIfTextChanged();
            // A disk change (a file no document shows) has no document to edit: its changes are
            // written to the file through the text buffers, as a review of the changes writes them.
            if (IsDiscChange)
            {
                CodeRush.File.ApplyChanges(FormFileChanges(context));
                _TextWasChanged = true;
                return;
            }
            // The format range is taken before any edit and bound to the document, so it follows
            // the text the changes insert or remove.
            SourceRange formatRange = GetFormatRange();
            if (_Document != null && formatRange != SourceRange.Empty)
                formatRange.BindToCode(_Document);
            try
            {
                int i;
                int count = _Changes.Count;
                // All links are cleared before any change executes, rather than one by one as each
                // change runs.
                for (i = 0; i < count; i++)
                    _Changes[i].ClearLinks();
                for (i = 0; i < count; i++)
                    ExecuteCustomChange(_Changes[i], context);
            }
            finally
            {
                // The binding is dropped before formatting. FormatCode does nothing for an empty
                // range, and nothing is formatted when FormatNecessity is turned off.
                if (!formatRange.IsEmpty && formatRange.IsBoundToCode)
                    formatRange.RemoveBinding();
                if (_FormatNecessity)
                    FormatCode(formatRange);
                _TextWasChanged = true;
            }
        }
        /// <summary>
        /// Saves each change's options before overriding them, so RestoreDefaultPushOptions can
        /// bring them back; the two are meant to be called as a pair.
        /// </summary>
        public void MakeTotallyPushable()
        {
            int count = _Changes.Count;
            for (int i = 0; i < count; i++)
            {
                _Changes[i].SavePushOptions();
                _Changes[i].MakeTotallyPushable();
            }
        }
        public void RestoreDefaultPushOptions()
        {
            int count = _Changes.Count;
            for (int i = 0; i < count; i++)
                _Changes[i].RestoreDefaultPushOptions();
        }
        /// <summary>
        /// Points the element at a replacement document and rebinds every change to code; a null
        /// document leaves everything unchanged.
        /// </summary>
        public void RefreshDocument(TextDocument newDocument)
        {
            if (newDocument == null)
                return;
            _Document = newDocument;
            int count = _Changes.Count;
            for (int i = 0; i < count; i++)
                _Changes[i].BindToCode();
        }
        /// <summary>
        /// Creates one list for each distinct link text and returns the same list on later calls.
        /// Null or empty text, or no available list (disk change, no storage), gives null and
        /// stores nothing.
        /// </summary>
        public ILinkedIdentifierList GetDefaultLinksList(string linkText)
        {
            if (linkText == null || linkText == string.Empty || _DefaultLinkLists == null)
                return null;
            if (!_DefaultLinkLists.ContainsKey(linkText))
            {
                ILinkedIdentifierList linkIdentifierList = CreateNewLinkList();
                if (linkIdentifierList == null)
                    return null;
                _DefaultLinkLists.Add(linkText, linkIdentifierList);
            }
            return _DefaultLinkLists[linkText] as ILinkedIdentifierList;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FileChangeCollection FormFileChanges(DocChangeContext context)
        {
            FileChangeCollection fileChanges = new FileChangeCollection();
            if (_TextWasChanged)
                return fileChanges;
            int count = _Changes.Count;
            for (int i = 0; i < count; i++)
            {
                SetTextChange change = _Changes[i] as SetTextChange;
                if (change != null)
                    change.AddFileChanges(fileChanges, context);
            }
            return fileChanges;
        }
        public SourceRange GetChangesRange()
        {
            // Union of the non-empty SetTextChange ranges, built with CombineRanges; the result is
            // empty when there are none.
            SourceRange result = SourceRange.Empty;
            if (_Changes == null || _Changes.Count == 0)
                return result;
            int count = _Changes.Count;
            for (int i = 0; i < count; i++)
            {
                SetTextChange change = _Changes[i] as SetTextChange;
                if (change != null)
                {
                    if (change.Range.IsEmpty)
                        continue;
                    result = CombineRanges(result, change.Range);
                }
            }
            return result;
        }
        public string GetChangesText()
        {
            if (_Changes == null || _Changes.Count == 0)
                return string.Empty;
            System.Collections.Specialized.StringCollection strings = new System.Collections.Specialized.StringCollection();
            int count = _Changes.Count;
            for (int i = 0; i < count; i++)
            {
                SetTextChange change = _Changes[i] as SetTextChange;
                if (change == null || change.NewText == string.Empty)
                    continue;
                strings.Add(change.NewText);
            }
            return CodeRush.StrUtil.JoinLines(strings);
        }
        public TextChangeArgs GetTextChangeArgs()
        {
            SourceRange changesRange = GetChangesRange();
            string text = GetChangesText();
            TextChangeArgs args = new TextChangeArgs(_Document, changesRange, text);
            args.TextWasChanged = _TextWasChanged;
            return args;
        }
        public ArrayList GetEditPoints()
        {
            ArrayList editPoints = new ArrayList();
            if (_Changes == null || _Changes.Count == 0)
                return editPoints;
            int count = _Changes.Count;
            for (int i = 0; i < count; i++)
            {
                ArrayList changeEditPoints = _Changes[i].GetEditPoints();
                if (changeEditPoints == null)
                    continue;
                editPoints.AddRange(changeEditPoints);
            }
            return editPoints;
        }
        public TextDocument Document
        {
            get { return _Document; }
        }
        public bool IsDiscChange
        {
            get { return _Document == null; }
        }
        public SourceFile FileNode
        {
            // For a document this is the file node cast to SourceFile, which gives null if the
            // node is of another type.
            get
            {
                if (IsDiscChange)
                    return _DiskFile;
                else
                    return _Document.FileNode as SourceFile;
            }
        }
        public string DocumentFullName
        {
            get { return _DocumentFullName; }
        }
        public bool DocumentIsValid
        {
            // Recomputed on every read by scanning the open documents.
            get { return IsDocumentValid(); }
        }
        public ChangeCollection Changes
        {
            get { return _Changes; }
        }
        public bool FormatNecessity
        {
            get { return _FormatNecessity; }
            set { _FormatNecessity = value; }
        }
        public bool SingleParsing
        {
            get { return _SingleParsing; }
            set { _SingleParsing = value; }
        }
    }
}
