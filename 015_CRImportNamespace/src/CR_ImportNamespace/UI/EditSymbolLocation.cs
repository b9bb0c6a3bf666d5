using System;
using System.Windows.Forms;

namespace CR_ImportNamespace.UI {
  /// <summary>
  /// Dialog that edits a custom symbols location: its name and the folder whose assemblies are
  /// scanned (kept in the location's Description). The location is changed only on OK.
  /// </summary>
  public class EditSymbolLocation : Form {
    readonly TextBox txtName = new TextBox();
    readonly TextBox txtPath = new TextBox();
    SymbolsLocation _SymbolsLocation;

    public EditSymbolLocation() {
      Text = "Symbols Location";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = MaximizeBox = false;
      ClientSize = new System.Drawing.Size(420, 120);
      Button btnBrowse = new Button { Text = "...", Left = 380, Top = 40, Width = 30 };
      btnBrowse.Click += btnBrowse_Click;
      Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 250, Top = 80 };
      btnOk.Click += btnOk_Click;
      Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 335, Top = 80 };
      txtName.SetBounds(80, 10, 330, 20);
      txtPath.SetBounds(80, 40, 295, 20);
      Controls.AddRange(new Control[] {
        new Label { Text = "Name:", Left = 10, Top = 13, Width = 65 }, txtName,
        new Label { Text = "Folder:", Left = 10, Top = 43, Width = 65 }, txtPath, btnBrowse, btnOk, btnCancel });
      AcceptButton = btnOk;
      CancelButton = btnCancel;
    }

    void btnBrowse_Click(object sender, EventArgs e) {
      using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = txtPath.Text })
        if (dialog.ShowDialog(this) == DialogResult.OK)
          txtPath.Text = dialog.SelectedPath;
    }
    void btnOk_Click(object sender, EventArgs e) {
      if (_SymbolsLocation == null)
        return;
      _SymbolsLocation.Name = txtName.Text;
      _SymbolsLocation.Description = txtPath.Text;
    }

    public SymbolsLocation SymbolsLocation {
      get { return _SymbolsLocation; }
      set {
        _SymbolsLocation = value;
        txtName.Text = value == null ? string.Empty : value.Name;
        txtPath.Text = value == null ? string.Empty : value.Description;
      }
    }
  }
}
