// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>A word the checker found wrong: unknown (with its suggestions) or repeated.</summary>
	public class WrongWordRecord {
		public WrongWordRecord(string word, Position position, bool isRepeatedWord, List<string> suggestions) {
			Word = word;
			Position = position;
			IsRepeatedWord = isRepeatedWord;
			Suggestions = suggestions ?? new List<string>();
		}
		public string Word { get; private set; }
		public Position Position { get; private set; }
		public bool IsRepeatedWord { get; private set; }
		public List<string> Suggestions { get; private set; }
	}
}
