/*
 * Holds one setting: when to show the target picker for placing the Wait call. It is read from and
 * written to a DecoupledStorage under section "General", key "ShowWaitCallPicker". Every new
 * instance, Default included, starts at NotShowWhenOneLocation, and that value is also used when
 * the stored key is absent.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_Parallel
{
  public class ParallelOptions
  {
    private const string STR_ShowWaitCallPicker = "ShowWaitCallPicker";

    private const ShowWaitTargetPicker DefaultShowPickerMode = ShowWaitTargetPicker.NotShowWhenOneLocation;

    ShowWaitTargetPicker _ShowPickerMode;

    public ParallelOptions()
    {
      _ShowPickerMode = DefaultShowPickerMode;
    }


    /// <summary>
    /// Null storage leaves the current value unchanged.
    /// </summary>
    public void Load(DecoupledStorage storage)
    {
      if (storage == null)
        return;

      _ShowPickerMode = (ShowWaitTargetPicker)storage.ReadEnum("General", STR_ShowWaitCallPicker,
        typeof(ShowWaitTargetPicker), DefaultShowPickerMode);
    }

    public void Save(DecoupledStorage storage)
    {
      if (storage == null)
        return;

      storage.WriteEnum("General", STR_ShowWaitCallPicker, _ShowPickerMode);
    }

    /// <summary>
    /// Each call returns a new instance, so a caller changing it affects no other caller.
    /// </summary>
    public static ParallelOptions Default
    {
      get
      {
        return new ParallelOptions();
      }
    }

    public ShowWaitTargetPicker ShowTargetPickerMode
    {
      set
      {
        _ShowPickerMode = value;
      }
      get
      {
        return _ShowPickerMode;
      }
    }
  }
}
