/*
 * Narrows a dynamic-lists request to a named list for one language.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
	public class GetNamedDynamicListsEventArgs : GetDynamicListsEventArgs
	{
		private string _Name;
		private string _LanguageID;

		public GetNamedDynamicListsEventArgs()
		{
			ClearValues();
		}
		public GetNamedDynamicListsEventArgs(string name, string languageID)
		{
			SetValues(name, languageID);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetValues(string name, string languageID)
		{
			// Each refill starts by resetting Name to empty and giving Lists a fresh collection,
			// then stores the new name and language.
			ClearValues();
			_LanguageID = languageID;
			_Name = name;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override void ClearValues()
		{
			// Also runs from the base constructor, which calls this virtual method.
			_Name = string.Empty;
			base.ClearValues();
		}
		public string LanguageID { get { return _LanguageID; } }
		public string Name { get { return _Name; } }
	}
}
