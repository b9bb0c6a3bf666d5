// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
using System.Collections.ObjectModel;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>The dictionaries a checker looks words up in, in order.</summary>
	public class DictionaryCollection : Collection<ISpellCheckerDictionary> {
		public void AddRange(System.Collections.Generic.IEnumerable<ISpellCheckerDictionary> dictionaries) {
			foreach (ISpellCheckerDictionary dictionary in dictionaries)
				Add(dictionary);
		}
	}
}
