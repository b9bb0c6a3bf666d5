/*
 * Options page for profiling settings kept in a ProfilingOptions instance and stored under
 * Diagnostics\Profiling. PreparePage and HandleOptionsChanged reload _Options from the given
 * storage and copy it into the controls. RestoreDefaults swaps in the defaults and fills the
 * controls the same way. CommitChanges copies the controls back into _Options and saves them. The
 * checked list holds the EventProfilingInfo objects themselves, so a commit writes each check
 * state straight onto them. The Enable box switches the whole settings panel on or off.
 */
using System;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DX_Profiling
{
  [UserLevel(UserLevel.Expert)]
  public partial class OptProfiling : OptionsPage
  {
    protected override void Initialize()
    {
      base.Initialize();
    }
    public static string GetCategory()
    {
      return "Diagnostics";
    }

    public static string GetPageName()
    {
      return "Profiling";
    }

    /// <summary>
    /// Storage is found by the same category and page name that this page reports through Category
    /// and PageName.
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
        return GetCategory() + "\\" + GetPageName();
      }
    }

    /// <summary>
    /// Hides the base Show and opens the options dialog at the "Diagnostics\Profiling" path through
    /// the Options command.
    /// </summary>
    public static new void Show()
    {
      CodeRush.Command.Execute("Options", FullPath);
    }

    private ProfilingOptions _Options = new ProfilingOptions();

    #region Private methods

    /// <summary>
    /// Fills the controls from _Options. When there are no event infos, the list is left empty
    /// and the check boxes and time field are still filled.
    /// </summary>
    void OptionsToControls()
    {
      clbEvents.BeginUpdate();
      try
      {
        clbEvents.Items.Clear();
        if (_Options.EventProfilingInfos != null)
        for(int i = 0; i < _Options.EventProfilingInfos.Length; i++)
        {
          clbEvents.Items.Add(_Options.EventProfilingInfos[i], _Options.EventProfilingInfos[i].NeedsProfiling);
        }
      }
      finally
      {
        clbEvents.EndUpdate();  
      }

      chbEnable.Checked = _Options.Enable;
      chbEnableContentsProfiling.Checked = _Options.ProfileContentProviders;
      chbProfileParsing.Checked = _Options.ProfileParsing;
      chbProfileResolving.Checked = _Options.ProfileResolving;
      chbProfileTemplates.Checked = _Options.ProfileTemplateExpansion;
      chbLogToDisk.Checked = _Options.LogToDisk;
      chbProfileDocumentClosing.Checked = _Options.ProfileDocumentClosing;
      chbProfileTrainingWindow.Checked = _Options.ProfileTrainingWindow;
      chbProfileDebugVisualizer.Checked = _Options.ProfileDebugVisualizer;
      edTime.Text = _Options.TimeTolerance.ToString();
      // CheckedChanged fires only when the value changes, so the panel is synced here directly as
      // well.
      pnlSettings.Enabled = chbEnable.Checked;
    }

    void ControlsToOptions()
    {
      for(int i = 0; i < clbEvents.Items.Count; i++)
      {
        CheckedListBoxItem item = clbEvents.Items[i];
        EventProfilingInfo info = item.Value as EventProfilingInfo;
        if (info == null)
          continue;

        // This writes onto the objects held in _Options.EventProfilingInfos, so Save sees the new
        // flags. An indeterminate check state counts as not profiled.
        info.NeedsProfiling = (item.CheckState == CheckState.Checked);
      }

      _Options.Enable = chbEnable.Checked;
      _Options.ProfileContentProviders = chbEnableContentsProfiling.Checked;
      _Options.ProfileParsing = chbProfileParsing.Checked;
      _Options.ProfileResolving = chbProfileResolving.Checked;
      _Options.ProfileTemplateExpansion = chbProfileTemplates.Checked;
      _Options.ProfileDocumentClosing = chbProfileDocumentClosing.Checked;
      _Options.ProfileTrainingWindow = chbProfileTrainingWindow.Checked;
      _Options.ProfileDebugVisualizer = chbProfileDebugVisualizer.Checked;
      _Options.LogToDisk = chbLogToDisk.Checked;

      // An empty field becomes "0", and text that double.Parse cannot read also gives 0. For
      // example, "abc" yields a tolerance of 0. Parsing follows the current culture's number
      // format.
      string timeStr = edTime.Text;
      if (string.IsNullOrEmpty(timeStr))
        timeStr = "0";

      try
      {
        _Options.TimeTolerance = double.Parse(timeStr);
      }
      catch
      {
        _Options.TimeTolerance = 0;
      }
    }

    private void Reload(DecoupledStorage storage)
    {
      // Replaces _Options as a whole, so any unsaved edits in the controls are discarded.
      _Options = ProfilingOptions.LoadFrom(storage);
      OptionsToControls();
    }

    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
      Reload(ea.Storage);
    }

    static ProfilingOptions LoadOptions(DecoupledStorage storage)
    {
      return ProfilingOptions.LoadFrom(storage);
    }

    public static ProfilingOptions LoadOptions()
    {
      return LoadOptions(Storage);
    }
    #endregion

    private void OptProfiling_PreparePage(object sender, OptionsPageStorageEventArgs ea)
    {
      Reload(ea.Storage);
    }

    private void OptProfiling_RestoreDefaults(object sender, OptionsPageEventArgs ea)
    {
      // Only _Options and the controls change here; nothing reaches storage until CommitChanges.
      _Options = ProfilingOptions.GetDefaults();
      OptionsToControls();
    }

    private void OptProfiling_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
    {
      // The controls must be copied into _Options before Save; otherwise the stored values are the
      // ones last loaded.
      ControlsToOptions();
      _Options.Save(ea.Storage);
    }

    void SetCheckedForAll(CheckState state)
    {
      // The finally block makes sure EndUpdate runs even if setting a check state throws, so the
      // list is not left frozen.
      clbEvents.BeginUpdate();
      try
      {
        for (int i = 0; i < clbEvents.Items.Count; i++)
          clbEvents.Items[i].CheckState = state;
      }
      finally
      {
        clbEvents.EndUpdate();
      }
    }

    private void chbEnable_CheckedChanged(object sender, EventArgs e)
    {
      // The handler ignores any sender that is not a CheckEdit.
      CheckEdit chb = sender as CheckEdit;
      if (chb == null)
        return;

      pnlSettings.Enabled = chb.Checked;
    }

    private void btnSelectAll_Click(object sender, EventArgs e)
    {
      SetCheckedForAll(CheckState.Checked);
    }

    private void btnDeselectAll_Click(object sender, EventArgs e)
    {
      SetCheckedForAll(CheckState.Unchecked);
    }
  }
}
