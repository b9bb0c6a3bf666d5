// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
using System.Globalization;
using System.IO;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>
	/// The standard dictionary: a word list, its grammar (affix) file and its alphabet file. The alphabet's letters
	/// are the ones suggestions are built from; the word list holds every form of a word, so the grammar file is
	/// only kept with it.
	/// </summary>
	public class SpellCheckerISpellDictionary : SpellCheckerDictionaryBase {
		public SpellCheckerISpellDictionary() { }
		public SpellCheckerISpellDictionary(string dictionaryPath, string grammarPath, CultureInfo culture) : base(dictionaryPath, culture) {
			GrammarPath = grammarPath;
		}
		public string GrammarPath { get; set; }
		public string AlphabetPath { get; set; }
		/// <summary>The alphabet file's letters (every letter in it), or null without one.</summary>
		public string Alphabet {
			get {
				if (string.IsNullOrEmpty(AlphabetPath) || !File.Exists(AlphabetPath))
					return null;
				string letters = "";
				foreach (char c in File.ReadAllText(AlphabetPath))
					if (char.IsLetter(c) && letters.IndexOf(c) < 0)
						letters += c;
				return letters;
			}
		}
	}
}
