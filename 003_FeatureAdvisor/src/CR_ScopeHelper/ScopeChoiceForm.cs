using System;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ScopeHelper
{
  /// <summary>
  /// Asks which visibility to give selected members whose visibilities differ: a list of the
  /// visibilities they all can take, the starting one selected.
  /// </summary>
  public class ScopeChoiceForm : Form
  {
    readonly ListBox lstVisibilities = new ListBox();

    ScopeChoiceForm(MemberVisibility[] visibilities, MemberVisibility starting)
    {
      Text = "Choose Visibility";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      ClientSize = new System.Drawing.Size(220, 170);
      lstVisibilities.SetBounds(8, 8, 204, 120);
      foreach (MemberVisibility visibility in visibilities)
        lstVisibilities.Items.Add(visibility);
      lstVisibilities.SelectedItem = starting;
      if (lstVisibilities.SelectedIndex < 0 && lstVisibilities.Items.Count > 0)
        lstVisibilities.SelectedIndex = 0;
      lstVisibilities.DoubleClick += delegate { DialogResult = DialogResult.OK; };
      Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
      btnOK.SetBounds(56, 136, 75, 25);
      Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
      btnCancel.SetBounds(137, 136, 75, 25);
      AcceptButton = btnOK;
      CancelButton = btnCancel;
      Controls.AddRange(new Control[] { lstVisibilities, btnOK, btnCancel });
    }

    /// <summary>The visibility chosen, or Unknown when the dialog is cancelled.</summary>
    public static MemberVisibility ChooseVisibility(MemberVisibility[] visibilities, MemberVisibility starting)
    {
      using (ScopeChoiceForm form = new ScopeChoiceForm(visibilities, starting))
      {
        if (form.ShowDialog() != DialogResult.OK || form.lstVisibilities.SelectedItem == null)
          return MemberVisibility.Unknown;
        return (MemberVisibility)form.lstVisibilities.SelectedItem;
      }
    }
  }
}
