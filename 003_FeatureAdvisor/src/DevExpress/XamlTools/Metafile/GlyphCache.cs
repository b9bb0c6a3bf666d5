/*
 * Translates glyph indices found in metafile text back into Unicode characters for a given font
 * family. For each family name, GetFontGlypgData builds one FontGlypgData holding the
 * character-to-glyph map of one of the family's WPF typefaces. Later lookups for the same name
 * reuse that entry. GetChar then searches the map in reverse to find a character for a glyph.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace DevExpress.XamlTools.Metafile {
    internal class GlyphCache {
        /// <summary>
        /// The dictionary is keyed by family name with the default case-sensitive comparer, so
        /// names that differ only in case get separate entries.
        /// </summary>
        readonly Dictionary<string, FontGlypgData> _fontsCache;

        public GlyphCache() {
            _fontsCache = new Dictionary<string, FontGlypgData>();
        }

        public FontGlypgData GetFontGlypgData(string fontFamily) {
            FontGlypgData glypgData;
            // A null family name makes TryGetValue throw ArgumentNullException.
            if(!_fontsCache.TryGetValue(fontFamily, out glypgData)) {
                var map = GetCharacterToGlyphMap(fontFamily);
                glypgData = new FontGlypgData(fontFamily, map);
                _fontsCache.Add(fontFamily, glypgData);
            }
            return glypgData;
        }

        public char GetUnicodeCharFromGlyphIndex(string fontFamily, char glyphIndex) {
            return GetFontGlypgData(fontFamily).GetChar(glyphIndex);
        }

        IDictionary<int, ushort> GetCharacterToGlyphMap(string fontFamilyName) {
            IDictionary<int, ushort> characterToGlyphMap = null;
            var currentFontFamily = new System.Windows.Media.FontFamily(fontFamilyName);
            var typefaces = currentFontFamily.GetTypefaces();
            // A family with no typeface is skipped, and the map stays null; GetChar then
            // returns (char)0 for anything not already in its own map.
            if(typefaces != null && typefaces.Count > 0) {
                Typeface lastTypeface = null;
                // Each typeface that yields a glyph typeface overwrites the map, so after the loop
                // the map belongs to the last such typeface.
                foreach(var typeface in typefaces) {
                    lastTypeface = typeface;
                    GlyphTypeface glyphTypeface;
                    if(typeface.TryGetGlyphTypeface(out glyphTypeface)) {
                        characterToGlyphMap = glyphTypeface.CharacterToGlyphMap;
                    }
                }
                GlyphTypeface lastGlyphTypeface;
                // The final typeface is tried again. This gives the same map as the loop when that
                // typeface succeeded, and leaves the loop's result in place otherwise.
                if(lastTypeface != null && lastTypeface.TryGetGlyphTypeface(out lastGlyphTypeface)) {
                    characterToGlyphMap = lastGlyphTypeface.CharacterToGlyphMap;
                }
            }
            return characterToGlyphMap;
        }

        internal class FontGlypgData {
            Dictionary<char, char> _charactersMap;
            IDictionary<int, ushort> _characterToGlyphMaps;
            public string FontFamilyName { get; private set; }

            public char GetChar(char glyphIndex) {
                char result;
                if (_charactersMap.TryGetValue(glyphIndex, out result)) {
                    return result;
                }
                // The reverse lookup is a linear scan over the whole map that returns the first
                // character whose glyph matches. When several characters share a glyph,
                // enumeration order decides which one is returned.
                if (_characterToGlyphMaps != null) {
                    foreach (var item in _characterToGlyphMaps) {
                        if(item.Value == glyphIndex)
                            return (char)item.Key;
                    }
                }
                // Zero means the glyph index was not found or the family had no usable map.
                return (char)0;
            }

            public FontGlypgData(string fontFamilyName, IDictionary<int, ushort> characterToGlyphMaps) {
                FontFamilyName = fontFamilyName;
                _charactersMap = new Dictionary<char, char>(); ;
                _characterToGlyphMaps = characterToGlyphMaps;
            }
        }
    }
}
