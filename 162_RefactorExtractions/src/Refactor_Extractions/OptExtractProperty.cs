/*
 * Shows the Extract Property settings page and keeps its controls in step with one lazily created
 * ExtractPropertyOptions object. When the page is prepared, or the stored options change, the
 * object is loaded from the storage passed with the event and then copied into the controls. On
 * commit the controls are copied back into the same object before it is saved to that storage.
 * Restore Defaults resets only the object and redraws the controls. The three placement editors
 * share radio group 1, and each one maps to a single InsertCode value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_Extractions
{
	public class OptExtractProperty : OptionsPage
	{
		public OptExtractProperty() : base()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}
		
		public static string GetCategory()
		{
			return "Editor\\Refactoring";
		}
		
		public static string GetPageName()
		{
			return "Extract Property";
		}
		
		/// <summary>
		/// Each read asks the options service for a fresh storage handle under this page's category
		/// and page name. This class itself works only with the storage passed in event arguments.
		/// </summary>
		public static DevExpress.CodeRush.Core.DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category{ get{ return GetCategory(); } }
		public override string PageName{ get{ return GetPageName(); } }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.lblInsertCode = new System.Windows.Forms.Label();
			this.rbAbove = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbBelow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbUsePicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkEmbedInParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbAbove.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBelow.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEmbedInParens.Properties)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblInsertCode
			// 
			this.lblInsertCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.lblInsertCode.AutoSize = true;
			this.lblInsertCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblInsertCode.Location = new System.Drawing.Point(3, 4);
			this.lblInsertCode.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.lblInsertCode.Name = "lblInsertCode";
			this.lblInsertCode.Size = new System.Drawing.Size(130, 13);
			this.lblInsertCode.TabIndex = 0;
			this.lblInsertCode.Text = "Insert new properties:";
			this.lblInsertCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rbAbove
			// 
			this.rbAbove.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.rbAbove.AutoSizeInLayoutControl = true;
			this.rbAbove.Location = new System.Drawing.Point(18, 24);
			this.rbAbove.Margin = new System.Windows.Forms.Padding(18, 3, 3, 3);
			this.rbAbove.Name = "rbAbove";
			this.rbAbove.Properties.Caption = "&Above the source method or property.";
			this.rbAbove.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbAbove.Properties.RadioGroupIndex = 1;
			this.rbAbove.Size = new System.Drawing.Size(595, 21);
			this.rbAbove.TabIndex = 1;
			this.rbAbove.TabStop = false;
			// 
			// rbBelow
			// 
			this.rbBelow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.rbBelow.AutoSizeInLayoutControl = true;
			this.rbBelow.Location = new System.Drawing.Point(18, 51);
			this.rbBelow.Margin = new System.Windows.Forms.Padding(18, 3, 3, 3);
			this.rbBelow.Name = "rbBelow";
			this.rbBelow.Properties.Caption = "&Below the source method or property.";
			this.rbBelow.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbBelow.Properties.RadioGroupIndex = 1;
			this.rbBelow.Size = new System.Drawing.Size(595, 21);
			this.rbBelow.TabIndex = 2;
			this.rbBelow.TabStop = false;
			// 
			// rbUsePicker
			// 
			this.rbUsePicker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.rbUsePicker.AutoSizeInLayoutControl = true;
			this.rbUsePicker.EditValue = true;
			this.rbUsePicker.Location = new System.Drawing.Point(18, 78);
			this.rbUsePicker.Margin = new System.Windows.Forms.Padding(18, 3, 3, 3);
			this.rbUsePicker.Name = "rbUsePicker";
			this.rbUsePicker.Properties.Caption = "At the location I choose with the target &picker.";
			this.rbUsePicker.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbUsePicker.Properties.RadioGroupIndex = 1;
			this.rbUsePicker.Size = new System.Drawing.Size(595, 21);
			this.rbUsePicker.TabIndex = 3;
			// 
			// chkEmbedInParens
			// 
			this.chkEmbedInParens.AutoSizeInLayoutControl = true;
			this.chkEmbedInParens.Location = new System.Drawing.Point(3, 105);
			this.chkEmbedInParens.Name = "chkEmbedInParens";
			this.chkEmbedInParens.Properties.Caption = "&Embed extracted expression inside parentheses.";
			this.chkEmbedInParens.Size = new System.Drawing.Size(612, 21);
			this.chkEmbedInParens.TabIndex = 4;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.lblInsertCode, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.chkEmbedInParens, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.rbAbove, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.rbUsePicker, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.rbBelow, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(618, 591);
			this.tableLayoutPanel1.TabIndex = 5;
			// 
			// OptExtractProperty
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "OptExtractProperty";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptExtractProperty_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptExtractProperty_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptExtractProperty_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbAbove.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBelow.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEmbedInParens.Properties)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblInsertCode;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbAbove;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbBelow;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbUsePicker;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEmbedInParens;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Shared by PreparePage and HandleOptionsChanged, so both paths show the stored values
		/// through the same cached object.
		/// </summary>
		private void Reload(DecoupledStorage storage)
		{
			Options.Load(storage);
			UpdateControls();
		}

		/// <summary>
		/// Reloads the options from storage.
		/// </summary>
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Storage);
		}

		private void UpdateControls()
		{
			// Each of the three InsertCode values checks exactly one radio; any other value leaves
			// all three unchecked.
			rbAbove.Checked = Options.InsertCode == InsertCode.BeforeCurrentMember;
			rbBelow.Checked = Options.InsertCode == InsertCode.AfterCurrentMember;
			rbUsePicker.Checked = Options.InsertCode == InsertCode.UsePicker;
			chkEmbedInParens.Checked = Options.EmbedInParens;
		}

		private void UpdateOptions()
		{
			// The first checked radio wins, in the order Above, Below, Picker; if none is checked,
			// InsertCode keeps the value it already had.
			if(rbAbove.Checked)
				Options.InsertCode = InsertCode.BeforeCurrentMember;
			else if(rbBelow.Checked)
				Options.InsertCode = InsertCode.AfterCurrentMember;
			else if(rbUsePicker.Checked)
				Options.InsertCode = InsertCode.UsePicker;
			Options.EmbedInParens = chkEmbedInParens.Checked;
		}		

		private void OptExtractProperty_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			// Must run before Save, or the values written would be the ones last loaded instead of
			// the user's edits.
			UpdateOptions();
			Options.Save(ea.Storage);
		}
		private void OptExtractProperty_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Storage);
		}

		/// <summary>
		/// Created on first use by the Options getter and reused for load, edit and save for the
		/// life of the page.
		/// </summary>
		private ExtractPropertyOptions _Options;

		private void OptExtractProperty_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
		{
			// This changes only the object in memory; nothing reaches storage until CommitChanges
			// saves it.
			Options.ResetToDefaults();
			UpdateControls();
		}

		private ExtractPropertyOptions Options
		{
			get
			{
				if(_Options == null)
					_Options = new ExtractPropertyOptions();
				return _Options;
			}
		}
	
	}
}
