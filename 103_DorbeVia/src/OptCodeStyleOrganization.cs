/*
 * Provides an options page that edits CodeOrganizationSettings through one check box for member
 * sections and two radio buttons for where namespace references go. PreparePage and
 * HandleOptionsChanged load the settings from storage and copy them into the controls.
 * CommitChanges builds a fresh settings object from the controls, saves it into the event's
 * storage and disposes that storage. RestoreDefaults only shows the default values and writes
 * nothing until commit.
 */
using System.Text;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;

namespace DorbeVia
{
  [UserLevel(DevExpress.CodeRush.Core.UserLevel.PowerUser)]
  public class OptCodeStyleOrganization : OptionsPage
  {
    private const bool DEFAULT_UseMemberSections = true;

    private System.ComponentModel.IContainer components = null;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseMemberSections;
    private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
    private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
    private System.Windows.Forms.RadioButton rbFileTop;
    private System.Windows.Forms.RadioButton rbNamespaceTop;

    protected override void Initialize()
    {
      base.Initialize();
    }
    
    public static string GetCategory()
    {
      return "Editor\\Code Style";
    }
    public static string GetPageName()
    {
      return "Organization";
    }

    /// <summary>
    /// Missing keys come back as the defaults from CodeOrganizationSettings, so an empty storage
    /// shows member sections on and file-top placement.
    /// </summary>
    private void Reload(DecoupledStorage storage)
    {
      CodeOrganizationSettings settings = CodeOrganizationSettings.LoadFrom(storage);
      UpdateUI(settings);
    }

    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
      Reload(ea.Storage);
    }

    private void UpdateUI(CodeOrganizationSettings settings)
    {
      chkUseMemberSections.Checked = settings.UseMemberSections;
      // A stored location that is neither value leaves both radio buttons unchecked.
      rbFileTop.Checked = settings.NamespaceReferencesLocation == NamespaceReferencesLocation.FileTop;
      rbNamespaceTop.Checked = settings.NamespaceReferencesLocation == NamespaceReferencesLocation.FirstInNamespace;
    }

    private void OptOrganization_PreparePage(object sender, OptionsPageStorageEventArgs ea)
    {
      Reload(ea.Storage);
    }

    private void OptOrganization_CommitChanges(object sender, CommitChangesEventArgs ea)
    {
      // The event's storage is disposed when this block ends, after Save has written to it.
      using (DecoupledStorage storage = ea.Storage)
      {
        CodeOrganizationSettings settings = new CodeOrganizationSettings();
        // The new object starts at defaults, so a differing value (for example unchecking member
        // sections: true becomes false) runs the setter, which saves to this page's static Storage
        // before the explicit Save below writes to the event's storage.
        settings.UseMemberSections = chkUseMemberSections.Checked;
        // Any state other than rbFileTop checked, including neither button checked, is stored as
        // FirstInNamespace.
        if( rbFileTop.Checked ) {
          settings.NamespaceReferencesLocation = NamespaceReferencesLocation.FileTop;

        }
        else {
          settings.NamespaceReferencesLocation = NamespaceReferencesLocation.FirstInNamespace;
        }
        settings.Save(storage);
      }
    }

    /// <summary>
    /// Only the controls change; storage is written when the page commits.
    /// </summary>
    private void OptOrganization_RestoreDefaults(object sender, OptionsPageEventArgs ea)
    {
      CodeOrganizationSettings settings = CodeOrganizationSettings.GetDefault();
      UpdateUI(settings);
    }

    public OptCodeStyleOrganization()
      : base()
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptCodeStyleOrganization));
      this.chkUseMemberSections = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.rbFileTop = new System.Windows.Forms.RadioButton();
      this.rbNamespaceTop = new System.Windows.Forms.RadioButton();
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseMemberSections.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // chkUseMemberSections
      // 
      this.chkUseMemberSections.Location = new System.Drawing.Point(8, 10);
      this.chkUseMemberSections.Margin = new System.Windows.Forms.Padding(2);
      this.chkUseMemberSections.Name = "chkUseMemberSections";
      this.chkUseMemberSections.Properties.Caption = "Use Member Sections";
      this.chkUseMemberSections.Size = new System.Drawing.Size(511, 18);
      this.chkUseMemberSections.TabIndex = 0;
      // 
      // labelControl1
      // 
      this.labelControl1.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
      this.labelControl1.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
      this.labelControl1.Location = new System.Drawing.Point(25, 29);
      this.labelControl1.Margin = new System.Windows.Forms.Padding(2);
      this.labelControl1.Name = "labelControl1";
      this.labelControl1.Size = new System.Drawing.Size(493, 39);
      this.labelControl1.TabIndex = 1;
      this.labelControl1.Text = resources.GetString("labelControl1.Text");
      // 
      // labelControl2
      // 
      this.labelControl2.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
      this.labelControl2.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
      this.labelControl2.Location = new System.Drawing.Point(10, 105);
      this.labelControl2.Margin = new System.Windows.Forms.Padding(2);
      this.labelControl2.Name = "labelControl2";
      this.labelControl2.Size = new System.Drawing.Size(493, 13);
      this.labelControl2.TabIndex = 2;
      this.labelControl2.Text = "Place namespace references:";
      // 
      // rbFileTop
      // 
      this.rbFileTop.AutoSize = true;
      this.rbFileTop.Checked = true;
      this.rbFileTop.Location = new System.Drawing.Point(25, 123);
      this.rbFileTop.Name = "rbFileTop";
      this.rbFileTop.Size = new System.Drawing.Size(85, 17);
      this.rbFileTop.TabIndex = 3;
      this.rbFileTop.TabStop = true;
      this.rbFileTop.Text = "At top of file";
      this.rbFileTop.UseVisualStyleBackColor = true;
      // 
      // rbNamespaceTop
      // 
      this.rbNamespaceTop.AutoSize = true;
      this.rbNamespaceTop.Location = new System.Drawing.Point(25, 146);
      this.rbNamespaceTop.Name = "rbNamespaceTop";
      this.rbNamespaceTop.Size = new System.Drawing.Size(197, 17);
      this.rbNamespaceTop.TabIndex = 4;
      this.rbNamespaceTop.Text = "At first statement inside namespace";
      this.rbNamespaceTop.UseVisualStyleBackColor = true;
      // 
      // OptCodeStyleOrganization
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.rbNamespaceTop);
      this.Controls.Add(this.rbFileTop);
      this.Controls.Add(this.labelControl2);
      this.Controls.Add(this.labelControl1);
      this.Controls.Add(this.chkUseMemberSections);
      this.Margin = new System.Windows.Forms.Padding(2);
      this.Name = "OptCodeStyleOrganization";
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptOrganization_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptOrganization_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptOrganization_RestoreDefaults);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseMemberSections.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    public static DecoupledStorage Storage
    {
      get
      {
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      }
    }
    
    public override string Category
    {
      get
      {
        return GetCategory();
      }
    }

    public override string PageName
    {
      get
      {
        return GetPageName();
      }
    }
    
    public static string FullPath
    {
      get
      {
        // Gives "Editor\Code Style\Organization", the path Show hands to the Options command.
        return GetCategory() + @"\" + GetPageName();
      }
    }
    
    public static void Show()
    {
      CodeRush.Command.Execute("Options", FullPath);
    }

  }
}
