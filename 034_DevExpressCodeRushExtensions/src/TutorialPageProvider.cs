/*
 * Plug-in extension describing one tutorial page. It keeps the page's path in the tutorial tree as
 * the extension's name, and it stores the path of the page's HTML file.
 */
using System.ComponentModel;
using System.CodeDom;

namespace DevExpress.CodeRush.Extensions
{
	public class TutorialPageProvider : DevExpress.CodeRush.Core.PlugInExtension
	{
		private string _HtmlFile;

		[System.ComponentModel.Category("CodeRush")]
		[System.ComponentModel.Description("Path to this tutorial page in the treelist.")]
		public string TutorialPath
		{
			get
			{
				// The tree path is stored in the base extension's name field.
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}

		protected override string ExtensionCategory
		{
			get
			{
				return "TutorialPage";
			}
		}

		public string HtmlFile
		{
			get
			{
				return _HtmlFile;
			}
			set
			{
				_HtmlFile = value;
			}
		}

	}
}
