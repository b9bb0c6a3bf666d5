using System;
using System.Globalization;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// Switches the input language to English while it lives, so that key names and shortcuts read or written in
	/// that time are the English layout's; disposing it restores the language that was active.
	/// </summary>
	public sealed class InputLanguageHelper : IDisposable {
		readonly InputLanguage previous;

		public InputLanguageHelper() {
			try {
				previous = InputLanguage.CurrentInputLanguage;
				InputLanguage english = InputLanguage.FromCulture(new CultureInfo("en-US"));
				if (english != null && !english.Equals(previous))
					InputLanguage.CurrentInputLanguage = english;
			}
			catch (Exception) {
				// No input languages (no desktop): nothing to switch.
				previous = null;
			}
		}
		public void Dispose() {
			try {
				if (previous != null && !previous.Equals(InputLanguage.CurrentInputLanguage))
					InputLanguage.CurrentInputLanguage = previous;
			}
			catch (Exception) {
			}
		}
	}
}
