/*
 * Rescales a list box's item height by the screen DPI, read once from a temporary TextBox when the
 * type initialises.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.CodeRush.UserControls {

    public static class ListBoxControlExt
    {
        static double currentDpi = GetCurrentDpi();
        private static double GetCurrentDpi() {
            using(var textBox = new System.Windows.Forms.TextBox())
            using(var graphics = textBox.CreateGraphics())
                return graphics.DpiX;
        }
        static double standardDpi = 96.0;
        static double sc = standardDpi / currentDpi;

        public static void FixItemHeight(this ListBoxControl control) {
            if(control is null)
                return;
            // At 144 DPI sc is 96/144, so ItemHeight 20 becomes round(20 / 0.667) = 30; each
            // further call scales the height again.
            var height = control.ItemHeight / sc;
            control.ItemHeight = (int)System.Math.Round(height);
        }
    }
}
