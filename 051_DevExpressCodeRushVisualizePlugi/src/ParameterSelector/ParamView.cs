/*
 * Sizes a code document view to its model's line extent, adding a fixed extra height through
 * CorrectHeight, which other code in the assembly can call to apply the same correction. The
 * constructor clears padding and attaches a signature part behavior.
 */
using DevExpress.CodeRush.VisualizePlugins.ParameterSelector.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.CodeView.View;
using System.Windows;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    class ParamView : DocumentView {
        internal static double CorrectHeight(double height) {
            return height + dh;
        }
        private static double dh = 1.6;

        public ParamView() {
            Padding = new Thickness(0);
            new SignatureImagePartBehavior().Attach(this);
        }

        protected override Size MeasureOverride(Size constraint) {
            Model.InvalidateMeasure();
            return new Size(Model.LinesInfo.Width, CorrectHeight(Model.LinesInfo.Height));
        }
    }
}
