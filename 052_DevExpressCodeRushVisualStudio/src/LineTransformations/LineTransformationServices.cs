/*
 * Connects CodeRush line-space animations to the Visual Studio editor. Through MEF it is both the
 * service that features call to get an animation for a text view and feature tag, and the editor's
 * line transform source provider for document text views. Animations are cached in a two-level
 * map, first by view and then by feature tag, and each one uses the holder that the view keeps for
 * that tag. When an editor view closes, its cached animations are disposed and dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.LineTransformations;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Utilities;
using ITextView = DevExpress.CodeRush.TextEditor.ITextView;

namespace DevExpress.CodeRush.VisualStudio.LineTransformations {
    [Export(typeof(ILineTransformationServices))]
    [Export(typeof(IStartable))]
    [Export(typeof(ILineTransformSourceProvider))]
    [ContentType("text")]
    [TextViewRole("DOCUMENT")]
    public class LineTransformationServices : ILineTransformationServices, IStartable, ILineTransformSourceProvider {
        /// <summary>
        /// Per view, one animation per feature tag. Entries leave only through
        /// ClearLineTransformationAnimation or when the view closes.
        /// </summary>
        readonly Dictionary<CRTextView, Dictionary<object, WpfTextViewVerticalAnimation>> animations = 
            new Dictionary<CRTextView, Dictionary<object, WpfTextViewVerticalAnimation>>();

        [Import]
        ITextViewServices TextViewService { get; set; }

        public int Order {
            get { return 210; }
        }

        /// <summary>
        /// Returns null for views that are not a CRTextView. A cached animation is reused with its
        /// anchor line updated, so repeated calls for the same view and tag share one animation and
        /// its queued lines.
        /// </summary>
        public ILineTransformationAnimation GetLineTransformationAnimation(ITextView textView, object featureTag, int anchorLine) {
            CRTextView crView = textView as CRTextView;
            if (crView == null)
                return null;

            WpfTextViewVerticalAnimation animation;
            Dictionary<object, WpfTextViewVerticalAnimation> viewAnimations;
            if (this.animations.TryGetValue(crView, out viewAnimations)) {
                if (viewAnimations.TryGetValue(featureTag, out animation)) {
                    animation.AnchorLine = anchorLine;
                    return animation;
                }
            }
            else {
                viewAnimations = new Dictionary<object, WpfTextViewVerticalAnimation>();
                this.animations.Add(crView, viewAnimations);
            }

            LineTransformationHolder holder = crView.GetOrCreateLineTransformationHolder(featureTag);
            animation = new WpfTextViewVerticalAnimation(crView, holder);
            animation.AnchorLine = anchorLine;
            viewAnimations.Add(featureTag, animation);
            return animation;
        }

        public void ClearLineTransformationAnimation(ITextView textView, object featureTag) {
            CRTextView crView = textView as CRTextView;
            if (crView == null)
                return;

            WpfTextViewVerticalAnimation animation;
            Dictionary<object, WpfTextViewVerticalAnimation> viewAnimations;
            if (this.animations.TryGetValue(crView, out viewAnimations)) {
                // The animation is disposed before removal, which stops its driver without
                // completing pending lines.
                if (viewAnimations.TryGetValue(featureTag, out animation))
                    animation.Dispose();
                viewAnimations.Remove(featureTag);
            }
        }

        void RemoveViewAnimations(object view) {
            CRTextView crView = view as CRTextView;
            if (crView == null)
                return;

            Dictionary<object, WpfTextViewVerticalAnimation> viewAnimations;
            if (!this.animations.TryGetValue(crView, out viewAnimations))
                return;
            foreach (WpfTextViewVerticalAnimation animation in viewAnimations.Values)
                animation.Dispose();
            this.animations.Remove(crView);
        }

        void IStartable.Start() {
        }

        void IStartable.Stop() {
        }

        ILineTransformSource ILineTransformSourceProvider.Create(IWpfTextView textView) {
            try {
                if (textView == null)
                    return null;

                var crView = textView.ToCRTextView();

                // GetOrCreateSingletonProperty keys the source by its type, so each view gets one
                // source and the Closed handler inside the factory is attached only once.
                // WpfTextViewLineTransformSource removes that same key when the view closes.
                return textView.Properties.GetOrCreateSingletonProperty(
                    () => {
                        textView.Closed += (sender, e) => RemoveViewAnimations(crView);
                        return new WpfTextViewLineTransformSource(crView);
                    });
            }
            catch (Exception ex) {
                // Any failure is logged and null is returned, which leaves the view without a
                // CodeRush transform source.
                Log.SendException(ex);
                return null;
            }
        }
    }
}
