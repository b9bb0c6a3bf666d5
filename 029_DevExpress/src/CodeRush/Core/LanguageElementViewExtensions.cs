using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	/// <summary>An element as a text view shows it.</summary>
	public static partial class LanguageElementViewExtensions
	{
		/// <summary>True when the element is folded in view: its end lies in a collapsed region of the view.</summary>
		public static bool IsCollapsedInView(this LanguageElement element, TextView view)
		{
			if (element == null || view == null || view.Lines == null)
				return false;
			return view.Lines.InCollapsedRegion(element.Range.End, false, false);
		}

		/// <summary>True when the view shows the region open: no collapsed region of the view holds its end.</summary>
		public static bool IsExpandedInView(this RegionDirective region, TextView view)
		{
			return !region.IsCollapsedInView(view);
		}
	}
}
