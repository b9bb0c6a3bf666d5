using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using Rectangle = System.Drawing.Rectangle;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Selects how a hint closes: immediately, only when inactive, or after a timer.
    /// </summary>
    public enum CloseHintMode
    {
        ForceClosing,
        CloseIfNotActive,
        UseTimer,
        // The name the issue types page's zoom window gives a forced close.
        CloseByRequest = ForceClosing
    }

    public interface ICodeIssueHint
    {
        void Close();
        void ShowHint(TextView view);
    }
}
