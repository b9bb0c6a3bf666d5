/*
 * Answers CodeRush requests for outlining regions in a WPF editor view. It converts the requested
 * range to a snapshot span, asks the Visual Studio outlining manager for the regions there, and
 * wraps each result. The public GetCollapsibleRegions checks the document and view, the private
 * overload resolves the WPF view and its manager, and FilterRegions builds a lazy chain of Filter
 * and Combine iterators narrowed by the range flags. The chain only runs when its results are
 * copied into the returned array. Each WpfCollapsibleRegion keeps the manager, so later collapse
 * and expand calls go back through it and swap in the object it returns.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.Text.Editor;
using DevExpress.ZenmeRix.Wpf;
using Microsoft.VisualStudio.Text.Outlining;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Text;
using System.ComponentModel.Composition;
namespace DevExpress.ZenmeRix.MefComponents {
    public class WpfCollapsibleRegionsProvider : ICollapsibleRegionsProvider {
        /// <summary>
        /// Supplied by the constructor and used on every request to look up the outlining manager
        /// of the resolved WPF view.
        /// </summary>
        IOutliningManagerService _OutliningManagerService;
        public WpfCollapsibleRegionsProvider(IOutliningManagerService outliningManagerService) {
            _OutliningManagerService = outliningManagerService;
        }
        /// <summary>
        /// Lazy: the predicate runs only while the result is enumerated, which for the region
        /// pipeline is the foreach in the private GetCollapsibleRegions.
        /// </summary>
        IEnumerable<T> Filter<T>(IEnumerable<T> items, Predicate<T> predicate) {
            foreach (T item in items)
                if (predicate(item))
                    yield return item;
        }
        /// <summary>
        /// Yields every item of first, then every item of second, in order and lazily; duplicates
        /// are not removed.
        /// </summary>
        IEnumerable<T> Combine<T>(IEnumerable<T> first, IEnumerable<T> second) {
            foreach (T item in first)
                yield return item;
            foreach (T item in second)
                yield return item;
        }
        /// <summary>
        /// CollapsedRegionsOnly picks the source set and is cleared from flags before the range tests run.
        /// With no range flag set, every region overlapping matchSpan is returned unfiltered.
        /// </summary>
        IEnumerable<ICollapsible> FilterRegions(IOutliningManager manager, ITextSnapshot textSnapshot, GetCollapsibleRegionFlags flags, SnapshotSpan matchSpan) {
            bool collapsedOnly = false;
            if ((flags & GetCollapsibleRegionFlags.CollapsedRegionsOnly) == GetCollapsibleRegionFlags.CollapsedRegionsOnly) {
                flags &= ~GetCollapsibleRegionFlags.CollapsedRegionsOnly;
                collapsedOnly = true;
            }
            IEnumerable<ICollapsible> regions = null;
            if (collapsedOnly)
                regions = manager.GetCollapsedRegions(matchSpan);
            else {
                // The true argument asks the manager for all regions; collapsed ones are skipped
                // there and appended after them, so each region shows up once in the result.
                regions = Filter(manager.GetAllRegions(matchSpan, true), delegate(ICollapsible collapsible) {
                    return !collapsible.IsCollapsed;
                });
                regions = Combine(regions, manager.GetCollapsedRegions(matchSpan));
            }
            // The three range filters are chained, so a region must pass every test whose flag is
            // set. For example, InsideRange plus IntersectsRange keeps only regions that both lie
            // within matchSpan and meet it.
            regions = MatchesRange(textSnapshot, regions, flags, matchSpan);
            regions = InsideRange(textSnapshot, regions, flags, matchSpan);
            regions = IntersectsRange(textSnapshot, regions, flags, matchSpan);
            return regions;
        }
        /// <summary>
        /// Keeps a region when its extent, taken in the given snapshot, is reported by
        /// IntersectsWith to meet matchSpan.
        /// </summary>
        private IEnumerable<ICollapsible> IntersectsRange(ITextSnapshot textSnapshot, IEnumerable<ICollapsible> regions, GetCollapsibleRegionFlags flags, SnapshotSpan matchSpan) {
            if ((flags & GetCollapsibleRegionFlags.IntersectsRange) != 0) {
                regions = Filter(regions, delegate(ICollapsible collapsible) {
                    return collapsible.Extent.GetSpan(textSnapshot).IntersectsWith(matchSpan);
                });
            }
            return regions;
        }
        /// <summary>
        /// Keeps a region only when matchSpan wholly contains its extent; an extent equal to
        /// matchSpan passes.
        /// </summary>
        private IEnumerable<ICollapsible> InsideRange(ITextSnapshot textSnapshot, IEnumerable<ICollapsible> regions, GetCollapsibleRegionFlags flags, SnapshotSpan matchSpan) {
            if ((flags & GetCollapsibleRegionFlags.InsideRange) != 0) {
                regions = Filter(regions, delegate(ICollapsible collapsible) {
                    return matchSpan.Contains(collapsible.Extent.GetSpan(textSnapshot));
                });
            }
            return regions;
        }
        private IEnumerable<ICollapsible> MatchesRange(ITextSnapshot textSnapshot, IEnumerable<ICollapsible> regions, GetCollapsibleRegionFlags flags, SnapshotSpan matchSpan) {
            if ((flags & GetCollapsibleRegionFlags.MatchesRange) != 0) {
                regions = Filter(regions, delegate(ICollapsible collapsible) {
                    SourceRange collapsibleRange = DevExpress.ZenmeRix.Wpf.SourceRangeConverter.GetSourceRange(collapsible.Extent.GetSpan(textSnapshot));
                    SourceRange range = DevExpress.ZenmeRix.Wpf.SourceRangeConverter.GetSourceRange(matchSpan);
                    return collapsibleRange.Start.Line == range.Start.Line && collapsibleRange.End.Line == range.End.Line;
                });
            }
            return regions;
        }
        CollapsibleRegion[] GetCollapsibleRegions(TextView textView, GetCollapsibleRegionFlags flags, SourceRange range) {
            // Any failure to resolve the WPF view or its outlining manager yields an empty array
            // rather than null.
            IWpfTextView textView1 = TextViewServices.GetTextView(textView);
            if (textView1 == null)
                return new CollapsibleRegion[] { };
            IOutliningManager manager = _OutliningManagerService.GetOutliningManager(textView1);
            if (manager == null)
                return new CollapsibleRegion[] { };
            List<CollapsibleRegion> results = new List<CollapsibleRegion>();
            // All extents and the match span are evaluated against this one snapshot, so every
            // filter sees the same text.
            ITextSnapshot textSnapshot = textView1.TextBuffer.CurrentSnapshot;
            SnapshotSpan matchSpan = DevExpress.ZenmeRix.Wpf.SourceRangeConverter.GetSnapshotSpan(textSnapshot, range);
            foreach (ICollapsible regionData in FilterRegions(manager, textSnapshot, flags, matchSpan)) {
                // The manager and the CodeRush document are stored in the wrapper so it can later
                // collapse, expand and report its document.
                WpfCollapsibleRegion region = new WpfCollapsibleRegion(manager, textView.TextDocument, regionData);
                results.Add(region);
            }
            // ToArray forces the lazy filter chain to run here, while the snapshot captured above
            // is still the one in use.
            return results.ToArray();
        }
        public CollapsibleRegion[] GetCollapsibleRegions(TextDocument document, TextView textView, GetCollapsibleRegionFlags flags, SourceRange range) {
            // A null document or an empty range returns an empty array before any lookup.
            if (document == null || range.IsEmpty)
                return new CollapsibleRegion[] { };
            try {
                if (textView == null)
                    textView = document.ActiveView;
                else {
                    if (document != textView.TextDocument)
                        return new CollapsibleRegion[] { };
                }
                return GetCollapsibleRegions(textView, flags, range);
            } catch (Exception) {
                // Any exception thrown inside the try becomes an empty array.
                return new CollapsibleRegion[] { };
            }
        }
    }
    /// <summary>
    /// Wraps one outlining region. _Collapsible is replaced after each successful collapse or
    /// expand, so state and extent are always read from the manager's latest object.
    /// </summary>
    public class WpfCollapsibleRegion : CollapsibleRegion {
        private TextDocument _Document;
        private IOutliningManager _Manager;
        private ICollapsible _Collapsible;
        public WpfCollapsibleRegion(IOutliningManager manager, TextDocument document, ICollapsible collapsible) {
            this._Manager = manager;
            this._Document = document;
            this._Collapsible = collapsible;
        }
        /// <summary>
        /// Acts only when the requested state differs from the current one, so setting a property
        /// to its present value does nothing.
        /// </summary>
        private void ChangeRegionState(bool expand) {
            if (expand) {
                if (!this.IsExpanded)
                    this.Expand();
            } else {
                if (!this.IsCollapsed)
                    this.Collapse();
            }
        }
        /// <summary>
        /// The argument is ignored; this behaves exactly like Collapse().
        /// </summary>
        public override void Collapse(bool unused) {
            this.Collapse();
        }
        public override void Collapse() {
            // TryCollapse returns null when the region cannot be collapsed; the old reference is
            // then kept unchanged.
            ICollapsed newCollapsed = this._Manager.TryCollapse(this._Collapsible);
            if (newCollapsed != null)
                this._Collapsible = newCollapsed;
        }
        public override void Expand(bool unused) {
            this.Expand();
        }
        public override void Expand() {
            // Only an ICollapsed can be expanded. Otherwise nothing happens, and when it can, the
            // expanded region the manager returns replaces it.
            ICollapsed currentCollapsed = this._Collapsible as ICollapsed;
            if (currentCollapsed != null)
                this._Collapsible = this._Manager.Expand(currentCollapsed);
        }
        public override bool Collapsed {
            get { return IsCollapsed; }
            // Setting true collapses, since IsCollapsed passes the negated value to
            // ChangeRegionState.
            set { IsCollapsed = value; }
        }
        public bool IsCollapsed {
            get { return this._Collapsible.IsCollapsed; }
            set { this.ChangeRegionState(!value); }
        }
        public override bool Expanded {
            get { return this.IsExpanded; }
            set { this.IsExpanded = value; }
        }
        public bool IsExpanded {
            get { return !IsCollapsed; }
            set { this.ChangeRegionState(value); }
        }
        public override bool IsValid {
            // Only checks that a region object is held; the constructor accepts whatever
            // collapsible it is given.
            get { return this._Collapsible != null; }
        }
        SourceRange GetRegionRange() {
            // The tracking extent itself goes to the converter, unlike the provider's filters,
            // which first take the span in a chosen snapshot.
            return DevExpress.ZenmeRix.Wpf.SourceRangeConverter.GetSourceRange(this._Collapsible.Extent);
        }
        public override DevExpress.CodeRush.StructuralParser.SourceRange Range {
            get { return this.GetRegionRange(); }
        }
        string GetRegionText() {
            // CollapsedForm is an object; a null, a non-string or an empty string all yield
            // String.Empty.
            string text = this._Collapsible.CollapsedForm as string;
            if (String.IsNullOrEmpty(text))
                return String.Empty;
            return text;
        }
        void SetRegionText(string text) {
        }
        public override string Text {
            get { return GetRegionText(); }
            set { SetRegionText(value); }
        }
        public override DevExpress.CodeRush.Core.TextDocument TextDocument {
            // Returns the document passed at construction, not one looked up from the manager.
            get { return this._Document; }
        }
    }
}
