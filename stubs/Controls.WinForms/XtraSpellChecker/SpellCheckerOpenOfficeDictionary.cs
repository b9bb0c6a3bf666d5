// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
using System.Globalization;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>
	/// An OpenOffice (.dic) dictionary: its first line is the word count, each other line a word with its affix
	/// flags after a slash; the words are read without their flags.
	/// </summary>
	public class SpellCheckerOpenOfficeDictionary : SpellCheckerDictionaryBase {
		public SpellCheckerOpenOfficeDictionary() { }
		public SpellCheckerOpenOfficeDictionary(string dictionaryPath, string grammarPath, CultureInfo culture) : base(dictionaryPath, culture) {
			GrammarPath = grammarPath;
		}
		public string GrammarPath { get; set; }
		protected override string ReadWord(string line) {
			string word = line.Trim();
			int slash = word.IndexOf('/');
			if (slash >= 0)
				word = word.Substring(0, slash);
			int count;
			return int.TryParse(word, out count) ? null : word;
		}
	}
}
