/*
 * Passes a view pane together with an ideal width and height; unlike the pane reference, both
 * sizes have setters, so handlers can overwrite the values given to the constructor.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class ViewPaneBestSizeEventArgs : ViewPaneEventArgs
    {
        private int _IdealWidth;
        private int _IdealHeight;
        public ViewPaneBestSizeEventArgs(ViewPaneBase viewPaneBase, int idealWidth, int idealHeight) : base(viewPaneBase)
        {
            _IdealWidth = idealWidth;
            _IdealHeight = idealHeight;
        }
        public int IdealWidth
        {
            get { return _IdealWidth; }
            // The equality check only skips a redundant assignment; the result is the same either
            // way.
            set { if (_IdealWidth == value) return; _IdealWidth = value; }
        }
        public int IdealHeight
        {
            get { return _IdealHeight; }
            set { if (_IdealHeight == value) return; _IdealHeight = value; }
        }
    }
}
