using System;
using System.Globalization;
using System.Text;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;

namespace CR_SpellChecker
{
    /// <summary>
    /// One dictionary of the spell checker's options (kept in the options' Dictionaries.ini): its name, kind and
    /// files, handed to the checker as the suite's dictionary of that kind.
    /// </summary>
    [Serializable]
    public class SpellDictionary
    {
        public SpellDictionary(string name, SpellDictionaryType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }
        public SpellDictionaryType Type { get; set; }
        public string DictionaryPath { get; set; }
        public string GrammarPath { get; set; }
        public string AlphabetPath { get; set; }
        public bool CaseSensitive { get; set; }
        public Encoding Encoding { get; set; }
        public CultureInfo Culture { get; set; }

        /// <summary>The checker's dictionary of this kind over these files.</summary>
        public SpellCheckerDictionaryBase ToSpellCheckerISpellDictionary()
        {
            SpellCheckerDictionaryBase result;
            if (Type == SpellDictionaryType.Standard)
                result = new SpellCheckerISpellDictionary(DictionaryPath, GrammarPath, Culture) { AlphabetPath = AlphabetPath };
            else if (Type == SpellDictionaryType.Custom)
                result = new SpellCheckerCustomDictionary(DictionaryPath, Culture);
            else
                result = new SpellCheckerOpenOfficeDictionary(DictionaryPath, GrammarPath, Culture);
            if (Encoding != null)
                result.Encoding = Encoding;
            result.CaseSensitive = CaseSensitive;
            return result;
        }
    }
}
