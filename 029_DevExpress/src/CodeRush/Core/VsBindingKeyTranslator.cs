/*
 * Converts key names in both directions between Visual Studio spellings and the names used
 * elsewhere, such as "PgDn" and "Page Down". Names not in the maps pass through unchanged, and
 * null becomes an empty string.
 */
#region Using Directives

using System.Collections.Generic;

#endregion using Directives

namespace DevExpress.CodeRush.Core
{
    public static class VsBindingKeyTranslator
    {
        /// <summary>
        /// The two maps mirror each other; a change to one needs the matching change to the other.
        /// </summary>
        private static Dictionary<string, string> _FromVsMap = new Dictionary<string, string>
        { 
            {"Left Arrow", "Left"},
            {"Right Arrow", "Right"},
            {"Up Arrow", "Up"},
            {"Down Arrow", "Down"},
            {"Ins", "Insert"},
            {"PgUp", "Page Up"},
            {"PgDn", "Page Down"}
        };
        private static Dictionary<string, string> _ToVsMap = new Dictionary<string, string>
        { 
            {"Left", "Left Arrow"},
            {"Right", "Right Arrow"},
            {"Up", "Up Arrow"},
            {"Down", "Down Arrow"},
            {"Insert", "Ins"},
            {"Page Up", "PgUp"},
            {"Page Down", "PgDn"}
        };

        public static string FromVSName(string vsKey)
        {
            if (vsKey == null)
                return string.Empty;
            string vsKeyTranslation;
            // Lookups use the default case-sensitive comparer, so "left arrow" is passed through
            // untranslated.
            if (_FromVsMap.TryGetValue(vsKey, out vsKeyTranslation))
                return vsKeyTranslation;
            return vsKey;
        }

        public static string ToVSName(string key)
        {
            if (key == null)
                return string.Empty;
            string keyTranslation;
            if (_ToVsMap.TryGetValue(key, out keyTranslation))
                return keyTranslation;
            return key;
        }
    }
}
