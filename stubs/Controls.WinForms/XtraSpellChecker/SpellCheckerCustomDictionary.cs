// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
using System.Globalization;
using System.IO;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>The user's own word list: words added to it are appended to its file.</summary>
	public class SpellCheckerCustomDictionary : SpellCheckerDictionaryBase {
		public SpellCheckerCustomDictionary() { }
		public SpellCheckerCustomDictionary(string dictionaryPath, CultureInfo culture) : base(dictionaryPath, culture) { }

		public bool FindWord(string word) {
			return Contains(word);
		}

		public void AddWord(string word) {
			if (string.IsNullOrEmpty(word) || Contains(word))
				return;
			AddLoadedWord(word);
			if (!string.IsNullOrEmpty(DictionaryPath))
				File.AppendAllText(DictionaryPath, word + System.Environment.NewLine, Encoding);
		}
	}
}
