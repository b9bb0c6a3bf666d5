/*
 * Options page for the setter-method refactoring, where the user picks where a new setter is
 * inserted, how existing assignments to the field are replaced, and the method's visibility and
 * name prefix. Values move between storage and the controls through CreateSetterMethodOptions.
 * PreparePage and HandleOptionsChanged load options from the event's storage and push them into
 * the controls. CommitChanges reads the controls into a new options object and saves it.
 * RestoreDefaults shows the default options. Radio group 1 (position) and group 2 (replacement)
 * make each set of check edits behave as one exclusive choice.
 */
using System;
using DevExpress.CodeRush.Core;

namespace Refactor_CreateSetterMethod
{
	public class OptCreateSetterMethod : OptionsPage
	{
		private System.ComponentModel.Container components;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbBelow;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPicker;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbType;
		private System.Windows.Forms.Label lblInsertMethod;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbManual;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbMethodPrefix;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbNone;
		private System.Windows.Forms.Label lblPrefix;
		private System.Windows.Forms.Label lblReplace;
		private System.Windows.Forms.Label lblVisibility;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cbVisibility;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbAutomatic;

		public OptCreateSetterMethod()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize ();
		}

		public static string GetCategory()
		{
			return "Editor\\Refactoring"; 
		}

		public static string GetPageName()
		{
			return "Create Setter Method";
		}

		/// <summary>
		/// Each read asks CodeRush.Options for the storage keyed by GetCategory and GetPageName, so
		/// the caller owns the returned object and should dispose it, as LoadOptions() does.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get{ return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category
		{
			get{ return GetCategory(); }
		}

