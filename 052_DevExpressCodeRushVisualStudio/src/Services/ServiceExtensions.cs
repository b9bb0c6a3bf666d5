/*
 * Extension helpers that go from a Roslyn Document to the editor text buffer behind it, from that
 * buffer to a WPF text view, and then move the caret or set a selection in that view. Each
 * Document-level method first resolves the buffer through GetTextBuffer, then the view through the
 * ITextBuffer overload of GetTextView, and returns without doing anything when either step yields
 * null. The view is found by reflectively invoking a non-public static GetTextViews method on a
 * Roslyn editor type and taking the first view it lists. The selection helpers turn Roslyn
 * TextSpan values into editor spans on the view's current snapshot, place the caret at the active
 * end and then scroll it into view.
 */
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Host;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace DevExpress.CodeRush.VisualStudio.Services
{
    public static class ServiceExtensions
    {
        /// <summary>
        /// Returns null instead of throwing when the text is not already available (TryGetText does
        /// not load it), when there is no container, or when the container is not backed by an
        /// editor buffer.
        /// </summary>
        public static ITextBuffer GetTextBuffer(this Document document, CancellationToken cancellationToken = default)
        {
            SourceText sourceText = null;
            if (!document.TryGetText(out sourceText))
                return null;
            if (sourceText == null)
                return null;
            SourceTextContainer sourceTextContainer = sourceText.Container;
            if (sourceTextContainer == null)
                return null;
            return sourceTextContainer.TryGetTextBuffer();
        }
        public static IWpfTextView GetTextView(this Document document)
        {
            ITextBuffer sourceBuffer = document.GetTextBuffer();
            if (sourceBuffer == null)
                return null;
            return GetTextView(sourceBuffer);
        }
        /// <summary>
        /// This overload, the position-pair overload and SetCaret all act on the first view that
        /// GetTextView returns for the buffer, so only that one view changes.
        /// </summary>
        public static void Select(this Document document, TextSpan span, bool isReversed = false)
        {
            ITextBuffer sourceBuffer = document.GetTextBuffer();
            if (sourceBuffer == null)
                return;
            IWpfTextView textView = GetTextView(sourceBuffer);
            if (textView == null)
                return;
            textView.Select(span, isReversed);
        }
        /// <summary>
        /// Both positions are absolute buffer offsets. An anchor after the active point gives a
        /// reversed selection, as worked out in the ITextSelection overload.
        /// </summary>
        public static void Select(this Document document, int anchorPointPosition, int activePointPosition)
        {
            ITextBuffer sourceBuffer = document.GetTextBuffer();
            if (sourceBuffer == null)
                return;
            IWpfTextView textView = GetTextView(sourceBuffer);
            if (textView == null)
                return;
            textView.Select(anchorPointPosition, activePointPosition);
        }
        public static void SetCaret(this Document document, int position)
        {
            ITextBuffer sourceBuffer = document.GetTextBuffer();
            if (sourceBuffer == null)
                return;
            IWpfTextView textView = GetTextView(sourceBuffer);
            if (textView == null)
                return;
            textView.Caret.MoveTo(position);
            // EnsureCaretVisible resolves the buffer and the view again instead of reusing
            // textView, and it only scrolls when that lookup succeeds.
            document.EnsureCaretVisible();
        }
        public static void EnsureCaretVisible(this Document document)
        {
            ITextBuffer sourceBuffer = document.GetTextBuffer();
            if (sourceBuffer == null)
                return;
            IWpfTextView textView = GetTextView(sourceBuffer);
            textView?.Caret?.EnsureVisible();
        }
        /// <summary>
        /// The property is looked up with typeof(T) as its key, so only a value stored under that
        /// exact type is found. A null buffer and a missing property both give null.
        /// </summary>
        public static T GetBufferProperty<T>(this ITextBuffer textBuffer) where T : class
        {
            if (textBuffer == null)
                return null;
            T result = null;
            if (!((IPropertyOwner)textBuffer).Properties.TryGetProperty(typeof(T), out result))
                return null;
            return result;
        }
        public static IWpfTextView GetTextView(this ITextBuffer textBuffer)
        {
            // A null type, a missing method, or a result that is not an IList<IWpfTextView> each
            // give null. Invoke receives null as its target because the method is static.
            Type type = ReflectionUtils.GetType("Microsoft.CodeAnalysis.EditorFeatures", "Microsoft.CodeAnalysis.Editor.TextBufferAssociatedViewService");
            var list = type?.GetMethod("GetTextViews", BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, new object[] { textBuffer }) as IList<IWpfTextView>;
            if (list == null)
                return null;
            return list.FirstOrDefault();
        }
        public static void Select(this ITextView textView, TextSpan span, bool isReversed)
        {
            // The caret is moved to the selection's active end before selecting so that it is the
            // point scrolled into view.
            textView.Caret.MoveTo(isReversed ? span.Start : span.End);
            // The selection is set after the caret has moved, and EnsureVisible then scrolls the
            // caret's new position into view.
            textView.Selection.Select(span, isReversed);
            textView.Caret.EnsureVisible();
        }
        public static void Select(this ITextView textView, int anchorPointPosition, int activePointPosition)
        {
            // The steps run in the same order as the TextSpan overload: caret to the active point,
            // then the selection, then scrolling.
            textView.Caret.MoveTo(activePointPosition);
            textView.Selection.Select(anchorPointPosition, activePointPosition);
            textView.Caret.EnsureVisible();
        }
        public static void MoveTo(this ITextCaret textCaret, int position)
        {
            // The offset is resolved against the snapshot the caret is on now. SnapshotPoint
            // throws if position is negative or greater than that snapshot's length.
            ITextSnapshot textSnapshot = textCaret.Position.BufferPosition.Snapshot;
            SnapshotPoint snapshotPoint = new SnapshotPoint(textSnapshot, position);
            textCaret.MoveTo(snapshotPoint);
        }
        public static void MoveTo(this ITextCaret textCaret, int line, int character)
        {
            // The line number is zero-based, as GetLineFromLineNumber expects. A
            // VirtualSnapshotPoint lets character go past the end of the line into virtual space
            // instead of being clamped.
            ITextSnapshotLine textSnapshotLine = textCaret.Position.BufferPosition.Snapshot.GetLineFromLineNumber(line);
            VirtualSnapshotPoint snapshotPoint = new VirtualSnapshotPoint(textSnapshotLine, character);
            textCaret.MoveTo(snapshotPoint);
        }
        public static void Select(this ITextSelection textSelection, int anchorPointPosition, int activePointPosition)
        {
            // Example: with anchor 20 and active 5, reversed is true and the span is [5, 20). The
            // selection's active end then lies at 5, where the caret was placed.
            bool reversed = anchorPointPosition > activePointPosition;
            var span = reversed ? TextSpan.FromBounds(activePointPosition, anchorPointPosition) : TextSpan.FromBounds(anchorPointPosition, activePointPosition);
            textSelection.Select(span, reversed);
        }

        public static void Select(this ITextSelection textSelection, TextSpan span, bool isReserved)
        {
            ITextSnapshot snapshot = textSelection.TextView.TextSnapshot;
            // The Roslyn start and length are copied into an editor Span on the view's current
            // TextSnapshot. The flag is passed through as the reversed argument.
            SnapshotSpan snapshotSpan = new SnapshotSpan(snapshot, new Span(span.Start, span.Length));
            textSelection.Select(snapshotSpan, isReserved);
        }
    }
}
