/*
 * Collects the below-text adornment rectangles of the given models, grouped by nesting level, and
 * lays them out against one another in a text view. AddRange files each location into a per-level
 * vertical map and, for models that arrange horizontally, also into a per-level horizontal map,
 * both sorted by AdornmentRectComparer. UpdateRanges then runs four passes in a fixed order:
 * horizontal extents, free space between neighbours from the resulting bounds, vertical stacking
 * of deeper levels under each top-level rect, and corner flags from the final border rects. Level
 * 1 is the top level, and each pass does nothing when level 1 is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	internal class ValueVisualizationMap {
		/// <summary>
		/// Keys are visual levels starting at 1, and the passes visit levels 1 through Count, so
		/// with keys 1 and 3 only (Count 2) level 3 is never visited.
		/// </summary>
		readonly Dictionary<int, SortedSet<AdornmentRect>> _HorizontalVisuals = new Dictionary<int, SortedSet<AdornmentRect>>();
		readonly Dictionary<int, SortedSet<AdornmentRect>> _VerticalVisuals = new Dictionary<int, SortedSet<AdornmentRect>>();
		public void AddRange(IEnumerable<IDocumentAdornmentModel> values) {
			foreach(IDocumentAdornmentModel model in values) {
				if(!(model is IBelowText belowText))
					continue;
				foreach(AdornmentRect visual in belowText.Locations) {
					SortedSet<AdornmentRect> verticalVisuals;
					// Every location enters the vertical map, but only horizontally arranged ones
					// enter the horizontal map.
					if(belowText.ArrangeHorizontally) {
						SortedSet<AdornmentRect> horizontalVisuals;
						if(!_HorizontalVisuals.TryGetValue(visual.Level, out horizontalVisuals)) {
							// A SortedSet drops an item its comparer reports as equal to one
							// already present, so such locations are stored once.
							horizontalVisuals = new SortedSet<AdornmentRect>(AdornmentRectComparer.Instance);
							_HorizontalVisuals.Add(visual.Level, horizontalVisuals);
						}
						horizontalVisuals.Add(visual);
					}
					if(!_VerticalVisuals.TryGetValue(visual.Level, out verticalVisuals)) {
						verticalVisuals = new SortedSet<AdornmentRect>(AdornmentRectComparer.Instance);
						_VerticalVisuals.Add(visual.Level, verticalVisuals);
					}
					verticalVisuals.Add(visual);
				}
			}
		}
		/// <summary>
		/// Fade-out space reads bounds after the ranges are expanded, and corners compare border
		/// rects only after offsets are applied, so the calls must keep this order.
		/// </summary>
		public void UpdateRanges(ITextView view) {
			UpdateHorizontalRanges();
			UpdateFadeOutSpace(view);
			UpdateVerticalOffsets(view);
			UpdateCorners();
		}
		void UpdateHorizontalRanges() {
			// After each level, topLevelVisuals is reassigned to that level's set, so parents for
			// level n are searched in level n-1.
			if(!_HorizontalVisuals.TryGetValue(1, out SortedSet<AdornmentRect> topLevelVisuals))
				return;
			for(int levelIndex = 1; levelIndex <= _HorizontalVisuals.Count; levelIndex++) {
				SortedSet<AdornmentRect> levelVisuals = null;
				AdornmentRect previousVisual = null;
				ValueAdornmentRect previousParentVisual = null;
				if(_HorizontalVisuals.TryGetValue(levelIndex, out levelVisuals)) {
					foreach(AdornmentRect visual in levelVisuals) {
						// A level-1 visual is its own parent; a deeper one takes the first value
						// rect of the previous level whose line span contains it. Visuals without
						// a parent are not expanded but still become the previous visual.
						ValueAdornmentRect parentVisual = visual.Level == 1 ? visual as ValueAdornmentRect : topLevelVisuals.OfType<ValueAdornmentRect>().FirstOrDefault(v => v.LineSpan.Contains(visual.LineSpan));
						if(parentVisual != null) {
							// A lock on the parent passes to a child only when their left (or
							// right) edges fall on the same character.
							if(parentVisual.IsLockedLeft && parentVisual.LineSpan.Start.Character == visual.LineSpan.Start.Character)
								visual.LockLeftIfNotFirst();
							if(parentVisual.IsLockedRight && parentVisual.LineSpan.End.Character == visual.LineSpan.End.Character)
								visual.LockRightIfNotLast();
							if(previousVisual != null) {
								// Neighbours that do not share a line do not compete, so each
								// grows freely at level 1, or up to its own parent's maximum span
								// deeper down.
								if(previousVisual.LineSpan.End.Line != visual.LineSpan.Start.Line) {
									if(levelIndex == 1) {
										previousVisual.ExpandRight();
										visual.ExpandLeft();
									}
									else {
										if(previousParentVisual != null)
											previousVisual.ExpandRight(previousParentVisual.MaxLineSpan.End.Character);
										else
											previousVisual.ExpandRight();
										visual.ExpandLeft(parentVisual.MaxLineSpan.Start.Character);
									}
								}
								else if(levelIndex == 1 || parentVisual == previousParentVisual) {
									if(previousVisual.IsLockedRight) {
										visual.ExpandLeft(previousVisual.LineSpan.End.Character);
										previousVisual.ExpandRight(previousVisual.LineSpan.End.Character);
									}
									else {
										visual.ExpandLeft(visual.LineSpan.Start.Character);
										previousVisual.ExpandRight(visual.LineSpan.Start.Character);
									}
								}
								else {
									// Same line but different parents: each side is bounded by its
									// own parent's maximum span instead of by the neighbour.
									if(previousParentVisual != null)
										previousVisual.ExpandRight(previousParentVisual.MaxLineSpan.End.Character);
									else
										previousVisual.ExpandRight();
									visual.ExpandLeft(parentVisual.MaxLineSpan.Start.Character);
								}
							}
							else if(levelIndex == 1)
								visual.ExpandLeft();
							else
								visual.ExpandLeft(parentVisual.MaxLineSpan.Start.Character);
						}
						previousVisual = visual;
						previousParentVisual = parentVisual;
					}
					// The last visual of a level has no right neighbour, so it expands to its
					// parent's limit, or freely at level 1 or without a parent.
					if(previousVisual != null) {
						if(levelIndex == 1 || previousParentVisual == null)
							previousVisual.ExpandRight();
						else
							previousVisual.ExpandRight(previousParentVisual.MaxLineSpan.End.Character);
					}
					topLevelVisuals = levelVisuals;
				}
			}
		}
		/// <summary>
		/// Each visual's bounds are refreshed here, which is why this pass follows
		/// UpdateHorizontalRanges.
		/// </summary>
		void UpdateFadeOutSpace(ITextView view) {
			if(!_HorizontalVisuals.TryGetValue(1, out SortedSet<AdornmentRect> topLevelVisuals))
				return;
			for(int levelIndex = 1; levelIndex <= _HorizontalVisuals.Count; levelIndex++) {
				SortedSet<AdornmentRect> levelVisuals = null;
				AdornmentRect previousVisual = null;
				Rect previousBounds = Rect.Empty;
				if(_HorizontalVisuals.TryGetValue(levelIndex, out levelVisuals)) {
					foreach(AdornmentRect visual in levelVisuals) {
						visual.UpdateBounds(view);
						Rect visualBounds = visual.CalculateBorderRect(view, true);
						ValueAdornmentRect parentVisual = visual.Level == 1 ? visual as ValueAdornmentRect : topLevelVisuals.OfType<ValueAdornmentRect>().FirstOrDefault(v => v.LineSpan.Contains(visual.LineSpan));
						if(parentVisual != null) {
							if(previousVisual != null) {
								if(previousVisual.LineSpan.End.Line != visual.LineSpan.Start.Line) {
									previousVisual.FreeRightSpace = null;
									visual.FreeLeftSpace = null;
								}
								else {
									// The gap is split evenly and overlap is clamped to zero.
									// Example: previous right 100, current left 106 gives 6, so 3
									// on each side.
									double freeSpace = Math.Max(0d, visualBounds.Left - previousBounds.Right);
									previousVisual.FreeRightSpace = freeSpace / 2d;
									visual.FreeLeftSpace = freeSpace / 2d;
									// When both sides need a gap and less than 2 is free, a gap is
									// created, both sides get 2, and the previous bounds are
									// recomputed.
									if(previousVisual.RequiresRightGap && visual.RequiresLeftGap && freeSpace < 2d) {
										previousVisual.CreateRightGap();
										previousVisual.FreeRightSpace = 2d;
										visual.FreeLeftSpace = 2d;
										previousVisual.UpdateBounds(view);
									}
								}
							}
							else
								visual.FreeLeftSpace = null;
						}
						previousVisual = visual;
						previousBounds = visualBounds;
					}
					// The last visual of a level has no right neighbour, so its right space is
					// cleared.
					if(previousVisual != null)
						previousVisual.FreeRightSpace = null;
					topLevelVisuals = levelVisuals;
				}
			}
		}
		/// <summary>
		/// Levels stack downward, each starting one unit above the previous level's bottom so
		/// borders overlap. Example: a top rect of height 20 places level 2 at 0.5 + 19 = 19.5; a
		/// level-2 maximum height of 15 places level 3 at 33.5.
		/// </summary>
		void UpdateVerticalOffsets(ITextView view) {
			if(!_VerticalVisuals.TryGetValue(1, out SortedSet<AdornmentRect> topLevelVisuals))
				return;
			foreach(AdornmentRect topLevelVisual in topLevelVisuals) {
				double top = 0.5;
				double maxHeight = 0d;
				topLevelVisual.MoveLevelDown(top);
				maxHeight = Math.Max(maxHeight, topLevelVisual.CalculateHeight(view));
				// Only value rects at the top level get deeper levels stacked under them, chosen
				// by span containment.
				if(topLevelVisual is ValueAdornmentRect) {
					top += maxHeight - 1;
					for(int levelIndex = 2; levelIndex <= _VerticalVisuals.Count; levelIndex++) {
						SortedSet<AdornmentRect> levelVisuals = null;
						if(_VerticalVisuals.TryGetValue(levelIndex, out levelVisuals)) {
							maxHeight = 0d;
							IEnumerable<AdornmentRect> currentLevelVisuals = levelVisuals.Where(v => topLevelVisual.Span.Contains(v.Span));
							foreach(AdornmentRect visual in currentLevelVisuals) {
								visual.MoveLevelDown(top);
								maxHeight = Math.Max(maxHeight, visual.CalculateHeight(view));
							}
							top += (maxHeight - 1);
						}
					}
				}
			}
		}
		/// <summary>
		/// Flags are reset before being recomputed, so each call reflects only the current layout.
		/// </summary>
		void UpdateCorners() {
			if(!_VerticalVisuals.TryGetValue(1, out SortedSet<AdornmentRect> topLevelVisuals))
				return;
			foreach(AdornmentRect topLevelVisual in topLevelVisuals) {
				if(topLevelVisual is ValueAdornmentRect topLevelValueVisual) {
					topLevelValueVisual.HasLeftAlignedChild = false;
					topLevelValueVisual.HasRightAlignedChild = false;
					IEnumerable<ValueAdornmentRect> parentVisuals = new ValueAdornmentRect[] { topLevelValueVisual };
					for(int levelIndex = 2; levelIndex <= _VerticalVisuals.Count; levelIndex++) {
						SortedSet<AdornmentRect> levelVisuals = null;
						if(_VerticalVisuals.TryGetValue(levelIndex, out levelVisuals)) {
							IEnumerable<AdornmentRect> currentLevelVisuals = levelVisuals.Where(v => topLevelVisual.LineSpan.Contains(v.LineSpan));
							foreach(AdornmentRect visual in currentLevelVisuals) {
								if(visual is ValueAdornmentRect valueVisual) {
									valueVisual.HasLeftAlignedChild = false;
									valueVisual.HasRightAlignedChild = false;
									// The parent is looked up among the previous level's value
									// rects that lie under the same top-level rect.
									ValueAdornmentRect parentVisual = parentVisuals.FirstOrDefault(p => p.Span.Contains(visual.Span));
									if(parentVisual != null) {
										// The |= gathers over all children: any visible child
										// reaching or passing the parent's edge sets the flag,
										// while the child's own parent-alignment flags ignore
										// visibility.
										parentVisual.HasLeftAlignedChild |= valueVisual.IsVisible && valueVisual.BorderRect.Left <= parentVisual.BorderRect.Left;
										parentVisual.HasRightAlignedChild |= valueVisual.IsVisible && valueVisual.BorderRect.Right >= parentVisual.BorderRect.Right;
										valueVisual.HasLeftAlignedParent = valueVisual.BorderRect.Left >= parentVisual.BorderRect.Left;
										valueVisual.HasRightAlignedParent = valueVisual.BorderRect.Right <= parentVisual.BorderRect.Right;
									}
								}
							}
							// The next level's parents are the value rects selected at this level,
							// so the lookup descends one level at a time.
							parentVisuals = currentLevelVisuals.OfType<ValueAdornmentRect>();
						}
					}
				}
			}
		}
	}
}
