/*
 * Abstract base for the language-specific color finders: each subclass reports its language, finds
 * colors inside a text span of a document, and rewrites a found color from a dialog result.
 * ColorServices picks a provider by matching both Language and Name, where Name joins the
 * containing type name and the color type name. StandardNamedColors is built on first access from
 * the WPF Colors properties and cached in a static field that all providers share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Media;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using WMColors = System.Windows.Media.Colors;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    abstract class ColorProvider {
        static IReadOnlyDictionary<string, ArgbColor> standartNamedColors;
        public abstract string Language { get; }

        public abstract IEnumerable<ColorInfo> GetColors(TextSpan span, ITextDocument document, string projectName);
        public abstract void ChangeColor(ITextDocument doc, ColorInfo colorInfo, ColorDialogResult newColor);

        public ColorProvider(string containingTypeName, string colorTypeName) {
            ContainingTypeName = containingTypeName;
            ColorTypeName = colorTypeName;
        }

        public string ContainingTypeName { get; }
        public string ColorTypeName { get; }
        /// <summary>
        /// By default a provider offers one empty palette named "Picker"; subclasses can override
        /// this to supply named colors.
        /// </summary>
        internal virtual IEnumerable<ColorPalette> Palettes { get { yield return new ColorPalette("Picker", null); } }
        public string Name { get { return ContainingTypeName + ColorTypeName; } }
        protected static IReadOnlyDictionary<string, ArgbColor> StandardNamedColors {
            get {
                if(standartNamedColors != null) {
                    return standartNamedColors;
                }
                // Keys ignore case, so "red" and "Red" find the same entry.
                Dictionary<string, ArgbColor> controlColorsCache = new Dictionary<string, ArgbColor>(StringComparer.InvariantCultureIgnoreCase);
                PropertyInfo[] properties = typeof(WMColors).GetProperties();
                foreach(PropertyInfo pi in properties) {
                    // Only static properties of type Color go in; the property name becomes the
                    // key.
                    if(pi.PropertyType == typeof(Color)) {
                        ArgbColor color = ArgbColor.FromWpfColor((Color)pi.GetValue(null));
                        string key = pi.Name;
                        controlColorsCache[key] = color;
                    }
                }
                standartNamedColors = new ReadOnlyDictionary<string, ArgbColor>(controlColorsCache);
                return standartNamedColors;
            }
        }
        /// <summary>
        /// Two providers with the same Name and Language get the same hash.
        /// </summary>
        public override int GetHashCode() { return (Name + Language).GetHashCode(); }
    }
}
