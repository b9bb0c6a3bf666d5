/*
 * Maps color names to fixed ARGB values in a dictionary that the static constructor fills once,
 * before the first call to GetColorValue. Lookup is by exact, case-sensitive key, and an unknown
 * name yields null rather than an exception. Each entry passes alpha first, then red, green and
 * blue, each from 0 to 255.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor
{
    static class XnaColors
    {
        /// <summary>
        /// Written only by the static constructor and only read afterwards, so lookups never change
        /// it.
        /// </summary>
        static Dictionary<string, ArgbColor> _XNAColorsDictionary;

        /// <summary>
        /// The runtime runs this once, before the first use of XnaColors. Because Add throws
        /// ArgumentException on a repeated key, adding a name twice would fail the whole type
        /// initializer, and every later GetColorValue call would then throw
        /// TypeInitializationException.
        /// </summary>
        static XnaColors()
        {
            // Built with the default string comparer, so keys compare ordinally and
            // case-sensitively: "Red" matches, but "red" and "RED" do not.
            _XNAColorsDictionary = new Dictionary<string, ArgbColor>();

            // Every entry except Transparent uses alpha 255, which is fully opaque. Entries are in
            // alphabetical order; this has no effect on lookup but makes a repeated name easy to
            // spot.
            _XNAColorsDictionary.Add("AliceBlue", new ArgbColor(255, 240, 248, 255));
            _XNAColorsDictionary.Add("AntiqueWhite", new ArgbColor(255, 250, 235, 215));
            // Aqua and Cyan carry identical values, as do Fuchsia and Magenta; each name has its
            // own key, so both spellings resolve.
            _XNAColorsDictionary.Add("Aqua", new ArgbColor(255, 0, 255, 255));
            _XNAColorsDictionary.Add("Aquamarine", new ArgbColor(255, 127, 255, 212));
            _XNAColorsDictionary.Add("Azure", new ArgbColor(255, 240, 255, 255));
            _XNAColorsDictionary.Add("Beige", new ArgbColor(255, 245, 245, 220));
            _XNAColorsDictionary.Add("Bisque", new ArgbColor(255, 255, 228, 196));
            // Black has all three color channels at zero and full alpha, so it differs from
            // Transparent, whose alpha is 0.
            _XNAColorsDictionary.Add("Black", new ArgbColor(255, 0, 0, 0));
            _XNAColorsDictionary.Add("BlanchedAlmond", new ArgbColor(255, 255, 235, 205));
            _XNAColorsDictionary.Add("Blue", new ArgbColor(255, 0, 0, 255));
            _XNAColorsDictionary.Add("BlueViolet", new ArgbColor(255, 138, 43, 226));
            _XNAColorsDictionary.Add("Brown", new ArgbColor(255, 165, 42, 42));
            _XNAColorsDictionary.Add("BurlyWood", new ArgbColor(255, 222, 184, 135));
            _XNAColorsDictionary.Add("CadetBlue", new ArgbColor(255, 95, 158, 160));
            _XNAColorsDictionary.Add("Chartreuse", new ArgbColor(255, 127, 255, 0));
            _XNAColorsDictionary.Add("Chocolate", new ArgbColor(255, 210, 105, 30));
            _XNAColorsDictionary.Add("Coral", new ArgbColor(255, 255, 127, 80));
            _XNAColorsDictionary.Add("CornflowerBlue", new ArgbColor(255, 100, 149, 237));
            _XNAColorsDictionary.Add("Cornsilk", new ArgbColor(255, 255, 248, 220));
            _XNAColorsDictionary.Add("Crimson", new ArgbColor(255, 220, 20, 60));
            _XNAColorsDictionary.Add("Cyan", new ArgbColor(255, 0, 255, 255));
            // The Dark entries are not derived from their base colors by a formula; each value is
            // literal, for example DarkBlue (0, 0, 139) against Blue (0, 0, 255).
            _XNAColorsDictionary.Add("DarkBlue", new ArgbColor(255, 0, 0, 139));
            _XNAColorsDictionary.Add("DarkCyan", new ArgbColor(255, 0, 139, 139));
            _XNAColorsDictionary.Add("DarkGoldenrod", new ArgbColor(255, 184, 134, 11));
            // DarkGray (169) is lighter than Gray (128) here; in value order the gray shades run
            // Black 0, DimGray 105, Gray 128, DarkGray 169, Silver 192, LightGray 211, Gainsboro
            // 220, WhiteSmoke 245, White 255.
            _XNAColorsDictionary.Add("DarkGray", new ArgbColor(255, 169, 169, 169));
            _XNAColorsDictionary.Add("DarkGreen", new ArgbColor(255, 0, 100, 0));
            _XNAColorsDictionary.Add("DarkKhaki", new ArgbColor(255, 189, 183, 107));
            _XNAColorsDictionary.Add("DarkMagenta", new ArgbColor(255, 139, 0, 139));
            _XNAColorsDictionary.Add("DarkOliveGreen", new ArgbColor(255, 85, 107, 47));
            _XNAColorsDictionary.Add("DarkOrange", new ArgbColor(255, 255, 140, 0));
            _XNAColorsDictionary.Add("DarkOrchid", new ArgbColor(255, 153, 50, 204));
            _XNAColorsDictionary.Add("DarkRed", new ArgbColor(255, 139, 0, 0));
            _XNAColorsDictionary.Add("DarkSalmon", new ArgbColor(255, 233, 150, 122));
            _XNAColorsDictionary.Add("DarkSeaGreen", new ArgbColor(255, 143, 188, 139));
            _XNAColorsDictionary.Add("DarkSlateBlue", new ArgbColor(255, 72, 61, 139));
            _XNAColorsDictionary.Add("DarkSlateGray", new ArgbColor(255, 47, 79, 79));
            _XNAColorsDictionary.Add("DarkTurquoise", new ArgbColor(255, 0, 206, 209));
            _XNAColorsDictionary.Add("DarkViolet", new ArgbColor(255, 148, 0, 211));
            _XNAColorsDictionary.Add("DeepPink", new ArgbColor(255, 255, 20, 147));
            _XNAColorsDictionary.Add("DeepSkyBlue", new ArgbColor(255, 0, 191, 255));
            _XNAColorsDictionary.Add("DimGray", new ArgbColor(255, 105, 105, 105));
            _XNAColorsDictionary.Add("DodgerBlue", new ArgbColor(255, 30, 144, 255));
            // Keys must be written with exactly this casing; "FireBrick" would not be found.
            _XNAColorsDictionary.Add("Firebrick", new ArgbColor(255, 178, 34, 34));
            _XNAColorsDictionary.Add("FloralWhite", new ArgbColor(255, 255, 250, 240));
            _XNAColorsDictionary.Add("ForestGreen", new ArgbColor(255, 34, 139, 34));
            _XNAColorsDictionary.Add("Fuchsia", new ArgbColor(255, 255, 0, 255));
            _XNAColorsDictionary.Add("Gainsboro", new ArgbColor(255, 220, 220, 220));
            _XNAColorsDictionary.Add("GhostWhite", new ArgbColor(255, 248, 248, 255));
            _XNAColorsDictionary.Add("Gold", new ArgbColor(255, 255, 215, 0));
            _XNAColorsDictionary.Add("Goldenrod", new ArgbColor(255, 218, 165, 32));
            // Only the "Gray" spellings are keys, so "Grey" or "DarkGrey" return null.
            _XNAColorsDictionary.Add("Gray", new ArgbColor(255, 128, 128, 128));
            // Green is (0, 128, 0), half intensity; the full-intensity green is Lime, (0, 255, 0).
            _XNAColorsDictionary.Add("Green", new ArgbColor(255, 0, 128, 0));
            _XNAColorsDictionary.Add("GreenYellow", new ArgbColor(255, 173, 255, 47));
            _XNAColorsDictionary.Add("Honeydew", new ArgbColor(255, 240, 255, 240));
            _XNAColorsDictionary.Add("HotPink", new ArgbColor(255, 255, 105, 180));
            _XNAColorsDictionary.Add("IndianRed", new ArgbColor(255, 205, 92, 92));
            _XNAColorsDictionary.Add("Indigo", new ArgbColor(255, 75, 0, 130));
            _XNAColorsDictionary.Add("Ivory", new ArgbColor(255, 255, 255, 240));
            _XNAColorsDictionary.Add("Khaki", new ArgbColor(255, 240, 230, 140));
            _XNAColorsDictionary.Add("Lavender", new ArgbColor(255, 230, 230, 250));
            _XNAColorsDictionary.Add("LavenderBlush", new ArgbColor(255, 255, 240, 245));
            _XNAColorsDictionary.Add("LawnGreen", new ArgbColor(255, 124, 252, 0));
            _XNAColorsDictionary.Add("LemonChiffon", new ArgbColor(255, 255, 250, 205));
            _XNAColorsDictionary.Add("LightBlue", new ArgbColor(255, 173, 216, 230));
            _XNAColorsDictionary.Add("LightCoral", new ArgbColor(255, 240, 128, 128));
            _XNAColorsDictionary.Add("LightCyan", new ArgbColor(255, 224, 255, 255));
            _XNAColorsDictionary.Add("LightGoldenrodYellow", new ArgbColor(255, 250, 250, 210));
            _XNAColorsDictionary.Add("LightGreen", new ArgbColor(255, 144, 238, 144));
            _XNAColorsDictionary.Add("LightGray", new ArgbColor(255, 211, 211, 211));
            _XNAColorsDictionary.Add("LightPink", new ArgbColor(255, 255, 182, 193));
            _XNAColorsDictionary.Add("LightSalmon", new ArgbColor(255, 255, 160, 122));
            _XNAColorsDictionary.Add("LightSeaGreen", new ArgbColor(255, 32, 178, 170));
            _XNAColorsDictionary.Add("LightSkyBlue", new ArgbColor(255, 135, 206, 250));
            _XNAColorsDictionary.Add("LightSlateGray", new ArgbColor(255, 119, 136, 153));
            _XNAColorsDictionary.Add("LightSteelBlue", new ArgbColor(255, 176, 196, 222));
            _XNAColorsDictionary.Add("LightYellow", new ArgbColor(255, 255, 255, 224));
            // Lime, Red and Blue are the single-channel colors at 255, while Green is not.
            _XNAColorsDictionary.Add("Lime", new ArgbColor(255, 0, 255, 0));
            _XNAColorsDictionary.Add("LimeGreen", new ArgbColor(255, 50, 205, 50));
            _XNAColorsDictionary.Add("Linen", new ArgbColor(255, 250, 240, 230));
            _XNAColorsDictionary.Add("Magenta", new ArgbColor(255, 255, 0, 255));
            _XNAColorsDictionary.Add("Maroon", new ArgbColor(255, 128, 0, 0));
            _XNAColorsDictionary.Add("MediumAquamarine", new ArgbColor(255, 102, 205, 170));
            _XNAColorsDictionary.Add("MediumBlue", new ArgbColor(255, 0, 0, 205));
            _XNAColorsDictionary.Add("MediumOrchid", new ArgbColor(255, 186, 85, 211));
            _XNAColorsDictionary.Add("MediumPurple", new ArgbColor(255, 147, 112, 219));
            _XNAColorsDictionary.Add("MediumSeaGreen", new ArgbColor(255, 60, 179, 113));
            _XNAColorsDictionary.Add("MediumSlateBlue", new ArgbColor(255, 123, 104, 238));
            _XNAColorsDictionary.Add("MediumSpringGreen", new ArgbColor(255, 0, 250, 154));
            _XNAColorsDictionary.Add("MediumTurquoise", new ArgbColor(255, 72, 209, 204));
            _XNAColorsDictionary.Add("MediumVioletRed", new ArgbColor(255, 199, 21, 133));
            _XNAColorsDictionary.Add("MidnightBlue", new ArgbColor(255, 25, 25, 112));
            _XNAColorsDictionary.Add("MintCream", new ArgbColor(255, 245, 255, 250));
            _XNAColorsDictionary.Add("MistyRose", new ArgbColor(255, 255, 228, 225));
            _XNAColorsDictionary.Add("Moccasin", new ArgbColor(255, 255, 228, 181));
            _XNAColorsDictionary.Add("NavajoWhite", new ArgbColor(255, 255, 222, 173));
            // Navy (0, 0, 128) follows the half-intensity pattern shared by Green, Maroon, Purple,
            // Teal and Olive, which use 128 where the full colors use 255.
            _XNAColorsDictionary.Add("Navy", new ArgbColor(255, 0, 0, 128));
            _XNAColorsDictionary.Add("OldLace", new ArgbColor(255, 253, 245, 230));
            _XNAColorsDictionary.Add("Olive", new ArgbColor(255, 128, 128, 0));
            _XNAColorsDictionary.Add("OliveDrab", new ArgbColor(255, 107, 142, 35));
            _XNAColorsDictionary.Add("Orange", new ArgbColor(255, 255, 165, 0));
            _XNAColorsDictionary.Add("OrangeRed", new ArgbColor(255, 255, 69, 0));
            _XNAColorsDictionary.Add("Orchid", new ArgbColor(255, 218, 112, 214));
            _XNAColorsDictionary.Add("PaleGoldenrod", new ArgbColor(255, 238, 232, 170));
            _XNAColorsDictionary.Add("PaleGreen", new ArgbColor(255, 152, 251, 152));
            _XNAColorsDictionary.Add("PaleTurquoise", new ArgbColor(255, 175, 238, 238));
            _XNAColorsDictionary.Add("PaleVioletRed", new ArgbColor(255, 219, 112, 147));
            _XNAColorsDictionary.Add("PapayaWhip", new ArgbColor(255, 255, 239, 213));
            _XNAColorsDictionary.Add("PeachPuff", new ArgbColor(255, 255, 218, 185));
            _XNAColorsDictionary.Add("Peru", new ArgbColor(255, 205, 133, 63));
            _XNAColorsDictionary.Add("Pink", new ArgbColor(255, 255, 192, 203));
            _XNAColorsDictionary.Add("Plum", new ArgbColor(255, 221, 160, 221));
            _XNAColorsDictionary.Add("PowderBlue", new ArgbColor(255, 176, 224, 230));
            _XNAColorsDictionary.Add("Purple", new ArgbColor(255, 128, 0, 128));
            // Worked lookup: GetColorValue("Red") returns this instance, with alpha 255, red 255,
            // green 0 and blue 0.
            _XNAColorsDictionary.Add("Red", new ArgbColor(255, 255, 0, 0));
            _XNAColorsDictionary.Add("RosyBrown", new ArgbColor(255, 188, 143, 143));
            _XNAColorsDictionary.Add("RoyalBlue", new ArgbColor(255, 65, 105, 225));
            _XNAColorsDictionary.Add("SaddleBrown", new ArgbColor(255, 139, 69, 19));
            _XNAColorsDictionary.Add("Salmon", new ArgbColor(255, 250, 128, 114));
            _XNAColorsDictionary.Add("SandyBrown", new ArgbColor(255, 244, 164, 96));
            _XNAColorsDictionary.Add("SeaGreen", new ArgbColor(255, 46, 139, 87));
            _XNAColorsDictionary.Add("SeaShell", new ArgbColor(255, 255, 245, 238));
            _XNAColorsDictionary.Add("Sienna", new ArgbColor(255, 160, 82, 45));
            _XNAColorsDictionary.Add("Silver", new ArgbColor(255, 192, 192, 192));
            _XNAColorsDictionary.Add("SkyBlue", new ArgbColor(255, 135, 206, 235));
            _XNAColorsDictionary.Add("SlateBlue", new ArgbColor(255, 106, 90, 205));
            _XNAColorsDictionary.Add("SlateGray", new ArgbColor(255, 112, 128, 144));
            _XNAColorsDictionary.Add("Snow", new ArgbColor(255, 255, 250, 250));
            _XNAColorsDictionary.Add("SpringGreen", new ArgbColor(255, 0, 255, 127));
            _XNAColorsDictionary.Add("SteelBlue", new ArgbColor(255, 70, 130, 180));
            _XNAColorsDictionary.Add("Tan", new ArgbColor(255, 210, 180, 140));
            _XNAColorsDictionary.Add("Teal", new ArgbColor(255, 0, 128, 128));
            _XNAColorsDictionary.Add("Thistle", new ArgbColor(255, 216, 191, 216));
            _XNAColorsDictionary.Add("Tomato", new ArgbColor(255, 255, 99, 71));
            // Transparent is the only entry with alpha 0; its red, green and blue are nonzero, so
            // code that reads only those three channels sees a visible color.
            _XNAColorsDictionary.Add("Transparent", new ArgbColor(0, 115, 31, 11));
            _XNAColorsDictionary.Add("Turquoise", new ArgbColor(255, 64, 224, 208));
            _XNAColorsDictionary.Add("Violet", new ArgbColor(255, 238, 130, 238));
            _XNAColorsDictionary.Add("Wheat", new ArgbColor(255, 245, 222, 179));
            // White is the only entry with every channel at 255.
            _XNAColorsDictionary.Add("White", new ArgbColor(255, 255, 255, 255));
            _XNAColorsDictionary.Add("WhiteSmoke", new ArgbColor(255, 245, 245, 245));
            _XNAColorsDictionary.Add("Yellow", new ArgbColor(255, 255, 255, 0));
            // YellowGreen is the last key. New names can go anywhere in the list, since dictionary
            // lookup ignores insertion order.
            _XNAColorsDictionary.Add("YellowGreen", new ArgbColor(255, 154, 205, 50));
        }

        /// <summary>
        /// Returns the instance held in the table for colorName, or null when the name is absent; a
        /// null colorName makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static ArgbColor GetColorValue(string colorName)
        {
            ArgbColor color;
            // The bool result is ignored: on a miss TryGetValue leaves color null, and that null
            // becomes the return value. No entry stores null, so null always means the name was
            // not found.
            _XNAColorsDictionary.TryGetValue(colorName, out color);
            return color;
        }
    }
}
