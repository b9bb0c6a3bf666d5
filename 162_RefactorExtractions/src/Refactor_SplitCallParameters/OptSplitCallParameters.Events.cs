/*
 * Routes the options page's events to the load, save and default helpers. Commit saves what the
 * controls show, Prepare fills the controls from storage, and Restore Defaults fills them from a
 * new default options object.
 */
using System;
using DevExpress.CodeRush.Core;

namespace Refactor_SplitCallParameters
{
  partial class OptSplitCallParameters
  {
    private void OptSplitCallParameters_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
    {
      GetOptionsFromUI().Save(ea.Storage);
    }

    private void OptSplitCallParameters_PreparePage(object sender, OptionsPageStorageEventArgs ea)
    {
      TransferOptionsToUI(LoadOptions(ea.Storage));
    }

    private void OptSplitCallParameters_RestoreDefaults(object sender, OptionsPageEventArgs ea)
    {
      TransferOptionsToUI(SplitCallParametersOptions.Default);
    }
    #region Check for valid tab stops
    private void cbAlignParam_CheckedChanged(object sender, EventArgs e)
    {
      UpdateUI();
    }

    private void cbAlignMethod_CheckedChanged(object sender, EventArgs e)
    {
      UpdateUI();
    }

    /// <summary>
    /// Indent-first applies only to declaration-based alignment. When that choice is off, the box
    /// is disabled and also cleared, so a checked but unreachable value is not saved by
    /// GetOptionsFromUI.
    /// </summary>
    private void UpdateUI()
    {
      if (cbAlignMethod.Checked)
      {
        chkIndentFirst.Enabled = true;
      }
      else
      {
        chkIndentFirst.Enabled = false;
        chkIndentFirst.Checked = false;
      }
    }
    #endregion

    private void chkIndentFirst_CheckedChanged(object sender, EventArgs e)
    {

    }
  }
}
