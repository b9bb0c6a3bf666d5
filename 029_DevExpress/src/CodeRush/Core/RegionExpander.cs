/*
 * Keeps the preprocessor regions that enclose a moving source point expanded in a text document,
 * and collapses them again once the point leaves them. Initialize supplies the document. Each
 * ExpandParentRegions call then finds the regions holding the point by walking down from the
 * file's region root. It compares that set with the set from the previous call to work out which
 * regions were exited and which were entered. Only regions this object expanded itself are
 * recorded, and only those are collapsed on exit, so regions that were already open stay open.
 * CleanUp and Dispose drop the document and both tracked sets.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    public class RegionExpander : DisposableObject
    {
        #region Members
        TextDocument _TextDocument;
        /// <summary>
        /// Regions that held the point on the last ExpandParentRegions call, ordered outermost
        /// first.
        /// </summary>
        RegionDirectiveCollection _OuterRegions;
        /// <summary>
        /// Regions that this object expanded from a collapsed state and may collapse again later.
        /// </summary>
        RegionDirectiveCollection _ExpandedRegions;
        #endregion

        public RegionExpander()
        {
            _TextDocument = null;
        }

        #region Disposing
        /// <summary>
        /// References are released only on the explicit dispose path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanUp();
                base.Dispose();
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Walks a node list and recurses only into nodes that are region directives, so other node
        /// kinds and everything under them are not searched.
        /// </summary>
        void GetHoldingRegions(RegionDirectiveCollection regions, NodeList nodes, SourcePoint point, bool checkExtremePoints)
        {
            if (regions == null || nodes == null || point == SourcePoint.Empty)
                return;

            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] is RegionDirective)
                {
                    RegionDirective region = (RegionDirective)nodes[i];
                    GetHoldingRegions(regions, region, point, checkExtremePoints);
                }
            }
        }
        /// <summary>
        /// Collects, in pre-order, every region in this subtree that holds the point, so outer
        /// regions come before inner ones.
        /// </summary>
        void GetHoldingRegions(RegionDirectiveCollection regions, RegionDirective context, SourcePoint point, bool checkExtremePoints)
        {
            if (regions == null || context == null || point == SourcePoint.Empty)
                return;

            if (checkExtremePoints)
            {
                if (context.Contains(point))
                    regions.Add(context);
            }
            else
            {
                // Without extreme points, a region whose range starts or ends exactly at the point
                // is not counted, for example when the caret sits on the region's first or last
                // position.
                if (context.Contains(point) && context.Range.Start != point && context.Range.End != point)
                    regions.Add(context);
            }

            // Child regions are searched even when this region does not hold the point.
            GetHoldingRegions(regions, context.DetailNodes, point, checkExtremePoints);
            GetHoldingRegions(regions, context.Nodes, point, checkExtremePoints);
        }
        RegionDirectiveCollection GetHoldingRegions(TextDocument document, SourcePoint point, bool checkExtremePoints)
        {
            RegionDirectiveCollection result = new RegionDirectiveCollection();

            if (document == null || point == SourcePoint.Empty)
                return result;

            SourceFile sourceFile = document.FileNode as SourceFile;

            if (sourceFile == null)
                return result;

            // The search starts at the file's region root, and the root itself is added if it
            // holds the point. A document whose file node is not a SourceFile gives an empty
            // collection.
            RegionDirective rootNode = sourceFile.RegionRootNode;
            GetHoldingRegions(result, rootNode, point, checkExtremePoints);

            return result;
        }
        bool ValidateTextDocument()
        {
            return TextDocument != null && !TextDocument.IsDisposing && !TextDocument.IsDisposed;
        }
        /// <summary>
        /// Collapses a region only if this object expanded it and it is still expanded, so a region
        /// the user opened is left alone. The region stops being tracked only when it is actually
        /// collapsed here.
        /// </summary>
        void CollapseExitedRegionIfNeeded(TextDocument document, RegionDirective region)
        {
            if (document == null || region == null)
                return;

            CollapsibleRegion collapsibleRegion = document.GetCollapsibleRegion(region);

            if (collapsibleRegion == null)
                return;

            if (_ExpandedRegions != null && _ExpandedRegions.Contains(region) && collapsibleRegion.Expanded)
            {
                collapsibleRegion.Collapse(false);
                _ExpandedRegions.Remove(region);
            }
        }
        void CollapseExitedRegionsIfNeeded(TextDocument document, RegionDirectiveCollection regions)
        {
            if (document == null || regions == null)
                return;

            for (int i = 0; i < regions.Count; i++)
            {
                RegionDirective region = regions[i];
                CollapseExitedRegionIfNeeded(document, region);
            }
        }
        void ExpandEnteredRegionIfNeeded(TextDocument document, RegionDirective region)
        {
            if (document == null || region == null)
                return;

            CollapsibleRegion collapsibleRegion = document.GetCollapsibleRegion(region);

            if (collapsibleRegion == null)
                return;

            // An already expanded region is not recorded, so it will not be collapsed on exit.
            if (collapsibleRegion.Collapsed)
            {
                collapsibleRegion.Expand(false);

                if (_ExpandedRegions == null)
                    _ExpandedRegions = new RegionDirectiveCollection();

                _ExpandedRegions.Add(region);
            }
        }
        void ExpandEnteredRegionsIfNeeded(TextDocument document, RegionDirectiveCollection regions)
        {
            if (document == null || regions == null)
                return;

            for (int i = 0; i < regions.Count; i++)
            {
                RegionDirective region = regions[i];
                ExpandEnteredRegionIfNeeded(document, region);
            }
        }
        /// <summary>
        /// Gives the regions in the old set but not the new one. When the new set is null or empty,
        /// the old collection instance itself is returned rather than a copy.
        /// </summary>
        RegionDirectiveCollection GetExitedRegions(RegionDirectiveCollection oldRegions, RegionDirectiveCollection newRegions)
        {
            RegionDirectiveCollection result = new RegionDirectiveCollection();

            if (oldRegions == null && newRegions == null)
                return result;

            if (oldRegions == null || oldRegions.Count == 0)
                return result;

            if (newRegions == null || newRegions.Count == 0)
                return oldRegions;

            for (int i = 0; i < oldRegions.Count; i++)
            {
                RegionDirective region = oldRegions[i];
                if (!newRegions.Contains(region))
                    result.Add(region);
            }

            return result;
        }
        /// <summary>
        /// Gives the regions in the new set but not the old one. When the old set is null or empty,
        /// the new collection instance itself is returned.
        /// </summary>
        RegionDirectiveCollection GetEnteredRegions(RegionDirectiveCollection oldRegions, RegionDirectiveCollection newRegions)
        {
            RegionDirectiveCollection result = new RegionDirectiveCollection();

            if (oldRegions == null && newRegions == null)
                return result;

            if (newRegions == null || newRegions.Count == 0)
                return result;

            if (oldRegions == null || oldRegions.Count == 0)
                return newRegions;

            for (int i = 0; i < newRegions.Count; i++)
            {
                RegionDirective region = newRegions[i];
                if (!oldRegions.Contains(region))
                    result.Add(region);
            }

            return result;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Must be called before ExpandParentRegions. Until a live document is supplied, that
        /// method does nothing.
        /// </summary>
        public void Initialize(TextDocument textDocument)
        {
            _TextDocument = textDocument;
        }
        public void CleanUp()
        {
            _TextDocument = null;
            _OuterRegions = null;
            _ExpandedRegions = null;
        }
        /// <summary>
        /// Regions whose boundary falls exactly on the point count as holding it.
        /// </summary>
        public void ExpandParentRegions(SourcePoint sourcePoint)
        {
            ExpandParentRegions(sourcePoint, true);
        }
        public void ExpandParentRegions(SourcePoint sourcePoint, bool checkExtremePoints)
        {
            if (sourcePoint == SourcePoint.Empty)
                return;

            if (!ValidateTextDocument())
                return;

            if (_ExpandedRegions == null)
                _ExpandedRegions = new RegionDirectiveCollection();

            RegionDirectiveCollection nestingRegions = GetHoldingRegions(TextDocument, sourcePoint, checkExtremePoints);

            // With no earlier set, every holding region counts as entered. For example, a point
            // inside B nested in A expands both if they are collapsed.
            if (_OuterRegions == null || _OuterRegions.Count == 0)
            {
                _OuterRegions = nestingRegions;
                ExpandEnteredRegionsIfNeeded(TextDocument, nestingRegions);
                return;
            }

            // Collapse exited regions
            RegionDirectiveCollection exitedRegions = GetExitedRegions(_OuterRegions, nestingRegions);
            // Collapsing happens before expanding. Moving from inside A and B to a point inside
            // only A and C collapses B, if this object opened it, and then expands C.
            CollapseExitedRegionsIfNeeded(TextDocument, exitedRegions);

            // Expand entered regions
            RegionDirectiveCollection enteredRegions = GetEnteredRegions(_OuterRegions, nestingRegions);
            ExpandEnteredRegionsIfNeeded(TextDocument, enteredRegions);

            // The new set is stored even when it is empty, and the next call then takes the
            // first-call branch above.
            _OuterRegions = nestingRegions;
        }
        #endregion

        #region Properties
        protected RegionDirectiveCollection OuterRegions
        {
            get { return _OuterRegions; }
        }
        protected RegionDirectiveCollection ExpandedRegions
        {
            get { return _ExpandedRegions; }
        }
        public TextDocument TextDocument
        {
            get { return _TextDocument; }
        }
        #endregion
    }
}
