/*
 * Asks handlers whether a language is supported. SetValues stores the language ID and resets
 * Handled to false, and handlers set Handled.
 */
namespace DevExpress.CodeRush.Core
{
  public class LanguageSupportedEventArgs
  {
		private string languageID;
		private bool handled;
		public LanguageSupportedEventArgs()
		{
			ClearValues();
		}
		public LanguageSupportedEventArgs(string languageID)
		{
			SetValues(languageID);
		}
		internal void SetValues(string languageID)
		{
			this.languageID = languageID;
			handled = false;
		}
		internal void ClearValues()
		{
			languageID = null;
		}
		public string LanguageID { get { return languageID; } }
		public bool Handled { get { return handled; } set { handled = value; } }
  }
}
