/*
 * Adds static helpers to the code issues tool window that show or hide it through CodeRush by the
 * class GUID. It also adds a filter that turns the window's issue type check boxes into the
 * CodeIssueType values to list, and two delegate shapes for building and syncing its tree list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Common;
using CheckBox = DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit;

namespace CR_CodeIssuesWindow
{
  public partial class CodeIssuesWindow : ToolWindowPlugIn
  {
    public static EnvDTE.Window ShowWindow()
    {
      return CodeRush.ToolWindows.Show(typeof(CodeIssuesWindow).GUID);
    }
    public static EnvDTE.Window HideWindow()
    {
      return CodeRush.ToolWindows.Hide(typeof(CodeIssuesWindow).GUID);
    }

    /// <summary>
    /// An iterator, so the check boxes are read each time the sequence is enumerated, not when the
    /// property is read. With every box cleared it yields nothing. The order is fixed: errors,
    /// hints, warnings, dead code, duplicate code, code smells.
    /// </summary>
    private IEnumerable<CodeIssueType> IssueFilter
    {
      get
      {
        if (chkShowErrors.Checked) yield return CodeIssueType.Error;
        if (chkShowHints.Checked) yield return CodeIssueType.Hint;
        if (chkShowWarnings.Checked) yield return CodeIssueType.Warning;
        if (chkShowDeadCode.Checked) yield return CodeIssueType.DeadCode;
        if (chkShowDuplicateCode.Checked) yield return CodeIssueType.DuplicateCode;
        if (chkShowCodeSmells.Checked) yield return CodeIssueType.CodeSmell;
      }
    }

    /// <summary>
    /// A full rebuild takes no arguments, while a per-file sync gets one file and that file's issue
    /// list.
    /// </summary>
    private delegate void TreeListBuildFunction();
    private delegate void TreeListSyncFunction(SourceFile file, List<CodeIssue> issues);

  }
}
