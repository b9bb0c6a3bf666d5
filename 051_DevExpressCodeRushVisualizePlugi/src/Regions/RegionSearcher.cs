/*
 * Base for per-language region finders. RegionPaintingService maps each one by Language and passes
 * it a document's visible spans. The base GetInfos returns a shared empty array, so a subclass
 * that does not override it reports no regions.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.Regions
{
    internal abstract class RegionSearcher
    {
        protected static IReadOnlyList<RegionInfo> EmptyResult = new RegionInfo[0];

        public abstract string Language { get; }

        public virtual IReadOnlyList<RegionInfo> GetInfos(ITextDocument document, IReadOnlyList<TextSpan> spans)
        {
            return EmptyResult;
        }
    }
}
