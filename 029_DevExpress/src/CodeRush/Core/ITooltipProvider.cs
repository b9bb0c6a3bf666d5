/*
 * Shows a tooltip for one given Windows Forms control.
 */
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core {
  public interface ITooltipProvider {
    void ShowToolTip(Control controlToHint);
  }
}
