/*
 * Reports the state of other editor features: auto brace completion, and a quick-find box's
 * activity, focus and rectangle.
 */
using System.Drawing;

namespace DevExpress.CodeRush.Core {

  public interface IThirdPartyExtensionsAnalyzer {
    bool IsAutoBraceCompleteOn { get; }
    bool IsQuickFindActive { get; }
    Rectangle QuickFindRect { get; set; }
    bool IsQuickFindFocused { get; }
  }
}
