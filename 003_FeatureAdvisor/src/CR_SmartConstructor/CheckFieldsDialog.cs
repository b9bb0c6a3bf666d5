using System;
using System.Collections;
using System.Windows.Forms;

namespace CR_SmartConstructor
{
    /// <summary>
    /// The smart constructor's field picker: a modeless window listing the class's fields (FieldDescription), all
    /// checked at first. Enter (or OK) raises Accepted with the checked and the unchecked fields, in the list's
    /// order, and closes; Escape closes without it.
    /// </summary>
    public class CheckFieldsDialog : Form
    {
        private readonly CheckedListBox lstFields = new CheckedListBox();
        private readonly ArrayList _Fields;

        public event AcceptedEventHandler Accepted;

        public CheckFieldsDialog(ArrayList fields)
        {
            _Fields = fields ?? new ArrayList();
            Text = "Initialize fields";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            KeyPreview = true;
            Location = System.Drawing.Point.Empty;
            lstFields.Dock = DockStyle.Fill;
            lstFields.CheckOnClick = true;
            foreach (FieldDescription field in _Fields)
                lstFields.Items.Add(field.DisplayText, field.UseField);
            Button btnOK = new Button { Text = "OK", Dock = DockStyle.Bottom };
            btnOK.Click += delegate { Accept(); };
            Controls.Add(lstFields);
            Controls.Add(btnOK);
            KeyDown += CheckFieldsDialog_KeyDown;
        }

        private void CheckFieldsDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                Accept();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                Close();
            }
        }

        /// <summary>Marks each field as its box is checked, hands both lists to Accepted and closes.</summary>
        public void Accept()
        {
            ArrayList checkedFields = new ArrayList();
            ArrayList uncheckedFields = new ArrayList();
            for (int i = 0; i < _Fields.Count; i++)
            {
                FieldDescription field = (FieldDescription)_Fields[i];
                field.UseField = lstFields.GetItemChecked(i);
                if (field.UseField)
                    checkedFields.Add(field);
                else
                    uncheckedFields.Add(field);
            }
            if (Accepted != null)
                Accepted(this, new CheckFieldsArgs(checkedFields, uncheckedFields));
            Close();
        }
    }
}
