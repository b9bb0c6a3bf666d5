/*
 * Declares the mouse regions, mouse states, animation targets and combinable painting flags used
 * around issue painting, plus a bool-returning delegate that takes a CodeIssue.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;

using Rectangle = System.Drawing.Rectangle;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace CR_CodeIssueUI
{
    public enum MousePosition
    {
        InTextView,
        InViewIssuesRect,
        InDocumentIssuesRect,
        InSolutionIssuesRect,
        InDocumentSummaryRect,
        OutsideTextView
    }

    /// <summary>
    /// Normal is an alias of Inactive, so the two compare equal and converting the value to text
    /// may yield either name.
    /// </summary>
    internal enum MouseState
    {
        Active,
        MouseOver,
        Inactive,
        // The state the issue types page's zoom window paints an issue in when it is not the active one.
        Normal = Inactive
    }

    internal enum AnimationTarget
    {
        None,
        ViewIssues,
        DocumentIssues,
        SolutionIssues,
        DocumentSummary
    }

    /// <summary>
    /// Members combine with bitwise or: GapViewOutline is Gap | ViewOutline, value 12, so a test
    /// for Gap or for ViewOutline is true for it as well.
    /// </summary>
    [System.Flags]
    public enum IssuePainterOptions
    {
        None = 0,
        Background = 1,
        Simple = 2,
        Gap = 4,
        ViewOutline = 8,
        GapViewOutline = Gap | ViewOutline
    }

    public delegate bool IssuePaintCheck(CodeIssue issue);
}
