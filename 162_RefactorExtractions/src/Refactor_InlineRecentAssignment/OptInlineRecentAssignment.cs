/*
 * Provides a CodeRush options page in the Editor\Refactoring category with one check box that
 * decides whether unreferenced declarations are removed after Inline Recent Assignment. Settings
 * travel between the check box and an InlineRecentAssignmentOptions object. PreparePage and
 * HandleOptionsChanged load from the given storage into the box. CommitChanges reads the box and
 * saves it. RestoreDefaults shows InlineRecentAssignmentOptions.Default. The static LoadOptions()
 * lets other code read the saved setting without opening the page.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_InlineRecentAssignment
{
	public class OptInlineRecentAssignment : OptionsPage
	{
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// The designer starts this box checked, and PreparePage then replaces that with the stored
        /// value.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbRemoveDeclaration;

		public OptInlineRecentAssignment()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbRemoveDeclaration = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.cbRemoveDeclaration.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// cbRemoveDeclaration
			// 
			this.cbRemoveDeclaration.EditValue = ((object)(true));
			this.cbRemoveDeclaration.Location = new System.Drawing.Point(8, 16);
			this.cbRemoveDeclaration.Name = "cbRemoveDeclaration";
			this.cbRemoveDeclaration.Properties.Caption = "Remove unreferenced declarations after applying Inline Recent Assignment";
			this.cbRemoveDeclaration.Size = new System.Drawing.Size(512, 19);
			this.cbRemoveDeclaration.TabIndex = 0;
			// 
			// OptInlineRecentAssignment
			// 
			this.Controls.Add(this.cbRemoveDeclaration);
			this.Name = "OptInlineRecentAssignment";
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptInlineRecentAssignment_RestoreDefaults);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptInlineRecentAssignment_PreparePage);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptInlineRecentAssignment_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.cbRemoveDeclaration.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region OptionsPage implementation

		protected override void Initialize() {
			base.Initialize();
		}

		static public string GetCategory() {
			return "Editor\\Refactoring";
		}

		static public string GetPageName() {
			return "Inline Recent Assignment";
		}

		/// <summary>
		/// Each read opens a new storage keyed by category and page name, and LoadOptions()
		/// disposes it with a using block after reading.
		/// </summary>
		static public DecoupledStorage Storage {
			get {
				return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
			}
		}

		public override string Category {
			get {
				return GetCategory();
			}
		}

		public override string PageName {
			get {
				return GetPageName();
			}
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			TransferOptionsToUI(LoadOptions(ea.Storage));
		}

		/// <summary>
		/// A null options object throws instead of leaving the check box as it was.
		/// </summary>
		private void TransferOptionsToUI(InlineRecentAssignmentOptions options) {
			if (options == null)
				throw new ArgumentNullException("options");

			cbRemoveDeclaration.Checked = options.RemoveDeclaration;
		}

		/// <summary>
		/// Builds a new options object that holds only the check box state.
		/// </summary>
		private InlineRecentAssignmentOptions GetOptionsFromUI() {
			InlineRecentAssignmentOptions result = new InlineRecentAssignmentOptions();
			
			result.RemoveDeclaration = cbRemoveDeclaration.Checked;

			return result;
		}

		static private InlineRecentAssignmentOptions LoadOptions(DecoupledStorage storage) {
			if (storage == null)
				throw new ArgumentNullException("storage");

			return InlineRecentAssignmentOptions.LoadFrom(storage);
		}

		static public InlineRecentAssignmentOptions LoadOptions() {
			using (DecoupledStorage storage = Storage) {
				return LoadOptions(storage);
			}
		}
		#endregion

		/// <summary>
		/// Saves into the storage passed with the event, not the static Storage property.
		/// </summary>
		private void OptInlineRecentAssignment_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			GetOptionsFromUI().Save(ea.Storage);
		}

		private void OptInlineRecentAssignment_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			TransferOptionsToUI(LoadOptions(ea.Storage));
		}

		/// <summary>
		/// Only the check box changes here, and nothing is saved until CommitChanges runs.
		/// </summary>
		private void OptInlineRecentAssignment_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea) {
			TransferOptionsToUI(InlineRecentAssignmentOptions.Default);
		}
	}
}
