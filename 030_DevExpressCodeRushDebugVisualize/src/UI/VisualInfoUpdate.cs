/*
 * Collects one batch of display changes and then applies them to the editor. The batch holds infos
 * to show, infos to hide, the lines whose spacing must be recomputed and a target transformation
 * per line. Strategies call ShowVisualInfo and HideVisualInfo, which also record the lines an
 * info's models touch; CollectLineTransformations then reads AffectedLines and calls
 * SetTargetLineTransformation. Batches merge through Add. ApplyTo removes hidden adornments and
 * classifications, adds new ones in comparer order, and then sets line bottom spaces, all inside
 * one BeginUpdate/EndUpdate pair on the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Foundation.LineTransformations;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.UI
{
    internal class VisualInfoUpdate
    {
        /// <summary>
        /// SortedSet uses the comparer for membership as well as order. Two distinct infos that
        /// compare as 0 count as one, and Contains and Remove match through the comparer too.
        /// </summary>
        readonly SortedSet<ElementVisualInfo> infoToAdd = new SortedSet<ElementVisualInfo>(comparer);

        /// <summary>
        /// A hash set, so membership here uses Equals and GetHashCode, not the comparer.
        /// </summary>
        readonly HashSet<ElementVisualInfo> infoToRemove = new HashSet<ElementVisualInfo>();

        readonly IAdornmentServices adornmentsService;

        readonly ILineTransformationServices lineTransformationService;

        readonly ITextClassificationEngine textClassificationService;

        /// <summary>
        /// Lines whose bottom space ApplyTo sets. It is filled by ShowVisualInfo, HideVisualInfo
        /// and InvalidateLine.
        /// </summary>
        readonly HashSet<int> affectedLines = new HashSet<int>();

        /// <summary>
        /// At most one target per line. Lines absent here are treated as
        /// LineTransformationInfo.Empty in ApplyTo.
        /// </summary>
        readonly Dictionary<int, LineTransformationInfo> lineTransformations = new Dictionary<int, LineTransformationInfo>();

        static readonly VisualInfoComparer comparer = new VisualInfoComparer();

        private class VisualInfoComparer : IComparer<ElementVisualInfo>
        {
            /// <summary>
            /// Orders infos for adding. Null comes first, then infos without adornments or without
            /// a ValueModel, then by focus rank, and by location when the focus is equal.
            /// </summary>
            public int Compare(ElementVisualInfo x, ElementVisualInfo y)
            {
                if (ReferenceEquals(x, y))
                    return 0;

                if (x == null)
                    return -1;

                if (y == null)
                    return 1;

                if (!x.HasAdornments)
                    return -1;

                if (!y.HasAdornments)
                    return 1;

                ValueModel xValueModel = x.AdornmentModels.OfType<ValueModel>().FirstOrDefault();
                if (xValueModel == null)
                    return -1;

                ValueModel yValueModel = y.AdornmentModels.OfType<ValueModel>().FirstOrDefault();
                if (yValueModel == null)
                    return 1;

                if (xValueModel.Focus == yValueModel.Focus)
                {
                    return AdornmentRectComparer.Instance.Compare(xValueModel.Location, yValueModel.Location);
                }

                // Focused infos sort last. For example, x NotFocused against y Focused returns -1,
                // so x is added first.
                if (xValueModel.Focus == ExpressionTreeNodeFocus.Focused)
                    return 1;

                if (yValueModel.Focus == ExpressionTreeNodeFocus.Focused)
                    return -1;

                // ChildFocused sorts after NotFocused but before Focused.
                if (xValueModel.Focus == ExpressionTreeNodeFocus.ChildFocused)
                    return 1;

                return -1;
            }
        }

        public VisualInfoUpdate(IAdornmentServices adornmentsService, ILineTransformationServices lineTransformationService, ITextClassificationEngine textClassificationService)
        {
            this.adornmentsService = adornmentsService;
            this.lineTransformationService = lineTransformationService;
            this.textClassificationService = textClassificationService;
        }

        public int ShownVisualInfoCount
        {
            get { return infoToAdd.Count; }
        }

        public int HiddenVisualInfoCount
        {
            get { return infoToRemove.Count; }
        }

        public IEnumerable<int> AffectedLines
        {
            get { return affectedLines; }
        }

        /// <summary>
        /// Cancels any pending hide and sets IsVisible at once, so later checks in the same pass
        /// see the change. It returns false when an equal info is already queued.
        /// </summary>
        public bool ShowVisualInfo(ElementVisualInfo info)
        {
            if (infoToRemove.Contains(info))
            {
                infoToRemove.Remove(info);
            }

            info.IsVisible = true;
            CollectTransformedLines(info);

            return infoToAdd.Add(info);
        }

        /// <summary>
        /// Mirror of ShowVisualInfo. The info's lines are recorded as affected in both directions,
        /// because removing a value can shrink a line as well.
        /// </summary>
        public bool HideVisualInfo(ElementVisualInfo info)
        {
            if (infoToAdd.Contains(info))
            {
                infoToAdd.Remove(info);
            }

            info.IsVisible = false;
            CollectTransformedLines(info);

            return infoToRemove.Add(info);
        }

        public void SetTargetLineTransformation(int line, LineTransformationInfo transformationInfo)
        {
            // Dictionary.Add throws ArgumentException if the line already has a target in this
            // batch.
            lineTransformations.Add(line, transformationInfo);
        }

        public void InvalidateLine(int line)
        {
            // Marks a line for re-transformation without changing any info's visibility.
            affectedLines.Add(line);
        }

        /// <summary>
        /// Merges by union and does not cancel across the two sets, so an info may end up in both.
        /// ApplyTo removes before it adds, so such an info ends up shown.
        /// </summary>
        public void Add(VisualInfoUpdate other)
        {
            if (other == null)
                return;

            foreach (ElementVisualInfo info in other.infoToAdd)
            {
                infoToAdd.Add(info);
            }

            foreach (ElementVisualInfo info in other.infoToRemove)
            {
                infoToRemove.Add(info);
            }

            foreach (int line in other.affectedLines)
            {
                affectedLines.Add(line);
            }

            foreach (KeyValuePair<int, LineTransformationInfo> pair in other.lineTransformations)
            {
                // Targets already set in this batch win over those from the other batch.
                if (!lineTransformations.ContainsKey(pair.Key))
                    lineTransformations.Add(pair.Key, pair.Value);
            }
        }

        public ILineTransformationAnimation ApplyTo(IDocumentAdornmentHost adornmentHost, IEnumerable<ITextView> textViews, int? currentLine, LineTransformOptions lineTransformOptions, IAnimationAware animationCause)
        {
            // EndUpdate in the finally block closes the host update even when adding or removing
            // throws.
            adornmentHost.BeginUpdate();

            try
            {
                // Remove existing ElementVisualInfo out of bound
                foreach (ElementVisualInfo info in infoToRemove)
                {
                    foreach (DocumentAdornment adornment in info.Adornments)
                    {
                        adornmentsService.RemoveDocumentAdornment(adornment);
                    }

                    // Adornments are removed from the service before the info's list is cleared.
                    // After that, only text classifications still reference the info.
                    info.ClearAdornments();

                    RemoveTextClassifications(info);
                }

                // Prepare animation (if any)
                ITextView focusedTextView = textViews.FirstOrDefault(v => v.IsFocused);
                // An animation is requested only with the UseAnimation flag, and only for the
                // focused view. currentLine falls back to 0.
                bool useAnimation = lineTransformOptions.HasFlag(LineTransformOptions.UseAnimation);

                ILineTransformationAnimation animation = useAnimation ? lineTransformationService.GetLineTransformationAnimation(focusedTextView, DebugVisualizerPlugIn.Tag, currentLine ?? 0) : null;
                // The waiting list exists only when there is an animation.
                // ProcessWaitingAdornments is registered only in that case, so it never receives
                // null.
                List<IAnimationAware> animationAwareItems = animation != null ? new List<IAnimationAware>() : null;

                if (animationAwareItems != null && animationCause != null)
                {
                    // The cause stays flagged as waiting until the animation step for its Line
                    // finishes.
                    animationCause.WaitingForLineTransformation = true;
                    animationAwareItems.Add(animationCause);
                }

                // Add new ElementVisualInfo in bound 
                foreach (ElementVisualInfo info in infoToAdd)
                {
                    if (info.HasAdornments)
                    {
                        foreach (ITextRelativeAdornmentModel model in info.AdornmentModels)
                        {
                            IBelowText belowTextModel = model as IBelowText;

                            if (belowTextModel != null)
                            {
                                int line = belowTextModel.Line;

                                LineTransformationInfo transformationInfo;
                                if (!lineTransformations.TryGetValue(line, out transformationInfo))
                                {
                                    transformationInfo = LineTransformationInfo.Empty;
                                }

                                // Certain model types are positioned below the line
                                if (belowTextModel.ShowOnTransformedLine || transformationInfo.HidesCodeBelow)
                                {
                                    // The model waits only while the line is still growing: the
                                    // focused view's current space is less than the target. For
                                    // example, 0 against 20 waits. With no focused view, the
                                    // lifted < is false.
                                    if (animationAwareItems != null && focusedTextView?.GetLineTransformationBottomSpace(line) < transformationInfo.EffectiveTransformationBottomSpace)
                                    {
                                        belowTextModel.WaitingForLineTransformation = true;
                                        animationAwareItems.Add(belowTextModel);
                                    }

                                    info.Add(adornmentHost.AddTextSpanAdornment(model, model.Layer, model.Line, model.StartCharacter, model.Line, model.EndCharacter, TextSpanTrackingMode.Exact));
                                }
                            }
                            else
                            {
                                info.Add(adornmentHost.AddTextSpanAdornment(model, model.Layer, model.Line, model.StartCharacter, model.Line, model.EndCharacter, TextSpanTrackingMode.Exact));
                            }
                        }
                    }

                    // Classifications are added for every queued info, with or without adornments.
                    AddTextClassifications(info);
                }

                // Transform lines to accommodate new ElementVisualInfo
                foreach (int line in AffectedLines)
                {
                    // Copied into a local that the animation callback captures.
                    int lineToProcess = line;

                    LineTransformationInfo transformationInfo;
                    if (!lineTransformations.TryGetValue(lineToProcess, out transformationInfo))
                    {
                        transformationInfo = LineTransformationInfo.Empty;
                    }

                    if (animation != null)
                    {
                        // With an animation, bottom space grows per line, and the callback
                        // releases the items waiting on that line. Without one, the space is set
                        // directly on every view.
                        animation.AddBottomSpaceAnimation(lineToProcess, transformationInfo.EffectiveTransformationBottomSpace, () => ProcessWaitingAdornments(lineToProcess, animationAwareItems));
                    }
                    else
                    {
                        foreach (ITextView textView in textViews)
                        {
                            textView.SetLineTransformation(lineToProcess, DebugVisualizerPlugIn.Tag, 0, transformationInfo.EffectiveTransformationBottomSpace, 1);
                        }
                    }
                }

                // Without ApplyImmediately, nothing is started or laid out here. A returned
                // animation is left to the caller to start.
                if (lineTransformOptions.HasFlag(LineTransformOptions.ApplyImmediately))
                {
                    if (animation != null)
                    {
                        animation.Start();
                    }
                    else
                    {
                        foreach (ITextView textView in textViews)
                        {
                            textView.DoLayout(currentLine);
                        }
                    }
                }

                return animation;
            }
            finally
            {
                adornmentHost.EndUpdate();
            }
        }

        /// <summary>
        /// Clears the waiting flag only on items whose Line matches the finished line.
        /// </summary>
        private void ProcessWaitingAdornments(int line, List<IAnimationAware> adornments)
        {
            foreach (IAnimationAware adornment in adornments)
            {
                if (adornment.Line == line)
                {
                    adornment.WaitingForLineTransformation = false;
                }
            }
        }

        public void CollectTransformedLines(ElementVisualInfo elementVisual)
        {
            if (elementVisual.HasAdornments)
            {
                foreach (ITextRelativeAdornmentModel model in elementVisual.AdornmentModels)
                {
                    IBelowText belowTextModel = model as IBelowText;
                    if (belowTextModel != null)
                    {
                        affectedLines.Add(belowTextModel.Line);
                    }

                    // Certain model types are positioned above the line
                    affectedLines.Add(model.Line - 1);
                }
            }
        }

        void AddTextClassifications(ElementVisualInfo visualInfo)
        {
            // Returns when there are no classifications. RemoveTextClassifications below mirrors
            // this with Remove on the same id and span pairs.
            if (visualInfo == null || !visualInfo.HasTextClassifications)
                return;
            foreach (TextClassification tc in visualInfo.TextClassifications)
                textClassificationService.Add(tc.Id, tc.Span);
        }

        void RemoveTextClassifications(ElementVisualInfo visualInfo)
        {
            if (visualInfo == null || !visualInfo.HasTextClassifications)
                return;
            foreach (TextClassification tc in visualInfo.TextClassifications)
                textClassificationService.Remove(tc.Id, tc.Span);
        }
    }
}
