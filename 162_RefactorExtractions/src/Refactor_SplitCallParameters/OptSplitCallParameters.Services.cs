/*
 * Moves option values between storage, the options object and the page's controls. Every load goes
 * through SplitCallParametersOptions.LoadFrom, and the public parameterless LoadOptions lets code
 * outside the page read the current settings.
 */
using System;
using DevExpress.CodeRush.Core;

namespace Refactor_SplitCallParameters
{
  partial class OptSplitCallParameters
  {
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
      TransferOptionsToUI(LoadOptions(ea.Storage));
    }

    private void TransferOptionsToUI(SplitCallParametersOptions options)
    {
      if (options == null)
        throw new ArgumentNullException("options");
      // Only the chosen box is set here; both check edits share RadioGroupIndex 0, so the other is
      // expected to clear. The resulting CheckedChanged runs UpdateUI before IndentFirst is
      // applied below.
      if (options.ParameterAlignment == ParameterAlignment.WithMethod)
        cbAlignMethod.Checked = true;
      else
        cbAlignParam.Checked = true;

      spinCount.Value = options.ParamsCount;
      chkIndentFirst.Checked = options.IndentFirst;
    }

    private SplitCallParametersOptions GetOptionsFromUI()
    {
      SplitCallParametersOptions result = new SplitCallParametersOptions();
      if (cbAlignMethod.Checked)
        result.ParameterAlignment = ParameterAlignment.WithMethod;
      else
        result.ParameterAlignment = ParameterAlignment.WithParam;
      // The spin editor is limited to 2 through 99, so the decimal always fits an Int32.
      result.ParamsCount = (Int32)spinCount.Value;
      result.IndentFirst = chkIndentFirst.Checked;
      return result;
    }

    private static SplitCallParametersOptions LoadOptions(DecoupledStorage storage)
    {
      if (storage == null)
        throw new ArgumentNullException("storage");
      return SplitCallParametersOptions.LoadFrom(storage);
    }

    public static SplitCallParametersOptions LoadOptions()
    {
      // Storage builds a new storage object on each read, so this one is disposed once the values
      // have been copied out.
      using (DecoupledStorage storage = Storage)
      {
        return LoadOptions(storage);
      }
    }
  }
}
