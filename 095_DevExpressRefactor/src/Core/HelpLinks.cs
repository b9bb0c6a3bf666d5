/*
 * Holds help-topic address constants for the rename and reorder-parameters refactorings; the
 * private constructor keeps the class from being instantiated.
 */
namespace DevExpress.Refactor.Core {
  public sealed class HelpLinks {
    public const string Refactoring_Rename =
      "ms-help://MS.VSCC.v80/DevExpress.ZenmeRix/DevExpress.Refactor!/CustomDocument1547.htm";

    public const string Refactoring_ReorderParameters =
      "ms-help://MS.VSCC.v80/DevExpress.ZenmeRix/DevExpress.Refactor!/CustomDocument1540.htm";
    private HelpLinks() {
    }
  }
}
