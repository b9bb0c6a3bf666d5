/*
 * Maps glyph indices found in EMF text back to Unicode characters for a named font family. Each
 * family's character-to-glyph map is loaded once from WPF typefaces and cached by family name.
 * GetUnicodeCharFromGlyphIndex fetches or builds that entry and then searches the map in reverse.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
#endregion // Using Directives

namespace DevExpress.XamlTools.Metafile
{
	#region GlyphCache
	internal class GlyphCache
	{
		readonly Dictionary<string, FontGlyphData> _fontsCache;
		public GlyphCache()
		{
			_fontsCache = new Dictionary<string, FontGlyphData>();
		}
		public FontGlyphData GetFontGlyphData(string fontFamily)
		{
			// Keys use the default ordinal comparison, so family names that differ only in case
			// get separate cache entries.
			if (!_fontsCache.TryGetValue(fontFamily, out FontGlyphData result))
			{
				var characterToGlyphMaps = GetCharacterToGlyphMap(fontFamily);
				result = new FontGlyphData(fontFamily, characterToGlyphMaps);
				_fontsCache.Add(fontFamily, result);
			}
			return result;
		}
		public char GetUnicodeCharFromGlyphIndex(string fontFamily, char glyphIndex)
		{
			FontGlyphData data = GetFontGlyphData(fontFamily);
			char ch = data.GetChar(glyphIndex);
			return ch;
		}
		#region FontGlyphData

		IDictionary<int, UInt16> GetCharacterToGlyphMap(string fontFamilyName)
		{
			IDictionary<int, UInt16> characterToGlyphMap = null;
			var fontFamily = new FontFamily(fontFamilyName);
			var typeFaces = fontFamily.GetTypefaces();
			// Families with no typeface get no map, so GetChar returns '\0' for every glyph.
			if (typeFaces != null && typeFaces.Count > 0)
			{
				Typeface typeFace = null;
				// Each typeface whose glyph typeface resolves overwrites the map, so the map of
				// the last such typeface is returned. The result is null when none resolves.
				foreach (var temp in typeFaces)
				{
					typeFace = temp;
					if (typeFace.TryGetGlyphTypeface(out GlyphTypeface gt))
						characterToGlyphMap = gt.CharacterToGlyphMap;
				}
				if (typeFace != null)
				{
					if (typeFace.TryGetGlyphTypeface(out GlyphTypeface gt))
						characterToGlyphMap = gt.CharacterToGlyphMap;
				}
			}
			return characterToGlyphMap;
		}
		internal class FontGlyphData
		{
			public String FontFamilyName { get; private set; }
			Dictionary<Char, Char> _charactersMap; 
			IDictionary<int, UInt16> _characterToGlyphMaps;
		   
			public char GetChar(char glyphIndex)
			{
				// _charactersMap is consulted first. Otherwise the map is scanned linearly for a
				// glyph equal to the index, and when several characters share that glyph, the
				// first in enumeration order wins.
				if (_charactersMap.TryGetValue(glyphIndex, out char chResult))
					return chResult;

				if(_characterToGlyphMaps != null)
				{
					foreach (var temp in _characterToGlyphMaps)
					{
						if (temp.Value == glyphIndex)
							return (char)temp.Key;
					}
				}
				// '\0' is also returned when the index is absent from a loaded map.
				return '\0';
			}

			public FontGlyphData(string fontFamilyName, IDictionary<int, UInt16> characterToGlyphMaps)
			{
				FontFamilyName = fontFamilyName;
				_charactersMap = new Dictionary<char, char>();
				_characterToGlyphMaps = characterToGlyphMaps;
			}
		}
		#endregion //FontGlyphData
	}
	#endregion // GlyphCache
}
