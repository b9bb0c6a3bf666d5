/*
 * Defines an options page under Editor\Refactoring that stores one choice: whether extracted
 * styles are qualified or universal. Two radio-style check edits show that choice. PreparePage
 * loads the stored options into the buttons, RestoreDefaults shows the defaults, and CommitChanges
 * saves the buttons' state back to the page's storage. The static LoadOptions() reads the same
 * settings without the page being open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_ExtractStyle {
  public class OptExtractStyle : DevExpress.CodeRush.Core.OptionsPage {
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// It shares radio group 0 with rbUniversal, so checking one clears the other, and it starts
    /// checked.
    /// </summary>
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbQualified;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbUniversal;
    private System.Windows.Forms.Label label2;

    public OptExtractStyle() {
      // Required for Windows.Forms Class Composition Designer support
      InitializeComponent();
    }
    protected override void Initialize() {
      base.Initialize();
    }

    public static string GetCategory() { return @"Editor\Refactoring"; }
    public static string GetPageName() { return "Extract Style"; }
    #region Instance Accessor
    /// <summary>
    /// Each get opens a new storage object for this page's category and name, and the caller must
    /// dispose it, as LoadOptions() does.
    /// </summary>
    public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
    #endregion
    public override string Category { get { return GetCategory(); } }
    public override string PageName { get { return GetPageName(); } }
    public static void Show() { CodeRush.Command.Execute("Options", FullPath); }
    /// <summary>
    /// Yields Editor\Refactoring\Extract Style, the path Show passes to the Options command.
    /// </summary>
    public static string FullPath { get { return GetCategory() + @"\" + GetPageName(); } }

    #region Component Designer generated code
    private void InitializeComponent() {
      this.label2 = new System.Windows.Forms.Label();
      this.rbQualified = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbUniversal = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.rbQualified.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbUniversal.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // label2
      // 
      this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label2.Location = new System.Drawing.Point(16, 16);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(416, 23);
      this.label2.TabIndex = 0;
      this.label2.Text = "Extracted styles should be:";
      // 
      // rbQualified
      // 
      this.rbQualified.EditValue = true;
      this.rbQualified.Location = new System.Drawing.Point(16, 48);
      this.rbQualified.Name = "rbQualified";
      this.rbQualified.Properties.Caption = "Qualified (e.g. div.divStyle1 and div#divStyle1)";
      this.rbQualified.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio6;
      this.rbQualified.Properties.RadioGroupIndex = 0;
      this.rbQualified.Size = new System.Drawing.Size(408, 18);
      this.rbQualified.TabIndex = 2;
      // 
      // rbUniversal
      // 
      this.rbUniversal.Location = new System.Drawing.Point(16, 72);
      this.rbUniversal.Name = "rbUniversal";
      this.rbUniversal.Properties.Caption = "Universal (e.g. .divStyle1 and #divStyle1)";
      this.rbUniversal.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio6;
      this.rbUniversal.Properties.RadioGroupIndex = 0;
      this.rbUniversal.Size = new System.Drawing.Size(408, 18);
      this.rbUniversal.TabIndex = 3;
      // 
      // OptExtractStyle
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.rbUniversal);
      this.Controls.Add(this.rbQualified);
      this.Controls.Add(this.label2);
      this.Name = "OptExtractStyle";
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptExtractStyleBehind_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptExtractStyleBehind_RestoreDefaults);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptExtractStyle_CommitChanges);
      ((System.ComponentModel.ISupportInitialize)(this.rbQualified.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbUniversal.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    protected override void Dispose(bool disposing) {
      if(disposing) { if (components != null) components.Dispose(); }
      base.Dispose(disposing);
    }
    private void TransferOptionsToUI(StyleScopesOptions options) {
      if (options == null) throw new ArgumentNullException("options");
      // Any scope other than Qualified is shown as Universal.
      if (options.StyleScope == StyleScopes.Qualified)
        rbQualified.Checked = true;
      else
        rbUniversal.Checked = true;
    }
    private StyleScopesOptions GetOptionsFromUI() {
      StyleScopesOptions options = new StyleScopesOptions();
      // Builds a fresh options object each time; an unchecked Qualified button always means
      // Universal.
      if (rbQualified.Checked)
        options.StyleScope = StyleScopes.Qualified;
      else
        options.StyleScope = StyleScopes.Universal;
      return options;
    }
    #region Storage retrieval/assignment
    private static StyleScopesOptions LoadOptions(DecoupledStorage storage) {
      if (storage == null) throw new ArgumentNullException("storage");
      return StyleScopesOptions.LoadFrom(storage);
    }
    public static StyleScopesOptions LoadOptions() {
      // Opens the storage, reads the options and disposes the storage before returning, for
      // callers outside the options page.
      using (DecoupledStorage storage = Storage) {
        return LoadOptions(storage);
      }
    }
    #endregion
    private void OptExtractStyleBehind_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
      TransferOptionsToUI(LoadOptions(ea.Storage));
    }
    private void OptExtractStyleBehind_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea) {
      // Only the buttons change here; nothing is stored until CommitChanges.
      TransferOptionsToUI(StyleScopesOptions.Default);
    }
    private void OptExtractStyle_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
      StyleScopesOptions options = GetOptionsFromUI();
      // Writes the current button choice to the storage the page provides.
      options.Save(ea.Storage);
    }
  }
}
