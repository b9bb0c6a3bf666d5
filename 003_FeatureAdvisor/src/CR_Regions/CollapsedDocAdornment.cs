/*
 * Draws an adornment over a region directive while that region is collapsed in a text view.
 * CreateBinding stores the view and returns no frame when the region is expanded or sits inside
 * another collapsed region. Otherwise it returns a tile frame over the region's range, shifted by
 * the view's collapsed-region offsets. NewAdornment then sizes a CollapsedAdornment to the region
 * name as measured in the editor font.
 */
namespace CR_Regions
{
using System;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

    public class CollapsedDocAdornment : RegionDocAdornment
    {
        public CollapsedDocAdornment(RegionDirective region, SourceRange paintRange, RegionOptions options, CoreEventHub master) : base(region, paintRange, options, master)
        {
        }

        /// <summary>
        /// Returns false when there is no text document, or when a collapsed directive region
        /// contains this range and differs in its start or end line, so an outer fold hides this
        /// one. A match on both lines is taken as this region itself, and an empty list counts as
        /// visible.
        /// </summary>
        private bool ChecksInView()
        {
            var textDocument = View.TextDocument;

            if (textDocument == null)
                return false;

            var collapsibleRegions = textDocument.GetCollapsibleRegions(GetCollapsibleRegionFlags.DirectivesOnly, Region.Range, View);
            if (collapsibleRegions == null || collapsibleRegions.Length == 0)
                return true;

            foreach (var region in collapsibleRegions)
            {
                if (region != null && region.Collapsed)
                {
                    if (region.Range.Contains(Region.Range) && ((region.Range.Start.Line != Region.Range.Start.Line) || (region.Range.End.Line != Region.Range.End.Line)))
                        return false;
                }
            }

            return true;
        }

        protected override DevExpress.ZenmeRix.Adornments.TextViewAdornment NewAdornment(string feature, DevExpress.ZenmeRix.Adornments.IElementFrame binding)
        {
            // With no view or no region name there is nothing to measure, so no adornment is made.
            if (Region == null || View == null || string.IsNullOrEmpty(Region.Name))
                return null;

            SizeF textSize = View.MeasureString(Region.Name, CodeRush.VSSettings.Font, true);
            // Width and height go from float through double to Coordinate.
            var measuredSize = new DevExpress.ZenmeRix.Platform.Drawing.Size((Coordinate)(double)textSize.Width, (Coordinate)(double)textSize.Height);
            return new CollapsedAdornment(binding, Region, measuredSize, Options, Master);
        }

        protected override DevExpress.ZenmeRix.Adornments.IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
        {
            // ChecksInView reads View, so the view must be stored before it runs.
            View = view;
            if (Region.IsExpandedInView(View))
                return null;

            if (!ChecksInView())
                return null;

            var frame = new DevExpress.ZenmeRix.Adornments.TileElementFrame(View, Region.Range);

            if (frame != null)
                frame.NeedChecksInView = false;

            double xOffset;
            double yOffset;
            view.GetCollapsedRegionOffsets(out xOffset, out yOffset);
            frame.XOffset = xOffset;
            frame.YOffset = yOffset;
            return frame;
        }

        public override bool ReserveSpace
        {
            get
            {
                return true;
            }
        }
    }
}
