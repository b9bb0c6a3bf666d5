/*
 * Declares where a summary light sits: top right, bottom right, or None for no position.
 */
using System.Windows.Forms;

using DevExpress.CodeRush.Core;

using UserControl = System.Windows.Forms.UserControl;

namespace CR_CodeIssueUI
{
    public enum SummaryLightPosition
    {
        None,
        TopRight,
        BottomRight
    }
}
