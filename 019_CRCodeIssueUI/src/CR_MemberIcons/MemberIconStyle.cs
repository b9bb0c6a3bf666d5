using System.Windows.Forms;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_MemberIcons
{
  /// <summary>
  /// Selects the icon set used for member icons.
  /// </summary>
  public enum MemberIconStyle
  {
    Classic,
    Visibility,
    Member,
    Smart,
    // The name the member icon's drawing gives the classic style.
    ClassicVisibility = Classic
  }
}
