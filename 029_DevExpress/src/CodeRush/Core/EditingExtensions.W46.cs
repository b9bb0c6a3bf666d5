using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public static partial class EditingExtensions
	{
		/// <summary>Wraps the element, with its documentation and region, in the header lines above and the footer lines below it (a region's #region and #endregion, with blank lines inside), in its document.</summary>
		public static void AddHeaderFooter(this LanguageElement element, string[] header, string[] footer, bool selectText)
		{
			TextDocument document = element == null ? null : SearcherHelper.GetTextDocument(element.FileNode);
			if (document != null)
				document.AddHeaderFooter(element, header, footer, selectText);
		}
		/// <summary>Collapses the region in its document's active view when it is expanded there, and expands it when collapsed (the view's outlining of the region's range).</summary>
		public static void ToggleCollapsedState(this RegionDirective region)
		{
			TextDocument document = region == null ? null : SearcherHelper.GetTextDocument(region.FileNode);
			if (document == null)
				return;
			CollapsibleRegion collapsible = document.GetCollapsibleRegion(region, document.ActiveView);
			if (collapsible == null)
				return;
			if (collapsible.Collapsed)
				collapsible.Expand();
			else
				collapsible.Collapse();
		}
	}
}
