/*
 * Supplies collapsible regions by delegating to the document's own lookup, returning an empty
 * array for a null document.
 */
#pragma warning disable 1591

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Gdi {
	/// <summary>
	/// Provider for collapsible regions
	/// </summary>
	class VSIPCollapsibleRegionsProvider : ICollapsibleRegionsProvider {
		#region ICollapsibleRegionsProvider members

		public CollapsibleRegion[] GetCollapsibleRegions(TextDocument document, GetCollapsibleRegionFlags flags, SourceRange range) {
			if (document == null) {
				return new CollapsibleRegion[0];
			}
			return document.GetCollapsibleRegionsVSIP(flags, range);
		}

		/// <summary>
		/// The text view is ignored; the result depends only on the document, flags and range.
		/// </summary>
		public CollapsibleRegion[] GetCollapsibleRegions(TextDocument document, TextView textView, GetCollapsibleRegionFlags flags, SourceRange range) {
			return GetCollapsibleRegions(document, flags, range);
		}

		#endregion
	}
}
