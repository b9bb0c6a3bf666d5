/*
 * Serves dynamic lists to the host by raising one of three events and returning what the handler
 * left in its args. An unhandled event yields null. The plain and named requests reuse one args
 * object per provider and reset it before each raise, while the language request builds new args
 * every time.
 */
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	public class DynamicListProvider : DynamicListProviderBase
	{
		public DynamicListProvider()
		{
		}
		public DynamicListProvider(System.ComponentModel.IContainer container)
		{
			container.Add(this);
		}
		protected override string ExtensionCategory
		{
			get { return "DynamicList"; }
		}

		[Description("Handle this event to specify one or more custom DynamicLists associated with a given name.")]
		[Category("ZenmeRix")]
		public event GetNamedListsEventHandler GetNamedLists;
		public event GetLanguageDynamicListsEventHandler GetLanguageLists;
		[Description("Handle this event to return one or more custom DynamicLists.")]
		[Category("ZenmeRix")]
		public event GetListsEventHandler GetLists;
		[Description("Handle this optional event if you want to restrict your DynamicListProvider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your DynamicListProvider available in all programming languages.")]
		[Category("ZenmeRix")]
		public event LanguageSupportedEventHandler LanguageSupported;

		#region IsLanguageSupported(string languageID)

		public override bool IsLanguageSupported(string languageID)
		{
			bool supported = true;
			if (LanguageSupported != null)
			{
				LanguageSupportedEventArgs ea = GetLanguageSupportedArgs(languageID);
				LanguageSupported(ea);
				supported = ea.Handled;
			}
			return supported;
		}

		#endregion
		#region OnGetLists()

		public override DynamicListCollection OnGetLists()
		{
			if (GetLists == null)
				return null;
			// The args object is made once and reused; ClearValues resets it before the handler
			// runs on later calls.
			if (_GetDynamicListsEventArgs == null)
				_GetDynamicListsEventArgs = new GetDynamicListsEventArgs();
			else
				_GetDynamicListsEventArgs.ClearValues();
			GetLists(_GetDynamicListsEventArgs);
			return _GetDynamicListsEventArgs.Lists;
		}

		#endregion
		#region OnGetLanguageDynamicLists(string languageID)

		public override LanguageDynamicLists OnGetLanguageDynamicLists(string languageID)
		{
			if (GetLanguageLists == null)
				return null;
			// The neutral marker reaches handlers as an empty language ID, so handlers test for
			// the empty string rather than the marker.
			if (languageID == "*Neutral*")
				languageID = "";
			GetLanguageDynamicListsEventArgs ea = new GetLanguageDynamicListsEventArgs(languageID);
			GetLanguageLists(ea);
			return ea.LanguageDynamicLists;
		}

		#endregion
		#region OnGetNamedLists(string name, string languageID)

		public override DynamicListCollection OnGetNamedLists(string name, string languageID)
		{
			if (GetNamedLists == null)
				return null;
			if (languageID == "*Neutral*")
				languageID = "";
			// On reuse, SetValues loads the current name and language into the stored args before
			// the handler runs.
			if (_GetNamedDynamicListsEventArgs == null)
				_GetNamedDynamicListsEventArgs = new GetNamedDynamicListsEventArgs(name, languageID);
			else
				_GetNamedDynamicListsEventArgs.SetValues(name, languageID);
			GetNamedLists(_GetNamedDynamicListsEventArgs);
			return _GetNamedDynamicListsEventArgs.Lists;
		}

		#endregion
		#region SupportsDynamicLists

		/// <summary>
		/// Only GetNamedLists decides this; handlers for GetLists or GetLanguageLists alone leave
		/// it false.
		/// </summary>
		public override bool SupportsDynamicLists
		{
			get { return this.GetNamedLists != null; }
		}

		#endregion

		private GetDynamicListsEventArgs _GetDynamicListsEventArgs;
		private GetNamedDynamicListsEventArgs _GetNamedDynamicListsEventArgs;
	}
}
