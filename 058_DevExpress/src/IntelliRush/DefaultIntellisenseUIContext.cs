/*
 * Chooses the presenter style for an IntelliSense completion session from MEF-imported
 * CompletionPresenterStyle parts. SatisfyImports fills UnOrderedPresenterStyles through the
 * component model's composition service. OrderedPresenterStyles sorts that list with Orderer.Order
 * on first access and caches it, so imports arriving later are not reflected.
 * ValidateCompletionPresenterStyle selects the styles whose content types match a buffer at the
 * session's trigger point and merges them into CompletionPresenterStyle.
 */
namespace DevExpress.IntelliRush {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Microsoft.VisualStudio.ComponentModelHost;
    using Microsoft.VisualStudio.Language.Intellisense;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.Text.Operations;
    using Microsoft.VisualStudio.Text.Utilities;
    using Microsoft.VisualStudio.Utilities;
    using DevExpress.IntelliRush.Core;

    public class DefaultIntellisenseUIContext: IIntellisenseUIContext {
        IList<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>> orderedPresenterStyles;
        [ImportMany()]
        public List<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>> UnOrderedPresenterStyles {
            get;
            set;
        }
        IEnumerable<CompletionPresenterStyle> GetPresenterStyles(ICompletionSession session) {
            return this.GetMatchingPresenterStyles<ICompletionSession, CompletionPresenterStyle>(session, OrderedPresenterStyles);
        }
        /// <summary>
        /// Collects every buffer in the view's buffer graph where the session has a trigger point,
        /// for example both a projection buffer and the buffers beneath it.
        /// </summary>
        static Collection<ITextBuffer> GetBuffersForTriggerPoint(IIntellisenseSession session) {
            return session.TextView.BufferGraph.GetTextBuffers((Predicate<ITextBuffer>)((buffer) => session.GetTriggerPoint(buffer) != null));
        }
        /// <summary>
        /// Keeps the sorted order and adds each entry at most once: the inner breaks stop at the
        /// first buffer and content type that match. IsOfType also accepts derived content types,
        /// so a style declared for a base type matches. The result is empty when the session has no
        /// trigger point in the view's own snapshot.
        /// </summary>
        IEnumerable<TStyle> GetMatchingPresenterStyles<TSession, TStyle>(TSession session, IList<Lazy<TStyle, IOrderableContentTypeMetadata>> orderedPresenterStyles) where TSession : IIntellisenseSession {
            List<TStyle> styles = new List<TStyle>();
            ITextView view = session.TextView;
            if(!session.GetTriggerPoint(view.TextSnapshot).HasValue) 
                return styles;
            var buffers = GetBuffersForTriggerPoint(session).ToList();
            foreach(var entry in orderedPresenterStyles) {
                bool added = false;
                foreach(var buffer in buffers) {
                    foreach (string type in entry.Metadata.ContentTypes) {
                        if(buffer.ContentType.IsOfType(type)) {
                            var presenter = entry.Value;
                            // entry.Value creates the MEF part. A default value counts as matched
                            // but is not added.
                            if(!Object.Equals(presenter, default(TStyle)))
                                styles.Add(presenter);
                            added = true;
                            break;
                        }
                    }
                    if(added)
                        break;
                }
            }
            return styles;
        }
        public CompletionPresenterStyle CompletionPresenterStyle {
            get;
            set;
        }
        public IList<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>> OrderedPresenterStyles {
            get {
                // Computed once; a null UnOrderedPresenterStyles at this point is handed straight
                // to Orderer.Order.
                if(orderedPresenterStyles == null)
                    orderedPresenterStyles = Orderer.Order<CompletionPresenterStyle, IOrderableContentTypeMetadata>(UnOrderedPresenterStyles);
                return orderedPresenterStyles;
            }
        }
        /// <summary>
        /// Rebuilt on every call, so the merged style reflects the buffers of the current session
        /// only.
        /// </summary>
        public void ValidateCompletionPresenterStyle(ICompletionSession session) {
            CompletionPresenterStyle = new MergedCompletionPresenterStyle(GetPresenterStyles(session));
        }
        /// <summary>
        /// Arguments that are not an IComponentModel are ignored, and the imports stay unset.
        /// </summary>
        public void SatisfyImports(object componentModel) {
            var model = componentModel as IComponentModel;
            if(model != null)
                AttributedModelServices.SatisfyImportsOnce(model.DefaultCompositionService, this);
        }
        public bool HasActualTextProperties { get { return false; } }
    }
}
