using System.Collections.Generic;
using System.Windows.Media;

namespace CR_XamlPaste
{
    /// <summary>
    /// The colours of one GDI+ conversion, each named once (Color1, Color2, ...) for the generated class's colour
    /// fields and properties. Cleared before each conversion.
    /// </summary>
    public static class ColorCache
    {
        static readonly List<Color> colors = new List<Color>();

        public static IList<Color> Colors { get { return colors.AsReadOnly(); } }

        public static void Clear()
        {
            colors.Clear();
        }

        /// <summary>The name of the colour's property in the generated class; a new colour is added.</summary>
        public static string GetName(Color color)
        {
            int index = colors.IndexOf(color);
            if (index < 0)
            {
                colors.Add(color);
                index = colors.Count - 1;
            }
            return GetName(index);
        }

        public static string GetName(int index)
        {
            return "Color" + (index + 1);
        }
    }
}
