/*
 * Converts key names between the spelling Visual Studio uses in binding strings and the spelling
 * used elsewhere, such as Left Arrow versus Left or PgUp versus Page Up. Two static dictionaries,
 * built once in the static constructor, hold the mapping in each direction. Names absent from a
 * map pass through unchanged, and null becomes an empty string.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.VisualStudio.Helpers
{
    public static class VsShortcutKeyTranslator
    {
        #region Fields
        private static Dictionary<string, string> _FromVsMap;
        private static Dictionary<string, string> _ToVsMap;
        #endregion

        #region Ctor
        static VsShortcutKeyTranslator()
        {
            _FromVsMap = new Dictionary<string, string>()
            {
                { "Left Arrow", "Left" },
                { "Right Arrow", "Right" },
                { "Up Arrow", "Up" },
                { "Down Arrow", "Down" },
                { "Ins", "Insert" },
                { "PgUp", "Page Up" },
                { "PgDn", "Page Down" },
            };

            // Each entry here is the reverse of one in _FromVsMap, so a mapped name survives a
            // round trip in either direction.
            _ToVsMap = new Dictionary<string, string>()
            {
                { "Left", "Left Arrow" },
                { "Right", "Right Arrow" },
                { "Up", "Up Arrow" },
                { "Down", "Down Arrow" },
                { "Insert", "Ins" },
                { "Page Up", "PgUp" },
                { "Page Down", "PgDn" },
            };
        }
        #endregion

        #region Helping methods
        /// <summary>
        /// An alias for FromVSName, used when a parsed key is formatted by VsBindingKey.ToString or
        /// converted to a Keys value.
        /// </summary>
        public static string Translate(string vsKey)
        {
            return FromVSName(vsKey);
        }
        #endregion

        #region Public methods

        public static string FromVSName(string vsKey)
        {
            if (vsKey == null)
            {
                return string.Empty;
            }
            // Lookups are case-sensitive, because both dictionaries use the default string
            // comparer.
            return _FromVsMap.ContainsKey(vsKey) ? _FromVsMap[vsKey] : vsKey;
        }

        public static string ToVSName(string key)
        {
            if (key == null)
            {
                return string.Empty;
            }

            string vsKey;
            return _ToVsMap.TryGetValue(key, out vsKey) ? vsKey : key;
        }
        #endregion
    }
}