		public override string PageName
		{
			get{ return GetPageName(); }
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbPicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbBelow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbType = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblInsertMethod = new System.Windows.Forms.Label();
			this.lblPrefix = new System.Windows.Forms.Label();
			this.tbMethodPrefix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lblReplace = new System.Windows.Forms.Label();
			this.rbAutomatic = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbManual = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbNone = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblVisibility = new System.Windows.Forms.Label();
			this.cbVisibility = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			((System.ComponentModel.ISupportInitialize)(this.rbPicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBelow.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbType.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbMethodPrefix.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbAutomatic.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbManual.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbNone.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbVisibility.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// rbPicker
			// 
			this.rbPicker.EditValue = true;
			this.rbPicker.Location = new System.Drawing.Point(24, 96);
			this.rbPicker.Name = "rbPicker";
			this.rbPicker.Properties.Caption = "At the location I choose with the target picker";
			this.rbPicker.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbPicker.Properties.RadioGroupIndex = 1;
			this.rbPicker.Size = new System.Drawing.Size(392, 18);
			this.rbPicker.TabIndex = 3;
			// 
			// rbBelow
			// 
			this.rbBelow.Location = new System.Drawing.Point(24, 64);
			this.rbBelow.Name = "rbBelow";
			this.rbBelow.Properties.Caption = "Below the field";
			this.rbBelow.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbBelow.Properties.RadioGroupIndex = 1;
			this.rbBelow.Size = new System.Drawing.Size(392, 18);
			this.rbBelow.TabIndex = 2;
			this.rbBelow.TabStop = false;
			// 
			// rbType
			// 
			this.rbType.Location = new System.Drawing.Point(24, 32);
			this.rbType.Name = "rbType";
			this.rbType.Properties.Caption = "At the top of the parent code block";
			this.rbType.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbType.Properties.RadioGroupIndex = 1;
			this.rbType.Size = new System.Drawing.Size(392, 18);
			this.rbType.TabIndex = 1;
			this.rbType.TabStop = false;
			// 
			// lblInsertMethod
			// 
			this.lblInsertMethod.AutoSize = true;
			this.lblInsertMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblInsertMethod.Location = new System.Drawing.Point(8, 8);
			this.lblInsertMethod.Name = "lblInsertMethod";
			this.lblInsertMethod.Size = new System.Drawing.Size(151, 13);
			this.lblInsertMethod.TabIndex = 8;
			this.lblInsertMethod.Text = "Insert new setter method:";
			// 
			// lblPrefix
			// 
			this.lblPrefix.AutoSize = true;
			this.lblPrefix.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblPrefix.Location = new System.Drawing.Point(8, 251);
			this.lblPrefix.Name = "lblPrefix";
			this.lblPrefix.Size = new System.Drawing.Size(88, 13);
			this.lblPrefix.TabIndex = 9;
			this.lblPrefix.Text = "Method prefix:";
			// 
			// tbMethodPrefix
			// 
			this.tbMethodPrefix.EditValue = "Set";
			this.tbMethodPrefix.Location = new System.Drawing.Point(136, 248);
			this.tbMethodPrefix.Name = "tbMethodPrefix";
			this.tbMethodPrefix.Size = new System.Drawing.Size(192, 20);
			this.tbMethodPrefix.TabIndex = 7;
			// 
			// lblReplace
			// 
			this.lblReplace.AutoSize = true;
			this.lblReplace.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblReplace.Location = new System.Drawing.Point(8, 128);
			this.lblReplace.Name = "lblReplace";
			this.lblReplace.Size = new System.Drawing.Size(208, 13);
			this.lblReplace.TabIndex = 11;
			this.lblReplace.Text = "When assignments to the field exist";
			// 
			// rbAutomatic
			// 
			this.rbAutomatic.Location = new System.Drawing.Point(24, 184);
			this.rbAutomatic.Name = "rbAutomatic";
			this.rbAutomatic.Properties.Caption = "Replace all assignments with a call to the new setter method";
			this.rbAutomatic.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbAutomatic.Properties.RadioGroupIndex = 2;
			this.rbAutomatic.Size = new System.Drawing.Size(392, 18);
			this.rbAutomatic.TabIndex = 5;
			this.rbAutomatic.TabStop = false;
			// 
			// rbManual
			// 
			this.rbManual.EditValue = true;
			this.rbManual.Location = new System.Drawing.Point(24, 216);
			this.rbManual.Name = "rbManual";
			this.rbManual.Properties.Caption = "Replace only the assignments I choose";
			this.rbManual.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbManual.Properties.RadioGroupIndex = 2;
			this.rbManual.Size = new System.Drawing.Size(392, 18);
			this.rbManual.TabIndex = 6;
			// 
			// rbNone
			// 
			this.rbNone.Location = new System.Drawing.Point(24, 152);
			this.rbNone.Name = "rbNone";
			this.rbNone.Properties.Caption = "Do not replace anything";
			this.rbNone.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbNone.Properties.RadioGroupIndex = 2;
			this.rbNone.Size = new System.Drawing.Size(392, 18);
			this.rbNone.TabIndex = 4;
			this.rbNone.TabStop = false;
			// 
			// lblVisibility
			// 
			this.lblVisibility.AutoSize = true;
			this.lblVisibility.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblVisibility.Location = new System.Drawing.Point(8, 283);
			this.lblVisibility.Name = "lblVisibility";
			this.lblVisibility.Size = new System.Drawing.Size(102, 13);
			this.lblVisibility.TabIndex = 1;
			this.lblVisibility.Text = "Method visibility:";
			// 
			// cbVisibility
			// 
			this.cbVisibility.EditValue = "Internal / Friend";
			this.cbVisibility.Location = new System.Drawing.Point(136, 280);
			this.cbVisibility.Name = "cbVisibility";
			this.cbVisibility.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbVisibility.Properties.Items.AddRange(new object[] {
            "(none)",
            "Private",
            "Public",
            "Internal / Friend",
            "Protected",
            "Protected internal / Friend"});
			this.cbVisibility.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbVisibility.Size = new System.Drawing.Size(192, 20);
			this.cbVisibility.TabIndex = 8;
			// 
			// OptCreateSetterMethod
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.cbVisibility);
			this.Controls.Add(this.lblVisibility);
			this.Controls.Add(this.rbNone);
			this.Controls.Add(this.rbManual);
			this.Controls.Add(this.rbAutomatic);
			this.Controls.Add(this.lblReplace);
			this.Controls.Add(this.tbMethodPrefix);
			this.Controls.Add(this.lblPrefix);
			this.Controls.Add(this.rbPicker);
			this.Controls.Add(this.rbBelow);
			this.Controls.Add(this.rbType);
			this.Controls.Add(this.lblInsertMethod);
			this.Name = "OptCreateSetterMethod";
			this.CommitChanges += new CommitChangesEventHandler(this.OptCreateSetterMethod_CommitChanges);
			this.PreparePage += new PreparePageEventHandler(this.OptCreateSetterMethod_PreparePage);
			this.RestoreDefaults += new RestoreDefaultsEventHandler(this.OptCreateSetterMethod_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.rbPicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBelow.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbType.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbMethodPrefix.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbAutomatic.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbManual.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbNone.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbVisibility.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			TransferOptionsToUI(LoadOptions(ea.Storage));
		}

		/// <summary>
		/// Throws on null options.
		/// </summary>
		private void TransferOptionsToUI(CreateSetterMethodOptions options)
		{
			if (options == null)
				throw new ArgumentNullException("options");

            // Every radio is set explicitly to true or false, so only the one matching the stored
            // enum stays checked; a value matching no case leaves the whole group unchecked.
            if (options.MethodPosition == DevExpress.Refactor.Core.MemberPosition.Top)
			    rbType.Checked = true;
			else
				rbType.Checked = false;

            if (options.MethodPosition == DevExpress.Refactor.Core.MemberPosition.Below)
				rbBelow.Checked = true;
			else
				rbBelow.Checked = false;

            if (options.MethodPosition == DevExpress.Refactor.Core.MemberPosition.FromPicker)
				rbPicker.Checked = true;
			else
				rbPicker.Checked = false;

            if (options.ReplaceMethod == DevExpress.Refactor.Core.ReplaceMethod.All)
				rbAutomatic.Checked = true;
			else
				rbAutomatic.Checked = false;

            if (options.ReplaceMethod == DevExpress.Refactor.Core.ReplaceMethod.AskMe)
				rbManual.Checked = true;
			else
				rbManual.Checked = false;

            if (options.ReplaceMethod == DevExpress.Refactor.Core.ReplaceMethod.None)
				rbNone.Checked = true;		
			else
				rbNone.Checked = false;	
		
			// The combo index is the numeric enum value, so the item order is the mapping, e.g.
			// index 1 "Private" pairs with visibility value 1; GetOptionsFromUI casts back the
			// same way.
			this.cbVisibility.SelectedIndex = (int)options.MethodVisibility;
            this.tbMethodPrefix.Text = options.MethodPrefix;
		}

		private CreateSetterMethodOptions GetOptionsFromUI()
		{
			CreateSetterMethodOptions options = new CreateSetterMethodOptions();

            // Tested in order Top, Below, FromPicker; if no radio is checked, MethodPosition keeps
            // whatever the new options object was constructed with.
            if (rbType.Checked)
                options.MethodPosition = DevExpress.Refactor.Core.MemberPosition.Top;
            else
                if (rbBelow.Checked)
                    options.MethodPosition = DevExpress.Refactor.Core.MemberPosition.Below;
                else
                    if (rbPicker.Checked)
                        options.MethodPosition = DevExpress.Refactor.Core.MemberPosition.FromPicker;

            // Same ordered test for replacement: All, then AskMe, then None, with the constructed
            // value kept if none is checked.
            if (rbAutomatic.Checked)
                options.ReplaceMethod = DevExpress.Refactor.Core.ReplaceMethod.All;
            else
                if (rbManual.Checked)
                    options.ReplaceMethod = DevExpress.Refactor.Core.ReplaceMethod.AskMe;
                else
                    if (rbNone.Checked)
                        options.ReplaceMethod = DevExpress.Refactor.Core.ReplaceMethod.None;

			options.MethodVisibility = (DevExpress.Refactor.Core.DeclarationVisibility) cbVisibility.SelectedIndex;
			options.MethodPrefix = tbMethodPrefix.Text;

			return options;
		}

		/// <summary>
		/// Rejects null storage before delegating to CreateSetterMethodOptions.LoadFrom.
		/// </summary>
		private static CreateSetterMethodOptions LoadOptions(DecoupledStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");
					
			return CreateSetterMethodOptions.LoadFrom(storage);
		}

		/// <summary>
		/// Opens the page's storage, loads the options and disposes the storage when the using
		/// block ends.
		/// </summary>
		public static CreateSetterMethodOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return LoadOptions(storage);
		}

		#region Event Handler Region
		private void OptCreateSetterMethod_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			// Builds a fresh options object from the current control state and writes it into the
			// storage supplied by the event.
			GetOptionsFromUI().Save(ea.Storage);
		}

		private void OptCreateSetterMethod_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
            TransferOptionsToUI(LoadOptions(ea.Storage));
		}

		private void OptCreateSetterMethod_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// Only the controls change here; the defaults reach storage only when CommitChanges
			// later runs.
			TransferOptionsToUI(CreateSetterMethodOptions.Default);
		}
		#endregion
	}
}
