// Stand-in for the selection and editing models of DevExpress.Xpf.CodeView, the maker's WPF code
// viewer (not served by any registry). Both decorate a document view model: the selection model
// keeps the caret and the selected span and has commands to start, expand and end a selection or
// select a token, a line or all; the editing model inserts typed or pasted text at the caret,
// replacing the selection, through a change processor that the undo manager records.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Mvvm;
using DevExpress.Xpf.CodeView.Selection;
using DevExpress.Xpf.CodeView.ViewModel;

namespace DevExpress.Xpf.CodeView.Selection {
    public interface ISelectionViewModel : IDocumentViewModel {
        IDocumentViewModel DecoratedModel { get; }
        bool HasCursor { get; set; }
        bool ShowCursor { get; set; }
        int CursorPosition { get; set; }
        int SelectionStart { get; }
        Span Selection { get; }
        ICommand StartSelection { get; }
        ICommand ExpandSelection { get; }
        ICommand EndSelection { get; }
        ICommand SelectToken { get; }
        ICommand SelectLine { get; }
        ICommand SelectAll { get; }
    }
    public interface ISelectionColorMap {
        Brush SelectedBackgroundBrush { get; }
        Color BarCursorBackground { get; }
    }
    public class SelectionViewModel : DocumentViewModelDecorator, ISelectionViewModel {
        public const string nameofHasCursor = nameof(HasCursor);
        bool hasCursor, showCursor, selecting;
        int anchor, cursor;

        public SelectionViewModel(IDocumentViewModel modelForDecorate) : base(modelForDecorate) {
            StartSelection = new DelegateCommand<int>(p => { selecting = true; Select(p, p); });
            ExpandSelection = new DelegateCommand<int>(p => Select(anchor, p), p => selecting);
            EndSelection = new DelegateCommand<int>(p => { Select(anchor, p); selecting = false; }, p => selecting);
            SelectToken = new DelegateCommand<int>(p => { Span token = GetToken(Clamp(p)); Select(token.Start, token.End); });
            SelectLine = new DelegateCommand<int>(p => { Span line = Document.GetLine(Document.GetLineIndex(Clamp(p))); Select(line.Start, line.End); });
            SelectAll = new DelegateCommand(() => Select(0, Document.Length));
        }
        public bool HasCursor {
            get { return hasCursor; }
            set { if(hasCursor != value) { hasCursor = value; RaisePropertyChanged(nameof(HasCursor)); } }
        }
        public bool ShowCursor {
            get { return showCursor; }
            set { if(showCursor != value) { showCursor = value; RaisePropertyChanged(nameof(ShowCursor)); } }
        }
        // Moving the caret drops the selection.
        public int CursorPosition {
            get { return cursor; }
            set { Select(value, value); }
        }
        public int SelectionStart { get { return anchor; } }
        public Span Selection { get { return Span.FromBounds(anchor, cursor); } }
        public ICommand StartSelection { get; }
        public ICommand ExpandSelection { get; }
        public ICommand EndSelection { get; }
        public ICommand SelectToken { get; }
        public ICommand SelectLine { get; }
        public ICommand SelectAll { get; }

