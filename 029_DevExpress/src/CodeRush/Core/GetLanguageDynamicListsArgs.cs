/*
 * Groups dynamic list collections by variable name for one language. The grouping reaches the
 * sender through a writable property on the event args, which stays null until a handler assigns
 * it.
 */
using System;

namespace DevExpress.CodeRush.Core
{	
	public class LanguageDynamicLists : System.Collections.Generic.List<DynamicListVariable>
	{
		string _LanguageID;

		public LanguageDynamicLists(string languageID)
		{
			_LanguageID = languageID;
		}

		public string LanguageID { get { return _LanguageID; } }

		/// <summary>
		/// Linear search with case-sensitive ordinal comparison; with duplicate names the first
		/// entry wins, and an unknown name gives null.
		/// </summary>
		public DynamicListCollection GetByVariableName(string variableName)
		{
			foreach (DynamicListVariable item in this)
			{
				if (item.VariableName == variableName)
					return item.DynamicLists;
			}
			return null;
		}

	}

	public class DynamicListVariable
	{
		string _VariableName;
		DynamicListCollection _DynamicLists;

		public DynamicListVariable(string variableName, DynamicListCollection dynamicLists)
		{
			_VariableName = variableName;
			_DynamicLists = dynamicLists;
		}

		public string VariableName { get { return _VariableName; } }
		public DynamicListCollection DynamicLists { get { return _DynamicLists; } }
	}

	public class GetLanguageDynamicListsEventArgs : EventArgs
	{
		string _LanguageID;
		LanguageDynamicLists _LanguageDynamicLists;
		public GetLanguageDynamicListsEventArgs(string languagID)
		{
			_LanguageID = languagID;
		}
		public string LanguageID { get { return _LanguageID; } }
		public LanguageDynamicLists LanguageDynamicLists { get {return _LanguageDynamicLists; } set { _LanguageDynamicLists = value; } }
	}
}
