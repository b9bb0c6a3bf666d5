/*
 * Plug-in extension that supplies tutorial content on request. ContentName is stored in the base
 * extension's name. DoGetContent passes the caller's arguments to any GetContent handlers, which
 * set the Result.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	public class TutorialContentProvider : PlugInExtension
	{
		protected override string ExtensionCategory
		{
			get
			{
				return "TutorialContent";
			}
		}

		public string ContentName
		{
			get
			{
				return base._Name;
			}
			set
			{
				base._Name = value;
			}
		}

		public void DoGetContent(TutorialContentEventArgs ea)
		{
			// With no handler attached, the arguments come back unchanged.
			if (GetContent != null)
				GetContent(this, ea);
		}

		public event TutorialContentEventHandler GetContent;

	}
}
