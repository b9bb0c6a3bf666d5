/*
 * Modal dialog that asks for a new color scheme name, prefilled by
 * ColorSchemes.GetUniqueThemeName. Every text edit disables OK and shows the error label while the
 * name is empty or already exists. GetSchemeName returns the text on OK, otherwise null.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace WelbeVik {
    public partial class GetSchemeNameForm : XtraForm {
        ColorSchemes _Themes;

        public GetSchemeNameForm(ColorSchemes themes) {
            _Themes = themes;
            // InitializeComponent must run first so the TextChanged handler is attached before the
            // suggested name is set; the handler then validates that name and hides the error
            // label.
            InitializeComponent();
            tbSchemeName.Text = _Themes.GetUniqueThemeName();
        }

        public static string GetSchemeName(ColorSchemes themes) {
            using (GetSchemeNameForm nameForm = new GetSchemeNameForm(themes)) {
                nameForm.tbSchemeName.Focus();
                if (nameForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    return nameForm.tbSchemeName.Text;
                return null;
            }
        }

        private void tbSchemeName_TextChanged(object sender, EventArgs e) {
            string text = tbSchemeName.Text;
            if (string.IsNullOrEmpty(text)) {
                btnOk.Enabled = false;
                lblError.Visible = true;
                return;
            }

            if (_Themes.Exists(text)) {
                btnOk.Enabled = false;
                lblError.Visible = true;
                return;
            }

            btnOk.Enabled = true;
            lblError.Visible = false;
        }

        private void btnOk_Click(object sender, EventArgs e) {
        }
    }
}
