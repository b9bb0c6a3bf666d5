using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    /// <summary>
    /// A named list of colors shown together in the color picker.
    /// </summary>
    public sealed class ColorPalette {
        public ColorPalette(string name, IEnumerable<NamedColor> colors) {
            Name = name;
            // The incoming sequence is copied, so later edits to the collection don't touch the
            // caller's source; a null sequence gives an empty list.
            Colors = colors == null ? new ObservableCollection<NamedColor>() : new ObservableCollection<NamedColor>(colors);
        }
        public string Name { get; }
        public ObservableCollection<NamedColor> Colors { get; }
    }
}
