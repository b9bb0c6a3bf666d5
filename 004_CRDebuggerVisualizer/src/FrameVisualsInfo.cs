/*
 * Holds the visual infos of one stack frame, sorted by location, and builds VisualInfoUpdate
 * objects that the display strategy turns into adornment changes. CalculateAdornmentsUpdate merges
 * new infos, replacing any at the same location. It then refreshes adornment ranges against the
 * view, recomputes line transformations for the touched lines, and lets the strategy collect
 * values and transformations. CalculateAdornmentsRemoval hides every info and invalidates the
 * lines recorded last time. When leaving scope, it keeps only visible copies of the infos inside
 * the excepted range. _AffectedLines carries lines between calls so the next removal knows what to
 * invalidate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CR_DebuggerVisualizer.Options;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;

namespace CR_DebuggerVisualizer
{
	internal class FrameVisualsInfo : VisualInfoCacheBase
	{
		private static IComparer<IElementLocation> _Comparer = new ElementLocationComparer();
		private readonly SortedDictionary<IElementLocation, ElementVisualInfo> _VisualInfos;
		/// <summary>
		/// Lines to invalidate on the next removal. UpdateVisualizationBounds records the start
		/// line of each info with adornments, and a removal records every line of exceptRange.
		/// </summary>
		private readonly HashSet<int> _AffectedLines;

		public FrameVisualsInfo()
		{
			_VisualInfos = new SortedDictionary<IElementLocation, ElementVisualInfo>(_Comparer);
			_AffectedLines = new HashSet<int>();
		}

		private ElementVisualInfo GetElementVisual(IElementLocation location)
		{
			ElementVisualInfo result;
			if (_VisualInfos.TryGetValue(location, out result))
				return result;
			return null;
		}

		internal ElementVisualInfo PreviousNextStatementInfo { get;  set; }

		public override IEnumerable<ElementVisualInfo> GetVisualInfos()
		{
			return _VisualInfos.Values;
		}

		public VisualInfoUpdate CalculateAdornmentsRemoval( DebuggerVisualizerOptions options, bool leavingScope, SourceRange exceptRange )
		{
			IVisualInfoDisplayStrategy displayStrategy = options.DisplayStrategy;
			// Without a strategy, returns an empty update and leaves all stored state untouched.
			if (displayStrategy == null)
				return new VisualInfoUpdate(options.FadeOutOtherCodePaths);

			var removeUpdate = new VisualInfoUpdate(false);
			var cache = new SimpleVisualInfoCache();

			foreach (int affectedLine in _AffectedLines)
			{
				removeUpdate.InvalidateLine(affectedLine);
			}
			_AffectedLines.Clear();

			for (int line = exceptRange.Start.Line; line <= exceptRange.End.Line; line++)
				_AffectedLines.Add(line);

			foreach (var elementVisualInfo in _VisualInfos.Values)
			{
				// Infos inside exceptRange are copied as visible, with their transformations for
				// the range's lines, so they stay shown; every original is hidden regardless.
				if (exceptRange.Contains(elementVisualInfo.Location.Range))
				{
					var newVisual = new ElementVisualInfo(elementVisualInfo.Location)
										{
											IsVisible = true
										};
					for (int line = exceptRange.Start.Line; line <= exceptRange.End.Line; line++)
						newVisual.SetLineTransformation(line, elementVisualInfo.GetLineTransformation(line));
					cache.AddVisualInfo(newVisual);
				}

				removeUpdate.HideVisualInfo(elementVisualInfo);
			}

			displayStrategy.CollectLineTransformations(removeUpdate, cache);
			// Only when leaving scope do the copies replace the stored infos; otherwise the copies
			// serve only to compute transformations.
			if (leavingScope)
			{
				_VisualInfos.Clear();
				foreach (var visualInfo in cache.GetVisualInfos())
				{
					_VisualInfos.Add(visualInfo.Location, visualInfo);
				}
			}
			return removeUpdate;
		}

		public VisualInfoUpdate CalculateAdornmentsUpdate(TextView view, DebuggerVisualizerOptions options, CurrentRanges ranges, bool showHiddenValueAdornments,
														  IEnumerable<ElementVisualInfo> newVisualInfos)
		{
			IVisualInfoDisplayStrategy displayStrategy = options.DisplayStrategy;
			if (displayStrategy == null)
				return new VisualInfoUpdate(options.FadeOutOtherCodePaths);

			var update = new VisualInfoUpdate(options.FadeOutOtherCodePaths);

			// A null list skips merging and recalculation, but the strategy still collects from
			// the infos already stored.
			if (newVisualInfos != null)
			{
				CollectReplacedVisualInfo(update, newVisualInfos);
				UpdateVisualizationBounds(view);
				UpdateLineTransformations(update, view, newVisualInfos, options.SmartLineTransformations);
			}

			displayStrategy.CollectExpressionValues(update, this, ranges, options, showHiddenValueAdornments);
			displayStrategy.CollectLineTransformations(update, this);

			return update;
		}

		private void UpdateVisualizationBounds(TextView view)
		{
			_AffectedLines.Clear();
			var map = new ValueVisualizationMap();
			foreach (var elementVisualInfo in _VisualInfos.Values.Where(vi => vi.HasAdornments))
			{
				map.AddRange(elementVisualInfo.BackgroundAdornments);
				map.AddRange(elementVisualInfo.Adornments);
				map.AddRange(elementVisualInfo.OutliningAdornments);
				map.AddRange(elementVisualInfo.ForegroundAdornments);
				_AffectedLines.Add(elementVisualInfo.Location.Range.Start.Line);
			}
			map.UpdateRanges(view);
		}

		private void CollectReplacedVisualInfo(VisualInfoUpdate update, IEnumerable<ElementVisualInfo> newElementVisualInfos)
		{
            foreach (var elementVisualInfo in newElementVisualInfos)
            {
                var location = elementVisualInfo.Location;
                if (location == null)
                    continue;

                var existingVisual = GetElementVisual(location);
                // Reference comparison: an instance that is already stored is left alone. A
                // different instance hides and replaces the old one, and an empty new info only
                // removes the entry.
                if (existingVisual != elementVisualInfo)
                {
                    if (existingVisual != null)
                    {
                        update.HideVisualInfo(existingVisual);
                        _VisualInfos.Remove(location);
                    }
                    if (!elementVisualInfo.IsEmpty)
                        _VisualInfos.Add(location, elementVisualInfo);
                }
            }
		}

		private void UpdateLineTransformations(VisualInfoUpdate update, TextView view, IEnumerable<ElementVisualInfo> newElementVisualInfos, bool smartLineTransformations)
		{
			var affectedLines = new SortedSet<int>( ReverseComparer<int>.Default );
			foreach (var elementVisualInfo in newElementVisualInfos)
			{
				if (elementVisualInfo.Location == null)
					continue;
				for (int i = elementVisualInfo.Location.Range.Start.Line; i <= elementVisualInfo.Location.Range.End.Line; i++)
					affectedLines.Add(i);
			}

			foreach (var line in affectedLines)
			{
				foreach (var visualInfo in _VisualInfos.Values)
				{
					if (visualInfo.AffectedLines == null || visualInfo.AffectedLines.Contains(line))
						visualInfo.CalculateLineTransformations(view, this, smartLineTransformations);
				}
			}
		}

		/// <summary>
		/// Negates the default comparison so the sorted set yields descending order.
		/// </summary>
		private class ReverseComparer<T> : IComparer<T>
		{
			public static readonly ReverseComparer<T> Default = new ReverseComparer<T>();

			public int Compare(T x, T y)
			{
				return -Comparer<T>.Default.Compare(x, y);
			}
		}
	}
}
