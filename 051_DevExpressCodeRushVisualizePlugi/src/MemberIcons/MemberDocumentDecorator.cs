/*
 * Places member icon adornments in an editor document for C# and Visual Basic code. DecorateNodes
 * cancels any earlier run through the shared cancellation source, picks a language decorator from
 * the analysis document's project language, and runs the work either on a thread pool task or on
 * the caller's thread. The worker asks the decorator for icon infos within the spans visible in
 * open views. It then clears the existing "Member Icon" adornments in those spans and adds one
 * adornment for each info whose position is visible and whose glyph resolves.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.MemberIcons.CSharp;
using DevExpress.CodeRush.VisualizePlugins.MemberIcons.VisualBasic;
using Microsoft.CodeAnalysis.Text;
using System.Windows.Media;
using System.Threading;
namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons {
    public class MemberDocumentDecorator {
        List<TextSpanDocumentAdornment> adornments = new List<TextSpanDocumentAdornment>();
        object adornmentsLocker = new object();
        IMemberIconAdornmentFactory factory;
        CSharpDecorator csDecorator;
        VisualBasicDecorator vbDecorator;
        /// <summary>
        /// Source of the most recent run; a new call cancels it, so an older run gives up at its
        /// next token check instead of replacing newer icons.
        /// </summary>
        CancellationTokenSource _cts;

        internal MemberDocumentDecorator(IMemberIconAdornmentFactory factory) {
            this.factory = factory;
            csDecorator = new CSharpDecorator();
            vbDecorator = new VisualBasicDecorator();
        }

        /// <summary>
        /// Produces one span per open view and skips closed ones; with no open views the list is
        /// empty, so no icon intersects it and none is added.
        /// </summary>
        IReadOnlyList<TextSpan> GetVisibleSpans(ITextDocument doc) {
            var result = new List<TextSpan>();
            foreach (var view in doc.GetAllViews()) {
                if (view.IsClosed)
                    continue;
                result.Add(view.GetVisibleSpan());
            }
            return result;
        }

        /// <summary>
        /// A null project or any other language yields null, and DecorateNodes then does nothing.
        /// </summary>
        MemberIconDecorator GetDecorator(Microsoft.CodeAnalysis.Document document) {
            switch (document.Project?.Language) {
                case Microsoft.CodeAnalysis.LanguageNames.CSharp:
                    return csDecorator;
                case Microsoft.CodeAnalysis.LanguageNames.VisualBasic:
                    return vbDecorator;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Roslyn's IntersectsWith counts touching ends, so a zero-length icon span at 200 matches
        /// a visible span of 100 to 200.
        /// </summary>
        bool IntersectsWithSpans(TextSpan span, IReadOnlyList<TextSpan> spans) {
            int count = spans.Count;
            for (int i = 0; i < count; i++) {
                if (span.IntersectsWith(spans[i]))
                    return true;
            }
            return false;
        }
        void DecorateNodesInternal(MemberIconDecorator decorator, Microsoft.CodeAnalysis.Document document, ITextDocument textDocument, IReadOnlyList<TextSpan> spans, CancellationToken token) {
            if (token.IsCancellationRequested)
                return;
            try {
                // The spans are recomputed from the views open at this moment, so removal and
                // placement cover what is visible when the work runs.
                spans = GetVisibleSpans(textDocument);
                var infos = decorator.GetInfos(document, spans, token).ConfigureAwait(false).GetAwaiter().GetResult();
                if (infos == null || token.IsCancellationRequested)
                    return;
                // Without an adornment host nothing can be shown, so the old icons are kept as
                // they are.
                if (textDocument.GetAdornmentHost() == null)
                    return;
                if (token.IsCancellationRequested)
                    return;
                lock (this) {
                    // Removing first keeps a single icon per member across repeated runs over the
                    // same spans.
                    textDocument.RemoveFeatureAdornmentsFromSpans("Member Icon", spans);
                    foreach (var info in infos) {
                        TextSpan span = new TextSpan(info.IconPosition, 0);
                        if (!IntersectsWithSpans(span, spans))
                            continue;
                        var image = factory.GlyphService.GetGlyph(info.IconKind);
                        if (image == null)
                            continue;
                        AddDocumentAdornment(textDocument, span, image, info.MemberLocation);
                    }
                }
            }
            catch (Exception ex) {
                // Errors are logged rather than thrown, because on a thread pool task they would
                // otherwise go unobserved.
                Log.SendException(ex);
            }
        }
        public void DecorateNodes(ITextDocument textDocument, IReadOnlyList<TextSpan> spans, bool isAsync = true) {
            if (this._cts != null)
                this._cts.Cancel();
            // The lambda captures this local, so the task keeps its own token after a later call
            // replaces the field.
            var _cts = new CancellationTokenSource();
            this._cts = _cts;
            var rawDocument = textDocument.GetCodeAnalysisDocument();
            if (rawDocument == null)
                return;
            var decorator = GetDecorator(rawDocument);
            if (decorator == null)
                return;
            if (_cts.Token.IsCancellationRequested)
                return;
            if (isAsync)
                System.Threading.Tasks.Task.Run(() => DecorateNodesInternal(decorator, rawDocument, textDocument, spans, _cts.Token));
            else
                DecorateNodesInternal(decorator, rawDocument, textDocument, spans, _cts.Token);
        }
        public void AddDocumentAdornment(ITextDocument textDocument, TextSpan span, ImageSource image, int memberLocation) {
            var model = factory.GetModel(textDocument.FilePath, span, image, memberLocation);
            // EdgeInclusive tracking lets the zero-length adornment follow edits made at its
            // position; the model is then linked to the adornment created from it.
            var adornment = textDocument.AddEditorAdornment(model, span.Start, span.End, TextSpanTrackingMode.EdgeInclusive);
            model.SetAdornment(adornment);
        }
    }
}
