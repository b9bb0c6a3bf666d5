/*
 * Keeps the visual infos shown for the current debugger frame, keyed by element location, and
 * turns changes into VisualInfoUpdate batches for the adornment, line transformation and
 * classification services. Each public entry point picks a display strategy from the show-values
 * mode and returns an empty update when the mode matches none. Otherwise it merges or refreshes
 * the stored infos and recomputes adornment ranges and line transformations against the view. Then
 * the strategy collects values and line transformations from this cache. The affectedLines set
 * carries lines from one call to the next, so the next removal pass invalidates them first.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI.Caches {
    using DevExpress.CodeAnalysis;
    using DevExpress.CodeRush.DebugVisualizer.Core;
    using DevExpress.CodeRush.DebugVisualizer.Options;
    using DevExpress.CodeRush.DebugVisualizer.UI.DisplayStrategies;
    using DevExpress.CodeRush.Foundation;
    using DevExpress.CodeRush.Foundation.Adornments;
    using DevExpress.CodeRush.Foundation.LineTransformations;
    using DevExpress.CodeRush.TextEditor;
    using Microsoft.CodeAnalysis.Text;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    // Cache for ElementVisualInfo one stepping
    class VisualInfoByFrameCache : VisualInfoCacheBase {
        /// <summary>
        /// Single visible locations compare by Id and other locations by their own Equals, so a new
        /// info for the same single location replaces the stored one instead of adding a second
        /// entry.
        /// </summary>
        static readonly IEqualityComparer<IElementLocation> comparer = new ElementLocationComparer();

        readonly IAdornmentServices adornmentsService;
        readonly ILineTransformationServices lineTransformationService;
        readonly ITextClassificationEngine textClassificationService;
        /// <summary>
        /// Current infos, keyed through the location comparer; the merge paths add an info only
        /// when it is not empty.
        /// </summary>
        readonly Dictionary<IElementLocation, ElementVisualInfo> visualInfos;
        /// <summary>
        /// Lines touched by the last bounds update or by the except span of the last removal; the
        /// next removal invalidates them before clearing the set.
        /// </summary>
        readonly HashSet<int> affectedLines;

        /// <summary>
        /// One instance of each strategy is shared by every cache through these static fields;
        /// GetDisplayStrategy picks one per call.
        /// </summary>
        static readonly ShowAllValuesOnDemand showAllValuesOnDemand = new ShowAllValuesOnDemand();
        static readonly ShowValuesIfEmptySpace showValuesIfEmptySpace = new ShowValuesIfEmptySpace();
        static readonly UseLineTransformations useLineTransformations = new UseLineTransformations();

        class ElementLocationComparer : IEqualityComparer<IElementLocation> {
            /// <summary>
            /// A single visible location never equals a location of another kind; for two of them
            /// only the Id matters.
            /// </summary>
            public bool Equals(IElementLocation x, IElementLocation y) {
                var xSingle = x as ISingleVisibleLocation;
                var ySingle = y as ISingleVisibleLocation;
                if(xSingle != null && ySingle != null)
                    return xSingle.Id == ySingle.Id;
                if(xSingle != null || ySingle != null)
                    return false;
                return x.Equals(y);
            }
            /// <summary>
            /// Hashes the Id for single visible locations, matching Equals, so comparer-equal keys
            /// land in the same bucket; other locations use their own hash.
            /// </summary>
            public int GetHashCode(IElementLocation obj) {
                return (obj as ISingleVisibleLocation)?.Id.GetHashCode() ?? obj.GetHashCode();
            }
        }

        /// <summary>
        /// Negates the default ordering, so a SortedSet&lt;int&gt; built with it enumerates from
        /// highest to lowest, e.g. {3, 7, 5} yields 7, 5, 3.
        /// </summary>
        class ReverseComparer<T> : IComparer<T> {
            public static readonly ReverseComparer<T> Default = new ReverseComparer<T>();
            public int Compare(T x, T y) {
                return -Comparer<T>.Default.Compare(x, y);
            }
        }

        public VisualInfoByFrameCache(IAdornmentServices adornmentsService, ILineTransformationServices lineTransformationService, ITextClassificationEngine textClassificationService) {
            this.adornmentsService = adornmentsService;
            this.lineTransformationService = lineTransformationService;
            this.textClassificationService = textClassificationService;
            this.visualInfos = new Dictionary<IElementLocation, ElementVisualInfo>(comparer);
            this.affectedLines = new HashSet<int>();
        }

        /// <summary>
        /// Returns the stored info for a location under the comparer, or null when none is cached.
        /// </summary>
        ElementVisualInfo GetElementVisual(IElementLocation location) {
            ElementVisualInfo info;
            if(visualInfos.TryGetValue(location, out info))
                return info;
            return null;
        }

        public override IEnumerable<ElementVisualInfo> GetVisualInfos() {
            return visualInfos.Values;
        }

        /// <summary>
        /// Builds an update that hides every stored info. Infos lying within exceptLineSpan get
        /// fresh visible copies carrying their bottom spaces, and line transformations are then
        /// collected from those copies. When leavingScope is true the cache is cut down to just
        /// those copies; otherwise the stored infos stay as they were.
        /// </summary>
        public VisualInfoUpdate CalculateAdornmentsRemoval(IGeneralOptions options, bool leavingScope, LinePositionSpan exceptLineSpan) {
            // With no strategy for the mode the update is empty, and neither the cache nor
            // affectedLines changes.
            var displayStrategy = GetDisplayStrategy(options.ShowVariableAndExpressionValuesMode);
            if(displayStrategy == null)
                return new VisualInfoUpdate(adornmentsService, lineTransformationService, textClassificationService);
            var result = new VisualInfoUpdate(adornmentsService,lineTransformationService, textClassificationService);

            var exceptVisualInfos = new SimpleVisualInfoCache();

            // invalidating user defined line transformations
            foreach(var line in affectedLines)
                result.InvalidateLine(line);
            // Lines from the previous pass are invalidated first, then the set is refilled with
            // the except lines below.
            affectedLines.Clear();

            // Hide adornments and line transformations (passed or all)
            for(int line = exceptLineSpan.Start.Line; line <= exceptLineSpan.End.Line; line++) {
                affectedLines.Add(line);
            }
            foreach(var visualInfo in visualInfos.Values) {
                if(exceptLineSpan.Contains(visualInfo.Location.LineSpan)) {
                    // don't remove adornments on current line
                    var visualInfoNew = new ElementVisualInfo(visualInfo.Location);
                    // Only visibility and the bottom space of each except line are set on the
                    // copy; when several copies cover the same line, the base class later takes
                    // the largest value.
                    visualInfoNew.IsVisible = true;
                    for(int line = exceptLineSpan.Start.Line; line <= exceptLineSpan.End.Line; line++) {
                        visualInfoNew.SetLineTransformationBottomSpace(line, visualInfo.GetLineTransformationBottomSpace(line));
                    }
                    exceptVisualInfos.Add(visualInfoNew);
                }
                // Every stored info is hidden, including those just copied; the copies are what
                // keep the current lines laid out.
                result.HideVisualInfo(visualInfo);
            }

            // Line transformations are collected against the kept copies rather than this cache,
            // so only the except lines keep bottom space.
            displayStrategy.CollectLineTransformations(result, exceptVisualInfos);

            // After leaving scope only the copies for the except lines survive, and later updates
            // start from them.
            if(leavingScope) {
                // remove except adornments expression visual infos from the cache
                visualInfos.Clear();
                foreach(var visual in exceptVisualInfos.GetVisualInfos()) {
                    visualInfos.Add(visual.Location, visual);
                }
            }

            return result;
        }

        // view must be not null
        // options must be not null
        // the other args can be null
        public VisualInfoUpdate CalculateAdornmentsUpdate(ITextView view, IGeneralOptions options, CurrentSpans spans, bool showHiddenValueAdornments, IEnumerable<ElementVisualInfo> newVisualInfos) {
            // Merges newVisualInfos into the cache when given, recomputes adornment ranges, then
            // recalculates line transformations for the lines the given infos cover, or for all
            // stored infos when none are given. Last, the strategy collects values and line
            // transformations.
            var result = new VisualInfoUpdate(adornmentsService, lineTransformationService, textClassificationService);

            var displayStrategy = GetDisplayStrategy(options.ShowVariableAndExpressionValuesMode);
            if(displayStrategy == null)
                return result;

            // Merging comes first, so replaced infos are hidden and dropped before ranges and line
            // transformations are recomputed over the new set.
            if(newVisualInfos != null) {
                CollectReplacedVisualInfo(result, newVisualInfos);
                UpdateVisualizationBounds(view);
                UpdateLineTransformations(result, view, newVisualInfos);
            }
            else {
                // Without new infos, the lines of every stored info are recalculated.
                UpdateVisualizationBounds(view);
                UpdateLineTransformations(result, view, visualInfos.Values.ToArray());
            }
            
            displayStrategy.CollectExpressionValues(result, this, spans, options, showHiddenValueAdornments);
            displayStrategy.CollectLineTransformations(result, this);

            return result;
        }

        /// <summary>
        /// Recalculates and re-collects line transformations for every line covered by stored
        /// infos, leaving adornment ranges and the cache content as they are.
        /// </summary>
        public VisualInfoUpdate InvalidateLineTransformations(ITextView view, IGeneralOptions options) {
            var result = new VisualInfoUpdate(adornmentsService, lineTransformationService, textClassificationService);

            var displayStrategy = GetDisplayStrategy(options.ShowVariableAndExpressionValuesMode);
            if(displayStrategy == null)
                return result;

            UpdateLineTransformations(result, view, visualInfos.Values.ToArray());

            displayStrategy.CollectLineTransformations(result, this);
            return result;
        }

        // view must be not null
        public VisualInfoUpdate InvalidateExistingAdornments(ITextView view, IVisualInfoFactory visualInfoFactory, IOptionsProvider options, CurrentSpans spans, bool showHiddenValueAdornments) {
            // Asks each stored info's owner to rebuild its info with the given factory and options
            // and swaps changed infos into the cache. It then recomputes adornment ranges and lets
            // the strategy collect values and line transformations. Unlike
            // CalculateAdornmentsUpdate, it does not recalculate line transformations line by line
            // first.
            var result = new VisualInfoUpdate(adornmentsService, lineTransformationService, textClassificationService);

            var displayStrategy = GetDisplayStrategy(options.GeneralOptions.ShowVariableAndExpressionValuesMode);
            if(displayStrategy == null)
                return result;

            // hiding current adornments and line transformations
            CollectUpdatedVisualInfo(result, visualInfoFactory, options);
            UpdateVisualizationBounds(view);

            displayStrategy.CollectExpressionValues(result, this, spans, options.GeneralOptions, showHiddenValueAdornments);
            displayStrategy.CollectLineTransformations(result, this);

            return result;
        }

        /// <summary>
        /// Maps the show-values mode to a shared strategy; any other mode gives null, which every
        /// public method treats as nothing to do.
        /// </summary>
        private IVisualInfoDisplayStrategy GetDisplayStrategy(ShowExpressionValues showVariableAndExpressionValuesMode) {
            switch(showVariableAndExpressionValuesMode) {
                case ShowExpressionValues.UseLineTransformation:
                    return useLineTransformations;
                case ShowExpressionValues.OnlyWhenThereIsPlace:
                    return showValuesIfEmptySpace;
                case ShowExpressionValues.OnDemand:
                    return showAllValuesOnDemand;
            }
            return null;
        }

        /// <summary>
        /// Gathers the adornment models of every info with adornments into one map so their ranges
        /// are updated together against the view. It also resets affectedLines to the start line of
        /// each such info.
        /// </summary>
        private void UpdateVisualizationBounds(ITextView view) {
            affectedLines.Clear();
            var visualizations = new ValueVisualizationMap();
            foreach(var visualInfo in visualInfos.Values.Where(vi => vi.HasAdornments)) {
                visualizations.AddRange(visualInfo.AdornmentModels);
                affectedLines.Add(visualInfo.Location.LineSpan.Start.Line);
            }
            visualizations.UpdateRanges(view);
        }

        /// <summary>
        /// Iterates a snapshot because entries are removed and added during the loop. When the
        /// owner's info changes, the old info is hidden and removed, and the new one is added only
        /// if it exists and is not empty.
        /// </summary>
        private void CollectUpdatedVisualInfo(VisualInfoUpdate update, IVisualInfoFactory visualInfoFactory, IOptionsProvider options) {
            foreach(var visualInfo in visualInfos.Values.ToArray()) {
                var visualOwner = visualInfo.Owner;
                visualOwner.UpdateVisualInfo(visualInfoFactory, options);
                var visualInfoNew = visualOwner.VisualInfo;
                // The test is by reference, so an owner that refreshes its info in place keeps its
                // entry untouched.
                if(visualInfo != visualInfoNew) {
                    update.HideVisualInfo(visualInfo);
                    visualInfos.Remove(visualInfo.Location);
                    if(visualInfoNew != null && !visualInfoNew.IsEmpty) {
                        visualInfos.Add(visualInfoNew.Location, visualInfoNew);
                    }
                }
            }
        }

        /// <summary>
        /// For each new info, a different stored object at a comparer-equal location is hidden and
        /// removed, and the new info is stored unless it is empty. Passing the same object again
        /// changes nothing, and an empty new info just clears its location. If two new infos share
        /// a location, the later one wins and the earlier one is hidden.
        /// </summary>
        private void CollectReplacedVisualInfo(VisualInfoUpdate update, IEnumerable<ElementVisualInfo> newElementVisualInfos) {
            foreach(var newElementVisualInfo in newElementVisualInfos) {
                var location = newElementVisualInfo.Location;
                // Infos without a location cannot be keyed and are skipped.
                if(location == null) continue;
                var visualInfo = GetElementVisual(location);
                if(visualInfo != newElementVisualInfo) {
                    if(visualInfo != null) {
                        update.HideVisualInfo(visualInfo);
                        visualInfos.Remove(location);
                    }
                    if(!newElementVisualInfo.IsEmpty) {
                        visualInfos.Add(location, newElementVisualInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Collects every line covered by the given infos, highest first, and invalidates each. For
        /// each line, every stored info whose AffectedLines is null or contains that line
        /// recalculates its transformations with this cache as context. The given infos only choose
        /// the lines; the recalculation runs over the stored infos.
        /// </summary>
        private void UpdateLineTransformations(VisualInfoUpdate update, ITextView view, IEnumerable<ElementVisualInfo> elementVisualInfos) {
            SortedSet<int> existingLines = new SortedSet<int>(ReverseComparer<int>.Default);
            foreach(var info in elementVisualInfos) {
                // Infos without a location contribute no lines.
                if(info.Location == null) continue;
                for(int line = info.Location.LineSpan.Start.Line; line <= info.Location.LineSpan.End.Line; line++) {
                    existingLines.Add(line);
                }
            }

            // it's necessary to reverse the order of line transformations iteration.
            // LineTransformations should be cumulative when there are several LineTransformations on the same line
            // but they aren't cumulative in case of there are nested LineTransformators for TextView. The nested ones are ignored completely

            // look at TextViewScrollableLineTransformator.VerticalMetricBetweenLines
            foreach(var line in existingLines) {
                update.InvalidateLine(line);

                foreach(var visualInfo in visualInfos.Values) {
                    if(visualInfo.AffectedLines == null || visualInfo.AffectedLines.Contains(line))
                        visualInfo.CalculateLineTransformations(view, this);
                }
            }
        }
    }
}
