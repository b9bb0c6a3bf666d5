/*
 * Pairs a display name with a WPF Color; ColorPalette holds lists of these.
 */
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    public sealed class NamedColor {
        public NamedColor(string name, Color color) {
            Name = name;
            Color = color;
        }
        public string Name { get; }
        public Color Color { get;}
    }
}
