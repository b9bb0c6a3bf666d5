using DevExpress.ZenmeRix.Adornments;

using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;


using System.Collections.Generic;
using System.Windows;


namespace DevExpress.ZenmeRix.MefComponents {
    /// <summary>
    /// Contract for a layer that holds UI elements tied to text spans. Elements are removed through
    /// the adornment object that was given to AddAdornment.
    /// </summary>
    public interface IAdornmentVisualizer {

        // show visual element at a span location
        bool AddAdornment(AdornmentPositioningBehavior behavior, SnapshotSpan? snapshotSpan, TextViewAdornment adornment, UIElement visual);

        // remove a specific text view adornment
        // that was passed in to AddAdornment
        void RemoveAdornment(AdornmentBase adornment);

        // remove a set of specific text view adornments
        // that are were previously added with AddAdornment
        void RemoveAdornments(IEnumerable<AdornmentBase> adornments);

        // remove all adornments on the layer
        void RemoveAllAdornments();

        /// <summary>
        /// Raised with the adornment and its visual when it leaves the layer.
        /// </summary>
        event RemoveAdornmentEventHandler AdornmentRemoved;
    }

    public delegate void RemoveAdornmentEventHandler(AdornmentBase adornment, UIElement visual);
}
