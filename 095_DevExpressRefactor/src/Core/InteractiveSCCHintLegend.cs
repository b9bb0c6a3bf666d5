/*
 * Builds the source-control dialog legend from three interactive rows, one per row kind, added in
 * checked, unchecked, disabled order.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core {
  public class InteractiveSCCHintLegend : SCCHintLegend {
    public InteractiveSCCHintLegend() {
    }
    /// <summary>
    /// The protected row fields and the legend's item list end up holding the same three row
    /// instances.
    /// </summary>
    protected override void InitializeRows() {
      _CheckedItemRow = new InteractiveSCCHintRow(SCCHintRowKind.Checked);
      _UnCheckedItemRow = new InteractiveSCCHintRow(SCCHintRowKind.UnChecked);
      _DisabledItemRow = new InteractiveSCCHintRow(SCCHintRowKind.Disabled);
      base.Add(_CheckedItemRow);
      base.Add(_UnCheckedItemRow);
      base.Add(_DisabledItemRow);
    }
  }
}
