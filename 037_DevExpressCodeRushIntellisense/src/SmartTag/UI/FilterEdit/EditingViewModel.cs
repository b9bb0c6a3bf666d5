/*
 * Extends the code-view editing model with a command that pastes only the first non-blank
 * clipboard line. The command is created on first read. It can run only when there is an editable
 * document and the clipboard holds text. Its edit goes through `DoEdit`, which holds the document
 * lock, cancels pending formatting, invalidates the scroll measure and runs the edit. `DoEdit`
 * then reformats in `finally`, so formatting resumes even when the edit throws.
 */
using System;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.Editing;
using DevExpress.Xpf.CodeView.ViewModel;
using System.Windows.Input;
using RelayCommandExt = DevExpress.CodeRush.Wpf.RelayCommandExt;
using System.Windows;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit {
    public class EditingViewModel : DevExpress.Xpf.CodeView.Editing.EditingViewModel {
        public EditingViewModel(IDocumentViewModel modelForDecorate) : base(modelForDecorate) {
        }
        ICommand insertLineFromClipboard;
        IScrollableViewModel ScrollModel {
            get { return Decorator.GetDecorated<IScrollableViewModel>(); }
        }
        /// <summary>
        /// Any exception from the action is caught and discarded.
        /// </summary>
        void DoEdit<T>(Action<T> action, T arg) {
            lock(EditableDocument.SyncObj) {
                EditableDocument.CancelUpdateFormat();
                try {
                    if(ScrollModel != null)
                        ScrollModel.InvalidateMeasure();
                    action(arg);
                } catch {
                } finally {
                    UpdateFormat();
                }
            }
        }
        void DoInsertFromClipboard(object obj) {
            DoEdit<object>(o => {
                // Any selected text is replaced. The paste sits between two `NeedMerge = false`
                // settings on the undo manager.
                DeleteSelectedText();
                UndoManager.NeedMerge = false;
                string text = ProcessClipboardText(Clipboard.GetText());
                ChangeProcessor.InsertBefore(CursorPosition, text);
                // The selection after the insert is saved for undo, and the cursor then moves past
                // the text. For example, 5 characters inserted at 10 leave the cursor at 15.
                Span insertedText = Selection;
                CursorPosition += text.Length;
                UndoManager.SaveSelection(insertedText);
                UndoManager.NeedMerge = false;
            }, obj);
        }
        bool CanInsertFromClipboard(object obj) {
            return EditableDocument != null && !string.IsNullOrEmpty(Clipboard.GetText());
        }
        /// <summary>
        /// Returns the first line that is still non-empty after trailing CR, LF and tab are
        /// trimmed. Leading whitespace and trailing spaces are kept, so a line of spaces counts.
        /// For example, lines "", "\t" and "  abc\t" give "  abc". Null or empty input gives an
        /// empty string.
        /// </summary>
        internal static string ProcessClipboardText(string clipboardText) {
            if(string.IsNullOrEmpty(clipboardText))
                return string.Empty;
            var spans = clipboardText.SplitLines();
            foreach(var span in spans) {
                if(span.Equals(SpanWithTab.Empty)) continue;
                string lineText = clipboardText.Substring(span.Span.Start, span.Span.Length);
#pragma warning disable CA1307
                lineText = lineText.TrimEnd('\r', '\n', '\t');
#pragma warning restore CA1307
                if(!string.IsNullOrEmpty(lineText))
                    return lineText;
            }
            return string.Empty;
        }
        public ICommand InsertLineFromClipboard {
            get {
                if(insertLineFromClipboard == null)
                    insertLineFromClipboard = RelayCommandExt.Command(new Action<object>(DoInsertFromClipboard), new Func<object, bool>(CanInsertFromClipboard), false);
                return insertLineFromClipboard;
            }
        }
    }
}
