using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;

namespace BriteLio
{
	/// <summary>
	/// Asks for a new root topic: its name, its HTML file and the product whose documentation
	/// folder holds it. The file name follows the topic name (spaces become underscores).
	/// </summary>
	public class frmNewRootTopic : DevExpress.CodeRush.PlugInCore.ZenmeRixForm
	{
		readonly TextBox edTopicName = new TextBox();
		readonly TextBox edFileName = new TextBox();
		readonly ComboBox cbProduct = new ComboBox();

		public frmNewRootTopic()
		{
			Text = "New Root Topic";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(330, 134);
			AddRow("Topic name", edTopicName, 9);
			AddRow("HTML file name", edFileName, 39);
			AddRow("Product", cbProduct, 69);
			cbProduct.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (ZenmeRixProduct product in ProductManager.Products)
				cbProduct.Items.Add(product.Name);
			if (cbProduct.Items.Count > 0)
				cbProduct.SelectedIndex = 0;
			edTopicName.TextChanged += delegate { edFileName.Text = edTopicName.Text.Replace(" ", "_") + ".htm"; };
			AcceptButton = AddButton("OK", DialogResult.OK, 155);
			CancelButton = AddButton("Cancel", DialogResult.Cancel, 243);
		}
		void AddRow(string caption, Control editor, int top)
		{
			Label label = new Label();
			label.Text = caption;
			label.AutoSize = true;
			label.Location = new System.Drawing.Point(8, top + 4);
			editor.Location = new System.Drawing.Point(96, top);
			editor.Width = 224;
			Controls.Add(label);
			Controls.Add(editor);
		}
		Button AddButton(string caption, DialogResult result, int left)
		{
			Button button = new Button();
			button.Text = caption;
			button.DialogResult = result;
			button.Location = new System.Drawing.Point(left, 100);
			Controls.Add(button);
			return button;
		}

		/// <summary>
		/// Returns true with the topic, its file name and the product's name set; on cancel it
		/// returns false and leaves them unchanged. An existing file is overwritten only when the
		/// user agrees, else the dialog opens again.
		/// </summary>
		public static bool Show(ref string aTopic, ref string aFileName, ref string aProduct)
		{
			using (frmNewRootTopic dialog = new frmNewRootTopic())
				while (dialog.ShowDialog() == DialogResult.OK)
				{
					string product = (string)dialog.cbProduct.SelectedItem ?? string.Empty;
					string path = Path.Combine(UserGuidePaths.GetProductDocumentationFolder(product), dialog.edFileName.Text);
					if (File.Exists(path) && MessageBox.Show(String.Format("File {0} already exists. Are you sure you want to overwrite it?", path), "New topic", MessageBoxButtons.YesNo) == DialogResult.No)
						continue;
					aTopic = dialog.edTopicName.Text;
					aFileName = dialog.edFileName.Text;
					aProduct = product;
					return true;
				}
			return false;
		}
	}
}
