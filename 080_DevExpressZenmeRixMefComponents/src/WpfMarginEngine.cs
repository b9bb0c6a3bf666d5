/*
 * Implements the margin engine for WPF text views by forwarding each request to the view's
 * WpfTextViewExtensionManager, found through TextViewServices. Add methods ask the manager to
 * create the left, right, bottom or top margin layer and return that layer's margin part. Remove
 * methods hand removal to the manager, and Has methods test whether the manager's matching layer
 * property is set. A view without a manager yields null, false or no action.
 */
using DevExpress.ZenmeRix.Utils;
using DevExpress.ZenmeRix.Margins;


namespace DevExpress.ZenmeRix.MefComponents
{
    internal class WpfMarginEngine : IMarginsEngine
    {
        public WpfMarginEngine()
        {
        }
        #region IMarginsEngine implementation
        /// <summary>
        /// Null means either that the view has no manager or that the manager created no layer.
        /// Margin can itself be null when the layer's visualizer is not a ComplexMarginPart.
        /// </summary>
        public IComplexMarginPart AddLeftMargin(CodeRush.Core.TextView view)
        {
            // The manager is looked up again on each call rather than cached, so every call uses
            // the view's current manager.
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return null;

            MarginLayerBase layer = manager.CreateLeftMargin();
            if (layer == null)
                return null;

            return layer.Margin;
        }
        public void RemoveLeftMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return;

            manager.RemoveLeftMargin();
        }
        /// <summary>
        /// True once the manager holds a left layer object, even if that layer found no container
        /// and added no part.
        /// </summary>
        public bool HasLeftMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return false;

            return manager.LeftMarginLayer != null;
        }
        public IComplexMarginPart AddRightMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return null;

            MarginLayerBase layer = manager.CreateRightMargin();
            if (layer == null)
                return null;

            return layer.Margin;
        }
        public void RemoveRightMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return;

            manager.RemoveRightMargin();
        }
        public bool HasRightMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return false;

            return manager.RightMarginLayer != null;
        }
        public IComplexMarginPart AddBottomMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return null;

            MarginLayerBase layer = manager.CreateBottomMargin();
            if (layer == null)
                return null;

            return layer.Margin;
        }
        /// <summary>
        /// Only the top margin takes a size, which is passed to CreateTopMargin; the other sides
        /// use the fixed sizes set in their layer constructors, such as 4 for left and 15 for
        /// right.
        /// </summary>
        public IComplexMarginPart AddTopMargin(CodeRush.Core.TextView view, int size)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return null;

            MarginLayerBase layer = manager.CreateTopMargin(size);
            if (layer == null)
                return null;

            return layer.Margin;
        }
        public void RemoveBottomMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return;

            manager.RemoveBottomMargin();
        }
        public bool HasBottomMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return false;

            return manager.BottomMarginLayer != null;
        }
        public void RemoveTopMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return;

            manager.RemoveTopMargin();
        }
        public bool HasTopMargin(CodeRush.Core.TextView view)
        {
            WpfTextViewExtensionManager manager = TextViewServices.GetViewManager(view);
            if (manager == null)
                return false;

            return manager.TopMarginLayer != null;
        }
        #endregion
    }
}
