using System.Windows.Input;

namespace DevExpress.CodeRush.Platform {
	public static class KeyExtensions {
		/// <summary>The character a letter or digit key types (a letter in lower case); '\0' for any other key.</summary>
		public static char ToUnicodeChar(this Key key) {
			if(key >= Key.A && key <= Key.Z)
				return (char)('a' + (key - Key.A));
			if(key >= Key.D0 && key <= Key.D9)
				return (char)('0' + (key - Key.D0));
			if(key >= Key.NumPad0 && key <= Key.NumPad9)
				return (char)('0' + (key - Key.NumPad0));
			return '\0';
		}
	}
}
