/*
 * Options page filed under Editor\Refactoring as "Reorder Parameters", with three check boxes
 * stored as booleans in the Flags section of that page's storage. PreparePage and storage change
 * notifications load the boxes, and CommitChanges writes them back. RestoreDefaults resets them to
 * the values LoadOptions falls back to when a flag is missing. The static Storage property opens
 * the same storage without needing an instance.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace Refactor_ReorderParams
{
  public class OptParamReorder : DevExpress.CodeRush.Core.OptionsPage
  {
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkLeaveChanges;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseAnimation;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseCodeHint;
    private TableLayoutPanel tableLayoutPanel1;
    private System.ComponentModel.Container components = null;

    public OptParamReorder()
    {
      InitializeComponent();
    }
    protected override void Initialize() 
    {
      base.Initialize();
    }
    public static string GetCategory() 
    {
      return @"Editor\Refactoring";
    }
    public static string GetPageName()
    {
      return "Reorder Parameters";
    }
    /// <summary>
    /// Asks CodeRush for the storage of this category and page on each read.
    /// </summary>
    public static DecoupledStorage Storage
    {
      get
      {
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      }
    }
    public override string Category
    {
      get { return GetCategory(); }
    }
    public override string PageName
    {
      get { return GetPageName(); }
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptParamReorder));
      this.chkLeaveChanges = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkUseAnimation = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkUseCodeHint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.chkLeaveChanges.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseAnimation.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseCodeHint.Properties)).BeginInit();
      this.tableLayoutPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // chkLeaveChanges
      // 
      resources.ApplyResources(this.chkLeaveChanges, "chkLeaveChanges");
      this.chkLeaveChanges.Name = "chkLeaveChanges";
      this.chkLeaveChanges.Properties.Caption = resources.GetString("chkLeaveChanges.Properties.Caption");
      // 
      // chkUseAnimation
      // 
      resources.ApplyResources(this.chkUseAnimation, "chkUseAnimation");
      this.chkUseAnimation.Name = "chkUseAnimation";
      this.chkUseAnimation.Properties.Caption = resources.GetString("chkUseAnimation.Properties.Caption");
      // 
      // chkUseCodeHint
      // 
      resources.ApplyResources(this.chkUseCodeHint, "chkUseCodeHint");
      this.chkUseCodeHint.Name = "chkUseCodeHint";
      this.chkUseCodeHint.Properties.Caption = resources.GetString("chkUseCodeHint.Properties.Caption");
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.chkUseAnimation, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.chkLeaveChanges, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.chkUseCodeHint, 0, 1);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // OptParamReorder
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "OptParamReorder";
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptParamReorder_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptParamReorder_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptParamReorder_RestoreDefaults);
      ((System.ComponentModel.ISupportInitialize)(this.chkLeaveChanges.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseAnimation.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseCodeHint.Properties)).EndInit();
      this.tableLayoutPanel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Disposes the component container only when disposing explicitly and the container exists.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose (disposing);
    }
    #region Helpers

    #region HandleOptionsChanged

    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
      LoadOptions(ea.Storage);
    }
    #endregion 

    #region Load Options

    /// <summary>
    /// The using block disposes the passed storage once the three flags are written.
    /// </summary>
    private void SaveOptions(DecoupledStorage storage)
    {
      using (storage)
      {
        storage.WriteBoolean("Flags", "LeaveChanges", chkLeaveChanges.Checked);
        storage.WriteBoolean("Flags", "UseAnimation", chkUseAnimation.Checked);
        storage.WriteBoolean("Flags", "UseCodeHint", chkUseCodeHint.Checked);
      }
    }
    /// <summary>
    /// Missing values fall back to LeaveChanges off and the other two on, and the storage is
    /// disposed afterwards.
    /// </summary>
    private void LoadOptions(DecoupledStorage storage)
    {
      using (storage)
      {
        chkLeaveChanges.Checked = storage.ReadBoolean("Flags", "LeaveChanges", false);
        chkUseAnimation.Checked = storage.ReadBoolean("Flags", "UseAnimation", true);
        chkUseCodeHint.Checked = storage.ReadBoolean("Flags", "UseCodeHint", true);        
      }
    }
    #endregion
    #endregion

    #region VS event handlers

    private void OptParamReorder_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
    {
      SaveOptions(ea.Storage);
    }

    private void OptParamReorder_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
    {
      LoadOptions(ea.Storage);
    }

    /// <summary>
    /// Resets the boxes to the LoadOptions fallbacks without writing them; they are stored only
    /// when CommitChanges fires.
    /// </summary>
    private void OptParamReorder_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
    {
      chkLeaveChanges.Checked = false;
      chkUseAnimation.Checked = true;
      chkUseCodeHint.Checked = true;
    }

    #endregion
  }
}
