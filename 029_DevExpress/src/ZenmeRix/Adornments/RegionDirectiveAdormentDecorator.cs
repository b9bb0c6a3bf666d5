/*
 * Decorates region directives and rebuilds a region's decoration when the caret enters or leaves
 * its start or end directive line, or when a linked identifier there is disposed. The base
 * decorator walks nodes from the file's region root, using the parsed file without forcing a
 * parse, and keeps only RegionDirective elements. Decorated regions sit in its DecoratedElements
 * map, where UpdateRegionAdornment replaces a region's entry in place.
 */
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    public class RegionDirectiveAdormentDecorator : LanguageElementAdornmentDecorator
    {

        public RegionDirectiveAdormentDecorator(DocumentAdornmentsHost host)
            : base(host)
        {
        }

        private bool IsInRegionEnd(RegionDirective region, CaretPosition pos)
        {
            return region != null && (region.EndLine == pos.Line && pos.Offset > region.EndOffset - region.EndTokenLength);
        }

        private RegionDirective GetRegion(SourcePoint caret)
        {
            RegionDirective region = CodeRush.Source.GetRegionAt(caret);
            if (region != null)
            {
                if ( (region.StartLine == caret.Line && (caret.Offset > region.StartOffset || caret.Line == 1) ) ||
                  (region.EndLine == caret.Line && caret.Offset > region.EndOffset - region.EndTokenLength) )
                {
                    return region;
                }
            }
            return null;
        }

        /// <summary>
        /// Only regions already in the map are rebuilt. The old set is removed from the host and
        /// the map before redecorating, and if decoration returns null the region stays
        /// undecorated.
        /// </summary>
        private void UpdateRegionAdornment(TextDocument document, RegionDirective region)
        {
            if ((document == null) || (region == null))
                return;
            Dictionary<LanguageElement, AdornmentSet> dict = DecoratedElements;
            if (dict == null || !dict.ContainsKey(region))
                return;

            AdornmentSet regionAdornments = dict[region];
            if (regionAdornments != null)
            {
                Host.RemoveAdornments(regionAdornments);
                dict.Remove(region);
                regionAdornments = DecorateElement(document, region);
                if (regionAdornments != null)
                {
                    SetOwner(regionAdornments);
                    dict.Add(region, regionAdornments);
                    Host.AddAdornments(regionAdornments);
                }
            }
        }

        protected override void SetUp()
        {
            base.SetUp();
            EventNexus.CaretMoved += new CaretMovedEventHandler(ehCaretMoved);
            EventNexus.LinkedIdentifierDispose += new DevExpress.CodeRush.Core.LinkedIdentifierEventHandler(EventNexus_LinkedIdentifierDispose);
        }

        protected override void TearDown()
        {
            base.TearDown();

            EventNexus.CaretMoved -= new CaretMovedEventHandler(ehCaretMoved);
            EventNexus.LinkedIdentifierDispose -= new DevExpress.CodeRush.Core.LinkedIdentifierEventHandler(EventNexus_LinkedIdentifierDispose);
        }

        protected override LanguageElement GetRootNodeForDecoration(TextDocument document)
        {
            if (document == null)
                return null;

            SourceFile sourceFile = document.FileNodeWithoutParse as SourceFile;
            if (sourceFile == null)
                return null;
            return sourceFile.RegionRootNode;
        }

        protected override bool IsAppropriate(LanguageElement element)
        {
            return base.IsAppropriate(element) && element is RegionDirective;
        }

        /// <summary>
        /// Iterates without the left and right column bounds or the document, passing only the
        /// start node and the line and column range.
        /// </summary>
        protected override void IterateNodesInRange(TextDocument textDocument,
            LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn,
            int leftColumn, int rightColumn, NodeIterationEventHandler nodeIterator,
            NodeIterationEventArgs ea)
        {
            CodeRush.Source.IterateNodesInRange(startNode, startLine, startColumn, stopLine, stopColumn, nodeIterator, ea);
        }

        /// <summary>
        /// Events from other documents are ignored, and the region is looked up at the identifier's
        /// start point.
        /// </summary>
        private void EventNexus_LinkedIdentifierDispose(LinkedIdentifierEventArgs ea)
        {
            if (ea.LinkedIdentifier == null)
                return;
            TextDocument document = ea.LinkedIdentifier.TextDocument;
            if (document == null || document != Host.Document)
                return;
            SourceRange range = ea.LinkedIdentifier.Range;
            RegionDirective region = GetRegion(range.Start);
            UpdateRegionAdornment(document, region);
        }

        private void ehCaretMoved(CaretMovedEventArgs ea)
        {
            CaretPosition pos = ea.NewPosition;
            CaretPosition oldPos = ea.OldPosition;
            if (pos == null || oldPos == null)
                return;

            TextDocument document = pos.TextDocument;
            if (document == null || document != Host.Document)
                return;
            LanguageExtensionBase language = document.LanguageExtension;
            // A language that reports no region formatting support stops processing, but a
            // document without a language extension does not.
            if (language != null && !language.SupportsFormatRegion)
                return;
            RegionDirective region = GetRegion(pos.SourcePoint);
            RegionDirective oldRegion = GetRegion(oldPos.SourcePoint);
            // If we are not in a region now and were not in one before - nothing to do.
            if (region == null && oldRegion == null)
                return;
            // If moving in the same line in the same region - nothing to do.
            if (region == oldRegion && pos.Line == oldPos.Line && pos.Line != 1)
                return;

            // The old region is refreshed first, and the new one only if it differs, so a region
            // is never rebuilt twice for one move. A null region is a no-op in
            // UpdateRegionAdornment.
            UpdateRegionAdornment(document, oldRegion);
            if (region != oldRegion)
                UpdateRegionAdornment(document, region);
        }

    }

}
