using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public static partial class LanguageElementViewExtensions
	{
		/// <summary>True when the view shows the region open: no collapsed region of the view holds its end.</summary>
		public static bool IsExpandedInView(this RegionDirective region, TextView view)
		{
			return !region.IsCollapsedInView(view);
		}
	}
}
