/*
 * Gives source-control legend rows captions from the UI.SCCDialogLegend resources, chosen by the
 * row kind that the constructor passes to the base.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core {
  public class InteractiveSCCHintRow : SCCHintRow {
    public InteractiveSCCHintRow(SCCHintRowKind kind):base(kind) {
    }
    protected override void DefineCaption(SCCHintRowKind kind) {
      switch (kind) {
        // Any kind other than the three listed below leaves _Caption as it was.
        default:
          break;
        case SCCHintRowKind.Checked:
          _Caption = UI.SCCDialogLegend.CheckedRowCaption;
          break;

        case SCCHintRowKind.UnChecked:
          _Caption = UI.SCCDialogLegend.UnCheckedRowCaption;
          break;

        case SCCHintRowKind.Disabled:
          _Caption = UI.SCCDialogLegend.DisabledRowCaption;
          break;
      }
    }
  }
}
