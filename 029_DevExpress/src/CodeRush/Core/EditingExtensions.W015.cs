using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public static partial class EditingExtensions
	{
		/// <summary>Wraps the element, with its documentation and region, in the header and footer lines (a region's #region and #endregion), in its document.</summary>
		public static void AddHeaderFooter(this LanguageElement element, string header, string footer, bool selectText)
		{
			TextDocument document = element == null ? null : SearcherHelper.GetTextDocument(element.FileNode);
			if (document != null)
				document.AddHeaderFooter(element, new string[] { header }, new string[] { footer }, selectText);
		}
		/// <summary>Shows the context menu at the point of the view's client area, where the view can show one.</summary>
		public static void ShowMenu(this TextView view, ContextMenu menu, int clientX, int clientY)
		{
			IGdiTextView gdiView = view as IGdiTextView;
			if (gdiView != null)
				gdiView.ShowMenu(menu, clientX, clientY);
		}
	}
}
