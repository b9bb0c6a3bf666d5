/*
 * Declares how a code fix hint was started (by mouse, view bar, caret or a duplicate code
 * navigation button) and which of the next, previous and see-all navigation buttons was meant.
 */
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using Point = System.Drawing.Point;

namespace CR_CodeIssueUI
{
    internal enum CodeFixHintStartType
    {
        Mouse,
        ViewBar,
        Caret,
        DupCodeNavButton
    }

    public enum DuplicateCodeNavButtonType
    {
        Next,
        Previous,
        SeeAll
    }
}