        int Clamp(int position) { return Math.Max(0, Math.Min(Document.Length, position)); }
        void Select(int from, int to) {
            anchor = Clamp(from);
            cursor = Clamp(to);
            RaisePropertyChanged(nameof(Selection));
            RaisePropertyChanged(nameof(CursorPosition));
        }
        // The run of letters, digits and underscores around the position, or the one character there.
        Span GetToken(int position) {
            string text = Document.Text;
            Func<int, bool> isWord = i => i >= 0 && i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_');
            if(!isWord(position))
                return new Span(position, position < text.Length ? 1 : 0);
            int start = position, end = position;
            while(isWord(start - 1)) start--;
            while(isWord(end)) end++;
            return Span.FromBounds(start, end);
        }
    }
}
namespace DevExpress.Xpf.CodeView.Editing {
    public interface IEditingViewModel : IDocumentViewModel {
        IDocumentViewModel DecoratedModel { get; }
        IEditableDocument EditableDocument { get; }
        ICommand Input { get; }
        ICommand InsertFromClipboard { get; }
    }
    // The edits made through the change processor, newest last; an edit made while NeedMerge is set
    // joins the one before it.
    public class UndoManager {
        public class Change {
            public int Position;
            public string Removed = string.Empty;
            public string Inserted = string.Empty;
            public Span? SelectionAfter;
        }
        public List<Change> Changes { get; } = new List<Change>();
        public bool NeedMerge { get; set; }
        internal void Record(int position, string removed, string inserted) {
            Change last = Changes.Count > 0 ? Changes[Changes.Count - 1] : null;
            if(NeedMerge && last != null && last.Position + last.Inserted.Length == position && removed.Length == 0) {
                last.Inserted += inserted;
                return;
            }
            Changes.Add(new Change { Position = position, Removed = removed, Inserted = inserted });
            NeedMerge = true;
        }
        public void SaveSelection(Span selection) {
            if(Changes.Count > 0)
                Changes[Changes.Count - 1].SelectionAfter = selection;
        }
    }
    public class ChangeProcessor {
        readonly Func<IEditableDocument> document;
        readonly UndoManager undoManager;
        public ChangeProcessor(Func<IEditableDocument> document, UndoManager undoManager) {
            this.document = document;
            this.undoManager = undoManager;
        }
        public void InsertBefore(int position, string text) {
            if(string.IsNullOrEmpty(text))
                return;
            document().Insert(position, text);
            undoManager.Record(position, string.Empty, text);
        }
        public void Remove(Span span) {
            if(span.IsEmpty)
                return;
            string removed = document().Text.Substring(span.Start, span.Length);
            document().Remove(span);
            undoManager.Record(span.Start, removed, string.Empty);
        }
    }
    public class EditingViewModel : DocumentViewModelDecorator, IEditingViewModel {
        public EditingViewModel(IDocumentViewModel modelForDecorate) : base(modelForDecorate) {
            UndoManager = new UndoManager();
            ChangeProcessor = new ChangeProcessor(() => EditableDocument, UndoManager);
            Input = new DelegateCommand<string>(DoInput, text => EditableDocument != null && !string.IsNullOrEmpty(text));
            InsertFromClipboard = new DelegateCommand<object>(o => DoInput(Clipboard.GetText()), o => EditableDocument != null && Clipboard.ContainsText());
        }
        public IEditableDocument EditableDocument { get { return Document as IEditableDocument; } }
        public ICommand Input { get; }
        public ICommand InsertFromClipboard { get; }
        protected UndoManager UndoManager { get; }
        protected ChangeProcessor ChangeProcessor { get; }
        ISelectionViewModel SelectionModel { get { return Decorator.GetDecorated<ISelectionViewModel>(); } }
        protected Span Selection { get { return SelectionModel?.Selection ?? new Span(CursorPosition, 0); } }
        int cursorWithoutSelectionModel;
        protected int CursorPosition {
            get { return SelectionModel?.CursorPosition ?? cursorWithoutSelectionModel; }
            set {
                int position = Math.Max(0, Math.Min(Document.Length, value));
                if(SelectionModel != null) SelectionModel.CursorPosition = position;
                else cursorWithoutSelectionModel = position;
            }
        }
        protected void DeleteSelectedText() {
            Span selection = Selection;
            ChangeProcessor.Remove(selection);
            CursorPosition = selection.Start;
        }
        protected void UpdateFormat() {
            EditableDocument?.UpdateFormat();
        }
        void DoInput(string text) {
            lock(EditableDocument.SyncObj) {
                DeleteSelectedText();
                int position = CursorPosition;
                ChangeProcessor.InsertBefore(position, text);
                CursorPosition = position + text.Length;
            }
        }
    }
}
