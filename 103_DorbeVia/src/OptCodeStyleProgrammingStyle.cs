/*
 * An options page with two check boxes that hold programming-style preferences under the
 * "ProgrammingStyle" storage section. Reload copies the stored values into the boxes, passing the
 * default constants to ReadBoolean as fallbacks, and it runs both when the page is prepared and
 * when options change. Committing writes the boxes back to storage. Restoring defaults resets only
 * the boxes, so storage keeps its old values until the next commit. The page's event handlers are
 * attached in InitializeComponent, so the constructor must call it first.
 */
namespace DorbeVia {
	using System.ComponentModel;
	using System.Drawing;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.Common;
	using DevExpress.ZenmeRix.Controls.XtraEditors;

	[UserLevel(UserLevel.NewUser)]
	public class OptCodeStyleProgrammingStyle : OptionsPage {
		public const string STR_ProgrammingStyle				= "ProgrammingStyle";
		public const string STR_UseImplicitVariable				= "UseImplicitVariable";
		public const string STR_UseBuiltInTypes					= "UseBuiltInTypes";

		/// <summary>
		/// Reload and RestoreDefaults share these defaults, so a key that was never written reads
		/// the same as a reset box.
		/// </summary>
		public const bool BOOL_DefaultImplicitVariableUsageStyle = false;
		public const bool BOOL_DefaultBuiltInTypesUsageStyle = true;

		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseImplicitVariable;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseBuiltInTypes;
		private System.ComponentModel.Container components = null;

		protected override void Initialize() {
			base.Initialize();
		}
		public static string GetCategory() {
			return @"Editor\Code Style";
		}
		public static string GetPageName() {
			return @"Programming Style";
		}
		void Reload(DecoupledStorage storage) {
			chkUseImplicitVariable.Checked = storage.ReadBoolean(STR_ProgrammingStyle, STR_UseImplicitVariable, BOOL_DefaultImplicitVariableUsageStyle);
			chkUseBuiltInTypes.Checked = storage.ReadBoolean(STR_ProgrammingStyle, STR_UseBuiltInTypes, BOOL_DefaultBuiltInTypesUsageStyle);
		}
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			Reload(ea.Storage);
		}
		/// <summary>
		/// The section and key names must match those in Reload exactly, or saved values would not
		/// be read back.
		/// </summary>
		private void OptCodeStyleMethodReferences_CommitChanges(object sender, CommitChangesEventArgs ea) {
			ea.Storage.WriteBoolean(STR_ProgrammingStyle, STR_UseImplicitVariable, chkUseImplicitVariable.Checked);
			ea.Storage.WriteBoolean(STR_ProgrammingStyle, STR_UseBuiltInTypes, chkUseBuiltInTypes.Checked);
		}
		private void OptCodeStyleMethodReferences_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			chkUseImplicitVariable.Checked = BOOL_DefaultImplicitVariableUsageStyle;
			chkUseBuiltInTypes.Checked = BOOL_DefaultBuiltInTypesUsageStyle;
		}

		private void OptCodeStyleMethodReferences_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			Reload(ea.Storage);
		}
		public OptCodeStyleProgrammingStyle() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.chkUseImplicitVariable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkUseBuiltInTypes = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseImplicitVariable.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseBuiltInTypes.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkUseImplicitVariable
			// 
			this.chkUseImplicitVariable.Location = new System.Drawing.Point(13, 14);
			this.chkUseImplicitVariable.Name = "chkUseImplicitVariable";
			this.chkUseImplicitVariable.Properties.Caption = "Use implicitly typed local variables";
			this.chkUseImplicitVariable.Size = new System.Drawing.Size(192, 19);
			this.chkUseImplicitVariable.TabIndex = 5;
			// 
			// chkUseBuiltInTypes
			// 
			this.chkUseBuiltInTypes.Location = new System.Drawing.Point(13, 39);
			this.chkUseBuiltInTypes.Name = "chkUseBuiltInTypes";
			this.chkUseBuiltInTypes.Properties.Caption = "Use built-in types";
			this.chkUseBuiltInTypes.Size = new System.Drawing.Size(192, 19);
			this.chkUseBuiltInTypes.TabIndex = 6;
			// 
			// OptCodeStyleProgrammingStyle
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chkUseBuiltInTypes);
			this.Controls.Add(this.chkUseImplicitVariable);
			this.Name = "OptCodeStyleProgrammingStyle";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeStyleMethodReferences_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCodeStyleMethodReferences_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodeStyleMethodReferences_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseImplicitVariable.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseBuiltInTypes.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }
		/// <summary>
		/// For example, this gives "Editor\Code Style\Programming Style", which Show passes to the
		/// Options command to open this page.
		/// </summary>
		public static string FullPath { get { return GetCategory() + @"\" + GetPageName(); } }
		public static void Show() {
			CodeRush.Command.Execute("Options", FullPath);
		}
	}
}
