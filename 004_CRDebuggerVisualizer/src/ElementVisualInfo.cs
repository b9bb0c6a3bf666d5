/*
 * Holds one code element's location together with four groups of adornment factories (foreground,
 * outlining, plain and background) and its text classifications. Each group's adornments are built
 * from its factories on first read and cached until ClearAdornments.
 * MergeExpressionValueAdornments copies merged expression-line, background and border factories in
 * from another instance. CalculateLineTransformations computes per-line spacing from the outlining
 * adornments over the element's lines. In smart mode it shrinks bottom space by checking the lines
 * below for clashes with code, cached horizontal adornments and reserved view space.
 * GetLineTransformation, RequireLineTransformation and AffectedLines read what that pass stored,
 * so it must run first.
 */
namespace CR_DebuggerVisualizer {
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics;
    using DebugMode = DevExpress.CodeRush.Diagnostics.DebugMode;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Adornments;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ElementVisualInfo : IAdornmentOwner {
        /// <summary>
        /// Shared result for a group without factories; once it is stored in a cache field, that
        /// field is non-null and later reads return it at once.
        /// </summary>
        static readonly TextDocumentAdornment[] _EmptyAdornments = new TextDocumentAdornment[0];
        /// <summary>
        /// Line number to spacing, filled by CalculateLineTransformations (which clears it first)
        /// or by SetLineTransformation.
        /// </summary>
        readonly Dictionary<int, LineTransformation> _LineTransformations = new Dictionary<int, LineTransformation>();
        IElementLocation _Location;
        /// <summary>
        /// Factory arrays per layer; any may be null, and the Has* properties treat null and zero
        /// length alike.
        /// </summary>
        IAdornmentFactory[] _ForegroundAdornmentFactories;
        IAdornmentFactory[] _OutliningAdornmentFactories;
        IAdornmentFactory[] _AdornmentFactories;
        IAdornmentFactory[] _BackgroundAdornmentFactories;
        /// <summary>
        /// Created adornments per layer, null until the matching property is first read or after
        /// ClearAdornments.
        /// </summary>
        TextDocumentAdornment[] _ForegroundAdornments;
        TextDocumentAdornment[] _OutliningAdornments;
        TextDocumentAdornment[] _Adornments;
        TextDocumentAdornment[] _BackgroundAdornments;
        TextClassification[] _TextClassifications;
        /// <summary>
        /// Null until CalculateLineTransformations has run.
        /// </summary>
        int[] _AffectedLines;
        /// <summary>
        /// Every constructor chains to the six-argument one, passing null for the groups it does
        /// not take; the cast on the null picks that overload among the params ones.
        /// </summary>
        public ElementVisualInfo(IElementLocation location)
            : this(location, null, null, null, null, (TextClassification[])null) { }
        /// <summary>
        /// The params factories fill the plain adornment group, not the outlining one.
        /// </summary>
        public ElementVisualInfo(IElementLocation location, params IAdornmentFactory[] adornments)
            : this(location, null, null, adornments, null, null) { }
        public ElementVisualInfo(IElementLocation location, params TextClassification[] textClassifications)
            : this(location, null, null, null, null, textClassifications) { }
        /// <summary>
        /// A single factory or classification is wrapped in a one-element array, and a null one
        /// stays a null group.
        /// </summary>
        public ElementVisualInfo(IElementLocation location, IAdornmentFactory adornment, TextClassification textClassification) : this(location, null, null, adornment != null ? new[] { adornment } : null, null, textClassification != null ? new[] { textClassification } : null) { }
        public ElementVisualInfo(IElementLocation location, IAdornmentFactory adornment, params TextClassification[] textClassifications) : this(location, null, null, adornment != null ? new[] { adornment } : null, null, textClassifications) { }
        /// <summary>
        /// Leaves the text classifications null.
        /// </summary>
        public ElementVisualInfo(IElementLocation location, IAdornmentFactory[] foregroundAdornments, IAdornmentFactory[] outliningAdornments, IAdornmentFactory[] adornments, IAdornmentFactory[] backgroundAdornments) : this(location, foregroundAdornments, outliningAdornments, adornments, backgroundAdornments, null) { }
        public ElementVisualInfo(IElementLocation location, IAdornmentFactory[] foregroundAdornments, IAdornmentFactory[] outliningAdornments, IAdornmentFactory[] adornments, IAdornmentFactory[] backgroundAdornments, TextClassification[] textClassifications) {
            _Location = location;
            _ForegroundAdornmentFactories = foregroundAdornments;
            _OutliningAdornmentFactories = outliningAdornments;
            _AdornmentFactories = adornments;
            _BackgroundAdornmentFactories = backgroundAdornments;
            _TextClassifications = textClassifications;
        }

        public IElementLocation Location { get { return _Location; } }
        /// <summary>
        /// Reading this or the other three adornment properties creates that group's adornments on
        /// first use; after that the cached array is returned, and it is never null.
        /// </summary>
        public IEnumerable<TextDocumentAdornment> ForegroundAdornments {
            get {
                EnsureForegroundAdornmentsExist();
                return _ForegroundAdornments;
            }
        }
        public IEnumerable<TextDocumentAdornment> OutliningAdornments {
            get {
                EnsureOutliningAdornmentsExist();
                return _OutliningAdornments;
            }
        }
        public IEnumerable<TextDocumentAdornment> Adornments {
            get {
                EnsureAdornmentsExist();
                return _Adornments;
            }
        }
        public IEnumerable<TextDocumentAdornment> BackgroundAdornments {
            get {
                EnsureBackgroundAdornmentsExist();
                return _BackgroundAdornments;
            }
        }
        /// <summary>
        /// Unlike the adornment properties, this can return null when no classifications were
        /// given.
        /// </summary>
        public IEnumerable<TextClassification> TextClassifications { get { return _TextClassifications; } }
        /// <summary>
        /// These checks look at the factory arrays only, so they never create adornments.
        /// </summary>
        public bool HasForegroundAdornments { get { return _ForegroundAdornmentFactories != null && _ForegroundAdornmentFactories.Length != 0; } }
        public bool HasOutliningAdornments { get { return _OutliningAdornmentFactories != null && _OutliningAdornmentFactories.Length != 0; } }
        public bool HasAdornments { get { return _AdornmentFactories != null && _AdornmentFactories.Length != 0; } }
        public bool HasBackgroundAdornments { get { return _BackgroundAdornmentFactories != null && _BackgroundAdornmentFactories.Length != 0; } }
        /// <summary>
        /// Only the outlining factories are asked, through CreatesValueAdornments.
        /// </summary>
        public bool HasValueAdornments {
            get {
                if (HasOutliningAdornments)
                    return _OutliningAdornmentFactories.Any(a => a.CreatesValueAdornments);
                return false;
            }
        }
        public bool HasTextClassifications { get { return _TextClassifications != null && _TextClassifications.Length != 0; } }
        /// <summary>
        /// True only when all five groups are null or empty.
        /// </summary>
        public bool IsEmpty { get { return !HasForegroundAdornments && !HasOutliningAdornments && !HasAdornments && !HasBackgroundAdornments && !HasTextClassifications; } }
        /// <summary>
        /// Reading this creates the outlining adornments if needed, then returns the first one that
        /// implements IValueAdornment, or null.
        /// </summary>
        public IValueAdornment ValueAdornment {
            get {
                foreach (TextDocumentAdornment adornment in OutliningAdornments) {
                    IValueAdornment result = adornment as IValueAdornment;
                    if (result != null) return result;
                }
                return null;
            }
        }
        public IEnumerable<int> AffectedLines { get { return _AffectedLines; } }
        public bool IsVisible { get; set; }
        public ElementVisualInfo ParentInfo { get; set; }
        /// <summary>
        /// An empty range never matches; otherwise the given range must contain the whole element
        /// range.
        /// </summary>
        public bool IsInRange(SourceRange range) {
            if (range.IsEmpty) return false;
            return range.Contains(_Location.Range);
        }
        /// <summary>
        /// Null gives false, and an empty sequence gives false through Any.
        /// </summary>
        public bool IsInAnyRange(IEnumerable<SourceRange> ranges) {
            if (ranges == null) return false;
            return ranges.Any(r => r.Contains(_Location.Range));
        }
        /// <summary>
        /// Only created adornments are dropped; the factories stay, so the next read calls Create
        /// again, while stored line transformations and AffectedLines are kept.
        /// </summary>
        public void ClearAdornments() {
            _ForegroundAdornments = null;
            _OutliningAdornments = null;
            _Adornments = null;
            _BackgroundAdornments = null;
        }
        /// <summary>
        /// Each layer is merged only when both instances have factories in it; the first factory of
        /// the matching type in this instance is the merge target. The cached adornment arrays are
        /// not reset here, so appended factories produce adornments only once that cache is empty.
        /// </summary>
        public void MergeExpressionValueAdornments(ElementVisualInfo visualInfo) {
            if (visualInfo == null) return;
            if (visualInfo.HasOutliningAdornments && HasOutliningAdornments) {
                ExpressionLineAdornmentFactory existingLine = _OutliningAdornmentFactories.FirstOrDefault(f => f is ExpressionLineAdornmentFactory) as ExpressionLineAdornmentFactory;
                if (existingLine != null) {
                    // The query is lazy, so Any runs Merge on the first factory and ToArray runs
                    // it again on every factory; results are appended after this instance's own
                    // factories.
                    var mergedLines = visualInfo._OutliningAdornmentFactories.OfType<ExpressionLineAdornmentFactory>().Select(f => f.Merge(existingLine));
                    if (mergedLines.Any()) {
                        _OutliningAdornmentFactories = _OutliningAdornmentFactories.Concat(mergedLines).ToArray();
                    }
                }
                ExpressionValueAdornmentFactory existing = _OutliningAdornmentFactories.FirstOrDefault(f => f is ExpressionValueAdornmentFactory) as ExpressionValueAdornmentFactory;
                if (existing != null) {
                    // Merge is called for its effect only: its return value is not used and
                    // nothing is added to this instance's array.
                    foreach (ExpressionValueAdornmentFactory factory in visualInfo._OutliningAdornmentFactories.OfType<ExpressionValueAdornmentFactory>()) {
                        factory.Merge(existing);
                    }
                }
            }
            if (visualInfo.HasBackgroundAdornments && HasBackgroundAdornments) {
                // Same pattern as the expression-line merge, for the background layer.
                CodeBackgroundAdornmentFactory existing = _BackgroundAdornmentFactories.FirstOrDefault(f => f is CodeBackgroundAdornmentFactory) as CodeBackgroundAdornmentFactory;
                if (existing != null) {
                    var mergedBackgrounds = visualInfo._BackgroundAdornmentFactories.OfType<CodeBackgroundAdornmentFactory>().Select(f => f.Merge(existing));
                    if (mergedBackgrounds.Any())
                        _BackgroundAdornmentFactories = _BackgroundAdornmentFactories.Concat(mergedBackgrounds).ToArray();
                }
            }
            if (visualInfo.HasForegroundAdornments && HasForegroundAdornments) {
                // Same pattern again, for the foreground border layer.
                CodeBorderAdornmentFactory existing = _ForegroundAdornmentFactories.FirstOrDefault(f => f is CodeBorderAdornmentFactory) as CodeBorderAdornmentFactory;
                if (existing != null) {
                    var mergedForegrounds = visualInfo._ForegroundAdornmentFactories.OfType<CodeBorderAdornmentFactory>().Select(f => f.Merge(existing));
                    if (mergedForegrounds.Any())
                        _ForegroundAdornmentFactories = _ForegroundAdornmentFactories.Concat(mergedForegrounds).ToArray();
                }
            }
        }


        /// <summary>
        /// Picks the outlining adornments that implement IRequireLineTransformation and sit on the
        /// line; the gap flag is set eagerly, while the returned transformations are computed
        /// lazily on each enumeration.
        /// </summary>
        IEnumerable<LineTransformation> GetLineTransformations(TextView view, int line, out bool needsAdditionalVerticalGap) {
            needsAdditionalVerticalGap = false;
            if (!HasOutliningAdornments) return Enumerable.Empty<LineTransformation>();
            IEnumerable<IRequireLineTransformation> transformations = OutliningAdornments.OfType<IRequireLineTransformation>().Where(v => v.Location.Line == line);
            needsAdditionalVerticalGap = transformations.Any(v => v.NeedsAdditionalBottomGap);
            return transformations.Select(v => v.Location.GetLineTransformation(view));
        }
        /// <summary>
        /// Lines not stored in the map give LineTransformation.Empty.
        /// </summary>
        public LineTransformation GetLineTransformation(int line) {
            LineTransformation result;
            if (!_LineTransformations.TryGetValue(line, out result)) return LineTransformation.Empty;
            return result;
        }
        /// <summary>
        /// Overwrites any entry for the line; the next CalculateLineTransformations clears it.
        /// </summary>
        public void SetLineTransformation(int line, LineTransformation lineTransformation) {
            _LineTransformations[line] = lineTransformation;
        }
        /// <summary>
        /// Walks every line from the element range's start line to its end line inclusive and
        /// stores one transformation per line. Per line, each component is the maximum over that
        /// line's adornments; for example (top 0, bottom 10) and (top 4, bottom 6) give top 4,
        /// bottom 10.
        /// </summary>
        internal void CalculateLineTransformations(TextView view, IVisualInfoCache cache, bool smartLineTransformations) {
            _LineTransformations.Clear();
            var hashSet = new HashSet<int>();
            for (int currentLine = _Location.Range.Start.Line; currentLine <= _Location.Range.End.Line; currentLine++) {
                hashSet.Add(currentLine);
                LineTransformation maxTransformation = LineTransformation.Empty;
                bool needsAdditionalVerticalGap;
                foreach (LineTransformation lineTransformation in GetLineTransformations(view, currentLine, out needsAdditionalVerticalGap)) {
                    // A new value is built only when some component grows; Math.Max keeps the
                    // larger side of each component.
                    if (lineTransformation.BottomSpace > maxTransformation.BottomSpace ||
                        lineTransformation.TopSpace > maxTransformation.TopSpace ||
                        lineTransformation.VerticalScale > maxTransformation.VerticalScale ||
                        lineTransformation.Right > maxTransformation.Right) {
                        maxTransformation = new LineTransformation(
                            Math.Max(maxTransformation.TopSpace, lineTransformation.TopSpace),
                            Math.Max(maxTransformation.BottomSpace, lineTransformation.BottomSpace),
                            Math.Max(maxTransformation.VerticalScale, lineTransformation.VerticalScale),
                            Math.Max(maxTransformation.Right, lineTransformation.Right)
                            );
                    }
                }
                // Smart mode lets the bottom space hang over the lines below where nothing is in
                // the way. Free lines use up remaining space without adding height; a clash adds
                // height. Example: bottom 30, line height 15, the next line free gives remaining
                // 15; a Start clash on the following line with start height 30 adds min(15,30)=15.
                // The result 15 plus 3 of padding is 18, below 30, so bottom space becomes 18.
                if (smartLineTransformations) {
                    double transformationBottomSpace = maxTransformation.BottomSpace;
                    double remainingBottomSpace = maxTransformation.BottomSpace;
                    double updatedTransformationHeight = 0;
                    int nextLine = currentLine + 1;
                    int linesCount = view.Lines.Count;
                    while (remainingBottomSpace > 0) {
                        // Stops once the next line number passes the view's line count.
                        if (nextLine > linesCount) break;
                        double temp = remainingBottomSpace;
                        int transformationStartOffset;
                        double transformationStartHeight;
                        int transformationEndOffset;
                        double transformationEndHeight;
                        // The threshold is the height already used up, so only adornments reaching
                        // deeper than it shape the tested column span.
                        CalculateAdornmentsOffsets(view, currentLine, transformationBottomSpace - remainingBottomSpace, out transformationStartOffset, out transformationStartHeight, out transformationEndOffset, out transformationEndHeight);
                        // Start above end means the defaults survived, that is, no adornment
                        // reaches below the threshold, so nothing more needs room.
                        if (transformationStartOffset > transformationEndOffset) break;
                        // The three checks run in order, and the first one that finds a clash
                        // decides the kind.
                        Intersection intersection = IntersectsWithCode(view, nextLine, transformationStartOffset, transformationEndOffset);
                        if (intersection == Intersection.None)
                            intersection = IntersectsWithHorizontalAdornments(view, cache, nextLine, transformationStartOffset, transformationEndOffset);
                        if (intersection == Intersection.None)
                            intersection = IntersectsWithReservedSpace(view, nextLine, transformationStartOffset, transformationEndOffset);
                        if (intersection == Intersection.None) {
                            // A free line is counted as used up, and its full height (including
                            // its own spacing) comes off the remaining space; it is then recorded
                            // as affected.
                            remainingBottomSpace -= GetCurrentLineHeight(view, nextLine);
                            hashSet.Add(nextLine);
                            nextLine++;
                        }
                        else {
                            double transformationHeight = 0;
                            // The clashing edge decides which depth counts: Start uses the start
                            // height, End the end height, Inclusive the larger of the two and
                            // Unknown the smaller.
                            switch (intersection) {
                                case Intersection.Start:
                                    transformationHeight = transformationStartHeight;
                                    break;
                                case Intersection.End:
                                    transformationHeight = transformationEndHeight;
                                    break;
                                case Intersection.Inclusive:
                                    transformationHeight = Math.Max(transformationStartHeight, transformationEndHeight);
                                    break;
                                case Intersection.Unknown:
                                    transformationHeight = Math.Min(transformationStartHeight, transformationEndHeight);
                                    break;
                            }
                            updatedTransformationHeight += Math.Min(remainingBottomSpace, transformationHeight);
                            remainingBottomSpace -= transformationHeight;
                        }
                        // Guard for an iteration that did not reduce the remaining space, such as
                        // a zero-height line; the rest is added to the height, an error is logged
                        // and the loop ends.
                        if ((temp - remainingBottomSpace) < double.Epsilon) {
                            updatedTransformationHeight += remainingBottomSpace;
                            LogBase<DebugMode.Log>.SendError("Infinite loop detected when calculating smart line transformation");
                            remainingBottomSpace = 0;
                        }
                    }
                    // Padding of 3, plus 3 more when an adornment asks for a bottom gap, is added
                    // only when some height was reserved.
                    if (updatedTransformationHeight > 0) {
                        updatedTransformationHeight += 3;
                        if (needsAdditionalVerticalGap) {
                            updatedTransformationHeight += 3;
                        }
                    }
                    // Bottom space can only shrink here. If every line below was free, the height
                    // stays 0 and the bottom space becomes 0. If the bottom space was 0, the loop
                    // never ran and nothing changes.
                    if (updatedTransformationHeight < maxTransformation.BottomSpace) {
                        maxTransformation = new LineTransformation(maxTransformation.TopSpace, updatedTransformationHeight, maxTransformation.VerticalScale, maxTransformation.Right);
                    }
                }
                // Add cannot clash, because the map was cleared and each line of the range is
                // visited once.
                _LineTransformations.Add(currentLine, maxTransformation);
            }
            // The element's own lines plus the free lines the smart pass hung over, in set order.
            _AffectedLines = hashSet.ToArray();
        }
        /// <summary>
        /// Also counts entries stored through SetLineTransformation.
        /// </summary>
        public bool RequireLineTransformation() {
            foreach (LineTransformation lineTransformation in _LineTransformations.Values)
                if (!lineTransformation.IsEmpty)
                    return true;
            return false;
        }
        public bool RequireLineTransformation(int line) {
            return !GetLineTransformation(line).IsEmpty;
        }
        /// <summary>
        /// Uses threshold 0 so every adornment with a positive extent counts. A span entirely left
        /// or right of the range gives None. Start is set when the adornments begin at or before
        /// the range start, and End when they end at or after the range end.
        /// </summary>
        internal Intersection IntersectsWithHorizontalRange(TextView view, int line, int startColumnOffset, int endColumnOffset) {
            int adornmentsStartOffset, adornmentsEndOffset;
            double adornmentsStartHeight, adornmentsEndHeight;
            CalculateAdornmentsOffsets(view, line, 0, out adornmentsStartOffset, out adornmentsStartHeight, out adornmentsEndOffset, out adornmentsEndHeight);
            Intersection result = Intersection.None;
            if (adornmentsEndOffset < startColumnOffset) return result;
            if (adornmentsStartOffset > endColumnOffset) return result;
            if (adornmentsStartOffset <= startColumnOffset) result |= Intersection.Start;
            if (adornmentsEndOffset >= endColumnOffset) result |= Intersection.End;
            return result;
        }
        /// <summary>
        /// Finds the leftmost start and rightmost end column of the outlining adornments on the
        /// line that reach below verticalTreshold, together with the lowest extent at each edge.
        /// The defaults of 500 and 1 mean no match. The HasOutliningAdornments guard checks the
        /// outlining adornment factories that the loop reads.
        /// </summary>
        void CalculateAdornmentsOffsets(TextView view, int line, double verticalTreshold, out int adornmentsStart, out double adornmentsStartHeight, out int adornmentsEnd, out double adornmentsEndHeight) {
            adornmentsStart = 500;
            adornmentsEnd = 1;
            adornmentsStartHeight = 0;
            adornmentsEndHeight = 0;
            if (!HasOutliningAdornments) return;
            foreach (TextDocumentAdornment adornment in OutliningAdornments) {
                IRequireLineTransformation lineTransformationProvider = adornment as IRequireLineTransformation;
                if (lineTransformationProvider == null)
                    continue;
                AdornmentRect location = lineTransformationProvider.Location;
                if (location.Line != line)
                    continue;
                // Adornments whose bottom (level offset plus height) does not reach below the
                // threshold are ignored.
                if (location.LevelVerticalOffset + location.CalculateHeight(view) <= verticalTreshold) continue;
                int adornmentEnd = location.CalculateEndOffset(view);
                int adornmentStart = location.CalculateStartOffset(view);
                // Negative offsets are logged and the adornment is skipped, so it cannot widen the
                // span.
                if (adornmentEnd < 0 || adornmentStart < 0) {
                    LogBase<DebugMode.Log>.SendError("Incorrectly calculated start offset: {0} or end offset: {1} for {2} in range {3}", adornmentStart, adornmentEnd, view.TextDocument.FullName, location.Range);
                    continue;
                }
                // Each edge keeps the deepest extent among the adornments sharing it; for example
                // spans 4..20 with depth 10 and 8..20 with depth 25 give start 4 (depth 10) and
                // end 20 (depth 25).
                if (adornmentEnd > adornmentsEnd) {
                    adornmentsEnd = adornmentEnd;
                    adornmentsEndHeight = location.LevelVerticalOffset + location.CalculateHeight(view);
                }
                else if (adornmentEnd == adornmentsEnd) {
                    adornmentsEndHeight = Math.Max(adornmentsEndHeight, location.LevelVerticalOffset + location.CalculateHeight(view));
                }
                if (adornmentStart < adornmentsStart) {
                    adornmentsStart = adornmentStart;
                    adornmentsStartHeight = location.LevelVerticalOffset + location.CalculateHeight(view);
                }
                else if (adornmentStart == adornmentsStart) {
                    adornmentsStartHeight = Math.Max(adornmentsStartHeight, location.LevelVerticalOffset + location.CalculateHeight(view));
                }
            }
        }
        /// <summary>
        /// Compares the range with the tab-expanded columns of the line's text. Text ending before
        /// the range or starting after it gives None. Example: text at columns 5..40 with range
        /// 10..30 sets Start (5 ≤ 10) and End (40 ≥ 30).
        /// </summary>
        static Intersection IntersectsWithCode(TextView view, int line, int startColumnOffset, int endColumnOffset) {
            // A null line is treated as empty, which gives offset 1 on both sides.
            string lineText = view.TextDocument.GetLine(line) ?? string.Empty;
            Intersection result = Intersection.None;
            int lastCharOffset = GetLastCharOffset(view.TabSize, lineText);
            if (lastCharOffset < startColumnOffset) return result;
            int firstCharOffset = GetFirstCharOffset(view.TabSize, lineText);
            if (firstCharOffset > endColumnOffset) return result;
            if (firstCharOffset <= startColumnOffset ||
                lastCharOffset < endColumnOffset) {
                result |= Intersection.Start;
            }
            if (lastCharOffset >= endColumnOffset ||
                firstCharOffset > startColumnOffset) {
                result |= Intersection.End;
            }
            return result;
        }
        /// <summary>
        /// Trailing whitespace is trimmed, then the length is converted to a tab-expanded column
        /// with the view's tab size; an empty or blank line gives 1.
        /// </summary>
        static int GetLastCharOffset(int tabSize, string lineText) {
            if (string.IsNullOrEmpty(lineText)) return 1;
            lineText = lineText.TrimEnd();
            if (string.IsNullOrEmpty(lineText)) return 1;
            return CodeRush.StrUtil.OffsetToTabColumn(lineText, tabSize, lineText.Length);
        }
        /// <summary>
        /// Measures the tab-expanded width of the leading whitespace only; a line starting with a
        /// non-space character gives 1, while a blank line gives its whole width.
        /// </summary>
        static int GetFirstCharOffset(int tabSize, string lineText) {
            if (string.IsNullOrEmpty(lineText)) return 1;
            lineText = lineText.Substring(0, CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(lineText));
            if (string.IsNullOrEmpty(lineText)) return 1;
            return CodeRush.StrUtil.OffsetToTabColumn(lineText, tabSize, lineText.Length);
        }
        /// <summary>
        /// The cache decides whether other elements' horizontal adornments cover the span.
        /// </summary>
        static Intersection IntersectsWithHorizontalAdornments(TextView view, IVisualInfoCache cache, int line, int startColumnOffset, int endColumnOffset) {
            return cache.ContainsHorizontalAdornments(view, line, startColumnOffset, endColumnOffset);
        }
        /// <summary>
        /// The span's rectangle is moved left by the gutter width before the view is asked for
        /// intersecting bounds; any hit is reported as Unknown, so smart mode uses the smaller edge
        /// height.
        /// </summary>
        static Intersection IntersectsWithReservedSpace(TextView view, int line, int startColumnOffset, int endColumnOffset) {
            DevExpress.ZenmeRix.Platform.Drawing.Rect testRect = view.GetRectangleFromSourceRange(new SourceRange(line, startColumnOffset, line, endColumnOffset));
            testRect = testRect.Offset(-view.GutterWidth, 0);
            if (view.GetIntersectedBounds(testRect).IsEmpty)
                return Intersection.None;
            return Intersection.Unknown;
        }
        /// <summary>
        /// A null view gives 0; otherwise the text line height plus that line's current top and
        /// bottom space in the view.
        /// </summary>
        static double GetCurrentLineHeight(TextView view, int line) {
            if (view == null) return 0;
            LineTransformation transformation = view.GetLineTransformation(line);
            return view.TextLineHeight + transformation.TopSpace + transformation.BottomSpace;
        }

        void EnsureOutliningAdornmentsExist() {
            _OutliningAdornments = EnsureAdornmentsExist(_OutliningAdornments, _OutliningAdornmentFactories);
        }
        void EnsureAdornmentsExist() {
            _Adornments = EnsureAdornmentsExist(_Adornments, _AdornmentFactories);
        }
        void EnsureBackgroundAdornmentsExist() {
            _BackgroundAdornments = EnsureAdornmentsExist(_BackgroundAdornments, _BackgroundAdornmentFactories);
        }
        void EnsureForegroundAdornmentsExist() {
            _ForegroundAdornments = EnsureAdornmentsExist(_ForegroundAdornments, _ForegroundAdornmentFactories);
        }
        /// <summary>
        /// A cached array is returned unchanged. Otherwise one adornment is created per factory, in
        /// factory order, and owned by this instance. With null or empty factories the shared empty
        /// array is returned; the callers store whichever array comes back.
        /// </summary>
        TextDocumentAdornment[] EnsureAdornmentsExist(TextDocumentAdornment[] adornments, IAdornmentFactory[] adornmentFactories) {
            if (adornments != null) return adornments;
            if (adornmentFactories != null && adornmentFactories.Length > 0) {
                TextDocumentAdornment[] result = new TextDocumentAdornment[adornmentFactories.Length];
                for (int i = 0; i < adornmentFactories.Length; i++) {
                    result[i] = adornmentFactories[i].Create();
                    result[i].Owner = this;
                }
                return result;
            }
            return _EmptyAdornments;
        }
    }
}
