using System;
using System.Windows.Forms;
using System.IO;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace ObmeLin
{
  public partial class FirstRunWindow : Form
  {
    const string STR_UpdateURL="http://www.updates.example/Support/Versions.xml";
    bool _LoadManually;
    public FirstRunWindow()
    {
      InitializeComponent();
      PrepareComponents();
    }

    private void PrepareComponents()
    {
      bool bShowedTrialProduct = false;
      foreach (ZenmeRixProduct DXProduct in ProductManager.Products)
      {
        if (DXProduct.ID == ProductIds.ZenmeRix)
        {
          lblCopyrightOne.Text = DXProduct.Copyright1;
          lblCopyrightTwo.Text = DXProduct.Copyright2;
          lblProductVersion.Text = "Version " + DXProduct.Version.ToString();
        }
        else if (!bShowedTrialProduct && ProductIds.IsIDEProductID(DXProduct.ID) && DXProduct.IsTrial)
        {
          bShowedTrialProduct = true;
        }
      }
      // Right-aligns the version label with a gap equal to its Top, counted from this.Right, and
      // puts the update link's right edge on the label's.
      lblProductVersion.Left = this.Right - lblProductVersion.Width - lblProductVersion.Top;
      lnkLblUpDate.Left = lblProductVersion.Right - lnkLblUpDate.Width;
    }

    private void SaveSettings()
    {
      bool? changedValue = null;
      // Compared with the value read in FirstRunWindow_Shown, so an unchanged checkbox passes null
      // and nothing is written.
      if (chkEditLoadManually.Checked != _LoadManually)
      {
        changedValue = chkEditLoadManually.Checked;
      }
      SaveSettings(rbLearningMode.Checked, changedValue);
    }

    public static bool NeedToShow()
    {
      // A set options scheme name means the dialog is not shown; otherwise it is shown only when
      // the options file name is empty or names no existing file.
      if (!String.IsNullOrEmpty(ZenmeRixPaths.GetInstance().OptionsSchemeName))
      {
        return false;
      }
      string OptionsFileName = OptFeatureEngine.Storage.FileName;
      if (String.IsNullOrEmpty(OptionsFileName) || !File.Exists(OptionsFileName))
      {
        return true;
      }
      return false;
    }

    public static void ShowWindow()
    {
      using (FirstRunWindow dlg = new FirstRunWindow())
      {
        dlg.ShowDialog(CodeRush.IDE);
      }
    }

    public static void SaveSettings(bool newUser, bool? loadManually)
    {
      FeatureEngineOptions FEOptions = new FeatureEngineOptions();
      FEOptions.SetDefault();
      // Both branches set the same features and shortcut modes; only ShowWindow differs.
      if (newUser)
      {
        FEOptions.ShowWindow = true;
        FEOptions.FeaturesMode = FeaturesMode.AllowExecuting;
        FEOptions.ConflictShortcutMode = ConflictShortcutsMode.DXShortcuts;
      }
      else
      {
        FEOptions.ShowWindow = false;
        FEOptions.FeaturesMode = FeaturesMode.AllowExecuting;
        FEOptions.ConflictShortcutMode = ConflictShortcutsMode.DXShortcuts;
      }
      FEOptions.Save(OptFeatureEngine.Storage);
      if (newUser)
      {
        SchemesHelper.SwitchScheme("FrictionFree");
        FEOptions.Save(OptFeatureEngine.Storage);
        CodeRush.Options.ReloadAll();
      }
      if (loadManually.HasValue)
      {
        ZenmeRixPaths.GetInstance().SetLoadManuallyValue(loadManually.Value);
      }
    }

    private void FirstRunWindow_Shown(object sender, EventArgs e)
    {
      _LoadManually = ZenmeRixPaths.GetInstance().LoadManually;
      chkEditLoadManually.Checked = _LoadManually;
    }

    #region Event Handlers

    private void btnRight_Click(object sender, EventArgs e)
    {
      this.SaveSettings();
      Close();
    }

    private void lnkLblUpDate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      CodeRush.ShowURL(STR_UpdateURL);
    }
    #endregion
  }
}
