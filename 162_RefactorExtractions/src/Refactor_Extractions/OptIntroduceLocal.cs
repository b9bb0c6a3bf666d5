/*
 * Shows the Introduce Local settings page without keeping an options object between events. Each
 * load builds a fresh IntroduceLocalOptions from the static Storage property, and each commit
 * builds a new one from the controls and saves it. LoadOptions and SaveOptions are public and
 * static, so other code can read or write these settings without creating the page. Each of them
 * opens Storage in a using block, so the handle is disposed after one read or write. Prepare and
 * options-changed events read through Storage rather than the storage carried by the event.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_Extractions
{
	public class OptIntroduceLocal : OptionsPage
	{
		public OptIntroduceLocal() : base()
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
			return "Introduce Local";
		}
		
		/// <summary>
		/// Each read returns a new handle from GetStorage, which is why LoadOptions and SaveOptions
		/// wrap it in using.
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
			this.tbDefaultName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lblDefaultName = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.cbTryToSuggestName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkEmbedInParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkSmartPaste = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.rbPosNearFirstUse = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbPosTopCurrentBlock = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbPosPicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkEmbedInParens.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartPaste.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosNearFirstUse.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosTopCurrentBlock.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosPicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// tbDefaultName
			// 
			this.tbDefaultName.Location = new System.Drawing.Point(20, 36);
			this.tbDefaultName.Name = "tbDefaultName";
			this.tbDefaultName.Size = new System.Drawing.Size(176, 20);
			this.tbDefaultName.TabIndex = 1;
			this.tbDefaultName.Text = "NewVariable";
			// 
			// lblDefaultName
			// 
			this.lblDefaultName.AutoSize = true;
			this.lblDefaultName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblDefaultName.Location = new System.Drawing.Point(8, 8);
			this.lblDefaultName.Name = "lblDefaultName";
			this.lblDefaultName.Size = new System.Drawing.Size(164, 16);
			this.lblDefaultName.TabIndex = 1;
			this.lblDefaultName.Text = "Default name for new variable:";
			// 
			// cbTryToSuggestName
			// 
			this.cbTryToSuggestName.Location = new System.Drawing.Point(20, 64);
			this.cbTryToSuggestName.Name = "cbTryToSuggestName";
			this.cbTryToSuggestName.Size = new System.Drawing.Size(328, 24);
			this.cbTryToSuggestName.TabIndex = 2;
			this.cbTryToSuggestName.Text = "Suggest name for new variable.";
			// 
			// chkEmbedInParens
			// 
			this.chkEmbedInParens.Location = new System.Drawing.Point(4, 220);
			this.chkEmbedInParens.Name = "chkEmbedInParens";
			this.chkEmbedInParens.Properties.Caption = "&Embed extracted expression inside parentheses.";
			this.chkEmbedInParens.Size = new System.Drawing.Size(420, 19);
			this.chkEmbedInParens.TabIndex = 6;
			// 
			// chkSmartPaste
			// 
			this.chkSmartPaste.Location = new System.Drawing.Point(4, 252);
			this.chkSmartPaste.Name = "chkSmartPaste";
			this.chkSmartPaste.Properties.Caption = "Enable Introduce Local Smart Paste.";
			this.chkSmartPaste.Size = new System.Drawing.Size(468, 19);
			this.chkSmartPaste.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label1.Location = new System.Drawing.Point(12, 100);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(118, 16);
			this.label1.TabIndex = 22;
			this.label1.Text = "Declare new variable:";
			// 
			// rbPosNearFirstUse
			// 
			this.rbPosNearFirstUse.EditValue = true;
			this.rbPosNearFirstUse.Location = new System.Drawing.Point(20, 124);
			this.rbPosNearFirstUse.Name = "rbPosNearFirstUse";
			this.rbPosNearFirstUse.Properties.Caption = "Near first use";
			this.rbPosNearFirstUse.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbPosNearFirstUse.Properties.RadioGroupIndex = 1;
			this.rbPosNearFirstUse.Size = new System.Drawing.Size(420, 19);
			this.rbPosNearFirstUse.TabIndex = 3;
			// 
			// rbPosTopCurrentBlock
			// 
			this.rbPosTopCurrentBlock.Location = new System.Drawing.Point(20, 156);
			this.rbPosTopCurrentBlock.Name = "rbPosTopCurrentBlock";
			this.rbPosTopCurrentBlock.Properties.Caption = "At top of current block";
			this.rbPosTopCurrentBlock.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbPosTopCurrentBlock.Properties.RadioGroupIndex = 1;
			this.rbPosTopCurrentBlock.Size = new System.Drawing.Size(420, 19);
			this.rbPosTopCurrentBlock.TabIndex = 4;
			this.rbPosTopCurrentBlock.TabStop = false;
			// 
			// rbPosPicker
			// 
			this.rbPosPicker.Location = new System.Drawing.Point(20, 188);
			this.rbPosPicker.Name = "rbPosPicker";
			this.rbPosPicker.Properties.Caption = "At the location I select with the target picker";
			this.rbPosPicker.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbPosPicker.Properties.RadioGroupIndex = 1;
			this.rbPosPicker.Size = new System.Drawing.Size(420, 19);
			this.rbPosPicker.TabIndex = 5;
			this.rbPosPicker.TabStop = false;
			// 
			// OptIntroduceLocal
			// 
			this.Controls.Add(this.rbPosPicker);
			this.Controls.Add(this.rbPosTopCurrentBlock);
			this.Controls.Add(this.rbPosNearFirstUse);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkSmartPaste);
			this.Controls.Add(this.chkEmbedInParens);
			this.Controls.Add(this.cbTryToSuggestName);
			this.Controls.Add(this.lblDefaultName);
			this.Controls.Add(this.tbDefaultName);
			this.Name = "OptIntroduceLocal";
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptIntroduceLocal_RestoreDefaults);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptIntroduceLocal_PreparePage);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptIntroduceLocal_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkEmbedInParens.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartPaste.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosNearFirstUse.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosTopCurrentBlock.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosPicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		private System.ComponentModel.Container components = null;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbDefaultName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblDefaultName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbTryToSuggestName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEmbedInParens;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSmartPaste;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPosNearFirstUse;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPosTopCurrentBlock;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPosPicker;
		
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
		/// Reloads the options from storage.
		/// </summary>
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			ToControls(LoadOptions());
		}

		private void ToControls(IntroduceLocalOptions options)
		{
			// A null options object leaves every control as it was.
			if(options == null)
				return ;

			tbDefaultName.Text = options.DefaultName;
			cbTryToSuggestName.Checked = options.TryToSuggestName;
			chkEmbedInParens.Checked = options.EmbedInParens;
			chkSmartPaste.Checked = options.SmartPasteIsEnabled;

			// Exactly one radio is checked for each of the three VariablePosition values.
			rbPosNearFirstUse.Checked = options.VariablePosition == VariablePosition.NearFirstUse;
			rbPosTopCurrentBlock.Checked = options.VariablePosition == VariablePosition.TopOfCurrentBlock;
			rbPosPicker.Checked = options.VariablePosition == VariablePosition.UsePicker;
			// The picker radio is hidden on every fill. A stored UsePicker value still checks it
			// while it is hidden, so FromControls then writes UsePicker back.
			rbPosPicker.Visible = false;
		}
		private IntroduceLocalOptions FromControls()
		{
			// Any setting not shown in the controls keeps whatever value the constructor gives it.
			IntroduceLocalOptions options = new IntroduceLocalOptions();
			options.DefaultName = tbDefaultName.Text;
			options.TryToSuggestName = cbTryToSuggestName.Checked;
			options.EmbedInParens = chkEmbedInParens.Checked;
			options.SmartPasteIsEnabled = chkSmartPaste.Checked;

			// If no radio is checked, VariablePosition keeps the constructor's value.
			if(rbPosNearFirstUse.Checked)
				options.VariablePosition = VariablePosition.NearFirstUse;
			else if(rbPosTopCurrentBlock.Checked)
				options.VariablePosition = VariablePosition.TopOfCurrentBlock;
			else if(rbPosPicker.Checked)
				options.VariablePosition = VariablePosition.UsePicker;

			return options;
		}

		public static IntroduceLocalOptions LoadOptions()
		{
			IntroduceLocalOptions options = new IntroduceLocalOptions();
			using(DecoupledStorage iStorage = Storage)
			{
				options.LoadFrom(iStorage);                
			}
			return options;
		}

		public static void SaveOptions(IntroduceLocalOptions options)
		{
			// Passing null writes nothing and opens no storage.
			if(options == null)
				return ;
			using(DecoupledStorage iStorage = Storage)
			{
				options.SaveTo(iStorage);                
			}
		}
		private void OptIntroduceLocal_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			ToControls(LoadOptions());
		}
		private void OptIntroduceLocal_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
		{
			// Only the controls change here; the defaults are stored only if the user then
			// commits.
			ToControls(IntroduceLocalOptions.Default);
		}
		private void OptIntroduceLocal_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			SaveOptions(FromControls());
		}

	}
}
