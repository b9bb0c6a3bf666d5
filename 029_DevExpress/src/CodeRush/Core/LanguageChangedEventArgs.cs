/*
 * Reports a language switch with the new and previous language IDs; the constructor takes the new
 * ID first.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class LanguageChangedEventArgs : EventArgs
	{
		string _OldLanguageID;
		string _LanguageID;
		internal LanguageChangedEventArgs(string languageID, string oldLanguageID)
		{
			_LanguageID = languageID;
			_OldLanguageID = oldLanguageID;
		}

		public string LanguageID {get { return _LanguageID; }}
		public string OldLanguageID {get {return _OldLanguageID; }}
	}
}
