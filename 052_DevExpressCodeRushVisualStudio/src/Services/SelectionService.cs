/*
 * Controls the caret and selection in Roslyn documents, and tells whether the caret in the active
 * text view lies inside a snippet or refactoring field. The field check reads the caret position
 * from the view. It then asks the view's buffer for line markers of four types in turn. A marker
 * counts when its current span contains the caret, and TextSpanContains normalizes each span
 * before testing it.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Win32;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Options;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.VisualStudio.Utils;
using DevExpress.CodeRush.Foundation;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(ISelectionService))]
    public class SelectionService : ISelectionService {
        [Import]
        public IVsServices VsServices { get; set; }

        private bool TextSpanContains(Microsoft.VisualStudio.TextManager.Interop.TextSpan span, int line, int index) {
            int startLine = span.iStartLine;
            int startIndex = span.iStartIndex;
            int endLine = span.iEndLine;
            int endIndex = span.iEndIndex;

            if (endLine < startLine || (endLine == startLine && endIndex < startIndex)) {
                int bufferI = startLine;
                int bufferJ = startIndex;

                startLine = endLine;
                startIndex = endIndex;

                endLine = bufferI;
                endIndex = bufferJ;
            }

            if (startLine > line)
                return false;
            if (endLine < line)
                return false;

            if (startLine == line && startIndex > index)
                return false;
            if (endLine == line && endIndex < index)
                return false;

            return true;
        }

        private bool CheckMarkerType(MARKERTYPE type, int line, int column, IVsTextLines buffer) {
            return CheckMarkerType((int)type, line, column, buffer);
        }

        private bool CheckMarkerType(int markerType, int line, int column, IVsTextLines buffer) {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            IVsEnumLineMarkers markers;
            // A failed HRESULT or a null enumerator means no match, not an error.
            if (HResult.Failed(buffer.EnumMarkers(0, 0, 0, 0, markerType, 1, out markers)))
                return false;

            if (markers == null)
                return false;

            int count;
            // The loop makes exactly count calls to Next. A marker that fails to be fetched is
            // skipped rather than ending the search.
            if (HResult.Failed(markers.GetCount(out count))) return false;
            if (count <= 0)
                return false;

            for (int i = 0; i < count; i++) {
                IVsTextLineMarker marker;
                if (HResult.Failed(markers.Next(out marker)))
                    continue;

                Microsoft.VisualStudio.TextManager.Interop.TextSpan[] spans = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
                // GetCurrentSpan fills the single element of the array, and that span is tested
                // against the caret.
                marker.GetCurrentSpan(spans);

                if (TextSpanContains(spans[0], line, column))
                    return true;
            }

            return false;
        }

        public void SetCaret(Document document, int position) {
            document.SetCaret(position);
        }

        public void SetSelection(Document document, int anchorPointPosition, int activePointPosition) {
            document.Select(anchorPointPosition, activePointPosition);
        }

        public void SetSelection(Document document, Microsoft.CodeAnalysis.Text.TextSpan span, bool isReversed = false) {
            var solution = document?.Project?.Solution;
            // If the solution contains the document, it is opened in the workspace first. Any
            // exception from opening it is swallowed, so the selection is still attempted.
            try {
                if (solution != null && solution.ContainsDocument(document.Id))
                    solution.Workspace?.OpenDocument(document.Id, true);
            } catch { }
            document.Select(span, isReversed);
        }

        /// <summary>
        /// Returns false when there is no active view or buffer, or when the caret position cannot
        /// be read.
        /// </summary>
        public bool CaretInCodeSnippetField() {
            var textView = VsServices.GetActiveVsTextView();
            if (textView == null)
                return false;

            IVsTextLines buffer;
            if (HResult.Failed(textView.GetBuffer(out buffer)) || buffer == null)
                return false;

            int line, column;
            if (HResult.Failed(textView.GetCaretPos(out line, out column)))
                return false;

            // The four marker types are checked in this order, and the first one containing the
            // caret returns true.
            if (CheckMarkerType(MARKERTYPE.MARKER_EXSTENCIL_SELECTED, line, column, buffer))
                return true;

            if (CheckMarkerType(MARKERTYPE.MARKER_REFACTORING_FIELD, line, column, buffer))
                return true;

            if(CheckMarkerType(MARKERTYPE.MARKER_EXSTENCIL, line, column, buffer))
                return true;

            if (CheckMarkerType(MARKERTYPE.MARKER_REFACTORING_DEPFIELD, line, column, buffer))
                return true;

            return false;
        }
    }
}
