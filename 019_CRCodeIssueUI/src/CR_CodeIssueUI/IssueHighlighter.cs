/*
 * Highlights the full lines of one code issue in the active text view with a block highlighter
 * animation that pauses itself once 40% of its progress is reached. Start skips the issue already
 * highlighted, stops any earlier highlight, and records the new issue only when a view is active
 * and the range is not empty. Stop ends the animation and forgets the issue.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_CodeIssueUI
{
    public class IssueHighlighter
    {
        static IssueHighlighter _Instance;
        CodeIssue _ActiveIssue;
        BlockHighlighter _BlockHighlighter;
        /// <summary>
        /// Makes the pause happen once per run; the Starting handler clears it.
        /// </summary>
        bool _HighlightingWasPaused;
        IssueHighlighter() { }

        /// <summary>
        /// Compares by reference, so the same issue object doesn't restart the animation; a null
        /// issue only stops the current one.
        /// </summary>
        public void Start(CodeIssue issue)
        {
            if (_ActiveIssue == issue)
                return;
            Stop();
            if (issue == null)
                return;
            TextView textView = CodeRush.TextViews.Active;
            SourceRange sourceRange = issue.Range;
            if (textView == null || sourceRange.IsEmpty)
                return;
            _ActiveIssue = issue;
            BlockHighlighter.Start(textView, sourceRange.Start.Line, sourceRange.End.Line);
        }
        public void Stop()
        {
            if (_BlockHighlighter != null && _BlockHighlighter.IsActive)
                _BlockHighlighter.Stop();
            _ActiveIssue = null;
        }
        void _BlockHighlighter_Starting(AnimationFrame animationFrame)
        {
            _HighlightingWasPaused = false;
        }
        void _BlockHighlighter_Progress(AnimationFrame animationFrame, float accomplishedPercent)
        {
            // Pauses at the first progress report at or past 0.4.
            if (accomplishedPercent >= 0.4 && !_HighlightingWasPaused)
            {
                animationFrame.Pause();
                _HighlightingWasPaused = true;
            }
        }

        /// <summary>
        /// Built on first use; duration, step factor, color and both event handlers are set only
        /// then.
        /// </summary>
        BlockHighlighter BlockHighlighter
        {
            get
            {
                if (_BlockHighlighter == null)
                {
                    _BlockHighlighter = new BlockHighlighter();
                    _BlockHighlighter.Duration = 2500;
                    _BlockHighlighter.StepFactor = -1;
                    _BlockHighlighter.DrawSelectionBars = true;
                    _BlockHighlighter.Color = Color.ConvertFrom(System.Drawing.Color.FromArgb(78, 118, 238));
                    _BlockHighlighter.Progress += _BlockHighlighter_Progress;
                    _BlockHighlighter.Starting += _BlockHighlighter_Starting;
                }
                return _BlockHighlighter;
            }
        }
        public static IssueHighlighter Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new IssueHighlighter();
                return _Instance;
            }
        }
        public CodeIssue ActiveIssue
        {
            get { return _ActiveIssue; }
        }
    }
}
