/*
 * Options page that lets the user pick where a declared field is inserted: at the top, at the
 * bottom, or alphabetically among the existing fields. InitializeComponent wires the page
 * framework's PreparePage, RestoreDefaults and CommitChanges events. The first two push a
 * DeclareFieldOptions into the three radio-style check boxes. CommitChanges reads the boxes back
 * into a fresh DeclareFieldOptions and saves it to the page's storage. The static members let
 * other code reach the same storage and open this page by its category and name.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace Code_Declare {
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using System.Drawing;
    using System.ComponentModel;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.Utils;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

	[UserLevel(UserLevel.NewUser)]
	public class OptDeclareField : OptionsPage {
        private System.ComponentModel.IContainer components = null;

		protected override void Initialize() {
			base.Initialize();
		}
		public static string GetCategory()
		{
			return "Editor\\Code Modification";
		}
		public static string GetPageName()
		{
			return "Declare Field";
		}
		/// <summary>
		/// Clears all three boxes first, so a position value that matches none of them leaves
		/// nothing checked rather than a stale selection.
		/// </summary>
		void TransferOptionsToUI(DeclareFieldOptions options)
		{
			rbAlphabetically.Checked = false;
			rbBottom.Checked = false;
			rbTop.Checked = false;
			if(options.InsertionPosition == DeclareFieldPosition.Alphabetically)
				rbAlphabetically.Checked = true;
			if(options.InsertionPosition == DeclareFieldPosition.AtTop)
				rbTop.Checked = true;
			if(options.InsertionPosition == DeclareFieldPosition.AtBottom)
				rbBottom.Checked = true;
		}
		/// <summary>
		/// Starts from a new DeclareFieldOptions, so if no box is checked the constructor's
		/// position is kept; if several were checked, the later test wins, and the alphabetical box
		/// is tested last.
		/// </summary>
		DeclareFieldOptions TransferUIToOptions()
		{
			DeclareFieldOptions options = new DeclareFieldOptions();
			if(rbTop.Checked)
				options.InsertionPosition = DeclareFieldPosition.AtTop;
			if(rbBottom.Checked)
				options.InsertionPosition = DeclareFieldPosition.AtBottom;
			if(rbAlphabetically.Checked)
				options.InsertionPosition = DeclareFieldPosition.Alphabetically;
			return options;
		}
		void TransferOptionsToUI(DecoupledStorage storage)
		{
			DeclareFieldOptions options = new DeclareFieldOptions();
			options.Load(storage);
			TransferOptionsToUI(options);
		}
		private void OptDeclareField_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			TransferOptionsToUI(ea.Storage);
		}

		private void OptDeclareField_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			// A freshly constructed DeclareFieldOptions serves as the defaults; nothing is written
			// to storage until CommitChanges runs.
			DeclareFieldOptions options = new DeclareFieldOptions();
			TransferOptionsToUI(options);
		}

		private void OptDeclareField_CommitChanges(object sender, CommitChangesEventArgs ea) {
			// The using block disposes the storage taken from the event args once saving finishes.
			using(DecoupledStorage storage = ea.Storage)
				TransferUIToOptions().Save(storage);
		}
		#region Component Designer generated code
		#region Constructor/Destructor 
		public OptDeclareField() : base() {
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//NOTE: The following procedure is required by the Component Designer
		//It can be modified using the Component Designer.  Modification using the 
		//Code Editor is not supported.
        private System.Windows.Forms.Label lblInsertField;
        private CheckEdit rbTop;
        private CheckEdit rbBottom;
        private CheckEdit rbAlphabetically;

		private void InitializeComponent()
		{
            this.lblInsertField = new System.Windows.Forms.Label();
            this.rbTop = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbBottom = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbAlphabetically = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();

            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbTop.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbBottom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAlphabetically.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();

			
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptDeclareField_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptDeclareField_RestoreDefaults);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptDeclareField_CommitChanges);
            // 
            // lblInsertField
            // 
            this.lblInsertField.AutoSize = true;
            this.lblInsertField.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblInsertField.Location = new System.Drawing.Point(8, 8);
            this.lblInsertField.Name = "lblInsertField";
            this.lblInsertField.Size = new System.Drawing.Size(71, 13);
            this.lblInsertField.TabIndex = 18;
            this.lblInsertField.Text = "Insert field:";

            // 
            // rbTop
            // 
            this.rbTop.Location = new System.Drawing.Point(24, 32);
            this.rbTop.Name = "rbTop";
            this.rbTop.Properties.Caption = "At the top of existing fields";
            this.rbTop.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbTop.Properties.RadioGroupIndex = 1;
            this.rbTop.Size = new System.Drawing.Size(336, 18);
            this.rbTop.TabIndex = 19;
            this.rbTop.TabStop = false;
            // 
            // rbBottom
            // 
            this.rbBottom.Location = new System.Drawing.Point(24, 56);
            this.rbBottom.Name = "rbBottom";
            this.rbBottom.Properties.Caption = "At the bottom of existing fields";
            this.rbBottom.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbBottom.Properties.RadioGroupIndex = 1;
            this.rbBottom.Size = new System.Drawing.Size(336, 18);
            this.rbBottom.TabIndex = 20;
            this.rbBottom.TabStop = false;
            // 
            // rbAlphabetically
            // 
            this.rbAlphabetically.Location = new System.Drawing.Point(24, 80);
            this.rbAlphabetically.Name = "rbAlphabetically";
            this.rbAlphabetically.Properties.Caption = "Using the alphabetical order";
            this.rbAlphabetically.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbAlphabetically.Properties.RadioGroupIndex = 1;
            this.rbAlphabetically.Size = new System.Drawing.Size(336, 18);
            this.rbAlphabetically.TabIndex = 21;
            this.rbAlphabetically.TabStop = false;

            // 
            // OptDeclareField
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.rbAlphabetically);
            this.Controls.Add(this.rbBottom);
            this.Controls.Add(this.rbTop);
            this.Controls.Add(this.lblInsertField);
            this.Name = "OptDeclareField";
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbTop.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbBottom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAlphabetically.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		public static DecoupledStorage Storage {
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		#region INodeProvider Implementation (for providing documentation tree)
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
		#endregion
		/// <summary>
		/// Joins category and page name with a backslash, giving Editor\Code Modification\Declare
		/// Field, the path Show passes to the Options command.
		/// </summary>
		public static string FullPath {
			get {
				return GetCategory() + @"\" + GetPageName();
			}
		}
		public static void Show() {
			CodeRush.Command.Execute("Options", FullPath);
		}
		#endregion
		#endregion
	}
}
