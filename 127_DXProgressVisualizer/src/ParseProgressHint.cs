/*
 * Shows parsing progress in a small hint window: a bold title label, a close button that only
 * hides the window, and a progress bar that UpdateProgress sets to the percentage of items done.
 * The title colour follows the hint appearance, and GetItemName reduces a source file, or the
 * assembly file behind an assembly model, to its bare file name.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.StructuralParser;
using System.IO;

namespace DX_ProgressVisualizer
{
	public class ParseProgressHint : DevExpress.CodeRush.Core.MessageHintBase
	{
		private System.Windows.Forms.Label label1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnClose;
		private ProgressBar progressBarControl1;

		public ParseProgressHint()
		{
			InitializeComponent();
		}
		protected override void OnHintsAppearanceChanged(DevExpress.CodeRush.Core.HintAppearance appearance)
		{
			base.OnHintsAppearanceChanged(appearance);
			label1.ForeColor = appearance.Messages.TitleText;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.btnClose = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.progressBarControl1 = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(153)))), ((int)(((byte)(104)))));
			this.label1.Location = new System.Drawing.Point(5, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(154, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Processing solution items:";
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnClose.ImageIndex = 151;
			this.btnClose.ImageList = this.Images16x16;
			this.btnClose.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
			this.btnClose.Location = new System.Drawing.Point(193, 5);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(14, 14);
			this.btnClose.TabIndex = 3;
			this.btnClose.TabStop = false;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// progressBarControl1
			// 
			this.progressBarControl1.Location = new System.Drawing.Point(4, 25);
			this.progressBarControl1.Name = "progressBarControl1";
			this.progressBarControl1.Size = new System.Drawing.Size(200, 15);
			this.progressBarControl1.Step = 1;
			this.progressBarControl1.TabIndex = 2;
			// 
			// ParseProgressHint
			// 
			this.ClientSize = new System.Drawing.Size(210, 47);
			this.Controls.Add(this.progressBarControl1);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.label1);
			this.DisplayTime = -1;
			this.Name = "ParseProgressHint";
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Returns empty for null input; for an assembly model with a loaded assembly, the
		/// assembly's file path replaces the item name before the directory is stripped.
		/// </summary>
		private string GetItemName(DevExpress.CodeRush.StructuralParser.SourceFile processedItem)
		{
			if (processedItem == null)
				return string.Empty;

			string aName = processedItem.Name;
			if (processedItem is AssemblyModelBase)
			{
				AssemblyModelBase anAssemblyModelBase = processedItem as AssemblyModelBase;
				if (anAssemblyModelBase != null)
					if (anAssemblyModelBase.Assembly != null)
					{
						aName = anAssemblyModelBase.Assembly.FilePath;
					}
			}

			if (string.IsNullOrEmpty(aName))
			{
				return aName;
			}
			aName = Path.GetFileName(aName);
			return aName;
		}

		void btnClose_Click(object sender, EventArgs e)
		{
			this.Visible = false;
		}

		public void UpdateProgress(int remainingItems, int totalCount, DevExpress.CodeRush.StructuralParser.SourceFile processedItem)
		{
			// A zero total would divide by zero, so the bar keeps its last value.
			if (totalCount == 0)
				return;
			double progressedItemsCount = totalCount - remainingItems;
			double doubleTotalCount = totalCount;
			// Percent done, e.g. 200 total with 50 remaining gives 150 * 100 / 200 = 75.
			int progress = (int)((progressedItemsCount * 100) / doubleTotalCount);


			if (progress != progressBarControl1.Value)
				progressBarControl1.Value = (int)progress;
		}
	}
}
