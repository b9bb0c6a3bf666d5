/*
 * Options page that shows and edits the naming settings for encapsulated members. Settings go from
 * storage through Reload into UpdateUI(settings), which sets the checks and then calls the
 * parameterless UpdateUI to enable dependent controls and refresh the example captions.
 * PreparePage and option-change notifications reload from storage, and RestoreDefaults fills the
 * controls from EncapsulateMemberOptions.GetDefault. CommitChanges reads the controls back into a
 * new EncapsulateMemberOptions and saves it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Refactor_EncapsulateMember {

  [UserLevel(UserLevel.NewUser)]
  public class OptEncapsulateMember : OptionsPage {
    IContainer components;
    private Label lblCaption;
    private CheckEdit cbUseFieldName;
    private CheckEdit cbSeparateNameWithUnderscore;
    private Label lblFieldNamePosition;
    private CheckEdit cbFieldNameMemberName;
    private CheckEdit cbMemberNameFieldName;
    protected override void Initialize() {
      base.Initialize();
    }
    public static string GetCategory() {
      return @"Editor\Refactoring";
    }
    public static string GetPageName() {
      return "Encapsulate Member";
    }

    /// <summary>
    /// Unchecking the field-name option disables the separator and position choices but leaves
    /// their checked values unchanged.
    /// </summary>
    void UpdateUI() {
      bool enabled = cbUseFieldName.Checked;
      cbSeparateNameWithUnderscore.Enabled = enabled;
      lblFieldNamePosition.Enabled = enabled;
      cbFieldNameMemberName.Enabled = enabled;
      cbMemberNameFieldName.Enabled = enabled;
      // With the separator checked, the captions read “MyTimer_Tick” and “Tick_MyTimer”. Without
      // it, the names are joined directly.
      string separator = cbSeparateNameWithUnderscore.Checked ? "_" : string.Empty;
      cbFieldNameMemberName.Text = string.Format("Field name followed by member name (e.g., “MyTimer{0}Tick”)", separator);
      cbMemberNameFieldName.Text = string.Format("Member name followed by field name (e.g., “Tick{0}MyTimer”)", separator);
    }
    void UpdateUI(EncapsulateMemberOptions settings) {
      cbUseFieldName.Checked = settings.UseFieldName;
      cbSeparateNameWithUnderscore.Checked = settings.SeparateFieldName;
      // Any position other than Begin selects the second choice, so both radio choices are set
      // here.
      bool fieldNameBeginning = settings.FieldNamePosition == FieldNamePosition.Begin;
      cbFieldNameMemberName.Checked = fieldNameBeginning;
      cbMemberNameFieldName.Checked = !fieldNameBeginning;
      // This must run after the checks are set, so that enabling and captions match the loaded
      // values.
      UpdateUI();
    }
    void Reload(DecoupledStorage storage) {
      EncapsulateMemberOptions settings = EncapsulateMemberOptions.LoadFrom(storage);
      UpdateUI(settings);
    }
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
      Reload(ea.Storage);
    }
    public static DecoupledStorage Storage {
      get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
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
    /// <summary>
    /// This yields "Editor\Refactoring\Encapsulate Member", which Show passes to the Options
    /// command.
    /// </summary>
    public static string FullPath {
      get { return GetCategory() + @"\" + GetPageName(); }
    }
    public static void Show() {
      CodeRush.Command.Execute(@"Options", FullPath);
    }

    private void OptEncapsulateMember_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      Reload(ea.Storage);
    }
    private void OptEncapsulateMember_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      EncapsulateMemberOptions settings = EncapsulateMemberOptions.GetDefault();
      UpdateUI(settings);
    }
    private void OptEncapsulateMember_CommitChanges(object sender, CommitChangesEventArgs ea) {
      // The storage is disposed when the block ends, after Save has run.
      using (DecoupledStorage storage = new DecoupledStorage(typeof(OptEncapsulateMember))) {
        EncapsulateMemberOptions settings = new EncapsulateMemberOptions();
        settings.UseFieldName = cbUseFieldName.Checked;
        settings.SeparateFieldName = cbSeparateNameWithUnderscore.Checked;
        // Only the first choice is read, so End is saved whenever it is unchecked.
        settings.FieldNamePosition = cbFieldNameMemberName.Checked ? FieldNamePosition.Begin : FieldNamePosition.End;
        settings.Save(storage);
      }
    }

    /// <summary>
    /// The designer also wires this handler to cbUseFieldName, so toggling either check refreshes
    /// the dependent state.
    /// </summary>
    private void cbSeparateNameWithUnderscore_CheckedChanged(object sender, EventArgs e) {
      UpdateUI();
    }
    #region Designer code
    public OptEncapsulateMember() {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptEncapsulateMember));
      this.lblCaption = new System.Windows.Forms.Label();
      this.cbUseFieldName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.cbSeparateNameWithUnderscore = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.lblFieldNamePosition = new System.Windows.Forms.Label();
      this.cbFieldNameMemberName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.cbMemberNameFieldName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.cbUseFieldName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbSeparateNameWithUnderscore.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbFieldNameMemberName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbMemberNameFieldName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // lblCaption
      // 
      this.lblCaption.AutoSize = true;
      this.lblCaption.Location = new System.Drawing.Point(13, 9);
      this.lblCaption.Name = "lblCaption";
      this.lblCaption.Size = new System.Drawing.Size(472, 13);
      this.lblCaption.TabIndex = 0;
      this.lblCaption.Text = "This page affects Encapsulate Event, Encapsulate Method, and Encapsulate Property" +
          " refactorings";
      // 
      // cbUseFieldName
      // 
      this.cbUseFieldName.Location = new System.Drawing.Point(14, 34);
      this.cbUseFieldName.Name = "cbUseFieldName";
      this.cbUseFieldName.Properties.Caption = "Use field name in encapsulated member name";
      this.cbUseFieldName.Size = new System.Drawing.Size(502, 18);
      this.cbUseFieldName.TabIndex = 3;
      this.cbUseFieldName.ToolTip = resources.GetString("cbUseFieldName.ToolTip");
      this.cbUseFieldName.CheckedChanged += new System.EventHandler(this.cbSeparateNameWithUnderscore_CheckedChanged);
      // 
      // cbSeparateNameWithUnderscore
      // 
      this.cbSeparateNameWithUnderscore.Location = new System.Drawing.Point(28, 61);
      this.cbSeparateNameWithUnderscore.Name = "cbSeparateNameWithUnderscore";
      this.cbSeparateNameWithUnderscore.Properties.Caption = "Separate field name and member name with an underscore character";
      this.cbSeparateNameWithUnderscore.Size = new System.Drawing.Size(488, 18);
      this.cbSeparateNameWithUnderscore.TabIndex = 4;
      this.cbSeparateNameWithUnderscore.CheckedChanged += new System.EventHandler(this.cbSeparateNameWithUnderscore_CheckedChanged);
      // 
      // lblFieldNamePosition
      // 
      this.lblFieldNamePosition.AutoSize = true;
      this.lblFieldNamePosition.Location = new System.Drawing.Point(27, 87);
      this.lblFieldNamePosition.Name = "lblFieldNamePosition";
      this.lblFieldNamePosition.Size = new System.Drawing.Size(100, 13);
      this.lblFieldNamePosition.TabIndex = 5;
      this.lblFieldNamePosition.Text = "Field name position:";
      // 
      // cbFieldNameMemberName
      // 
      this.cbFieldNameMemberName.Location = new System.Drawing.Point(28, 108);
      this.cbFieldNameMemberName.Name = "cbFieldNameMemberName";
      this.cbFieldNameMemberName.Properties.Caption = "Field name followed by member name (e.g., “MyTimerTick”)";
      this.cbFieldNameMemberName.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio06;
      this.cbFieldNameMemberName.Properties.RadioGroupIndex = 0;
      this.cbFieldNameMemberName.Size = new System.Drawing.Size(488, 18);
      this.cbFieldNameMemberName.TabIndex = 6;
      // 
      // cbMemberNameFieldName
      // 
      this.cbMemberNameFieldName.Location = new System.Drawing.Point(28, 133);
      this.cbMemberNameFieldName.Name = "cbMemberNameFieldName";
      this.cbMemberNameFieldName.Properties.Caption = "Member name followed by field name (e.g., “TickMyTimer”)";
      this.cbMemberNameFieldName.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio06;
      this.cbMemberNameFieldName.Properties.RadioGroupIndex = 0;
      this.cbMemberNameFieldName.Size = new System.Drawing.Size(488, 18);
      this.cbMemberNameFieldName.TabIndex = 7;
      this.cbMemberNameFieldName.TabStop = false;
      // 
      // OptEncapsulateMember
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.cbMemberNameFieldName);
      this.Controls.Add(this.cbFieldNameMemberName);
      this.Controls.Add(this.lblFieldNamePosition);
      this.Controls.Add(this.cbSeparateNameWithUnderscore);
      this.Controls.Add(this.cbUseFieldName);
      this.Controls.Add(this.lblCaption);
      this.Name = "OptEncapsulateMember";
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptEncapsulateMember_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptEncapsulateMember_RestoreDefaults);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptEncapsulateMember_CommitChanges);
      ((System.ComponentModel.ISupportInitialize)(this.cbUseFieldName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbSeparateNameWithUnderscore.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbFieldNameMemberName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbMemberNameFieldName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

        }
    #endregion
  }
}
