/*
 * Maps 32-bit unsigned keys to color names and answers lookups by exact key. The table is built on
 * the first lookup and kept in a static dictionary for the life of the process, so every later
 * call is a single hash lookup. A key that differs from a listed one in any bit has no name, and
 * the lookup reports false.
 */
using System.Collections.Generic;
namespace DevExpress.XamlTools.XamlWriter {
	/// <summary>
	/// Static, with no public way to add or remove entries: callers can only query through
	/// TryGetValue.
	/// </summary>
	public static class KnownColors {
		/// <summary>
		/// Null until the first TryGetValue call fills it. Every entry is added in
		/// EnsureKnownColors, and nothing in this class changes the dictionary afterwards.
		/// </summary>
		static Dictionary<uint, string> _knownColors;
        /// <summary>
        /// Returns true and the name when the key is in the table; otherwise returns false and sets
        /// value to null, the default for string. Example: 4278190080 gives true and "Black", while
        /// 4278190081 gives false.
        /// </summary>
        public static bool TryGetValue(uint key, out string value) {
            // The null check makes the first call build the table, and later calls go straight to
            // the lookup.
            if(_knownColors == null)
                EnsureKnownColors();
            // The lookup hashes the exact uint value, so its average cost does not grow with the
            // number of colors.
            return _knownColors.TryGetValue(key, out value);
        }
        /// <summary>
        /// Builds the whole table in one pass and replaces whatever dictionary the field held. It
        /// is called only when the field is null.
        /// </summary>
        static void EnsureKnownColors() {
            // Uses the default comparer for uint, so keys compare by numeric value.
            _knownColors = new Dictionary<uint, string>();
            // Entries are listed in alphabetical order of name, but the order has no effect on
            // lookup. Dictionary.Add throws ArgumentException when a key is already present, so a
            // new entry needs a key that no other line uses.
            _knownColors.Add(4293982463, "AliceBlue");
            _knownColors.Add(4294634455, "AntiqueWhite");
            _knownColors.Add(4278255615, "Aqua");
            _knownColors.Add(4286578644, "Aquamarine");
            _knownColors.Add(4293984255, "Azure");
            _knownColors.Add(4294309340, "Beige");
            _knownColors.Add(4294960324, "Bisque");
            _knownColors.Add(4278190080, "Black");
            _knownColors.Add(4294962125, "BlanchedAlmond");
            _knownColors.Add(4278190335, "Blue");
            _knownColors.Add(4287245282, "BlueViolet");
            _knownColors.Add(4289014314, "Brown");
            _knownColors.Add(4292786311, "BurlyWood");
            _knownColors.Add(4284456608, "CadetBlue");
            _knownColors.Add(4286578432, "Chartreuse");
            _knownColors.Add(4291979550, "Chocolate");
            _knownColors.Add(4294934352, "Coral");
            _knownColors.Add(4284782061, "CornflowerBlue");
            _knownColors.Add(4294965468, "Cornsilk");
            _knownColors.Add(4292613180, "Crimson");
            _knownColors.Add(4278190219, "DarkBlue");
            _knownColors.Add(4278225803, "DarkCyan");
            _knownColors.Add(4290283019, "DarkGoldenrod");
            _knownColors.Add(4289309097, "DarkGray");
            _knownColors.Add(4278215680, "DarkGreen");
            _knownColors.Add(4290623339, "DarkKhaki");
            _knownColors.Add(4287299723, "DarkMagenta");
            _knownColors.Add(4283788079, "DarkOliveGreen");
            _knownColors.Add(4294937600, "DarkOrange");
            _knownColors.Add(4288230092, "DarkOrchid");
            _knownColors.Add(4287299584, "DarkRed");
            _knownColors.Add(4293498490, "DarkSalmon");
            _knownColors.Add(4287609999, "DarkSeaGreen");
            _knownColors.Add(4282924427, "DarkSlateBlue");
            _knownColors.Add(4281290575, "DarkSlateGray");
            _knownColors.Add(4278243025, "DarkTurquoise");
            _knownColors.Add(4287889619, "DarkViolet");
            _knownColors.Add(4294907027, "DeepPink");
            _knownColors.Add(4278239231, "DeepSkyBlue");
            _knownColors.Add(4285098345, "DimGray");
            _knownColors.Add(4280193279, "DodgerBlue");
            _knownColors.Add(4289864226, "Firebrick");
            _knownColors.Add(4294966000, "FloralWhite");
            _knownColors.Add(4280453922, "ForestGreen");
            _knownColors.Add(4292664540, "Gainsboro");
            _knownColors.Add(4294506751, "GhostWhite");
            _knownColors.Add(4294956800, "Gold");
            _knownColors.Add(4292519200, "Goldenrod");
            _knownColors.Add(4286611584, "Gray");
            _knownColors.Add(4278222848, "Green");
            _knownColors.Add(4289593135, "GreenYellow");
            _knownColors.Add(4293984240, "Honeydew");
            _knownColors.Add(4294928820, "HotPink");
            _knownColors.Add(4291648604, "IndianRed");
            _knownColors.Add(4283105410, "Indigo");
            _knownColors.Add(4294967280, "Ivory");
            _knownColors.Add(4293977740, "Khaki");
            _knownColors.Add(4293322490, "Lavender");
            _knownColors.Add(4294963445, "LavenderBlush");
            _knownColors.Add(4286381056, "LawnGreen");
            _knownColors.Add(4294965965, "LemonChiffon");
            _knownColors.Add(4289583334, "LightBlue");
            _knownColors.Add(4293951616, "LightCoral");
            _knownColors.Add(4292935679, "LightCyan");
            _knownColors.Add(4294638290, "LightGoldenrodYellow");
            _knownColors.Add(4292072403, "LightGray");
            _knownColors.Add(4287688336, "LightGreen");
            _knownColors.Add(4294948545, "LightPink");
            _knownColors.Add(4294942842, "LightSalmon");
            _knownColors.Add(4280332970, "LightSeaGreen");
            _knownColors.Add(4287090426, "LightSkyBlue");
            _knownColors.Add(4286023833, "LightSlateGray");
            _knownColors.Add(4289774814, "LightSteelBlue");
            _knownColors.Add(4294967264, "LightYellow");
            _knownColors.Add(4278255360, "Lime");
            _knownColors.Add(4281519410, "LimeGreen");
            _knownColors.Add(4294635750, "Linen");
            _knownColors.Add(4294902015, "Magenta");
            _knownColors.Add(4286578688, "Maroon");
            _knownColors.Add(4284927402, "MediumAquamarine");
            _knownColors.Add(4278190285, "MediumBlue");
            _knownColors.Add(4290401747, "MediumOrchid");
            _knownColors.Add(4287852763, "MediumPurple");
            _knownColors.Add(4282168177, "MediumSeaGreen");
            _knownColors.Add(4286277870, "MediumSlateBlue");
            _knownColors.Add(4278254234, "MediumSpringGreen");
            _knownColors.Add(4282962380, "MediumTurquoise");
            _knownColors.Add(4291237253, "MediumVioletRed");
            _knownColors.Add(4279834992, "MidnightBlue");
            _knownColors.Add(4294311930, "MintCream");
            _knownColors.Add(4294960353, "MistyRose");
            _knownColors.Add(4294960309, "Moccasin");
            _knownColors.Add(4294958765, "NavajoWhite");
            _knownColors.Add(4278190208, "Navy");
            _knownColors.Add(4294833638, "OldLace");
            _knownColors.Add(4286611456, "Olive");
            _knownColors.Add(4285238819, "OliveDrab");
            _knownColors.Add(4294944000, "Orange");
            _knownColors.Add(4294919424, "OrangeRed");
            _knownColors.Add(4292505814, "Orchid");
            _knownColors.Add(4293847210, "PaleGoldenrod");
            _knownColors.Add(4288215960, "PaleGreen");
            _knownColors.Add(4289720046, "PaleTurquoise");
            _knownColors.Add(4292571283, "PaleVioletRed");
            _knownColors.Add(4294963157, "PapayaWhip");
            _knownColors.Add(4294957753, "PeachPuff");
            _knownColors.Add(4291659071, "Peru");
            _knownColors.Add(4294951115, "Pink");
            _knownColors.Add(4292714717, "Plum");
            _knownColors.Add(4289781990, "PowderBlue");
            _knownColors.Add(4286578816, "Purple");
            _knownColors.Add(4294901760, "Red");
            _knownColors.Add(4290547599, "RosyBrown");
            _knownColors.Add(4282477025, "RoyalBlue");
            _knownColors.Add(4287317267, "SaddleBrown");
            _knownColors.Add(4294606962, "Salmon");
            _knownColors.Add(4294222944, "SandyBrown");
            _knownColors.Add(4281240407, "SeaGreen");
            _knownColors.Add(4294964718, "SeaShell");
            _knownColors.Add(4288696877, "Sienna");
            _knownColors.Add(4290822336, "Silver");
            _knownColors.Add(4287090411, "SkyBlue");
            _knownColors.Add(4285160141, "SlateBlue");
            _knownColors.Add(4285563024, "SlateGray");
            _knownColors.Add(4294966010, "Snow");
            _knownColors.Add(4278255487, "SpringGreen");
            _knownColors.Add(4282811060, "SteelBlue");
            _knownColors.Add(4291998860, "Tan");
            _knownColors.Add(4278222976, "Teal");
            _knownColors.Add(4292394968, "Thistle");
            _knownColors.Add(4294927175, "Tomato");
            // This literal is an int constant. It converts implicitly to uint because it is a
            // non-negative constant, and a negative literal here would not compile.
            _knownColors.Add(16777215, "Transparent");
            _knownColors.Add(4282441936, "Turquoise");
            _knownColors.Add(4293821166, "Violet");
            _knownColors.Add(4294303411, "Wheat");
            // 4294967295 equals uint.MaxValue, the largest possible key. A literal one higher
            // would be a long, would not convert to uint and would not compile.
            _knownColors.Add(4294967295, "White");
            _knownColors.Add(4294309365, "WhiteSmoke");
            _knownColors.Add(4294967040, "Yellow");
            // There is no reverse map from name to key, so finding the key for a name would
            // require a scan of the values.
            _knownColors.Add(4288335154, "YellowGreen");
        }
	}
}
