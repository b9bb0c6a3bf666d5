/*
 * Provides an options page that chooses how methods passed as parameters are referenced, using
 * three check edits that stand for the three MethodReferenceStyle values. PreparePage and
 * HandleOptionsChanged both reload the selection from storage. CommitChanges writes the value
 * computed by Style, and RestoreDefaults only re-checks the first box. The stored value lives
 * under one section/key pair in the storage CodeRush returns for this page's category and name.
 * The static Storage, FullPath and Show members let other code read that storage or open the page.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;

namespace DorbeVia
{
    [UserLevel(DevExpress.CodeRush.Core.UserLevel.Normal)]
    public class OptCodeStyleMethodReferences : OptionsPage {
        /// <summary>
        /// Section and key for the stored MethodReferenceStyle; Reload and the commit handler must
        /// use the same pair or a saved choice would not come back.
        /// </summary>
        private const string STR_MethodReferences = "MethodReferences";
        private const string STR_UseAsParameterType = "UseAsParameterType";

        private System.ComponentModel.IContainer components = null;

        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbMethodAsParameter;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAlwaysUseDelegates;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseDelegatesWhenNeeded;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAlwaysUseMethodReferences;


        protected override void Initialize() {
            base.Initialize();
        }
        public static string GetCategory() {
            return "Editor\\Code Style";
        }
        public static string GetPageName() {
            return "Method References";
        }


        /// <summary>
        /// A missing key reads as AlwaysUseDelegates; a stored value matching none of the three
        /// cases touches no box and leaves the previous selection in place.
        /// </summary>
        private void Reload(DecoupledStorage storage) {
            MethodReferenceStyle setting = storage.ReadEnum<MethodReferenceStyle>(STR_MethodReferences, STR_UseAsParameterType,
                MethodReferenceStyle.AlwaysUseDelegates);
            switch (setting) {
                case MethodReferenceStyle.AlwaysUseDelegates:
                    chkAlwaysUseDelegates.Checked = true;
                    break;
                case MethodReferenceStyle.WhenNeededUseDelegates:
                    chkUseDelegatesWhenNeeded.Checked = true;
                    break;
                case MethodReferenceStyle.AlwaysUseMethodReferences:
                    chkAlwaysUseMethodReferences.Checked = true;
                    break;
            }
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
            Reload(ea.Storage);
        }

        private void OptCodeStyleMethodReferences_CommitChanges(object sender, CommitChangesEventArgs ea) {
            ea.Storage.WriteEnum(STR_MethodReferences, STR_UseAsParameterType, Style);
        }

        /// <summary>
        /// Only the UI changes here; the default reaches storage when the page commits. Checking
        /// one box clears the others because all three share RadioGroupIndex 1.
        /// </summary>
        private void OptCodeStyleMethodReferences_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            chkAlwaysUseDelegates.Checked = true;
        }

        private void OptCodeStyleMethodReferences_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Checks the boxes in a fixed order; if neither of the first two is checked, the result is
        /// AlwaysUseMethodReferences, even when no box is checked at all.
        /// </summary>
        private MethodReferenceStyle Style
        {
            get {
                if (chkAlwaysUseDelegates.Checked)
                    return MethodReferenceStyle.AlwaysUseDelegates;
                if (chkUseDelegatesWhenNeeded.Checked)
                    return MethodReferenceStyle.WhenNeededUseDelegates;
                return MethodReferenceStyle.AlwaysUseMethodReferences;
            }
        }

        public OptCodeStyleMethodReferences()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
      this.lbMethodAsParameter = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.chkAlwaysUseDelegates = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkUseDelegatesWhenNeeded = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkAlwaysUseMethodReferences = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAlwaysUseDelegates.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseDelegatesWhenNeeded.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAlwaysUseMethodReferences.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // lbMethodAsParameter
      // 
      this.lbMethodAsParameter.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbMethodAsParameter.Appearance.Options.UseFont = true;
      this.lbMethodAsParameter.Location = new System.Drawing.Point(12, 20);
      this.lbMethodAsParameter.Name = "lbMethodAsParameter";
      this.lbMethodAsParameter.Size = new System.Drawing.Size(218, 13);
      this.lbMethodAsParameter.TabIndex = 0;
      this.lbMethodAsParameter.Text = "When passing methods as parameters:";
      // 
      // chkAlwaysUseDelegates
      // 
      this.chkAlwaysUseDelegates.Location = new System.Drawing.Point(20, 48);
      this.chkAlwaysUseDelegates.Name = "chkAlwaysUseDelegates";
      this.chkAlwaysUseDelegates.Properties.Caption = "Always use delegates";
      this.chkAlwaysUseDelegates.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard;
      this.chkAlwaysUseDelegates.Properties.RadioGroupIndex = 1;
      this.chkAlwaysUseDelegates.Size = new System.Drawing.Size(223, 18);
      this.chkAlwaysUseDelegates.TabIndex = 2;
      // 
      // chkUseDelegatesWhenNeeded
      // 
      this.chkUseDelegatesWhenNeeded.Location = new System.Drawing.Point(20, 82);
      this.chkUseDelegatesWhenNeeded.Name = "chkUseDelegatesWhenNeeded";
      this.chkUseDelegatesWhenNeeded.Properties.Caption = "Use delegates only when needed";
      this.chkUseDelegatesWhenNeeded.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard;
      this.chkUseDelegatesWhenNeeded.Properties.RadioGroupIndex = 1;
      this.chkUseDelegatesWhenNeeded.Size = new System.Drawing.Size(223, 18);
      this.chkUseDelegatesWhenNeeded.TabIndex = 3;
      // 
      // chkAlwaysUseMethodReferences
      // 
      this.chkAlwaysUseMethodReferences.Location = new System.Drawing.Point(20, 116);
      this.chkAlwaysUseMethodReferences.Name = "chkAlwaysUseMethodReferences";
      this.chkAlwaysUseMethodReferences.Properties.Caption = "Always use method references";
      this.chkAlwaysUseMethodReferences.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard;
      this.chkAlwaysUseMethodReferences.Properties.RadioGroupIndex = 1;
      this.chkAlwaysUseMethodReferences.Size = new System.Drawing.Size(223, 18);
      this.chkAlwaysUseMethodReferences.TabIndex = 4;
      // 
      // OptCodeStyleMethodReferences
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.chkAlwaysUseMethodReferences);
      this.Controls.Add(this.chkUseDelegatesWhenNeeded);
      this.Controls.Add(this.chkAlwaysUseDelegates);
      this.Controls.Add(this.lbMethodAsParameter);
      this.Name = "OptCodeStyleMethodReferences";
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCodeStyleMethodReferences_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodeStyleMethodReferences_RestoreDefaults);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeStyleMethodReferences_CommitChanges);
      ((System.ComponentModel.ISupportInitialize)(this.chkAlwaysUseDelegates.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseDelegatesWhenNeeded.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAlwaysUseMethodReferences.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

        }
        #endregion

        public static DecoupledStorage Storage {
          get {
            // Each read asks CodeRush again for the storage keyed by this page's category and page
            // name.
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
        public static string FullPath {
          get {
            // Gives "Editor\Code Style\Method References", the path Show hands to the Options
            // command to open this page.
            return GetCategory() + @"\" + GetPageName();
          }
        }
        public static void Show() {
          CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
