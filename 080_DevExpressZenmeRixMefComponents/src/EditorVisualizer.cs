/*
 * Places adornments on one named adornment layer of a WPF text view and raises AdornmentRemoved
 * whenever the layer drops one of them. Each add passes the layer a callback that casts the tag to
 * AdornmentBase and forwards it with its element to that event. Removal matches adornments by tag,
 * so the tag given when adding is what a later removal has to match.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.TextViews;

using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.ZenmeRix.MefComponents {
    public class EditorVisualizer : IAdornmentVisualizer {
        public EditorVisualizer(IWpfTextView view, string layerName) {
            View = view;
            Layer = view.GetAdornmentLayer(layerName);
        }
        public IAdornmentLayer Layer { get; private set; }
        public IWpfTextView View { get; private set; }
        /// <summary>
        /// A tag that is not an AdornmentBase arrives here as null, and no event is raised for it.
        /// </summary>
        protected void OnAdornmentRemoved(AdornmentBase adornment, UIElement visual) {
            if (adornment == null)
                return;
            if (AdornmentRemoved != null)
                AdornmentRemoved(adornment, visual);
        }
        /// <summary>
        /// Returns false when there is no layer or no visual. Any exception from the layer is
        /// logged and turned into false, so a caller sees a failure only through the return value.
        /// </summary>
        public bool AddAdornment(AdornmentPositioningBehavior behavior, SnapshotSpan? snapshotSpan, TextViewAdornment adornment, UIElement visual) {
            IAdornmentLayer layer = Layer;
            if (layer == null || visual == null)
                return false;
            AdornmentRemovedCallback callback = new AdornmentRemovedCallback((tag, element) => {
                OnAdornmentRemoved(tag as AdornmentBase, element);
            });
            try {
                return layer.AddAdornment(behavior, snapshotSpan, adornment, visual, callback);
            }
            catch (Exception e) {
                Log.SendException(e);
                return false;
            }
        }
        public void RemoveAdornments(IEnumerable<AdornmentBase> adornments) {
            if (adornments == null)
                return;
            foreach (AdornmentBase adornment in adornments)
                RemoveAdornment(adornment);
        }
        /// <summary>
        /// Every adornment on the layer whose tag matches is removed, not just the first.
        /// </summary>
        public void RemoveAdornment(AdornmentBase adornment) {
            if ((Layer == null || adornment == null))
                return;
            Layer.RemoveAdornmentsByTag(adornment);
        }
        public void RemoveAllAdornments() {
            IAdornmentLayer layer = Layer;
            if (layer == null)
                return;
            layer.RemoveAllAdornments();
        }
        public event RemoveAdornmentEventHandler AdornmentRemoved;
    }
}
