/*
 * Draws an evaluated value's text and, when it is too wide and looks like a file path, shortens it
 * so the end of the path stays visible after an ellipsis. OnRender compares the width of the full
 * FormattableDisplayText with the MaxTextWidth carried by DisplayText. Rooted paths go through
 * TruncateAbsolutePath, which tries to keep the root in front of the file name, and other paths
 * through TruncateRelativePath, which greedily searches for the longest tail that fits. Both text
 * properties affect render, so setting either redraws the control.
 */
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Foundation.UI.Text;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;
using DevExpress.CodeRush.Platform.Diagnostics;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer.UI
{
    public partial class EvaluatedValueText : UserControl
    {
        /// <summary>
        /// AffectsRender makes a new value invalidate the visual, so OnRender runs again with it.
        /// </summary>
        public static readonly DependencyProperty FormattableDisplayTextProperty = DependencyProperty.Register("FormattableDisplayText", typeof(FormattableString), typeof(EvaluatedValueText), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register("DisplayText", typeof(FormattedText), typeof(EvaluatedValueText), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public EvaluatedValueText()
        {
            InitializeComponent();
        }
        public FormattableString FormattableDisplayText
        {
            get { return (FormattableString)GetValue(FormattableDisplayTextProperty); }
            set { SetValue(FormattableDisplayTextProperty, value); }
        }
        public FormattedText DisplayText
        {
            get { return (FormattedText)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }
        public static readonly DependencyProperty MaxTextWidthProperty = DependencyProperty.Register("MaxTextWidth", typeof(double), typeof(EvaluatedValueText), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double MaxTextWidth
        {
            get { return (double)GetValue(MaxTextWidthProperty); }
            set { SetValue(MaxTextWidthProperty, value); }
        }
        private FormattedText TruncateRelativePath(double availableSpace, double neededSpace)
        {
            // A Relative path shows the file name, preceeded by an ellipsis if space is limited
            // Be "Greedy" with the success marker:
            // 1 and 2 are each > availableSpace, 3 is where we want to end up:
            // ______|1|_2__|3_| < availableSpace >|4|

            double scale = availableSpace / neededSpace;
            // scale is the fraction of the full width that fits and gives the first guess of
            // characters to keep: 40 characters with half the width available start at index 20.
            int length = FormattableDisplayText.Text.Length;
            int index = (int)Math.Floor(length * scale);

            // When the guess keeps all but at most one character, the untruncated DisplayText is
            // returned; 40 characters at scale 0.99 give index 39, which is not below 39.
            if (index < length - 1)
            {
                // success is the current candidate and failure the next one, requested with start
                // one earlier and count one larger; the loop keeps them exactly one character
                // apart.
                FormattedText success = FormattableDisplayText.ToFormattedText(length - index, index, "…");
                FormattedText failure = FormattableDisplayText.ToFormattedText(length - index - 1, index + 1, "…");
                // Each pass steps the pair up while the larger candidate fits and down while the
                // smaller one is too wide, returning when success fits and failure doesn't. From
                // index 20 with 22 characters fitting, it goes 20, 21, 22 and returns the
                // 22-character candidate.
                do
                {
                    if (failure.Width <= availableSpace)
                    {
                        index++;
                        success = failure;
                        failure = FormattableDisplayText.ToFormattedText(length - index - 1, index + 1, "…");
                    }
                    else if (success.Width > availableSpace)
                    {
                        index--;
                        failure = success;
                        success = FormattableDisplayText.ToFormattedText(length - index, index, "…");
                    }
                    else
                        return success;

                } while (index >= 0 && index < length);

                // Reached when index leaves the 0 to length range; the last success candidate is
                // returned.
                return success;
            }
            else
                return DisplayText;
        }

        private FormattedText[] TruncateAbsolutePath(string path, double availableSpace, double neededSpace)
        {
            FormattedText fullDisplayText = DisplayText;

            // fileName is built from the tail of the display text, covering the file name's length
            // plus one more character, with the ellipsis marker.
            int fileNameLength = Path.GetFileName(path).Length;
            FormattedText fileName = FormattableDisplayText.ToFormattedText(fullDisplayText.Text.Length - fileNameLength - 1, fileNameLength + 1, "…");
            if (fileName.Width > availableSpace)
                //If file name doesn't fit on line, give up and show relative path
                return new[] { TruncateRelativePath(availableSpace, neededSpace) };

            int prefixSegmentLength = Path.GetPathRoot(path).Length + (FormattableDisplayText.Text[0] == '"' ? 1 : 0);
            FormattedText prefixSegment = FormattableDisplayText.ToFormattedText(0, prefixSegmentLength);
            if (prefixSegment.Width + fileName.Width > availableSpace)
            {
                // The prefix loses one character per pass until it fits beside the file name or
                // nothing is left.
                while (prefixSegment.Width + fileName.Width > availableSpace && prefixSegmentLength > 0)
                {
                    prefixSegmentLength--;
                    prefixSegment = FormattableDisplayText.ToFormattedText(0, prefixSegmentLength);
                }
                if (prefixSegmentLength == 0)
                    //If the root and file name don't fit on line, give up and show relative path
                    return new[] { TruncateRelativePath(availableSpace, neededSpace) };
                //Only part of the root fits beside the file name
                return new[] { prefixSegment, fileName };
            }
            //The root fits, the rest is truncated in the remaining space
            availableSpace -= prefixSegment.Width;
            // The relative truncation gets only the space left after the prefix but the full
            // needed width, so its starting scale is smaller; its result is drawn right after the
            // prefix.
            return new[] { prefixSegment, TruncateRelativePath(availableSpace, neededSpace) };
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                // The untruncated width comes from FormattableDisplayText; a null or zero-width
                // text returns before anything is drawn.
                var needed = FormattableDisplayText?.ToFormattedText();
                double neededSpace = needed?.Width ?? 0;
                if (neededSpace == 0)
                    return;

                var actual = DisplayText;
                if (actual != null)
                {
                    // available is true when the full text is wider than the limit carried by
                    // DisplayText, that is, when truncation is needed.
                    double availableSpace = actual.MaxTextWidth;
                    bool available = availableSpace < neededSpace;

                    // Texts longer than two characters lose their first and last character before
                    // the path checks, so a quoted "C:\a.txt" is tested as C:\a.txt.
                    string value = actual.Text.Length > 2 ? actual.Text.Substring(1, actual.Text.Length - 2) : actual.Text;
                    // Text that fits, has no directory part or fails GetFullPath is drawn
                    // unchanged at the origin.
                    if (!available || !HasDirectory(value) || !IsValidPath(value))
                    {
                        // draw the text
                        drawingContext.DrawText(actual, new Point(0, 0));
                        return;
                    }
                    if (IsAbsolutePath(value))
                    {
                        FormattedText[] paths = TruncateAbsolutePath(value, availableSpace, neededSpace);
                        // Segments are laid out left to right on one line, each starting where the
                        // previous one's width ends.
                        double x = 0;
                        for (int i = 0; i < paths.Length; i++)
                        {
                            drawingContext.DrawText(paths[i], new Point(x, 0));
                            x += paths[i].Width;
                        }
                    }
                    else
                    {
                        FormattedText formattedText = TruncateRelativePath(availableSpace, neededSpace);
                        drawingContext.DrawText(formattedText, new Point(0, 0));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        private bool HasDirectory(string path)
        {
            try
            {
                // GetDirectoryName gives null for a root and an empty string for a bare file name;
                // an exception from invalid characters also counts as no directory.
                return !String.IsNullOrEmpty(System.IO.Path.GetDirectoryName(path));
            }
            catch (Exception)
            {
                return false;
            }
        }
        private bool IsValidPath(string path)
        {
            try
            {
                // Only used as a check: a malformed path makes GetFullPath throw, which reports
                // false, and the resolved path is discarded.
                return !String.IsNullOrEmpty(System.IO.Path.GetFullPath(path));
            }
            catch (Exception)
            {
                return false;
            }
        }
        private bool IsAbsolutePath(string path)
        {
            try
            {
                // A drive or leading separator makes the path rooted, which sends it to the
                // absolute truncation.
                return System.IO.Path.IsPathRooted(path);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
