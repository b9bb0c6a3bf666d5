/*
 * Adds and removes the editor adornments for metric models under the feature name "Code Metric".
 * DecorateTextDocument first clears that feature's adornments, in the given spans or in the whole
 * document when spans is null. It then adds one adornment per model between BeginUpdate and
 * EndUpdate on the document's adornment host, and hands each new adornment back to its model.
 */
using Microsoft.CodeAnalysis.Text;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Foundation.Adornments;

namespace DevExpress.CodeRush.CodeMetric {
    public class DocumentDecorator {
        public DocumentDecorator() {
        }

        void DecorateMetric(ITextDocument textDocument, MetricAdornmentModel metricModel) {
            if (textDocument == null || metricModel == null)
                return;

            LinePosition linePosition = metricModel.GetLinePosition();
            if (linePosition == LinePosition.Zero || linePosition.Line >= textDocument.TextBuffer.LineCount || linePosition.Line < 0)
                return;

            TextSpanDocumentAdornment newAdornment = textDocument.AddEditorAdornment(metricModel, 
                                                            linePosition.Line, 1, 
                                                            linePosition.Line, 1, 
                                                            TextSpanTrackingMode.ExtendAfter);
            
            metricModel.SetAdornment(newAdornment);
        }

        /// <summary>
        /// Redraws the whole document from the cache: passing null spans removes every existing
        /// metric adornment first.
        /// </summary>
        public void DecorateTextDocument(CodeMetricCache cache, ITextDocument document) {
            MetricAdornmentModel[] allMetrics = cache.EnumerateAll(document.FilePath).ToArray();
            DecorateTextDocument(document, null, allMetrics);
        }

        public void DecorateTextDocument(ITextDocument document, IEnumerable<TextSpan> spans, MetricAdornmentModel[] newMetrics) {
            if (document == null) {
                return;
            }
            IDocumentAdornmentHost host = document.GetAdornmentHost();
            if (host == null)
                return;

            // If anything throws after BeginUpdate, EndUpdate is still called and the exception is
            // only logged.
            try {
                host.BeginUpdate();
                try {
                    if (spans == null) { // remove all
                        document.RemoveFeatureAdornments("Code Metric");
                    } else {
                        document.RemoveFeatureAdornmentsFromSpans("Code Metric", spans);
                    }

                    // If newMetrics is null, the foreach throws and the outer catch logs it.
                    foreach (MetricAdornmentModel metric in newMetrics) {
                        DecorateMetric(document, metric);
                    }
                } finally {
                    host.EndUpdate();
                }
            } catch (System.Exception ex) {
                DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(ex);
            }
        }

        public void RemoveDocumentAdornments(ITextDocument document) {
            if (document == null)
                return;

            document.RemoveFeatureAdornments("Code Metric");
        }

        /// <summary>
        /// Null spans does nothing here, unlike DecorateTextDocument, where null means the whole
        /// document.
        /// </summary>
        public void RemoveDocumentAdornments(ITextDocument document, IEnumerable<TextSpan> spans) {
            if (document == null || spans == null)
                return;

            document.RemoveFeatureAdornmentsFromSpans("Code Metric", spans);
        }
    }
}
