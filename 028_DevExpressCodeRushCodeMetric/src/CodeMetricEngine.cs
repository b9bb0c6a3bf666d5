/*
 * Runs the code metric feature as a startable component: Start subscribes to document, adornment,
 * metric and option events, then applies the enabled option. When enabled, opened documents get
 * buffer handlers and are decorated: CacheManager creates models for the visible spans,
 * DocumentDecorator draws them and the cache is synced. When disabled, the cache is cleared and
 * adornments are removed. Before each edit the document's cached models save their positions, and
 * after it the models lying in the changed lines are removed from the cache and the editor.
 */
using DevExpress.CodeRush.Wpf;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using System;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeRush.Platform.Diagnostics;
using System.Linq;
using DevExpress.CodeRush.CodeMetric.Options;
using System.Threading.Tasks;
using System.Threading;
using DevExpress.CodeRush.TextEditor.Events;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Diagnostics;
using Microsoft.CodeAnalysis;
using System.Runtime.CompilerServices;
using TextDocumentEventArgs = DevExpress.CodeRush.TextEditor.Events.TextDocumentEventArgs;

namespace DevExpress.CodeRush.CodeMetric {
    /// <summary>
    /// Exported for ICodeMetricEngine and IStartable; the engine also passes itself as the service
    /// container to CacheManager.
    /// </summary>
    [Export(typeof(ICodeMetricEngine)), Export(typeof(IStartable))]
    class CodeMetricEngine : ICodeMetricEngine, IStartable, IServiceContainer, IHasMetricsCache {
        /// <summary>
        /// Starts false, so SetEnabled(false) in Start does nothing while SetEnabled(true) runs the
        /// full enable path.
        /// </summary>
        bool enabled;
        CodeMetricCache cache;
        CacheManager manager;
        DocumentDecorator decorator;
        /// <summary>
        /// Each full refresh gets a new source from CancelActiveOperation; decoration runs check
        /// its token between steps.
        /// </summary>
        CancellationTokenSource cancellationToken;

        [Import]
        public IRoslynCodeMetricService RoslynMetric { get; set; }
        [Import]
        public DevExpress.CodeAnalysis.Diagnostics.ICodeMetricService MetricServices { get; set; }
        [Import]
        public IFontAndColorServices FontAndColors { get; set; }
        [Import]
        public IActiveContextServices ActiveContext { get; set; }
        [Import]
        public ITextDocumentServices TextDocuments { get; set; }
        [Import]
        public IBindingManager BindingManager { get; set; }
        [Import]
        public IGlyphService GlyphService { get; set; }
        [Import]
        public IControlFactoryService ControlFactoryServices { get; set; }
        [Import]
        public ITextViewAdornmentServices TextViewAdornmentServices { get; set; }
        [Import]
        public CodeMetricOptionsProvider OptionsProvider { get; set; }
        [Import]
        public IDispatcherService DispatcherService { get; set; }

        CodeMetricCache IHasMetricsCache.Cache { get { return cache; } }

        public int Order { get { return 100; } }

        public CodeMetricEngine() {
            cache = new CodeMetricCache();
            manager = new CacheManager(this, cache);
            decorator = new DocumentDecorator();
        }

        /// <summary>
        /// Cancels the token of any earlier run and creates a fresh source, so runs still holding
        /// the old token see it as cancelled.
        /// </summary>
        void CancelActiveOperation() {
            if (cancellationToken != null)
                cancellationToken.Cancel();
            cancellationToken = new CancellationTokenSource();
        }

        /// <summary>
        /// Passing the current value does nothing. Otherwise UpdateOpenedDocuments always follows,
        /// which removes all adornments when disabled or redecorates every opened document when
        /// enabled.
        /// </summary>
        void SetEnabled(bool value) {
            if (enabled == value)
                return;
            enabled = value;
            if (!enabled)
                cache.Clear();
            else
                foreach (var doc in TextDocuments.GetAllOpenedDocuments())
                    AttachBufferHandlers(doc);

            UpdateOpenedDocuments();
        }

        /// <summary>
        /// Unsubscribing first leaves one subscription of each handler even if the document already
        /// had them.
        /// </summary>
        void AttachBufferHandlers(ITextDocument document) {
            document.TextBuffer.Changing -= ehTextBufferChanging;
            document.TextBuffer.Changed -= ehTextBufferChanged;
            document.TextBuffer.Changing += ehTextBufferChanging;
            document.TextBuffer.Changed += ehTextBufferChanged;
        }

        /// <summary>
        /// Compares by reference with each opened document's syntax tree, waiting synchronously for
        /// each one.
        /// </summary>
        bool IsOpened(Microsoft.CodeAnalysis.SyntaxTree tree) {
            return tree == null ? false
                                : ActiveContext.GetAllOpenedDocuments().Where(d => d.GetCodeAnalysisDocument()?.GetSyntaxTreeAsync()?.WaitForResult() == tree)
                                                            .Any();
        }

