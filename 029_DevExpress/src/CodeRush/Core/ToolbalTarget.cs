/*
 * Toolbar targets: editor, all, none or solution; Editor is the default.
 */
namespace DevExpress.CodeRush.Core {
  public enum ToolbalTarget {
    Editor,
    All,
    None,
    Solution
  }
}
