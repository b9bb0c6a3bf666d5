/*
 * Bridges WpfTextClassificationEngine to the editor's IClassifier contract. Span queries are
 * forwarded to the engine, and OnClassificationChanged raises ClassificationChanged so the editor
 * asks for that span again.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;

namespace DevExpress.ZenmeRix.MefComponents {
    internal class ZenmeRixClassifier : IClassifier {
        #region Members
        private WpfTextClassificationEngine _Engine;
        #endregion
        #region IClassifier Members
        public event System.EventHandler<ClassificationChangedEventArgs> ClassificationChanged;
        #endregion

        #region Constructor
        internal ZenmeRixClassifier(WpfTextClassificationEngine engine) {
            _Engine = engine;
        }
        #endregion

        public void OnClassificationChanged(SnapshotSpan span) {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var tempEvent = ClassificationChanged;
            if (tempEvent != null) {
                var e = new ClassificationChangedEventArgs(span);
                tempEvent(this, e);
            }
        }
        public IList<ClassificationSpan> GetClassificationSpans(SnapshotSpan span) {
            var spans = new List<ClassificationSpan>();
            if (_Engine == null)
                return spans;
            // The engine's list replaces the empty one; only a null engine yields the empty list
            // created above.
            spans = _Engine.GetClassificationSpans(span);
            return spans;
        }
    }

}
