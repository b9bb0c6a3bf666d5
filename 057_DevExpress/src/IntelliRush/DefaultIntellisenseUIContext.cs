/*
 * Chooses the completion presenter style for a session from styles supplied through composition.
 * SatisfyImports fills UnOrderedPresenterStyles from the component model, and
 * OrderedPresenterStyles orders them once and caches the result. ValidateCompletionPresenterStyle
 * then merges the styles whose content types match the session's trigger buffers into
 * CompletionPresenterStyle. Imports must be satisfied before the ordered list is first read,
 * because the list is not rebuilt once it is cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;
using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.ComponentModelHost;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Core;
using Microsoft.VisualStudio.Editor;
using DevExpress.CodeRush.Diagnostics.General;
using Microsoft.VisualStudio.Text.Utilities;

namespace DevExpress.IntelliRush {
    public class DefaultIntellisenseUIContext : IIntellisenseUIContext {
        [ImportMany]
        public List<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>> UnOrderedPresenterStyles { get; set; }
        /// <summary>
        /// Cache for the ordered import list, built on the first read of OrderedPresenterStyles and
        /// kept afterwards.
        /// </summary>
        IList<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>> orderedPresenterStyles = null;
        IEnumerable<CompletionPresenterStyle> GetPresenterStyles(ICompletionSession session) {
            return GetMatchingPresenterStyles(session, OrderedPresenterStyles);
        }
        /// <summary>
        /// Collects every buffer in the view's buffer graph onto which the session's trigger point
        /// can be mapped.
        /// </summary>
        static Collection<ITextBuffer> GetBuffersForTriggerPoint(IIntellisenseSession session) {
            return session.TextView.BufferGraph.GetTextBuffers(
                (ITextBuffer buffer) => {
                    return session.GetTriggerPoint(buffer) != null;
                });
        }

        /// <summary>
        /// Walks the styles in sorted order and keeps each style at most once: the first trigger
        /// buffer whose content type is of any of the style's content types adds it. Only matched
        /// styles have their lazy value created, and a null value counts as a match but is not
        /// added. If the trigger point does not map onto the view's snapshot, the result is empty.
        /// </summary>
        IEnumerable<TStyle> GetMatchingPresenterStyles<TSession, TStyle>(
            TSession session, IList<Lazy<TStyle, IOrderableContentTypeMetadata>> orderedPresenterStyles)
            where TSession : IIntellisenseSession {
            List<TStyle> matchingStyles = new List<TStyle>();
            ITextView view = session.TextView;
            if (!session.GetTriggerPoint(view.TextSnapshot).HasValue) {
                return matchingStyles;
            }
            var triggerBuffers = GetBuffersForTriggerPoint(session).ToList();
            foreach (var presenterStyle in orderedPresenterStyles) {
                bool isMatchingStyle = false;
                foreach (var triggerBuffer in triggerBuffers) {
                    foreach (var contentType in presenterStyle.Metadata.ContentTypes) {
                        if (triggerBuffer.ContentType.IsOfType(contentType)) {
                            TStyle style = presenterStyle.Value;
                            if (!object.Equals(style, default(TStyle))) {
                                matchingStyles.Add(style);
                            }
                            isMatchingStyle = true;
                            break;
                        }
                    }
                    if (isMatchingStyle) {
                        break;
                    }
                }
            }
            return matchingStyles;
        }

        #region IIntellisenseUIContext Members
        public CompletionPresenterStyle CompletionPresenterStyle { get; set; }
        public IList<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>> OrderedPresenterStyles {
            get {
                // Ordered only once, so the imported list must already be filled when this first
                // runs.
                if (orderedPresenterStyles == null)
                    orderedPresenterStyles = Orderer.Order(UnOrderedPresenterStyles);
                return orderedPresenterStyles;
            }
        }
        public void ValidateCompletionPresenterStyle(ICompletionSession session) {
            // Recomputed on each call, so the style follows the content types of the latest
            // session passed in.
            CompletionPresenterStyle = new MergedCompletionPresenterStyle(GetPresenterStyles(session));
        }
        /// <summary>
        /// An argument that is not an IComponentModel leaves the imports unset.
        /// </summary>
        public void SatisfyImports(object componentModel) {
            IComponentModel cmp = componentModel as IComponentModel;
            if (cmp != null) {
                cmp.DefaultCompositionService.SatisfyImportsOnce(this);
            }
        }
        public bool HasActualTextProperties {
            get { return true; }
        }
        #endregion
    }
}
