using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace CR_Templates
{
    /// <summary>
    /// Asks for the name of a new category or template: the title names the kind of item, the caption what it goes
    /// in, the prompt labels the name box. OK needs a name unless allowEmpty.
    /// </summary>
    internal class NewItemForm : Form
    {
        protected readonly Label lblCaption = new Label();
        protected readonly Label lblPrompt = new Label();
        protected readonly TextBox edName = new TextBox();
        protected readonly Button btnOK = new Button();
        readonly bool _AllowEmpty;

        protected NewItemForm(string title, string caption, string prompt, string name, bool allowEmpty)
        {
            _AllowEmpty = allowEmpty;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(320, 110);
            lblCaption.SetBounds(8, 8, 304, 16);
            lblCaption.Text = caption;
            lblPrompt.SetBounds(8, 32, 304, 16);
            lblPrompt.Text = prompt;
            edName.SetBounds(8, 50, 304, 20);
            edName.Text = name;
            edName.TextChanged += delegate { UpdateOK(); };
            btnOK.SetBounds(156, 80, 75, 23);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            Button btnCancel = new Button();
            btnCancel.SetBounds(237, 80, 75, 23);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { lblCaption, lblPrompt, edName, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            UpdateOK();
        }

        void UpdateOK()
        {
            btnOK.Enabled = _AllowEmpty || edName.Text.Trim().Length > 0;
        }

        public string ItemName { get { return edName.Text.Trim(); } }

        /// <summary>Shows the dialog; on OK the name is the (trimmed) text entered.</summary>
        public static bool AskFor(string title, string caption, string prompt, ref string name, bool allowEmpty)
        {
            using (NewItemForm form = new NewItemForm(title, caption, prompt, name, allowEmpty))
                return Ask(form, ref name);
        }

        protected static bool Ask(NewItemForm form, ref string name)
        {
            if (form.ShowDialog() != DialogResult.OK)
                return false;
            name = form.ItemName;
            return true;
        }
    }

    /// <summary>Asks for the name of an alias of a template (a template that expands the source template).</summary>
    internal sealed class NewAliasForm : NewItemForm
    {
        NewAliasForm(string title, string caption, string sourceTemplate, string name, bool allowEmpty)
            : base(title, caption, string.Format("New alias of \"{0}\":", sourceTemplate), name, allowEmpty) { }

        public static bool AskFor(string title, string caption, string sourceTemplate, ref string name, bool allowEmpty)
        {
            using (NewAliasForm form = new NewAliasForm(title, caption, sourceTemplate, name, allowEmpty))
                return Ask(form, ref name);
        }
    }

    /// <summary>Edits the namespaces a template expansion needs: one a line; OK writes them back to the list.</summary>
    internal static class EditUsingForm
    {
        public static bool EditUsing(StringCollection namespaces)
        {
            if (namespaces == null)
                return false;
            using (Form form = new Form())
            {
                form.Text = "Namespaces";
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
                form.ClientSize = new Size(320, 200);
                TextBox edNamespaces = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };
                edNamespaces.SetBounds(8, 8, 304, 150);
                string[] lines = new string[namespaces.Count];
                namespaces.CopyTo(lines, 0);
                edNamespaces.Lines = lines;
                Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
                btnOK.SetBounds(156, 168, 75, 23);
                Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                btnCancel.SetBounds(237, 168, 75, 23);
                form.Controls.AddRange(new Control[] { edNamespaces, btnOK, btnCancel });
                form.CancelButton = btnCancel;
                if (form.ShowDialog() != DialogResult.OK)
                    return false;
                namespaces.Clear();
                foreach (string line in edNamespaces.Lines)
                    if (line.Trim().Length > 0)
                        namespaces.Add(line.Trim());
                return true;
            }
        }
    }

    /// <summary>
    /// Asks what to do when an imported category has the name of one there already: replace its templates, import
    /// it under a new name (one no category has), or cancel.
    /// </summary>
    internal static class FrmTemplateOverwrite
    {
        public static CategoryOverwriteResponse GetCategoryOverwriteResponse(string[] existingNames, ref string categoryName)
        {
            using (Form form = new Form())
            {
                form.Text = "Import Templates";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
                form.ClientSize = new Size(360, 140);
                Label label = new Label { Text = string.Format("A category named \"{0}\" already exists.", categoryName) };
                label.SetBounds(8, 8, 344, 16);
                RadioButton rbReplace = new RadioButton { Text = "Replace its templates", Checked = true };
                rbReplace.SetBounds(8, 30, 344, 20);
                RadioButton rbRename = new RadioButton { Text = "Import as:" };
                rbRename.SetBounds(8, 54, 90, 20);
                TextBox edName = new TextBox { Text = categoryName };
                edName.SetBounds(100, 54, 252, 20);
                Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
                btnOK.SetBounds(196, 108, 75, 23);
                Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                btnCancel.SetBounds(277, 108, 75, 23);
                EventHandler check = delegate
                {
                    btnOK.Enabled = rbReplace.Checked || IsNewName(existingNames, edName.Text.Trim());
                };
                rbRename.CheckedChanged += check;
                edName.TextChanged += check;
                form.Controls.AddRange(new Control[] { label, rbReplace, rbRename, edName, btnOK, btnCancel });
                form.AcceptButton = btnOK;
                form.CancelButton = btnCancel;
                if (form.ShowDialog() != DialogResult.OK)
                    return CategoryOverwriteResponse.Cancel;
                if (rbReplace.Checked)
                    return CategoryOverwriteResponse.ReplaceTemplates;
                categoryName = edName.Text.Trim();
                return CategoryOverwriteResponse.RenameRootImportCategory;
            }
        }

        static bool IsNewName(string[] existingNames, string name)
        {
            if (name.Length == 0)
                return false;
            foreach (string existing in existingNames)
                if (existing == name)
                    return false;
            return true;
        }
    }
}
