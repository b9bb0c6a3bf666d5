/*
 * Defines a provider that returns collapsible regions for a document, a view, a set of flags and a
 * source range.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public interface ICollapsibleRegionsProvider
    {
        CollapsibleRegion[] GetCollapsibleRegions(TextDocument document, TextView textView, GetCollapsibleRegionFlags flags, SourceRange range);
    }
}
