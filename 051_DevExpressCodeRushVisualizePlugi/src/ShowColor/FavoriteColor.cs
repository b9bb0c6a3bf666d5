/*
 * Holds an immutable color together with its display name and the name of the palette it came
 * from.
 */
using System.Windows.Media;
using WColors = System.Windows.Media.Colors;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    sealed class FavoriteColor {
        public FavoriteColor(ArgbColor color, string name, string paletteName) {
            Color = color;
            Name = name;
            PaletteName = paletteName;
        }
        public ArgbColor Color { get; }
        public string PaletteName { get; }
        public string Name { get; }
    }
}
