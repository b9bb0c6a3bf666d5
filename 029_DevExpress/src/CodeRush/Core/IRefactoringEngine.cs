/*
 * Lets callers hide the refactoring smart tag or ask whether it is active.
 */
namespace DevExpress.CodeRush.Core {
  public interface IRefactoringEngine {
    void HideSmartTag();
    bool IsSmartTagActive { get; }
  }
}
