/*
 * Backs the options page for the Widen Scope refactoring, moving settings between stored options
 * and three radio buttons plus one checkbox. PreparePage and HandleOptionsChanged load options
 * from the storage they are handed and push them into the controls. CommitChanges builds options
 * from the controls and saves them. RestoreDefaults pushes the default options into the controls
 * without touching storage. The static LoadOptions lets other code read the saved settings,
 * finding their storage by this page's category and page name.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_WidenScope {
	public class OptWidenScope: OptionsPage {
		private System.ComponentModel.Container components = null;
		private Label lblVariableScope;
		private CheckEdit rbIncreaseByOneLevel;
		private CheckEdit rbUsePicker;
		private CheckEdit chkInitializePromotedField;
		private CheckEdit rbMaximumVisibility;
		public OptWidenScope() {
			InitializeComponent();
		}
		protected override void Initialize() {
			base.Initialize();
		}
		public static string GetCategory() {
			return @"Editor\Refactoring" ;
		}
		public static string GetPageName() {
			return "Widen Scope";
		}
		/// <summary>
		/// Each read asks the options service for storage under this page's category and name; the
		/// caller owns the returned object and must dispose it, as the public LoadOptions does with
		/// using.
		/// </summary>
		public static DecoupledStorage Storage {
			get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(),GetPageName()); }
		}
		public override string Category {
			get { return OptWidenScope.GetCategory(); }
		}
		public override string PageName {
			get { return OptWidenScope.GetPageName(); }
		}
		private void InitializeComponent() {
			this.lblVariableScope = new Label();
			this.rbIncreaseByOneLevel = new CheckEdit();
			this.rbUsePicker = new CheckEdit();
			this.rbMaximumVisibility = new CheckEdit();
            this.chkInitializePromotedField = new CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbIncreaseByOneLevel.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbMaximumVisibility.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkInitializePromotedField.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblVariableScope
			// 
			this.lblVariableScope.AutoSize = true;
			this.lblVariableScope.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblVariableScope.Location = new System.Drawing.Point(8, 8);
			this.lblVariableScope.Name = "lblVariableScope";
			this.lblVariableScope.Size = new System.Drawing.Size(290, 13);
			this.lblVariableScope.TabIndex = 14;
			this.lblVariableScope.Text = "When determining the new scope for the variable:";
			// 
			// rbIncreaseByOneLevel
			// 
			this.rbIncreaseByOneLevel.EditValue = true;
			this.rbIncreaseByOneLevel.Location = new System.Drawing.Point(24, 32);
			this.rbIncreaseByOneLevel.Name = "rbIncreaseByOneLevel";
			this.rbIncreaseByOneLevel.Properties.Caption = "Increase the scope by one level";
			this.rbIncreaseByOneLevel.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbIncreaseByOneLevel.Properties.RadioGroupIndex = 1;
			this.rbIncreaseByOneLevel.Size = new System.Drawing.Size(472, 18);
			this.rbIncreaseByOneLevel.TabIndex = 1;
			// 
			// rbUsePicker
			// 
			this.rbUsePicker.Location = new System.Drawing.Point(24, 64);
			this.rbUsePicker.Name = "rbUsePicker";
			this.rbUsePicker.Properties.Caption = "Let me choose the new scope";
			this.rbUsePicker.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbUsePicker.Properties.RadioGroupIndex = 1;
			this.rbUsePicker.Size = new System.Drawing.Size(472, 18);
			this.rbUsePicker.TabIndex = 2;
			this.rbUsePicker.TabStop = false;
			// 
            // rbMaximumVisibility
			// 
			this.rbMaximumVisibility.Location = new System.Drawing.Point(24, 64);
            this.rbMaximumVisibility.Name = "rbMaximumVisibility";
            this.rbMaximumVisibility.Properties.Caption = "Always promote to maximum visibility (e.g., top of method)";
			this.rbMaximumVisibility.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbMaximumVisibility.Properties.RadioGroupIndex = 1;
            this.rbMaximumVisibility.Size = new System.Drawing.Size(472, 18);
            this.rbMaximumVisibility.TabIndex = 3;
			this.rbMaximumVisibility.TabStop = false;
            // 
            // chkInitializePromotedField
            // 
            this.chkInitializePromotedField.Location = new System.Drawing.Point(9, 97);
            this.chkInitializePromotedField.Name = "chkInitializePromotedField";
            this.chkInitializePromotedField.Properties.Caption = "Initialize promoted field in constructors";
            this.chkInitializePromotedField.Size = new System.Drawing.Size(235, 18);
            this.chkInitializePromotedField.TabIndex = 15;
			// 
			// OptWidenScope
			// 
			this.Controls.Add(this.chkInitializePromotedField);
			this.Controls.Add(this.rbMaximumVisibility);
			this.Controls.Add(this.rbUsePicker);
			this.Controls.Add(this.rbIncreaseByOneLevel);
			this.Controls.Add(this.lblVariableScope);
			this.Name = "OptWidenScope";
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptWidenScope_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptWidenScope_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptWidenScope_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbIncreaseByOneLevel.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbMaximumVisibility.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkInitializePromotedField.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
    
		protected override void Dispose(bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		/// <summary>
		/// Reloads the controls whenever the stored options change, for example on a restore or
		/// delete in this category.
		/// </summary>
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) { // Stored options have changed  (restore or delete all in this category)
			TransferOptionsToUI(LoadOptions(ea.Storage));
		}
		/// <summary>
		/// Checks exactly one radio button for the stored scope; a scope value outside the three
		/// cases leaves the radio buttons as they were. The picker radio is hidden on every call,
		/// whatever the stored value.
		/// </summary>
		private void TransferOptionsToUI(WidenScopeOptions options) {
			if (options == null)
				throw new ArgumentNullException("options");
			// Widen scope
			switch (options.VariableScope) {
				case VariableScope.IncreaseByOneLevel:
					rbIncreaseByOneLevel.Checked = true;
					break;
				case VariableScope.MaximumVisibility:
					rbMaximumVisibility.Checked = true;
					break;
				case VariableScope.UsePicker:
			rbUsePicker.Checked = true;
					break;
			}
		// Initialize promoted field
		chkInitializePromotedField.Checked = options.InitializePromotedField;
		// Hide the option UsePicker since in current release
		// It is completely implemented only for fields
		rbUsePicker.Visible = false;
		}
		/// <summary>
		/// Falls back to IncreaseByOneLevel when neither of the other radios is checked.
		/// MaximumVisibility is tested first, so it wins if both it and the picker radio report
		/// checked.
		/// </summary>
		private WidenScopeOptions GetOptionsFromUI() {
			WidenScopeOptions options = new WidenScopeOptions();
			// WidenScope
			VariableScope variableScope = VariableScope.IncreaseByOneLevel;
			if (rbMaximumVisibility.Checked)
				variableScope = VariableScope.MaximumVisibility;
			else if (rbUsePicker.Checked)
					variableScope = VariableScope.UsePicker;
			options.VariableScope = variableScope;
			// Promote field initializer
			options.InitializePromotedField = chkInitializePromotedField.Checked;
			return options;
		}
		/// <summary>
		/// Throws for a null storage instead of passing it to WidenScopeOptions.LoadFrom.
		/// </summary>
		private static WidenScopeOptions LoadOptions(DecoupledStorage storage) {
			if (storage == null)
				throw new ArgumentNullException("storage");
			return WidenScopeOptions.LoadFrom(storage);
		}
		/// <summary>
		/// Opens the page's storage, reads the options and disposes the storage before the caller
		/// gets the result.
		/// </summary>
		public static WidenScopeOptions LoadOptions() {
			using (DecoupledStorage storage = Storage) {
				return LoadOptions(storage);
			}
		}
		#region OptWidenScope event handlers
		private void OptWidenScope_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
				TransferOptionsToUI(LoadOptions(ea.Storage));
		}
		private void OptWidenScope_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
				GetOptionsFromUI().Save(ea.Storage);
		}
		private void OptWidenScope_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
				TransferOptionsToUI(WidenScopeOptions.Default);
		}
		#endregion
	}
}
