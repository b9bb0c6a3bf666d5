/*
 * Formats a span of a CodeRush text document, first through the Roslyn Formatter applied to the
 * document's workspace. When that route returns false, it formats through the Visual Studio
 * language service of the underlying buffer instead. The fallback turns the character span into
 * line and column pairs, finds the buffer's language service by its GUID and calls
 * IVsLanguageTextOps.Format on the buffer's text layer. Both routes block the calling thread until
 * formatting finishes.
 */
#pragma warning disable 612

namespace DevExpress.CodeRush.VisualStudio.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using DevExpress.CodeAnalysis;
    using DevExpress.CodeAnalysis.Workspaces;
    using DevExpress.CodeRush.VisualStudio.TextEditor;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Formatting;
    using Microsoft.CodeAnalysis.Text;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.TextManager.Interop;
    using TextEditor = DevExpress.CodeRush.TextEditor;
    using TextSpan = Microsoft.CodeAnalysis.Text.TextSpan;

    [Export(typeof(IFormattingServices))]
    class VSFormattingServices : IFormattingServices
    {
        /// <summary>
        /// Builds the interop TextSpan of zero-based lines and in-line offsets, e.g. positions 25
        /// to 30 on a line starting at 20 give start index 5 and end index 10 on that line.
        /// </summary>
        private static Microsoft.VisualStudio.TextManager.Interop.TextSpan GetVsTextSpanForSpan(ITextBuffer textBuffer, TextSpan textSpan)
        {
            int startLineNumber, startOffset, endLineNumber, endOffset;
            GetLinesAndOffsets(textBuffer, textSpan, out startLineNumber, out startOffset, out endLineNumber, out endOffset);

            Microsoft.VisualStudio.TextManager.Interop.TextSpan result;
            result.iStartLine = startLineNumber;
            result.iStartIndex = startOffset;
            result.iEndLine = endLineNumber;
            result.iEndIndex = endOffset;
            return result;
        }

        private static void GetLinesAndOffsets(ITextBuffer textBuffer, TextSpan textSpan, out int startLineNumber, out int startOffset, out int endLineNumber, out int endOffset)
        {
            GetLineAndOffset(textBuffer, textSpan.Start, out startLineNumber, out startOffset);
            GetLineAndOffset(textBuffer, textSpan.End, out endLineNumber, out endOffset);
        }

        private static void GetLineAndOffset(ITextBuffer textBuffer, int position, out int lineNumber, out int offset)
        {
            // Measured against the buffer's current snapshot, so span positions must refer to it;
            // a position past its end makes GetLineFromPosition throw.
            ITextSnapshotLine line = textBuffer.CurrentSnapshot.GetLineFromPosition(position);
            lineNumber = line.LineNumber;
            offset = position - line.Start;
        }

        /// <summary>
        /// A null buffer or an empty language service GUID gives no language info.
        /// </summary>
        private IVsLanguageInfo GetVsLanguageInfo(IVsTextLines textLines)
        {
            IVsServices servicesProvider = VSServices.Instance;
            Guid serviceId = GetLanguageServiceId(textLines);
            if(serviceId == Guid.Empty)
                return null;

            return servicesProvider.QueryLanguageService(serviceId);
        }

        private Guid GetLanguageServiceId(IVsTextLines buffer)
        {
            if(buffer == null)
                return Guid.Empty;

            Guid languageServiceId;
            // A failing HRESULT from the buffer becomes an exception, not an empty GUID.
            ErrorHandler.ThrowOnFailure(buffer.GetLanguageServiceID(out languageServiceId));
            return languageServiceId;
        }

        /// <summary>
        /// Fallback formatter that returns silently whenever an adapter, cast or language service
        /// lookup fails. Formatting here needs a language service that offers IVsLanguageTextOps.
        /// </summary>
        private void Format(ITextBuffer textBuffer, TextSpan span)
        {
            if(textBuffer == null)
                return;

            IVsTextBuffer textBufferAdapter = ((IVsServices)VSServices.Instance).GetTextBufferAdapter(textBuffer);
            if(textBufferAdapter == null)
                return;

            var textLines = textBufferAdapter as IVsTextLines;
            if(textLines == null)
                return;

            var languageTextOps = GetVsLanguageInfo(textLines) as IVsLanguageTextOps;
            if(languageTextOps == null)
                return;

            var textLayer = textBufferAdapter as IVsTextLayer;
            if(textLayer == null)
                return;

            Microsoft.VisualStudio.TextManager.Interop.TextSpan vsSpan = GetVsTextSpanForSpan(textBuffer, span);

            // The interop call takes an array of spans; exactly one is passed.
            var spans = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1] { vsSpan };
            ErrorHandler.ThrowOnFailure(languageTextOps.Format(textLayer, spans));
        }

        /// <summary>
        /// Succeeds only when every link from document to workspace exists and the workspace
        /// accepts the formatted solution.
        /// </summary>
        private bool TryFormatViaCodeAnalysisDocument(CRTextDocument crTextDocument, TextSpan span)
        {
            ICodeAnalysisDocumentProvider documentProvider = crTextDocument;
            if(documentProvider == null)
                return false;

            Document document = documentProvider.GetDocument();
            if(document == null)
                return false;

            if(document.Project == null)
                return false;

            if(document.Project.Solution == null)
                return false;

            Workspace workspace = document.Project.Solution.Workspace;
            if(workspace == null)
                return false;

            Task<SyntaxNode> task = document.GetSyntaxRootAsync();
            // Waits synchronously; a faulted task throws an AggregateException here, which escapes
            // to the caller of Format.
            task.Wait();

            SyntaxNode root = task.Result;
            if(root == null)
                return false;

            // The span is adjusted against the syntax root, and the adjusted span is what
            // Formatter receives.
            span = root.AdjustFormattingSpan(span);

            Task<Document> formatTask = Formatter.FormatAsync(document, span);
            formatTask.Wait();

            Document newDocument = formatTask.Result;
            if(newDocument == null)
                return false;

            // False here, e.g. when the workspace does not apply the change, sends Format on to
            // the language service route.
            return workspace.TryApplyChanges(newDocument.Project.Solution);
        }

        #region IFormattingServices Members

        /// <summary>
        /// Any document that is not a CRTextDocument is ignored.
        /// </summary>
        public void Format(TextEditor.ITextDocument document, TextSpan span)
        {
            if(document == null)
                return;

            var crTextDocument = document as CRTextDocument;
            if(crTextDocument == null)
                return;

            if(TryFormatViaCodeAnalysisDocument(crTextDocument, span))
                return;

            Microsoft.VisualStudio.Text.ITextDocument textDocument = crTextDocument.VisualStudioTextDocument;
            if(textDocument == null)
                return;

            Format(textDocument.TextBuffer, span);
        }
        #endregion
    }
}
