/*
 * Shared machinery for actions that wrap the stream selection in fixed opening and closing text.
 * Embed calls EmbedCore and logs any exception. EmbedCore reads the selected text, opens a parent
 * undo, registers an EmbedUndo, then replaces the selection with start + text + end while marker
 * processing of text changes is suspended. QueryStatus decides Checked from a context expression
 * shared by all subclasses.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Contexts;
using DevExpress.CodeRush.Foundation.Markers;
using DevExpress.CodeRush.Foundation.Selection;
using DevExpress.CodeRush.Foundation.Undo;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Selection;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Selection.Embeddings
{
    abstract class EmbedParenthesesActionBase : ActionBase
    {
        /// <summary>
        /// Undo record for one embedding: it swaps the inserted text back for the original and
        /// restores the saved selection. The buffer is held weakly, so if the buffer has been
        /// collected, undo does nothing.
        /// </summary>
        sealed class EmbedUndo : UndoUnit
        {
            System.WeakReference<ITextBuffer> weakTextBuffer;
            ITextSavedSelection _OldSelectionSpan;
            string _OldText;
            string _NewText;
            int _InsertPos;

            public EmbedUndo(string description, ITextBuffer textBuffer, ITextView textView, ITextSavedSelection oldSelection, string oldText, string newText, int insertPos)
            {
                Description = description;
                weakTextBuffer = new System.WeakReference<ITextBuffer>(textBuffer);
                _OldSelectionSpan = oldSelection;
                _OldText = oldText;
                _NewText = newText;
                _InsertPos = insertPos;
            }
            protected override string Description { get; }

            protected override void Execute()
            {
                try
                {
                    ITextBuffer buffer;
                    if (!weakTextBuffer.TryGetTarget(out buffer))
                        return;

                    // For the old text a at position 10, the new text (a) spans 10..13. Deleting 3
                    // characters there and inserting a restores the original.
                    buffer.Delete(_InsertPos, _NewText.Length);
                    buffer.Insert(_InsertPos, _OldText);
                    _OldSelectionSpan.Restore();
                }
                catch { }
            }

            protected override UndoUnit ReverseUnit()
            {
                return null;
            }
        }

        bool EmbedCore(string start, string end, string description, bool moveCaretBefore)
        {
            var textBuffer = ActiveContext.GetActiveTextBuffer();
            var textView = ActiveContext.GetActiveTextView();
            if (textView == null)
                return false;
            var selection = textView.Selection;
            // Empty selections and non-stream modes are rejected, which leaves Handled false.
            if (selection.IsEmpty || selection.Mode != TextSelectionMode.Stream)
                return false;

            // The selection may run backwards, so the lower position is the anchor. For example,
            // selecting from 20 back to 12 embeds the text in 12..20 and inserts at 12.
            var startPos = Math.Min(selection.StartPosition, selection.EndPosition);

            var text = textBuffer.GetText(TextSpan.FromBounds(startPos, Math.Max(selection.StartPosition, selection.EndPosition)));
            IParentUndoUnit parentUndo;
            textBuffer.TryOpenParentUndo(description, out parentUndo);
            int caretPos = startPos;
            string insertText = start + text + end;

            if (!moveCaretBefore)
            {
                caretPos = insertText.Length + startPos;
			}

            // The undo unit is added before the edit and saves the selection as it stands now, so
            // undo can put back exactly this selection.
            textBuffer.AddUndo(new EmbedUndo(description, textBuffer, textView, textView.Selection.Save(), text, insertText, startPos));

            // Marker processing is suspended around the delete and insert. The finally block
            // restores it and closes the parent undo, even if the edit throws.
            Markers.SuppressProcessTextChanging();
            try
            {
                textBuffer.Delete(startPos, text.Length);
                textBuffer.Insert(startPos, insertText);
                // The caret goes to startPos, just before the opening text.
                if (moveCaretBefore)
                    textView.Caret.MoveTo(caretPos);
            }
            finally
            {
                textBuffer.CloseParentUndo(parentUndo);
                Markers.RestoreProcessTextChanging();
            }
            return true;
        }

        protected void Embed(ActionExecuteInfo info, string start, string end, string description, bool moveCaretBefore = false)
        {
            try
            {
                info.Handled = EmbedCore(start, end, description, moveCaretBefore);
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
#pragma warning restore CA1031
        }

        /// <summary>
        /// This check is sealed, so every subclass shares it. Checked needs a line-fragment,
        /// multi-line or whole-line selection while IntelliSense is not active. A null Context
        /// leaves only Available.
        /// </summary>
        protected sealed override void QueryStatus(ActionQueryStatusInfo info)
        {
            info.Flags = ActionQueryStatusFlags.Available;

            if (Context != null && Context.EvaluateContextExpression("([SelectionLineFragment] || [SelectionMultipleLines] || [SelectionWholeLine]) && !([IntellisenceActive])"))
                info.Flags |= ActionQueryStatusFlags.Checked;
        }

        [Import]
        internal IContextProviderServices Context
        {
            get; set;
        }

        [Import]
        protected internal IActiveContextServices ActiveContext
        {
            get; set;
        }

        [Import]
        internal IMarkerEngine Markers
        {
            get; set;
        }
    }
}
