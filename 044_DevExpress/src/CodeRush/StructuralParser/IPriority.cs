/*
 * Declares a priority contract and a time-based predicate over priority holders.
 */
namespace DevExpress.CodeRush.StructuralParser {
  public interface IPriority {
    void UpdatePriority();
    void ResetToDefault();
  }

  public delegate bool MembersReleaseCriteria(IPriority priority, long currentTime);
}
