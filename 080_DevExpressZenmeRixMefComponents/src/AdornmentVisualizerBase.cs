using DevExpress.ZenmeRix.Adornments;

using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

using System.Collections.Generic;
using System.Windows;

namespace DevExpress.ZenmeRix.MefComponents {
    /// <summary>
    /// Base for visualizers that host the visuals themselves rather than in an editor adornment
    /// layer: it keeps each added adornment with its span and visual, and a subclass puts the visual
    /// on and takes it off its own panel.
    /// </summary>
    public abstract class AdornmentVisualizerBase : IAdornmentVisualizer {
        readonly List<AdornmentData> _AdornmentList = new List<AdornmentData>();

        /// <summary>
        /// Returns false when the subclass can't host the visual yet; the adornment is then not kept.
        /// </summary>
        protected abstract bool AddVisual(UIElement visual);
        protected abstract void RemoveVisual(UIElement visual);

        /// <summary>
        /// An adornment added again replaces its earlier visual.
        /// </summary>
        public bool AddAdornment(AdornmentPositioningBehavior behavior, SnapshotSpan? snapshotSpan, TextViewAdornment adornment, UIElement visual) {
            if (adornment == null || visual == null)
                return false;
            RemoveAdornment(adornment);
            if (!AddVisual(visual))
                return false;
            _AdornmentList.Add(new AdornmentData(adornment, snapshotSpan, visual));
            return true;
        }
        public void RemoveAdornment(AdornmentBase adornment) {
            if (adornment == null)
                return;
            for (int i = _AdornmentList.Count - 1; i >= 0; i--) {
                AdornmentData data = _AdornmentList[i];
                if (data.Adornment != adornment)
                    continue;
                _AdornmentList.RemoveAt(i);
                RemoveVisual(data.Visual);
                OnAdornmentRemoved(data.Adornment, data.Visual);
            }
        }
        public void RemoveAdornments(IEnumerable<AdornmentBase> adornments) {
            if (adornments == null)
                return;
            foreach (AdornmentBase adornment in adornments)
                RemoveAdornment(adornment);
        }
        public void RemoveAllAdornments() {
            AdornmentData[] all = _AdornmentList.ToArray();
            _AdornmentList.Clear();
            foreach (AdornmentData data in all) {
                RemoveVisual(data.Visual);
                OnAdornmentRemoved(data.Adornment, data.Visual);
            }
        }
        protected void OnAdornmentRemoved(AdornmentBase adornment, UIElement visual) {
            RemoveAdornmentEventHandler handler = AdornmentRemoved;
            if (handler != null)
                handler(adornment, visual);
        }
        /// <summary>
        /// A copy, so the caller may remove adornments while walking it.
        /// </summary>
        protected IList<AdornmentData> AdornmentList {
            get { return _AdornmentList.ToArray(); }
        }
        public event RemoveAdornmentEventHandler AdornmentRemoved;
    }
}