        /// <summary>
        /// The path comparison ignores case.
        /// </summary>
        bool IsOpened(string filePath) {
            return string.IsNullOrEmpty(filePath) ? false
                      : ActiveContext.GetAllOpenedDocuments().Where(d => string.Compare(d.FilePath, filePath, true) == 0)
                                                  .Any();
        }

        /// <summary>
        /// Collects one span per view that is not closed.
        /// </summary>
        IEnumerable<TextSpan> GetVisibleSpans(ITextDocument doc) {
            List<TextSpan> spans = new List<TextSpan>();
            foreach (ITextView textView in doc.GetAllViews()) {
                if(textView.IsClosed) continue;
                spans.Add(textView.GetVisibleSpan());
            }
            return spans;
        }

        /// <summary>
        /// Clamps to the last character index: with length 50, 60 becomes 49 and 20 stays 20; an
        /// empty buffer gives -1, and negative positions pass through unchanged.
        /// </summary>
        int ValidatePos(ITextDocument document, int pos) {
            int len = document.TextBuffer.Length;
            if (pos > len - 1)
                return len - 1;
            return pos;
        }

        /// <summary>
        /// Widens a span to whole lines, from the start of its first line to the line end of its
        /// last line. A span from 12 to 15 inside a line spanning 10 to 30 becomes start 10, length
        /// 20. If a buffer call throws, the span comes back unchanged.
        /// </summary>
        TextSpan ExtendSpan(ITextDocument textDocument, TextSpan s) {
            try {
                int length = textDocument.TextBuffer.Length;
                LinePosition startPos = textDocument.TextBuffer.GetLinePositionFromPosition(ValidatePos(textDocument, s.Start));
                LinePosition endPos = textDocument.TextBuffer.GetLinePositionFromPosition(ValidatePos(textDocument, s.End));
                int newStart = textDocument.TextBuffer.GetLineStartPosition(startPos.Line);
                int newEnd = textDocument.TextBuffer.GetLineEndPosition(endPos.Line);
                return new TextSpan(newStart, newEnd - newStart);
            } catch {
                return s;
            }
        }

        /// <summary>
        /// Only changes that replaced or deleted text are used, so pure insertions remove nothing.
        /// OldSpan refers to the text before the edit, the same text SaveMetricPositions captured
        /// during Changing, which is why useSavedPosition is true. The spans are lazy, so
        /// ExtendSpan runs again for the adornment removal.
        /// </summary>
        void RemoveMetrics(DevExpress.CodeRush.TextEditor.TextBufferChangedEventArgs e, ITextDocument textDocument) {
            IEnumerable<TextSpan> spans = e.Changes.Where(change => !change.OldSpan.IsEmpty).Select(change => ExtendSpan(textDocument, change.OldSpan));
            cache.Remove(textDocument.FilePath, spans, true);
            decorator.RemoveDocumentAdornments(textDocument, spans);
        }

        void RemoveMetrics(ITextDocument textDocument) {
            cache.Remove(textDocument.FilePath);
        }

        /// <summary>
        /// Runs from the Changing handler, before the buffer changes, so each model records its
        /// place in the old text.
        /// </summary>
        void SaveMetricPositions(ITextDocument textDocument) {
            if (textDocument == null)
                return;
            List<MetricAdornmentModel> metricsArray = cache.EnumerateAll(textDocument.FilePath).ToArray().ToList();
            foreach (var metric in metricsArray) {
                metric.SavePosition();
            }
        }

        /// <summary>
        /// A null document does nothing, and null spans means the visible spans of all views.
        /// Creation is waited on synchronously, and cancellation is checked before and after it, so
        /// a cancelled run leaves adornments and cache alone. Exceptions are logged, not rethrown.
        /// </summary>
        void DecorateDocument(ITextDocument document, IEnumerable<TextSpan> spans, CancellationToken cancellationToken) {
            if (cancellationToken.IsCancellationRequested)
                return;
            try {
                if (document != null) { // File is opened                
                    if (spans == null)
                        spans = GetVisibleSpans(document);
                    MetricAdornmentModel[] newMetrics = manager.CreateMetricsForSpans(document, spans).WaitForResult();
                    if (cancellationToken.IsCancellationRequested)
                        return;
                    decorator.DecorateTextDocument(document, spans, newMetrics);
                    manager.SyncCache(document, spans, newMetrics, cancellationToken);
                }
            } catch (System.Exception ex) {
                Log.SendException(ex);
            }
        }

        void DecorateActiveDocument(IEnumerable<TextSpan> spans, CancellationToken cancellationToken) {
            var textDocument = TextDocuments?.ActiveTextDocument;
            DecorateDocument(textDocument, spans, cancellationToken);
        }

        /// <summary>
        /// Stops before the next document once cancellation is seen.
        /// </summary>
        void DecorateDocuments(IEnumerable<ITextDocument> documents, CancellationToken cancellationToken) {
            foreach (ITextDocument document in documents) {
                if (cancellationToken.IsCancellationRequested)
                    return;
                DecorateDocument(document, null, cancellationToken);
            }
        }

