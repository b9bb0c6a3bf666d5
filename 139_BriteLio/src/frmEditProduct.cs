using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace BriteLio
{
	/// <summary>
	/// Picks the product a topic belongs to (the product whose guide file stores it).
	/// </summary>
	public class frmEditProduct : DevExpress.CodeRush.PlugInCore.ZenmeRixForm
	{
		readonly ComboBox cbProduct = new ComboBox();

		public frmEditProduct()
		{
			Text = "Topic Product";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(330, 70);
			cbProduct.DropDownStyle = ComboBoxStyle.DropDownList;
			cbProduct.Location = new System.Drawing.Point(8, 8);
			cbProduct.Width = 314;
			foreach (ZenmeRixProduct product in ProductManager.Products)
				cbProduct.Items.Add(product.Name);
			Controls.Add(cbProduct);
			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new System.Drawing.Point(155, 38);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(243, 38);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			CancelButton = btnCancel;
		}

		/// <summary>
		/// Lets the user pick the product of the node's topic; the topic keeps its product on
		/// cancel. Nodes that hold no topic are left alone.
		/// </summary>
		public static void Show(TreeListNode aNode)
		{
			UserGuideWrapper wrapper = TreeListUtils.ToWrapper(aNode);
			if (wrapper == null || wrapper.Entry == null)
				return;
			using (frmEditProduct dialog = new frmEditProduct())
			{
				dialog.cbProduct.SelectedItem = wrapper.Entry.Product;
				if (dialog.ShowDialog() == DialogResult.OK && dialog.cbProduct.SelectedItem != null)
					wrapper.Entry.Product = (string)dialog.cbProduct.SelectedItem;
			}
		}
	}
}
