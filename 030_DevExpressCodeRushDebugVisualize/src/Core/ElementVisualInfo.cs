/*
 * Holds the adornment models and text classifications made for one code element location, and
 * works out how much extra space each of its lines needs below it for those adornments.
 * CalculateLineTransformations walks the element's lines from last to first and measures the
 * below-text adornments on each. It then probes the following lines for code, for horizontal
 * adornments in the shared cache, or for a performance tip that the adornments would overlap. The
 * heights are stored per line and read back through GetLineTransformationBottomSpace and
 * RequireLineTransformation. Merge and clear methods add adornments copied from another element
 * and later strip them.
 */
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Diagnostics;
using DevExpress.CodeRush.Platform.Text;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.DebugVisualizer.UI;
using Microsoft.CodeAnalysis.CSharp;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.CodeAnalysis;
using System.Windows;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    /// <summary>
    /// Visual data for one element. It acts as its own owner when none is given. Its model and
    /// classification arrays stay null until supplied, and the public sequences read as empty in
    /// that case.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class ElementVisualInfo: IVisualInfoOwner
    {
        IVisualInfoOwner owner;
        /// <summary>
        /// As an IVisualInfoOwner it exposes itself as its visual info, and the update call does
        /// nothing.
        /// </summary>
        ElementVisualInfo IVisualInfoOwner.VisualInfo { get { return this; } }
        void IVisualInfoOwner.UpdateVisualInfo(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider) { }
        /// <summary>
        /// Falls back to this instance when no owner was passed to the constructor.
        /// </summary>
        public IVisualInfoOwner Owner { get { return owner ?? this; } }		

        /// <summary>
        /// Models and classifications come from the constructor, and the merge and clear methods
        /// may replace the models. Document adornments are added later through Add and dropped by
        /// ClearAdornments.
        /// </summary>
        ITextRelativeAdornmentModel[] models;
        List<DocumentAdornment> adornments;
        TextClassification[] textClassifications;		

        /// <summary>
        /// The casts on null let the compiler pick the overload without ambiguity; every
        /// constructor ends in the four-argument one.
        /// </summary>
        public ElementVisualInfo(IElementLocation location): this(location, null, (ITextRelativeAdornmentModel[])null, (TextClassification[])null) { }
        public ElementVisualInfo(IElementLocation location, IVisualInfoOwner owner, params ITextRelativeAdornmentModel[] adornmentModels): this(location, owner, adornmentModels, null) { }
        public ElementVisualInfo(IElementLocation location, IVisualInfoOwner owner, params TextClassification[] textClassifications): this(location, owner, null, textClassifications) { }
        public ElementVisualInfo(IElementLocation location, IVisualInfoOwner owner, ITextRelativeAdornmentModel[] adornmentModels, TextClassification[] textClassifications)
        {
            this.owner = owner;
            this.Location = location;
            this.models = adornmentModels;
            this.textClassifications = textClassifications;            
        }
        
        public string FilePath { get; }
        public IElementLocation Location { get; }
        /// <summary>
        /// Null backing fields read as empty sequences, so callers can enumerate without checks.
        /// </summary>
        public IEnumerable<ITextRelativeAdornmentModel> AdornmentModels { get { return models ?? Enumerable.Empty<ITextRelativeAdornmentModel>(); } }
        public IEnumerable<DocumentAdornment> Adornments { get { return adornments ?? Enumerable.Empty<DocumentAdornment>(); } }
        public IEnumerable<TextClassification> TextClassifications { get { return textClassifications ?? Enumerable.Empty<TextClassification>(); } }
        /// <summary>
        /// True only when the model array holds at least one entry; HasValueAdornments also needs
        /// an IValueAdornmentModel among them.
        /// </summary>
        public bool HasAdornments { get { return models != null && models.Length > 0; } }
        public bool HasValueAdornments { get { return HasAdornments && models.OfType<IValueAdornmentModel>().Any(); } }        
        public bool HasTextClassifications { get { return textClassifications != null && textClassifications.Length > 0; } }
        /// <summary>
        /// Empty means no models and no classifications; document adornments added through Add are
        /// not counted.
        /// </summary>
        public bool IsEmpty { get { return !HasAdornments && !HasTextClassifications; } }

        public IValueAdornmentModel ValueAdornment
        {
            get
            {
                if (models == null)
                    return null;
                // Returns the first value-adornment model, or null when there is none.
                return models.OfType<IValueAdornmentModel>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Null until CalculateLineTransformations has run. After that it lists the element's own
        /// lines plus each following line the adornments were allowed to overlap.
        /// </summary>
        public IEnumerable<int> AffectedLines { get { return this.affectedLines; } }
        public bool IsVisible { get; set; }
        public ElementVisualInfo ParentInfo { get; set; }

        public bool IsInSpan(TextSpan span)
        {
            // True when the given span fully contains this element's span; a partial overlap does
            // not count.
            return span.Contains(Location.Span);
        }

        public bool IsInAnySpan(IEnumerable<TextSpan> spans)
        {
            // A null sequence counts as no match.
            if (spans == null)
                return false;
            return spans.Any(r => r.Contains(Location.Span));
        }

        internal void ClearAdornments()
        {            
            this.adornments = null;            
        }

        internal void Add(DocumentAdornment adornment)
        {            
            // The list is created on the first Add, so Adornments reads as empty until then.
            if (this.adornments == null)
                this.adornments = new List<DocumentAdornment>();
            this.adornments.Add(adornment);            
        }

        /// <summary>
        /// Folds another element's adornments into this one; nothing happens unless both sides have
        /// models.
        /// </summary>
        public void MergeExpressionValueAdornments(ElementVisualInfo visualInfo)
        {
            if (visualInfo == null)
                return;            
            if (visualInfo.HasAdornments && this.HasAdornments)
            {
                // mergedModels starts as the current models and grows through lazy Concat calls;
                // nothing is evaluated until ToArray replaces the array at the end.
                var mergedModels = AdornmentModels;
                var existingLine = this.models.FirstOrDefault(f => f is ExpressionLineModel) as ExpressionLineModel;
                if (existingLine != null)
                {
                    // Each ExpressionLineModel of the other element is merged with this element's
                    // first one, and the results are appended next to the original rather than
                    // replacing it.
                    var mergedLines = visualInfo.AdornmentModels.OfType<ExpressionLineModel>().Select(f => existingLine.Merge(f));
                    if (mergedLines.Any())
                        mergedModels = mergedModels.Concat(mergedLines);
                }

                var existingValue = this.models.FirstOrDefault(f => f is ValueModel) as ValueModel;
                if (existingValue != null)
                {
                    // Value models are merged into the existing ValueModel in place, so they add
                    // no new entries.
                    foreach (var model in visualInfo.AdornmentModels.OfType<ValueModel>())
                        existingValue.Merge(model);
                }

                var existingCodeBackground = this.models.FirstOrDefault(f => f is CodeBackgroundModel) as CodeBackgroundModel;
                if (existingCodeBackground != null)
                {
                    // Background models are treated like expression lines: each merge result is
                    // appended.
                    var mergedBackgrounds = visualInfo.AdornmentModels.OfType<CodeBackgroundModel>().Select(f => existingCodeBackground.Merge(f));
                    if (mergedBackgrounds.Any())
                        mergedModels = mergedModels.Concat(mergedBackgrounds);
                }

                var existingCodeBorder = this.models.FirstOrDefault(f => f is CodeBorderModel) as CodeBorderModel;
                if (existingCodeBorder != null)
                {
                    // Border models follow the same pattern, and each merge result is appended.
                    var mergedBorders = visualInfo.AdornmentModels.OfType<CodeBorderModel>().Select(f => existingCodeBorder.Merge(f));
                    if (mergedBorders.Any())
                        mergedModels = mergedModels.Concat(mergedBorders);
                }

                this.models = mergedModels.ToArray();
            }
        }

        public void ClearMergedExpressionValueAdornments()
        {
            // A model counts as merged when its line or its start or end character differs from
            // this location's own span. If every model already sits at that position, the method
            // returns without touching the value model.
            if (!AdornmentModels.Any(a => a.Line != Location.LineSpan.Start.Line || a.StartCharacter != Location.LineSpan.Start.Character || a.EndCharacter != Location.LineSpan.End.Character))
                return;            
            // Keeps only the models placed exactly at the location's start line and characters,
            // which drops those added by MergeExpressionValueAdornments.
            this.models = AdornmentModels.Where(a => a.Line == Location.LineSpan.Start.Line && a.StartCharacter == Location.LineSpan.Start.Character && a.EndCharacter == Location.LineSpan.End.Character).ToArray();
            var valueModel = this.models.FirstOrDefault(f => f is ValueModel) as ValueModel;
            if (valueModel == null)
                return;            
            // Value merges were made in place, so they are undone on the model itself.
            valueModel.ClearMergedValues();            
        }

        string DebuggerDisplay
        {
            get
            {
                // Prefers the evaluated source text of the value model. Without one it shows the
                // span with the single-visible-location Id, and otherwise the bare span.
                ValueModel model = this.ValueAdornment as ValueModel;
                if (model != null)
                    return model.EvaluationInfo.GetSourceCode();
                var singleVisibleLocation = this.Location as ISingleVisibleLocation;
                if (singleVisibleLocation != null)
                {
                    return Location.LineSpan.ToString() + " " + singleVisibleLocation.Id.ToString();
                }
                return Location.LineSpan.ToString();
            }
        }

        #region Transformations
        /// <summary>
        /// Yields the bottom space asked for by each below-text model on the given line, measured
        /// from that model's first location. The out flag tells whether any of them needs an extra
        /// bottom gap. Without models the flag stays false and the sequence is empty.
        /// </summary>
        IEnumerable<double> GetLineTransformations(DevExpress.CodeRush.TextEditor.ITextView view, int line, out bool needsAdditionalVerticalGap)
        {
            needsAdditionalVerticalGap = false;
            if (!HasAdornments)
                return Enumerable.Empty<double>();
            var transformations = models.OfType<IBelowText>().Where((v) => v.Line == line);            
            // Any forces evaluation here, so the out parameter is set before the method returns;
            // the returned Select is still lazy.
            needsAdditionalVerticalGap = transformations.Any(v => v.NeedsAdditionalBottomGap);
            return transformations.Select(v => v.Locations[0].GetLineTransformationBottomSpace(view));
        }
        internal double GetLineTransformationBottomSpace(int line)
        {
            double result;
            // Returns zero when nothing has been calculated or when the line has no stored entry.
            if (lineTransformations == null || !lineTransformations.TryGetValue(line, out result))
                return 0;
            return result;
        }

        internal void SetLineTransformationBottomSpace(int line, double bottomSpace)
        {
            // Overwrites any value already stored for the line, including one from
            // CalculateLineTransformations.
            lineTransformations = lineTransformations?? new Dictionary<int, double>();
            lineTransformations[line] = bottomSpace;
        }

        Dictionary<int, double> lineTransformations;
        int[] affectedLines;
        /// <summary>
        /// The tallest below-text adornment on each line, taken from last line to first, sets the
        /// height to place. The loop then steps down through the following lines. A line that has
        /// no code, horizontal adornment or performance tip under the adornment columns lets the
        /// adornment hang over it at no cost, and that line's height is used up. A blocked line
        /// adds the blocking height instead. Example: the adornment is 30 high and the line height
        /// is 15. The next line is blank, and the one after has code under the adornment start. The
        /// blank line absorbs 15 and the blocked line adds 15, so padding gives 18, under the cap
        /// of 30.
        /// </summary>
        internal void CalculateLineTransformations(DevExpress.CodeRush.TextEditor.ITextView view, IVisualInfoCache cache)
        {
            // Clearing first keeps the Add below from meeting keys left by an earlier run or by
            // SetLineTransformationBottomSpace.
            if (lineTransformations != null)
                lineTransformations.Clear();
            var affectedLines = new HashSet<int>();
            // With a threshold of zero, probing goes on until the whole adornment height has been
            // absorbed or added.
            const int maxOffsetVerticalTreshold = 0;
            for (int line = Location.LineSpan.End.Line; line >= Location.LineSpan.Start.Line; line--)
            {
                affectedLines.Add(line);
                double adornmentsHeight = 0;
                bool needsAdditionalVerticalGap;
                // This local shadows the field of the same name; the field is reached through this
                // further down.
                var lineTransformations = GetLineTransformations(view, line, out needsAdditionalVerticalGap);
                foreach (var transformation in lineTransformations)
                {
                    adornmentsHeight = Math.Max(adornmentsHeight, transformation);
                }

                double maxLineTransformation = adornmentsHeight;
                double unusedHeight = adornmentsHeight;
                double resultLineTransformation = 0;

                // Probing starts on the line right after the adorned one and stops past the
                // buffer's line count.
                int currentLine = line + 1;
                int lastLine = view.TextBuffer.LineCount;
                while (unusedHeight > maxOffsetVerticalTreshold)
                {
                    if (currentLine > lastLine)
                        break;
                    double oldHeight = unusedHeight;
                    int adornmentsStart, adornmentsEnd;
                    double adornmentsStartHeight, adornmentsStartLeft, adornmentsEnd1, adornmentsEnd2;
                    // The threshold is the height already accounted for, so only locations that
                    // still reach below it set the columns and heights checked against this line.
                    CalculateAdornmentsOffsets(view, line, maxLineTransformation - unusedHeight, out adornmentsStart, out adornmentsStartHeight, out adornmentsStartLeft, out adornmentsEnd, out adornmentsEnd1, out adornmentsEnd2);
                    // Start above end happens when no location qualified, because the offsets
                    // begin that way, and then nothing is left to place.
                    if (adornmentsStart > adornmentsEnd)
                        break;
                    // Code is checked first, then horizontal adornments in the shared cache, then
                    // the performance tip; the first hit sets the kind of intersection.
                    Intersection intersection = IntersectsWithCode(view, currentLine, adornmentsStart, adornmentsEnd);
                    if (intersection == Intersection.None)
                        intersection = IntersectsWithHorizontalAdornments(view, cache, currentLine, adornmentsStart, adornmentsEnd);
                    if (intersection == Intersection.None)
                    {
                        var textBottom = view.GetTextBottom(line);
                        // The tip test uses a rectangle built from the adorned line's text bottom
                        // relative to the viewport, the adornments' left-to-right extent, and the
                        // smaller of the start and end heights. The test is skipped when the view
                        // gives no text bottom.
                        if (textBottom != null)
                            intersection = IntersectsWithKnownVSAdornments(view, new Rect(adornmentsStartLeft, textBottom.Value - view.ViewportTop, adornmentsEnd2 - adornmentsStartLeft, Math.Min(adornmentsStartHeight, adornmentsEnd1)));
                    }
                    if (intersection == Intersection.None)
                    {
                        // A free line is overlapped. Its full rendered height, existing
                        // transformations included, is subtracted, and the line is recorded as
                        // affected.
                        unusedHeight -= GetCurrentLineHeight(view, currentLine);
                        affectedLines.Add(currentLine);
                        currentLine++;
                    }
                    else
                    {
                        double requestedHeight = 0;
                        // The blocking height depends on the covered edge: the start column's
                        // height for Start, the end column's for End, the larger of the two for
                        // Inclusive, and the smaller for Unknown. Any other value asks for
                        // nothing.
                        switch (intersection)
                        {
                            case Intersection.Start:
                                requestedHeight = adornmentsStartHeight;
                                break;
                            case Intersection.End:
                                requestedHeight = adornmentsEnd1;
                                break;
                            case Intersection.Inclusive:
                                requestedHeight = Math.Max(adornmentsStartHeight, adornmentsEnd1);
                                break;
                            case Intersection.Unknown:
                                requestedHeight = Math.Min(adornmentsStartHeight, adornmentsEnd1);
                                break;
                        }
                        // Only the height still unplaced is added, but the full requested height
                        // is subtracted, so the loop can finish with unusedHeight below zero.
                        resultLineTransformation += Math.Min(unusedHeight, requestedHeight);
                        unusedHeight -= requestedHeight;
                    }
                    // An iteration that uses up nothing, for example because the requested height
                    // is zero, would repeat forever. Instead the remaining height is added to the
                    // result, an error is logged, and the loop ends.
                    if (oldHeight - unusedHeight < double.Epsilon)
                    {
                        resultLineTransformation += unusedHeight;                        
                        Log.SendError("Infinite loop detected when calculating smart line transformation");
                        unusedHeight = 0;
                    }
                }


                if (resultLineTransformation > 0)
                {
                    // A non-zero result gets a padding of 3, and 3 more when a model asked for an
                    // additional bottom gap.
                    resultLineTransformation = resultLineTransformation + 3;
                    if (needsAdditionalVerticalGap)
                        resultLineTransformation += 3;
                }

                // The stored value never exceeds the tallest adornment on the line, and lines that
                // end at zero are not stored.
                if (resultLineTransformation < maxLineTransformation)
                    maxLineTransformation = resultLineTransformation;
                if (maxLineTransformation > 0)
                {
                    if (this.lineTransformations == null)
                        this.lineTransformations = new Dictionary<int, double>();
                    // Add cannot collide, because each line is visited once and the dictionary was
                    // cleared at the start.
                    this.lineTransformations.Add(line, maxLineTransformation);
                }
            }

            this.affectedLines = affectedLines.ToArray();            
        }
        internal bool RequireLineTransformation()
        {
            // True when any stored height is positive.
            if (lineTransformations == null)
                return false;
            foreach (var height in lineTransformations.Values)
            {
                if (height > 0)
                    return true;
            }
            return false;
        }
        internal bool RequireLineTransformation(int line) { return GetLineTransformationBottomSpace(line) > 0; }
        /// <summary>
        /// Compares this element's visible adornment columns on a line with a column range. It
        /// returns None when the adornments lie wholly before or after the range. It sets Start
        /// when they begin at or before the range start, and End when they reach the range end.
        /// Example: adornments from 5 to 40 against a range of 10 to 30 give Start and End.
        /// </summary>
        internal Intersection IntersectsWithHorizontalRange(DevExpress.CodeRush.TextEditor.ITextView view, int line, int startColumnOffset, int endColumnOffset)
        {
            int adornmentsStart, adornmentsEnd;
            double adornmentsStartHeight, adornmentsEndHeight, adornmentsStartLeft, adornmentsEndRight;
            CalculateAdornmentsOffsets(view, line, 0, out adornmentsStart, out adornmentsStartHeight, out adornmentsStartLeft, out adornmentsEnd, out adornmentsEndHeight, out adornmentsEndRight);
            Intersection result = Intersection.None;
            if (adornmentsEnd < startColumnOffset) // ignore these adornments at all
                return result;
            if (adornmentsStart > endColumnOffset)
                return result;
            if (adornmentsStart <= startColumnOffset) // adornments are covering start of range
                result |= Intersection.Start;
            if (adornmentsEnd >= endColumnOffset) // adornments are covering end of range
                result |= Intersection.End;
            return result;
        }
        /// <summary>
        /// Scans the visible locations of below-text models on the line whose bottom, the level
        /// offset plus the height, lies below the threshold. It reports the leftmost start column
        /// and the rightmost end column, each with the tallest bottom among the locations that
        /// share that extreme. Only locations that set or tie an extreme widen the left and right
        /// bounds. Negative offsets are logged and skipped.
        /// </summary>
        void CalculateAdornmentsOffsets(DevExpress.CodeRush.TextEditor.ITextView view, int line, double verticalTreshold, out int adornmentsStart, out double adornmentsStartHeight, out double adornmentsStartLeft, out int adornmentsEnd, out double adornmentsEndHeight, out double adornmentsEndRight)
        {
            // Start begins high and end begins low, so when no location qualifies, start stays
            // above end.
            adornmentsStart = 500; // set max offset at maximum expected offset
            adornmentsEnd = 1; // set min offset at min expected offset            
            adornmentsStartHeight = 0;
            adornmentsStartLeft = double.MaxValue;
            adornmentsEndHeight = 0;
            adornmentsEndRight = 0;
            if (!HasAdornments)
                return;
            foreach (var model in models)
            {
                var bottomModel = model as IBelowText;
                if (bottomModel == null || bottomModel.Line != line)
                    continue;
                foreach (var location in bottomModel.Locations)
                {
                    if (!location.IsVisible)
                        continue;
                    if (location.LevelVerticalOffset + location.CalculateHeight(view) <= verticalTreshold)
                        continue;
                    int currentEndOffset = location.CalculateEndOffset(view);
                    int currentStartOffset = location.CalculateStartOffset(view);
                    if (currentEndOffset < 0 || currentStartOffset < 0)
                    {
                        Log.SendError("Incorrectly calculated start offset: {0} or end offset: {1} for {2} in range {3}", currentStartOffset, currentEndOffset, FilePath, location.LineSpan);
                        continue;
                    }
                    if (currentEndOffset > adornmentsEnd)
                    {
                        adornmentsEnd = currentEndOffset;
                        // A new farthest end replaces the end height instead of taking the
                        // maximum, so a shorter location further right wins over taller ones seen
                        // before it.
                        adornmentsEndHeight = location.LevelVerticalOffset + location.CalculateHeight(view); // set min height for this line
                        adornmentsStartLeft = Math.Min(adornmentsStartLeft, location.BorderRect.Left);
                        adornmentsEndRight = Math.Max(adornmentsEndRight, location.BorderRect.Right);
                    }
                    else if (currentEndOffset == adornmentsEnd)
                    {
                        adornmentsEndHeight = Math.Max(adornmentsEndHeight, location.LevelVerticalOffset + location.CalculateHeight(view));
                        adornmentsStartLeft = Math.Min(adornmentsStartLeft, location.BorderRect.Left);
                        adornmentsEndRight = Math.Max(adornmentsEndRight, location.BorderRect.Right);
                    }

                    if (currentStartOffset < adornmentsStart)
                    {
                        adornmentsStart = currentStartOffset;
                        adornmentsStartHeight = location.LevelVerticalOffset + location.CalculateHeight(view); // set min height for this line
                        adornmentsStartLeft = Math.Min(adornmentsStartLeft, location.BorderRect.Left);
                        adornmentsEndRight = Math.Max(adornmentsEndRight, location.BorderRect.Right);
                    }
                    else if (currentStartOffset == adornmentsStart)
                    {
                        adornmentsStartHeight = Math.Max(adornmentsStartHeight, location.LevelVerticalOffset + location.CalculateHeight(view));
                        adornmentsStartLeft = Math.Min(adornmentsStartLeft, location.BorderRect.Left);
                        adornmentsEndRight = Math.Max(adornmentsEndRight, location.BorderRect.Right);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the line's non-whitespace text, measured in tab-expanded columns, with the
        /// column range. It returns None when the code ends at or before the range start, or begins
        /// at or after the range end. Example: code at columns 4 to 20 against a range of 10 to 30
        /// gives Start only. That is because 4 ≤ 10 and 20 &lt; 30, while neither 20 ≥ 30 nor 4
        /// &gt; 10 holds.
        /// </summary>
        static Intersection IntersectsWithCode(DevExpress.CodeRush.TextEditor.ITextView view, int line, int startColumnOffset, int endColumnOffset)
        {
            // A null line text is treated as an empty line, which returns None for any
            // non-negative range start.
            string lineText = view.TextBuffer.GetText(line) ?? string.Empty;
            Intersection result = Intersection.None;
            int codeEndOffset = GetLastCharOffset(view.TabSize, lineText);
            if (codeEndOffset <= startColumnOffset)
                return result;
            int codeStartOffset = GetFirstCharOffset(view.TabSize, lineText);
            if (codeStartOffset >= endColumnOffset)
                return result;

            if (codeStartOffset <= startColumnOffset || codeEndOffset < endColumnOffset) // code start is covered
                result |= Intersection.Start;

            if (codeEndOffset >= endColumnOffset || codeStartOffset > startColumnOffset) // code end is covered
                result |= Intersection.End;
            return result;
        }

        /// <summary>
        /// Returns the column just past the last non-whitespace character, converted with the
        /// view's tab size, or 0 for empty or all-whitespace text.
        /// </summary>
        static int GetLastCharOffset(int tabSize, string lineText)
        {
            if (string.IsNullOrEmpty(lineText))
                return 0;
            int trailingWhiteSpaceCount = lineText.GetTrailingWhiteSpaceCharCount();
            if (trailingWhiteSpaceCount == lineText.Length)
                return 0;
            return StringHelper.OffsetToTabColumn(lineText, tabSize, lineText.Length - trailingWhiteSpaceCount);
        }

        /// <summary>
        /// Returns the column of the first non-whitespace character, or 0 for empty or
        /// all-whitespace text. Together with the last-character offset of 0, this makes such lines
        /// count as free.
        /// </summary>
        static int GetFirstCharOffset(int tabSize, string lineText)
        {
            if (string.IsNullOrEmpty(lineText))
                return 0;
            int leadingWhiteSpaceCount = lineText.GetLeadingWhiteSpaceCharCount();
            if (leadingWhiteSpaceCount == lineText.Length)
                return 0;
            return StringHelper.OffsetToTabColumn(lineText, tabSize, leadingWhiteSpaceCount);
        }

        /// <summary>
        /// Looks for a performance tip stored in the view's properties and returns Inclusive when
        /// the given space overlaps its rectangle. Edges that only touch do not count.
        /// </summary>
        Intersection IntersectsWithKnownVSAdornments(DevExpress.CodeRush.TextEditor.ITextView view, Rect space)
        {
            IPerformanceTip performanceTip;
            if (!view.Properties.TryGetProperty("PerformanceTip", out performanceTip) || performanceTip == null)
                return Intersection.None;
            Rect performanceTipRect = performanceTip.GetRect();
            if (space.Bottom <= performanceTipRect.Top || space.Top >= performanceTipRect.Bottom)
                return Intersection.None;
            if (space.Right <= performanceTipRect.Left || space.Left >= performanceTipRect.Right)
                return Intersection.None;
            return Intersection.Inclusive;
        }

        static Intersection IntersectsWithHorizontalAdornments(DevExpress.CodeRush.TextEditor.ITextView view, IVisualInfoCache cache, int line, int startColumnOffset, int endColumnOffset)
        {
            // Hands the horizontal-adornment test for the line and column range to the shared
            // cache.
            return cache.ContainsHorizontalAdornments(view, line, startColumnOffset, endColumnOffset);            
        }

        double GetCurrentLineHeight(DevExpress.CodeRush.TextEditor.ITextView view, int line)
        {
            if (view == null)
                return 0;
            double topHeight, bottomHeight, rightWidth;
            view.GetLineTransformation(line, DebugVisualizerPlugIn.Tag, out topHeight, out bottomHeight, out rightWidth);
            // The height is the vertical scale (1 when unset) times the sum of the base line
            // height and the larger of the view's and this plug-in's top and bottom spaces.
            // Example: no scale, a line height of 15, no top space and a bottom space of 18 from
            // this plug-in give 33.
            return (view.GetLineTransformationVerticalScale(line) ?? 1) * (view.LineHeight + Math.Max(view.GetLineTransformationTopSpace(line) ?? 0, topHeight) + Math.Max(view.GetLineTransformationBottomSpace(line) ?? 0, bottomHeight));            
        }
        #endregion Transformations
    }




    /// <summary>
    /// Orders line-position spans. Equal spans compare as 0, and a span that StartsAfter the other
    /// sorts after it. Failing that, a containing span sorts before the span it contains. Spans
    /// that overlap without one containing the other throw InvalidOperationException.
    /// </summary>
    class LinePositionSpanComparer : IComparer<LinePositionSpan>
    {
        /// <summary>
        /// Shared instance, set once in the static constructor.
        /// </summary>
        public static readonly LinePositionSpanComparer Default;

        static LinePositionSpanComparer() { Default = new LinePositionSpanComparer(); }

        public int Compare(LinePositionSpan x, LinePositionSpan y)
        {
            if(x.Equals(y))
                return 0;
            if (x.StartsAfter(y))
                return 1;
            if (y.StartsAfter(x))
                return -1;
            if (x.Contains(y))
                return -1;
            if (y.Contains(x))
                return 1;
            throw new InvalidOperationException("Intersected spans are not permitted");
        }
    }
}
