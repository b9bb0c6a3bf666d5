// Stand-in for the control suite's about box (no registry serves the suite), on a Windows Forms
// dialog: the product's name on a dark band, its version and its licence state.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils.About;

namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>
	/// The about box of a product. The band at the top (_ProductInfoRect) shows the product's name
	/// in the platform font; below it stand the version and the licence state: registered, trial,
	/// or a trial whose evaluation has expired.
	/// </summary>
	public class AboutForm12 : Form {
		protected Font _ProductPlatformFont;
		protected Rectangle _ProductInfoRect;
		readonly ProductInfo _ProductInfo;

		public AboutForm12(ProductInfo info, bool isTrial, bool isExpired) {
			_ProductInfo = info;
			Text = "About " + info.Name;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(480, 230);
			_ProductPlatformFont = new Font(FontFamily.GenericSansSerif, 24f);
			_ProductInfoRect = new Rectangle(0, 0, ClientSize.Width, 140);

			Label version = new Label();
			version.Name = "lblVersion";
			version.Bounds = new Rectangle(12, 150, 456, 20);
			version.Text = info.Version == null ? string.Empty : "Version " + info.Version;
			Label license = new Label();
			license.Name = "lblLicense";
			license.Bounds = new Rectangle(12, 172, 456, 20);
			license.Text = GetLicenseText(info.Stage, isTrial, isExpired);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Bounds = new Rectangle(393, 198, 75, 24);
			Controls.AddRange(new Control[] { version, license, ok });
			AcceptButton = ok;
			CancelButton = ok;
		}

		static string GetLicenseText(ProductInfoStage stage, bool isTrial, bool isExpired) {
			if (stage == ProductInfoStage.Custom)
				return string.Empty;
			if (!isTrial && stage == ProductInfoStage.Registered)
				return "Registered version";
			return isExpired ? "Trial version: the evaluation period has expired" : "Trial version";
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			using (Brush band = new SolidBrush(Color.FromArgb(40, 40, 48)))
				e.Graphics.FillRectangle(band, _ProductInfoRect);
			Rectangle name = Rectangle.Inflate(_ProductInfoRect, -16, -16);
			e.Graphics.DrawString(_ProductInfo.Name, _ProductPlatformFont, Brushes.White, name);
		}

		protected override void Dispose(bool disposing) {
			if (disposing)
				_ProductPlatformFont.Dispose();
			base.Dispose(disposing);
		}
	}
}
