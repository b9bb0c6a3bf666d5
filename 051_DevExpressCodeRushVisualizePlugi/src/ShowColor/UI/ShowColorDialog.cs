using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.UI {
    /// <summary>
    /// The colour picker that a colour bar's click and the GetColor string open: the system's colour dialog, starting
    /// at the colour given (if any); the colour picked comes back with its name when it has one.
    /// </summary>
    sealed class ShowColorDialog {
        readonly ArgbColor initialColor;

        public ShowColorDialog() {
        }
        public ShowColorDialog(ArgbColor initialColor) {
            this.initialColor = initialColor;
        }
        /// <summary>False when the user cancels the dialog.</summary>
        public bool TryGetColor(out ColorDialogResult result) {
            result = null;
            using (var dialog = new ColorDialog { FullOpen = true, AnyColor = true }) {
                if (initialColor != null)
                    dialog.Color = Color.FromArgb(initialColor.Alpha, initialColor.Red, initialColor.Green, initialColor.Blue);
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                Color color = dialog.Color;
                result = new ColorDialogResult(ArgbColor.FromGdiColor(color), color.IsNamedColor ? color.Name : null);
                return true;
            }
        }
    }
}
