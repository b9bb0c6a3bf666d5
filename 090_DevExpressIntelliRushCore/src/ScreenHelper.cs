using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core {
    /// <summary>
    /// Sizes the completion popup: the screen it shows on, in device units, the height of one item
    /// in the editor's font, and the width the items need, capped at half the screen's width.
    /// </summary>
    public class ScreenHelper {
        /// <summary>
        /// The screen under the element when it is shown, otherwise the primary screen, scaled to
        /// device units.
        /// </summary>
        public virtual Rect GetScreenRect(Visual visualElement) {
            PresentationSource source = visualElement == null ? null : PresentationSource.FromVisual(visualElement);
            Matrix toDevice = source != null && source.CompositionTarget != null ? source.CompositionTarget.TransformToDevice : Matrix.Identity;
            Size size = source != null ? new Size(SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight) : new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
            return new Rect(0, 0, size.Width * toDevice.M11, size.Height * toDevice.M22);
        }

        public virtual double GetOptimalHeightFromScreen(Visual visualElement) {
            return GetScreenRect(visualElement).Height * 0.4;
        }

        public virtual double GetRecomendedWidthFromScreen(Visual visualElement) {
            return GetScreenRect(visualElement).Width * 0.5;
        }

        /// <summary>The height of a line of text in the given font, plus a margin; never below 16.</summary>
        public virtual double GetItemHeight(TextRunProperties textProps) {
            FormattableTextBlock textBlock = new FormattableTextBlock() { TextRunProperties = textProps, Text = "AA" };
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return Math.Max(textBlock.DesiredSize.Height + 5, 16);
        }

        /// <summary>The width the session's completions (and builders) need, capped at half the screen.</summary>
        public virtual double GetMaxWidth(Visual visualElement, ICompletionSession session, TextRunProperties textProps) {
            if (textProps == null || session == null || session.SelectedCompletionSet == null)
                return 0;
            CompletionSet set = session.SelectedCompletionSet;
            double width = Math.Max(GuessMaxWidth(set.CompletionBuilders.Select(c => c.DisplayText).ToList(), textProps),
                GuessMaxWidth(set.Completions.Select(c => c.DisplayText).ToList(), textProps));
            return Math.Min(width, GetRecomendedWidthFromScreen(visualElement));
        }

        public virtual double GetMaxWidth(Visual visualElement, IList<string> completions, TextRunProperties textProps) {
            if (textProps == null)
                return 0;
            return Math.Min(GuessMaxWidth(completions, textProps), GetRecomendedWidthFromScreen(visualElement));
        }

        /// <summary>
        /// The width of the longest item in the given font plus a margin for the icon and the
        /// scroll bar; lists of 100 items or more are sampled.
        /// </summary>
        public virtual double GuessMaxWidth(IList<string> items, TextRunProperties textProps) {
            if (items == null || items.Count == 0)
                return 0;
            string longest = items[0] ?? string.Empty;
            int step = items.Count >= 100 ? items.Count / 100 : 1;
            for (int i = step; i < items.Count; i += step)
                if (items[i] != null && items[i].Length > longest.Length)
                    longest = items[i];
            FormattableTextBlock textBlock = new FormattableTextBlock() { TextRunProperties = textProps, Text = longest };
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return textBlock.DesiredSize.Width + (items.Count <= 9 ? 50 : 75);
        }
    }
}
