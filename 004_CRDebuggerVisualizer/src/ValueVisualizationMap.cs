/*
 * Groups line-transformation adornments by nesting level and lays them out against each other in a
 * text view. AddRange files each adornment's rect into per-level sets ordered by
 * VisualizationRangeComparer: every rect goes into the vertical map, and only horizontally
 * arranged ones go into the horizontal map. UpdateRanges then runs three passes: it stacks deeper
 * levels, widens rects sideways, then measures free space between neighbours. Each pass does
 * nothing without level 1 and walks levels only up to the map's count.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Nothing here removes entries, so every rect added stays part of each later UpdateRanges
    /// call.
    /// </summary>
    internal class ValueVisualizationMap
    {
        /// <summary>
        /// Maps a level to its horizontally arranged rects; the vertical map below holds every
        /// rect.
        /// </summary>
        private readonly Dictionary<int, SortedSet<AdornmentRect>> _HorizontalVisuals = new Dictionary<int, SortedSet<AdornmentRect>>();
        private readonly Dictionary<int, SortedSet<AdornmentRect>> _VerticalVisuals = new Dictionary<int, SortedSet<AdornmentRect>>();
        private static VisualizationRangeComparer _Comparer = new VisualizationRangeComparer();

        /// <summary>
        /// Adornments that do not implement IRequireLineTransformation are skipped. The set
        /// silently drops a rect whose range equals one already at that level. A rect that partly
        /// overlaps another at the same level makes the comparer throw InvalidOperationException.
        /// </summary>
        public void AddRange(IEnumerable<TextDocumentAdornment> values)
        {
            foreach (TextDocumentAdornment adornment in values)
            {
                if (adornment is IRequireLineTransformation transformation)
                {
                    if (transformation.ArrangeHorizontally)
                    {
                        SortedSet<AdornmentRect> visuals;
                        if (!_HorizontalVisuals.TryGetValue(transformation.Location.Level, out visuals))
                        {
                            visuals = new SortedSet<AdornmentRect>(_Comparer);
                            _HorizontalVisuals.Add(transformation.Location.Level, visuals);
                        }
                        visuals.Add(transformation.Location);
                    }

                    SortedSet<AdornmentRect> visualsVertical;
                    if (!_VerticalVisuals.TryGetValue(transformation.Location.Level, out visualsVertical))
                    {
                        visualsVertical = new SortedSet<AdornmentRect>(_Comparer);
                        _VerticalVisuals.Add(transformation.Location.Level, visualsVertical);
                    }
                    visualsVertical.Add(transformation.Location);
                }
            }
        }

        /// <summary>
        /// Fade-out runs last, so it measures bounds after the rects have been moved down and
        /// widened.
        /// </summary>
        public void UpdateRanges(TextView view)
        {
            UpdateVerticalOffsets(view);
            UpdateHorizontalRanges(view);
            UpdateFadeOutSpace(view);
        }

        /// <summary>
        /// Widens each rect toward its same-line neighbours within its parent's bounds.
        /// firstLevelVisual is replaced by each processed level, so at level i it holds level i-1.
        /// </summary>
        private void UpdateHorizontalRanges(TextView view)
        {
            if (!_HorizontalVisuals.TryGetValue(1, out SortedSet<AdornmentRect> firstLevelVisual))
                return;
            // This loop assumes contiguous level numbers. With only levels 1 and 3, Count is 2, so
            // level 3 is never visited.
            for (int i = 1; i <= _HorizontalVisuals.Count; ++i)
            {
                SortedSet<AdornmentRect> visuals = null;
                AdornmentRect previousVisual = null;
                ValueAdornmentRect previousParent = null;
                if (_HorizontalVisuals.TryGetValue(i, out visuals))
                {
                    foreach (AdornmentRect visual in visuals)
                    {
                        // A level-1 value rect is its own parent. A deeper rect uses the first
                        // value rect one level up whose range contains its own. Parentless rects
                        // are not widened but still become the previous neighbour.
                        ValueAdornmentRect valueParent = visual.Level == 1 ?
                                        visual as ValueAdornmentRect :
                                        firstLevelVisual.OfType<ValueAdornmentRect>().FirstOrDefault(v => v.Range.Contains(visual.Range));
                        if (valueParent != null)
                        {
                            // A child starting where a left-locked parent starts goes through
                            // LockLeftIfNotFirst; the same applies on the right.
                            if (valueParent.IsLockedLeft && valueParent.Range.Start.Offset == visual.Range.Start.Offset)
                                visual.LockLeftIfNotFirst();
                            if (valueParent.IsLockedRight && valueParent.Range.End.Offset == visual.Range.End.Offset)
                                visual.LockRightIfNotLast();
                            if (previousVisual != null)
                            {
                                // On different lines, each side extends to its open edge:
                                // unbounded at level 1, otherwise up to its parent's MaxRange.
                                if (previousVisual.Range.End.Line != visual.Range.Start.Line)
                                {
                                    //line break
                                    if (i == 1)
                                    {
                                        previousVisual.ExpandRight();
                                        visual.ExpandLeft();
                                    }
                                    else
                                    {
                                        if (previousParent != null)
                                            previousVisual.ExpandRight(previousParent.MaxRange.End.Offset);
                                        else
                                            previousVisual.ExpandRight();
                                        visual.ExpandLeft(valueParent.MaxRange.Start.Offset);
                                    }

                                }
                                else if (i == 1 || valueParent == previousParent)
                                {
                                    // On the same line with the same parent, both rects meet at
                                    // one offset. Example: previous ends at 20 and current starts
                                    // at 25. If previous is unlocked, both meet at 25 and previous
                                    // takes the gap. If previous is locked right, both meet at 20
                                    // and current takes it.
                                    if (previousVisual.IsLockedRight)
                                    {
                                        visual.ExpandLeft(previousVisual.Range.End.Offset);
                                        previousVisual.ExpandRight(previousVisual.Range.End.Offset);
                                    }
                                    else
                                    {
                                        visual.ExpandLeft(visual.Range.Start.Offset);
                                        previousVisual.ExpandRight(visual.Range.Start.Offset);
                                    }
                                }
                                else
                                {
                                    // With different parents on one line, each side stops at its
                                    // own parent's MaxRange. A parentless previous rect extends
                                    // unbounded.
                                    if (previousParent != null)
                                        previousVisual.ExpandRight(previousParent.MaxRange.End.Offset);
                                    else
                                        previousVisual.ExpandRight();
                                    visual.ExpandLeft(valueParent.MaxRange.Start.Offset);
                                }
                            }
                            else
                            {
                                // The level's first rect extends left freely at level 1, otherwise
                                // to its parent's MaxRange start.
                                if (i == 1)
                                    visual.ExpandLeft();
                                else
                                    visual.ExpandLeft(valueParent.MaxRange.Start.Offset);
                            }
                        }
                        previousVisual = visual;
                        previousParent = valueParent;
                    }
                    // The last rect extends right freely at level 1 or when it has no parent,
                    // otherwise to its parent's MaxRange end.
                    if (previousVisual != null)
                    {
                        if (i == 1 || previousParent == null)
                            previousVisual.ExpandRight();
                        else
                            previousVisual.ExpandRight(previousParent.MaxRange.End.Offset);
                    }
                    firstLevelVisual = visuals;
                }
            }
        }

        /// <summary>
        /// Splits the measured gap between same-line neighbours into FreeLeftSpace and
        /// FreeRightSpace. A null value marks an edge with no neighbour on that line. Levels and
        /// parents are found as in UpdateHorizontalRanges.
        /// </summary>
        private void UpdateFadeOutSpace(TextView view)
        {
            if (!_HorizontalVisuals.TryGetValue(1, out SortedSet<AdornmentRect> firstLevelVisual))
                return;
            for (int i = 1; i <= _HorizontalVisuals.Count; ++i)
            {
                SortedSet<AdornmentRect> visuals = null;
                AdornmentRect previousVisual = null;
                Rect previousVisualRect = Rect.Zero;
                if (_HorizontalVisuals.TryGetValue(i, out visuals))
                {
                    foreach (AdornmentRect visual in visuals)
                    {
                        visual.UpdateBounds(view);
                        Rect currentVisualRect = visual.CalculateBorderRect(view);
                        bool topLevelVisual = (visual.Level == 1 ?
                                        visual as ValueAdornmentRect :
                                        firstLevelVisual.OfType<ValueAdornmentRect>().FirstOrDefault(v => v.Range.Contains(visual.Range))) != null;
                        if (topLevelVisual)
                        {
                            if (previousVisual != null)
                            {
                                if (previousVisual.Range.End.Line != visual.Range.Start.Line)
                                {
                                    previousVisual.FreeRightSpace = null;
                                    visual.FreeLeftSpace = null;
                                }
                                else
                                {
                                    // A negative gap is clamped to 0 and the rest is halved.
                                    // Example: a previous right edge of 100 and a current left
                                    // edge of 106 give 3 per side.
                                    double freeSpace = Math.Max(0, currentVisualRect.Left - previousVisualRect.Right);
                                    previousVisual.FreeRightSpace = freeSpace / 2;
                                    visual.FreeLeftSpace = freeSpace / 2;
                                    // When both sides need a gap but less than 2 is free, the
                                    // previous rect gets a right gap. Both sides then get 2, and
                                    // the previous rect's bounds are recomputed.
                                    if (previousVisual.RequiresRightGap && visual.RequiresLeftGap && freeSpace < 2)
                                    {
                                        previousVisual.CreateRightGap();
                                        previousVisual.FreeRightSpace = 2;
                                        visual.FreeLeftSpace = 2;
                                        previousVisual.UpdateBounds(view);
                                    }
                                }
                            }
                            else
                            {
                                visual.FreeLeftSpace = null;
                            }
                        }
                        previousVisual = visual;
                        previousVisualRect = currentVisualRect;
                    }
                    // The level's last rect has no right neighbour, whether or not it has a
                    // parent.
                    if (previousVisual != null)
                    {
                        previousVisual.FreeRightSpace = null;
                    }
                    firstLevelVisual = visuals;
                }
            }
        }

        /// <summary>
        /// Stacks the deeper rects inside each level-1 rect's range below it. Each level moves down
        /// by the summed heights of the levels above it, and value rects record whether a child
        /// shares their start or end offset.
        /// </summary>
        private void UpdateVerticalOffsets(TextView view)
        {
            if (!_VerticalVisuals.TryGetValue(1, out SortedSet<AdornmentRect> firstLevelVisuals))
                return;

            foreach (var topLevelVisual in firstLevelVisuals)
            {
                double offset = 0;
                double height = 0;
                topLevelVisual.MoveLevelDown(offset);
                height = Math.Max(height, topLevelVisual.CalculateHeight(view));
                // Holds the value rects one level up under this top rect. It is empty when the top
                // rect is not a value rect, so level-2 children then mark nothing.
                IEnumerable<ValueAdornmentRect> previousLineValues = Enumerable.Empty<ValueAdornmentRect>();
                if (topLevelVisual is ValueAdornmentRect topLevelValue)
                {
                    topLevelValue.HasLeftAlignedChild = false;
                    topLevelValue.HasRightAlignedChild = false;
                    previousLineValues = new ValueAdornmentRect[] { topLevelValue };
                }
                offset += height;

                // Example: a top rect of height 16 and level-2 heights of 14 and 18 move level 2
                // down by 16 and level 3 by 34. A present level with no rects in range adds 0.
                for (int i = 2; i <= _VerticalVisuals.Count; ++i)
                {
                    SortedSet<AdornmentRect> visuals = null;
                    if (_VerticalVisuals.TryGetValue(i, out visuals))
                    {
                        height = 0;
                        // This query is lazy and is enumerated again through previousLineValues at
                        // the next level. The sets do not change in this method, so it yields the
                        // same rects.
                        var relatedVisuals = visuals.Where(v => topLevelVisual.Range.Contains(v.Range));
                        foreach (AdornmentRect visual in relatedVisuals)
                        {
                            visual.MoveLevelDown(offset);
                            height = Math.Max(height, visual.CalculateHeight(view));
                            if (visual is ValueAdornmentRect valueVisual)
                            {
                                // Flags are cleared when a rect is reached as a child, one level
                                // before its own children set them. This order keeps those marks.
                                valueVisual.HasLeftAlignedChild = false;
                                valueVisual.HasRightAlignedChild = false;
                                var parentValue = previousLineValues.FirstOrDefault(p => p.Range.Start.Offset == visual.Range.Start.Offset);
                                if (parentValue != null)
                                    parentValue.HasLeftAlignedChild = true;
                                parentValue = previousLineValues.FirstOrDefault(p => p.Range.End.Offset == visual.Range.End.Offset);
                                if (parentValue != null)
                                    parentValue.HasRightAlignedChild = true;
                            }
                        }
                        offset += height;
                        // If a later level is missing, these parents carry over to the next level
                        // that is present.
                        previousLineValues = relatedVisuals.OfType<ValueAdornmentRect>();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Orders rects within a level: earlier ranges come first, and a container comes before the
    /// ranges it holds.
    /// </summary>
    internal class VisualizationRangeComparer : IComparer<AdornmentRect>
    {
        public int Compare(AdornmentRect x, AdornmentRect y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            // A zero result makes SortedSet treat the rect as a duplicate and drop it.
            if (x.Range.Equals(y.Range))
                return 0;
            // Touching ranges count as ordered: a range ending at offset 20 sorts before one
            // starting at 20.
            if (RangeStartsAfter(x.Range, y.Range))
                return 1;
            if (RangeStartsAfter(y.Range, x.Range))
                return -1;
            if (x.Range.Contains(y.Range))
                return -1;
            if (y.Range.Contains(x.Range))
                return 1;

            // Partly overlapping ranges have no order, and the exception surfaces from
            // SortedSet.Add in AddRange.
            throw new InvalidOperationException("Intersected ranges are not permitted");
        }

        /// <summary>
        /// This is also true when the first range starts exactly where the second ends. Adjacent
        /// ranges therefore sort instead of reaching the overlap exception.
        /// </summary>
        private bool RangeStartsAfter(SourceRange firstRange, SourceRange secondRange) =>
            firstRange.StartsAfter(secondRange) || firstRange.Start.CompareTo(secondRange.End) == 0;
    }

}