        /// <summary>
        /// Maps the buffer back to its document so removal can use the document's path and
        /// adornments.
        /// </summary>
        void ehTextBufferChanged(object sender, DevExpress.CodeRush.TextEditor.TextBufferChangedEventArgs e) {
            if (!enabled)
                return;

            var textBuffer = sender as ITextBuffer;
            if (textBuffer == null)
                return;

            ITextDocument textDocument = TextDocuments.GetTextDocument(textBuffer);

            RemoveMetrics(e, textDocument);
        }

        void ehTextBufferChanging(object sender, DevExpress.CodeRush.TextEditor.TextBufferChangingEventArgs e) {
            if (!enabled)
                return;

            var textBuffer = sender as ITextBuffer;
            if (textBuffer == null)
                return;
            ITextDocument textDocument = TextDocuments.GetTextDocument(textBuffer);
            SaveMetricPositions(textDocument);
        }

        /// <summary>
        /// Buffer handlers are attached only while enabled; documents registered while disabled get
        /// them when the feature is enabled.
        /// </summary>
        void ehDocumentRegistered(object sender, TextDocumentEventArgs e) {
            try {
                if (!enabled)
                    return;

                e.TextDocument.TextBuffer.Changing += ehTextBufferChanging;
                e.TextDocument.TextBuffer.Changed += ehTextBufferChanged;
            } catch (System.Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Unsubscribes and drops the file's cached metrics only while enabled.
        /// </summary>
        void ehDocumentUnregistered(object sender, TextDocumentEventArgs e) {
            try {
                if (!enabled)
                    return;

                e.TextDocument.TextBuffer.Changing -= ehTextBufferChanging;
                e.TextDocument.TextBuffer.Changed -= ehTextBufferChanged;

                RemoveMetrics(e.TextDocument);
            } catch (System.Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Decorates the visible spans with no token, so CancelActiveOperation can't stop this run.
        /// </summary>
        void ehDecorateTextDocument(object sender, DecorateTextDocumentAsyncEventArgs e) {
            try {
                if (!enabled)
                    return;

                DecorateDocument(e.Document, null, CancellationToken.None);
            } catch (System.Exception ex) {
                Log.SendException(ex);
            }
        }

        void ehMetricsRequested(object sender, CRMetricRequestedArgs e) {
        }

        /// <summary>
        /// Recalculation runs on a thread-pool task, and the handler returns without waiting for
        /// it.
        /// </summary>
        void ehMetricSelected(object sender, CodeMetricSelectedEventArgs e) {
            Task.Run(async () => {
                await manager.RecalculateCache().ConfigureAwait(false);
            });
        }

        void ehOptionsChanged(object sender, CodeMetricEngineOptions opt) {
            SetEnabled(opt.Enabled);
        }

        /// <summary>
        /// Cancels any running decoration and clears the cache first, then either removes all
        /// adornments or decorates every opened document with the new token.
        /// </summary>
        internal void UpdateOpenedDocuments() {
            CancelActiveOperation();
            cache.Clear();
            var textDocuments = TextDocuments.GetAllOpenedDocuments();
            if (!enabled) {
                // remove all
                foreach (var doc in textDocuments) {
                    decorator.RemoveDocumentAdornments(doc);
                }
            } else {
                DecorateDocuments(textDocuments, cancellationToken.Token);
            }
        }

        /// <summary>
        /// Every event source is null-checked except OptionsProvider; SetEnabled runs last, after
        /// all handlers are in place.
        /// </summary>
        public void Start() {
            if (RoslynMetric != null)
                RoslynMetric.MetricsRequested += ehMetricsRequested;
            if (MetricServices != null)
                MetricServices.MetricSelected += ehMetricSelected;

            if (TextDocuments != null) {
                TextDocuments.TextDocumentRegistered += ehDocumentRegistered;
                TextDocuments.TextDocumentUnregistered += ehDocumentUnregistered;
            }
            if (TextViewAdornmentServices != null) {
                TextViewAdornmentServices.DecorateTextDocumentAsync += ehDecorateTextDocument;
            }

            OptionsProvider.OptionsChanged += ehOptionsChanged;
            bool initEnabled = OptionsProvider.Options.Enabled;
            SetEnabled(initEnabled);
        }

        public void Stop() {
            if (RoslynMetric != null)
                RoslynMetric.MetricsRequested -= ehMetricsRequested;
            if (MetricServices != null)
                MetricServices.MetricSelected -= ehMetricSelected;

            if (TextDocuments != null) {
                TextDocuments.TextDocumentRegistered -= ehDocumentRegistered;
                TextDocuments.TextDocumentUnregistered -= ehDocumentUnregistered;
            }
            if (TextViewAdornmentServices != null) {
                TextViewAdornmentServices.DecorateTextDocumentAsync -= ehDecorateTextDocument;
            }

            OptionsProvider.OptionsChanged -= ehOptionsChanged;
        }
    }
}
