/*
 * Base for the selection color maps: subclasses supply the selected background color, while the
 * bar cursor background is a fixed gray (138, 138, 138).
 */
using System.Windows.Media;
using DevExpress.Xpf.CodeView.ColorMaps;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.Selection;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit {
    abstract class SelectionColorMapBase : ColorFormatMapDecorator, ISelectionColorMap {
        public abstract Color SelectedBackground { get; }
        private Brush selectedBackgroundBrush;
        public Brush SelectedBackgroundBrush {
            get {
                // The frozen brush is built once, on first read, so later changes to
                // `SelectedBackground` are not reflected in it.
                if(null == selectedBackgroundBrush) {
                    selectedBackgroundBrush = SelectedBackground.CreateFrozenBrush(1);
                }
                return selectedBackgroundBrush;
            }
        }
        public Color BarCursorBackground {
            get { return Color.FromRgb(138, 138, 138); }
        }
        public SelectionColorMapBase(IColorFormatMap map)
            : base(map) {
            
        }
    }
}
