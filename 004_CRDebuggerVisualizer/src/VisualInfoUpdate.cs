/*
 * Collects a batch of visual infos to show or hide, along with the line transformations they need,
 * then applies the whole batch to an adornment host and its text views. Callers queue changes
 * through ShowVisualInfo, HideVisualInfo, SetTargetLineTransformation and InvalidateLine, which
 * also gather affected lines, and finish with ApplyTo. ApplyTo first removes hidden infos and then
 * adds shown ones in comparer order. It then transforms each affected line, either at once or
 * through an animation whose callbacks add the adornments that had to wait for their line to grow.
 */
using DebugMode = DevExpress.CodeRush.Diagnostics.DebugMode;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CR_DebuggerVisualizer
{
    class VisualInfoUpdate
    {
        private readonly bool _FadeOutOtherCodePaths;
        /// <summary>
        /// Sorted by VisualInfoComparer, so infos without outlining adornments come first and
        /// focused value adornments come last; duplicates are detected by that comparer, not by
        /// Equals.
        /// </summary>
        private readonly SortedSet<ElementVisualInfo> _InfoToAdd = new SortedSet<ElementVisualInfo>(_Comparer);
        /// <summary>
        /// Uses default equality, unlike the sorted set of infos to add.
        /// </summary>
        private readonly HashSet<ElementVisualInfo> _InfoToRemove = new HashSet<ElementVisualInfo>();
        /// <summary>
        /// Lines whose transformation ApplyTo rewrites, gathered from queued infos and from
        /// InvalidateLine.
        /// </summary>
        private readonly HashSet<int> _AffectedLines = new HashSet<int>();
        /// <summary>
        /// Target transformation per line; any line missing here gets LineTransformationInfo.Empty
        /// in ApplyTo.
        /// </summary>
        private readonly Dictionary<int, LineTransformationInfo> _LineTransformations = new Dictionary<int, LineTransformationInfo>();

        public VisualInfoUpdate(bool fadeOutOtherCodePaths)
        {
            _FadeOutOtherCodePaths = fadeOutOtherCodePaths;
        }

        public int ShownVisualInfoCount
        {
            get { return _InfoToAdd.Count; }
        }

        public int HiddenVisualInfoCount
        {
            get { return _InfoToRemove.Count; }
        }

        public IEnumerable<int> AffectedLines
        {
            get { return _AffectedLines; }
        }

        /// <summary>
        /// Cancels a pending hide of the same info. Returns false when the comparer finds the info
        /// already queued, but its lines are still collected either way.
        /// </summary>
        public bool ShowVisualInfo(ElementVisualInfo info)
        {
            if (_InfoToRemove.Contains(info))
            {
                _InfoToRemove.Remove(info);
            }

            info.IsVisible = true;

            CollectTransformedLines(info);

            return _InfoToAdd.Add(info);
        }

        /// <summary>
        /// Mirrors ShowVisualInfo: it cancels a pending show, and returns false if the info was
        /// already queued for removal.
        /// </summary>
        public bool HideVisualInfo(ElementVisualInfo info)
        {
            if (_InfoToAdd.Contains(info))
            {
                _InfoToAdd.Remove(info);
            }

            info.IsVisible = false;

            CollectTransformedLines(info);

            return _InfoToRemove.Add(info);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the line already has a target, so each line
        /// can be set only once per update.
        /// </summary>
        public void SetTargetLineTransformation(int line, LineTransformationInfo transformationInfo)
        {
            _LineTransformations.Add(line, transformationInfo);
        }

        public void InvalidateLine(int line)
        {
            _AffectedLines.Add(line);
        }

        /// <summary>
        /// Needs at least one text view: First throws on an empty sequence, and that first view
        /// alone decides whether a line already has enough bottom space.
        /// </summary>
        public void ApplyTo(DocumentAdornmentsHost host, IEnumerable<TextView> textViews, int currentLine, VerticalAnimation animation, LineTransformOptions lineTransformOptions)
        {
            var view = textViews.First();

            var adornmentsWaitingForLineTransformation = new List<TextDocumentAdornment>();
            var outliningAdornmentsWaitingForLineTransformation = new List<TextDocumentAdornment>();

            // Removal runs before any additions, so an info's old adornments and classifications
            // are gone before new ones land on the same lines.
            foreach (var info in _InfoToRemove)
            {
                host.RemoveAdornments(info);

                info.ClearAdornments();

                RemoveTextClassifications(info, textViews);

                if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
                {
                    DebugMode.Log.SendMsg("Deleted visual info for {0}", info.Location.Range);
                }
            }

            foreach (var info in _InfoToAdd)
            {
                if (info.HasBackgroundAdornments)
                {
                    foreach (var adornment in info.BackgroundAdornments)
                    {
                        host.AddBackgroundAdornment(adornment);
                    }
                }

                if (info.HasAdornments)
                {
                    foreach (var adornment in info.Adornments)
                    {
                        // An adornment that needs line room is added now only if the line's
                        // current bottom space already reaches the target; otherwise it waits for
                        // the transformation. One that neither shows on a transformed line nor
                        // sits on a line whose target hides code below is not added in this pass.
                        var lineTransformation = adornment as IRequireLineTransformation;
                        if (lineTransformation != null)
                        {
                            if (adornment.Start == null)
                            {
                                DebugMode.Log.SendError("null start for adornment {0}. Probably removed adornment was reused.", adornment);
                            }

                            int line = lineTransformation.Location.Line;

                            LineTransformationInfo transformation;

                            if (!_LineTransformations.TryGetValue(line, out transformation))
                            {
                                transformation = LineTransformationInfo.Empty;
                            }

                            if (lineTransformation.ShowOnTransformedLine || transformation.HidesCodeBelow)
                            {
                                var textView = view.GetLineTransformation(lineTransformation.Location.Line);

                                if (textView.BottomSpace >= transformation.EffectiveTransformation.BottomSpace)
                                {
                                    host.AddAdornment(adornment);
                                }
                                else
                                {
                                    adornmentsWaitingForLineTransformation.Add(adornment);
                                }
                            }

                        }
                        else
                        {
                            host.AddAdornment(adornment);
                        }
                    }
                }

                if (info.HasOutliningAdornments)
                {
                    foreach (var adornment in info.OutliningAdornments)
                    {
                        // The same waiting rule as for ordinary adornments, but adding through the
                        // outlining layer.
                        var lineTransformation = adornment as IRequireLineTransformation;
                        if (lineTransformation != null)
                        {
                            if (adornment.Start == null)
                            {
                                DebugMode.Log.SendError("null start for adornment {0}. Probably removed adornment was reused.", adornment);
                            }

                            int line = lineTransformation.Location.Line;

                            LineTransformationInfo transformation;

                            if (!_LineTransformations.TryGetValue(line, out transformation))
                            {
                                transformation = LineTransformationInfo.Empty;
                            }

                            if (lineTransformation.ShowOnTransformedLine || transformation.HidesCodeBelow)
                            {
                                var textView = view.GetLineTransformation(line);

                                if (textView.BottomSpace >= transformation.EffectiveTransformation.BottomSpace)
                                {
                                    host.AddOutliningAdornment(adornment);
                                }
                                else
                                {
                                    outliningAdornmentsWaitingForLineTransformation.Add(adornment);
                                }
                            }


                        }
                        else
                        {
                            host.AddOutliningAdornment(adornment);
                        }
                    }
                }

                if (info.HasForegroundAdornments)
                {
                    foreach (var adornment in info.ForegroundAdornments)
                    {
                        host.AddForegroundAdornment(adornment);
                    }
                }

                AddTextClassifications(info, textViews);
            }

            // Animation is used only when an animation object is given and the options ask for it.
            bool useAnimation = animation != null && lineTransformOptions.HasFlag(LineTransformOptions.UseAnimation);

            foreach (var line in AffectedLines)
            {
                var lineToProcess = line; //Don't want to access foreach loop variable directly because of the closure, which will execute after this foreach loop.

                LineTransformationInfo transformation;

                if (!_LineTransformations.TryGetValue(lineToProcess, out transformation))
                {
                    transformation = LineTransformationInfo.Empty;
                }

                if (useAnimation)
                {
                    animation.FixedLine = currentLine;
                }

                foreach (var textView in textViews)
                {
                    // Only the active view animates, and its callback adds that line's waiting
                    // adornments once the line has grown; every other view gets the transformation
                    // set directly.
                    if (useAnimation && CodeRush.TextViews.Active == textView)
                    {
                        animation.AddLineAnimation(textView, lineToProcess, transformation.EffectiveTransformation, () => ProcessWaitingAdornments(host, lineToProcess, adornmentsWaitingForLineTransformation, outliningAdornmentsWaitingForLineTransformation));
                    }
                    else
                    {
                        textView.SetLineTransformation(lineToProcess, transformation.EffectiveTransformation, false);
                    }
                }
            }

            // Without animation no callbacks run, so every waiting adornment is added here after
            // all lines have their targets set.
            if (!useAnimation)
            {
                foreach (var adornment in adornmentsWaitingForLineTransformation)
                {
                    host.AddAdornment(adornment);
                }

                foreach (var adornment in outliningAdornmentsWaitingForLineTransformation)
                {
                    host.AddOutliningAdornment(adornment);
                }
            }

            // Without ApplyImmediately the transformations are only recorded on the views, and the
            // animation is not started.
            if (lineTransformOptions.HasFlag(LineTransformOptions.ApplyImmediately))
            {
                if (useAnimation)
                {
                    animation.Start();
                }
                else
                {
                    foreach (var textView in textViews)
                    {
                        textView.ApplyLineTransformationsIfPossible(currentLine);
                    }
                }
            }
        }

        /// <summary>
        /// Adds only the waiting adornments whose start row equals the line just animated;
        /// adornments whose start is null are skipped.
        /// </summary>
        private void ProcessWaitingAdornments(DocumentAdornmentsHost host, int line, List<TextDocumentAdornment> adornments, List<TextDocumentAdornment> outliningAdornments)
        {
            foreach (var adornment in adornments)
            {
                if (adornment.Start != null && adornment.Start.Row == line)
                {
                    host.AddAdornment(adornment);
                }
            }

            foreach (var adornment in outliningAdornments)
            {
                if (adornment.Start != null && adornment.Start.Row == line)
                {
                    host.AddOutliningAdornment(adornment);
                }
            }
        }

        private void CollectTransformedLines(ElementVisualInfo elementVisual)
        {
            if (elementVisual.HasAdornments)
            {
                foreach (var adornment in elementVisual.Adornments)
                {
                    var lineTransformation = adornment as IRequireLineTransformation;
                    if (lineTransformation != null)
                    {
                        _AffectedLines.Add(lineTransformation.Location.Line);
                    }

                    _AffectedLines.Add(adornment.End.ToSourcePoint().Line - 1);
                }
            }
        }

        /// <summary>
        /// Dead-code classifications are applied only when fading out other code paths is on; every
        /// other classification goes to each view.
        /// </summary>
        private void AddTextClassifications(ElementVisualInfo visualInfo, IEnumerable<TextView> textViews)
        {
            if ((visualInfo == null) || (!visualInfo.HasTextClassifications) || (textViews == null))
            {
                return;
            }

            foreach (var classification in visualInfo.TextClassifications)
            {
                if (_FadeOutOtherCodePaths || (classification.Id != "DebugVisualizer.DeadCode"))
                {
                    foreach (var textView in textViews)
                    {
                        CodeRush.TextClassification.SetTextClassification(textView, classification.Id, classification.Range, classification.Properties);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every classification regardless of the fade setting, so both kinds added earlier
        /// are cleared.
        /// </summary>
        private static void RemoveTextClassifications(ElementVisualInfo visualInfo, IEnumerable<TextView> textViews)
        {
            if ((visualInfo == null) || (!visualInfo.HasTextClassifications) || (textViews == null))
            {
                return;
            }

            foreach (var classification in visualInfo.TextClassifications)
            {
                foreach (var textView in textViews)
                {
                    CodeRush.TextClassification.RemoveTextClassification(textView, classification.Id, classification.Range);
                }
            }
        }

        private static VisualInfoComparer _Comparer = new VisualInfoComparer();
        /// <summary>
        /// Orders infos for the add set: nulls first, then infos without outlining adornments, then
        /// those with outlining but no ExpressionValueAdornment, then those with one. Among value
        /// adornments, equal focus falls back to range order; otherwise Focused sorts after
        /// ChildFocused, which sorts after any other focus.
        /// </summary>
        private class VisualInfoComparer : IComparer<ElementVisualInfo>
        {
            private VisualizationRangeComparer rangeComparer = new VisualizationRangeComparer();

            public int Compare(ElementVisualInfo x, ElementVisualInfo y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                // Infos that both lack outlining adornments are ordered by identity, so the same
                // info compares equal to itself.
                if (!x.HasOutliningAdornments)
                {
                    return y.HasOutliningAdornments ? -1 : CompareIdentity(x, y);
                }

                if (!y.HasOutliningAdornments)
                {
                    return 1;
                }

                // Only the first ExpressionValueAdornment of each info takes part in the
                // comparison.
                var valueAdornment1 = x.OutliningAdornments.OfType<ExpressionValueAdornment>().FirstOrDefault();
                if (valueAdornment1 == null)
                {
                    return y.OutliningAdornments.OfType<ExpressionValueAdornment>().Any() ? -1 : CompareIdentity(x, y);
                }

                var valueAdornment2 = y.OutliningAdornments.OfType<ExpressionValueAdornment>().FirstOrDefault();
                if (valueAdornment2 == null)
                {
                    return 1;
                }

                if (valueAdornment1.Focus == valueAdornment2.Focus)
                {
                    return rangeComparer.Compare(valueAdornment1.Location, valueAdornment2.Location);
                }
                if (valueAdornment1.Focus == ExpressionTreeNodeFocus.Focused)
                {
                    return 1;
                }
                if (valueAdornment2.Focus == ExpressionTreeNodeFocus.Focused)
                {
                    return -1;
                }
                if (valueAdornment1.Focus == ExpressionTreeNodeFocus.ChildFocused)
                {
                    return 1;
                }
                return -1;
            }

            /// <summary>
            /// Distinct infos are ordered by runtime identity hash. When two hashes collide the
            /// result is -1, so neither counts as a duplicate of the other.
            /// </summary>
            private static int CompareIdentity(ElementVisualInfo x, ElementVisualInfo y)
            {
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }

                int result = RuntimeHelpers.GetHashCode(x).CompareTo(RuntimeHelpers.GetHashCode(y));
                return result != 0 ? result : -1;
            }
        }
    }
}
