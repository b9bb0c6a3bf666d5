/*
 * A code fix hint that accepts message hints as preview hints.
 */
namespace DevExpress.CodeRush.Core.CodeIssues {
  public interface ICodeFixHint {
    void AddPreviewHint(MessageHintBase hint);
  }
}
