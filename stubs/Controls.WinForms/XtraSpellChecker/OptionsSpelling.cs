// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>Which words the checker passes over; Default counts as True.</summary>
	public class OptionsSpelling {
		public OptionsSpelling() {
			IgnoreEmails = IgnoreMixedCaseWords = IgnoreRepeatedWords = IgnoreUpperCaseWords = IgnoreUrls = IgnoreWordsWithNumbers = DefaultBoolean.Default;
		}
		public DefaultBoolean IgnoreEmails { get; set; }
		public DefaultBoolean IgnoreMixedCaseWords { get; set; }
		public DefaultBoolean IgnoreRepeatedWords { get; set; }
		public DefaultBoolean IgnoreUpperCaseWords { get; set; }
		public DefaultBoolean IgnoreUrls { get; set; }
		public DefaultBoolean IgnoreWordsWithNumbers { get; set; }

		public void Assign(OptionsSpelling source) {
			if (source == null)
				return;
			IgnoreEmails = source.IgnoreEmails;
			IgnoreMixedCaseWords = source.IgnoreMixedCaseWords;
			IgnoreRepeatedWords = source.IgnoreRepeatedWords;
			IgnoreUpperCaseWords = source.IgnoreUpperCaseWords;
			IgnoreUrls = source.IgnoreUrls;
			IgnoreWordsWithNumbers = source.IgnoreWordsWithNumbers;
		}
		internal static bool IsSet(DefaultBoolean value) {
			return value != DefaultBoolean.False;
		}
	}
}
