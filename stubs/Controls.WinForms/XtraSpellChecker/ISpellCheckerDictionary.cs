// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
using System.Globalization;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>A word list the checker looks words up in.</summary>
	public interface ISpellCheckerDictionary {
		string DictionaryPath { get; set; }
		bool CaseSensitive { get; set; }
		CultureInfo Culture { get; set; }
		bool Loaded { get; }
		void Load();
		bool Contains(string word);
	}
}
