/*
 * Sizes the completion popup from the screen size and from measured text. ScreenHelperBase gets
 * the screen area of a WPF visual, or the primary screen when the visual has no presentation
 * source, scaled by the device factors. It measures item height and item width with an off-screen
 * FormattableTextBlock. ScreenHelper caps list width at half the screen and, for long lists,
 * samples about 100 items instead of scanning all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Intellisense.UI;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.CodeRush.VSIntelliRush {
    internal class ScreenHelper : ScreenHelperBase{
        /// <summary>
        /// For example, a screen 3840 device pixels wide gives 1920.
        /// </summary>
        public virtual double GetRecommendedWidthFromScreen(Visual visualElement) {
            Rect res = GetScreenRect(visualElement);
            return res.Width * 0.5;
        }

        /// <summary>
        /// The width is the wider of the builder entries and the completions, capped at half the
        /// screen width. Null text properties give 0.
        /// </summary>
        public virtual double GetMaxWidth(Visual visualElement, ICompletionSession session, TextRunProperties completionTextRunProperties) {
            if(completionTextRunProperties == null)
                return 0;
            double itemsWidhth = Math.Max(GuessMaxWidth(session.SelectedCompletionSet.CompletionBuilders, completionTextRunProperties),
                                GuessMaxWidth(session.SelectedCompletionSet.Completions, completionTextRunProperties));
            if (session == null)
                return itemsWidhth;
            return Math.Min(itemsWidhth, GetRecommendedWidthFromScreen(visualElement));
        }

        public virtual double GetMaxWidth(Visual visualElement, IList<string> completions, TextRunProperties completionTextRunProperties) {
            if(completionTextRunProperties == null)
                return 0;
            return Math.Min(GuessMaxWidth(completions, completionTextRunProperties), GetRecommendedWidthFromScreen(visualElement));
        }

        /// <summary>
        /// Maps each completion to its display text and reuses the string overload.
        /// </summary>
        public virtual double GuessMaxWidth(IList<ICompletion> completions, TextRunProperties textProps) {
            return GuessMaxWidth(completions.Select(x => x.DisplayText).ToList(), textProps);
        }

        /// <summary>
        /// Unlike the base version, null or empty entries count as length 0 instead of being
        /// dereferenced.
        /// </summary>
        public override double GuessMaxWidth(IList<string> items, TextRunProperties textProps) {
            int itemsCount = items.Count;
            if(itemsCount <= 0)
                return 0;

            int index = 0;
            string largestString = items[index];
            int maxStringLength = string.IsNullOrEmpty(largestString) ? 0 : largestString.Length;
            // Slot 0 keeps the first item. Slot 1 keeps the longest sampled item only if it is
            // longer than the first. Both are measured, since character count need not match
            // rendered width.
            string[] candidateStrings = new string[] { largestString, null };

            // From 100 items on, the stride is Count / 100. For example, 250 items give step 2,
            // checking indexes 2, 4, 6 and so on, so the longest item may not be sampled.
            int step = 1;
            if(itemsCount >= 100)
                step = itemsCount / 100;
            for(int i = step; i < itemsCount; i += step) {
                largestString = items[i];
                int length = string.IsNullOrEmpty(largestString) ? 0 : largestString.Length;
                if(length > maxStringLength) {
                    candidateStrings[1] = largestString;
                    maxStringLength = length;
                }
            }

            Size infSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
            FormattableTextBlock testTextBlock = new FormattableTextBlock() { TextRunProperties = textProps};

            double afterWed = 0, beforeWed = 0;
            if (!string.IsNullOrEmpty(candidateStrings[0])) {
                testTextBlock.Text = candidateStrings[0];
                testTextBlock.Measure(infSize);
                afterWed = testTextBlock.DesiredSize.Width;
            }
            if (!string.IsNullOrEmpty(candidateStrings[1])) {
                testTextBlock.Text = candidateStrings[1];
                testTextBlock.Measure(infSize);
                beforeWed = testTextBlock.DesiredSize.Width;
            }

            // For example, a widest measurement of 120 in a list of 12 items returns 195.
            double padding = items.Count <= 9 ? 50 : 75;
            return Math.Max(afterWed, beforeWed) + padding;
        }
    }
    internal class ScreenHelperBase {
        public virtual Rect GetScreenRect(Visual visualElement) {
            // PointToScreen needs the visual to be connected to a presentation source, so that is
            // checked before calling it.
            if(visualElement != null && PresentationSource.FromVisual(visualElement) != null) {
                Rect res = WpfHelper.GetScreenRect(visualElement.PointToScreen(new Point(0, 0)));
                // Only the screen's size is kept; the origin is set to 0,0 and the size is scaled
                // by the device factors.
                return new Rect(0, 0, res.Width * WpfHelper.DeviceScaleX, res.Height * WpfHelper.DeviceScaleY);
            }
            return new Rect(0, 0, SystemParameters.PrimaryScreenWidth * WpfHelper.DeviceScaleX, SystemParameters.PrimaryScreenHeight * WpfHelper.DeviceScaleY);
        }

        /// <summary>
        /// Forty percent of the screen height, for example 864 for a screen 2160 high.
        /// </summary>
        public virtual double GetOptimalHeightFromScreen(Visual visualElement) {
            Rect res = GetScreenRect(visualElement);
            return res.Height * 0.4;
        }

        /// <summary>
        /// Measures the two-character sample for line height, adds 5 and never returns less than
        /// 16. For example, a measured 9 gives 14, so 16 is returned.
        /// </summary>
        public virtual double GetItemHeight(TextRunProperties textProps) {
            Size infSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
            FormattableTextBlock testTextBlock = new FormattableTextBlock() { TextRunProperties = textProps, Text = "AA" };
            testTextBlock.Measure(infSize);

            double height = testTextBlock.DesiredSize.Height + 5;
            if(height < 16)
                height = 16;
            return height;
        }

        /// <summary>
        /// Measures the entry with the most characters, the first one on ties, and adds 50. Every
        /// entry must be non-null, because each Length is read.
        /// </summary>
        public virtual double GuessMaxWidth(IList<string> items, TextRunProperties textProps) {
            if(items == null)
                return 0;
            int itemsCount = items.Count;
            if(itemsCount <= 0)
                return 0;

            int largestIndex = 0;
            int maxStringLength = items[largestIndex].Length;
            for(int i = 0; i < itemsCount; i++) {
                int length = items[i].Length;
                if(length > maxStringLength) {
                    maxStringLength = length;
                    largestIndex = i;
                }
            }

            Size infSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
            FormattableTextBlock testTextBlock = new FormattableTextBlock() { TextRunProperties = textProps, Text = items[largestIndex] };
            testTextBlock.Measure(infSize);
            return testTextBlock.DesiredSize.Width + 50;
        }
    }
}
