/*
 * Holds the three split settings: alignment mode, required parameter count and indent-first. Each
 * new instance starts from the defaults of declaration alignment, 3 and no indent. Load overlays
 * values from the "General" section of a storage, and Save writes the same three keys back.
 */
using System;
using DevExpress.CodeRush.Core;

namespace Refactor_SplitCallParameters
{
  public class SplitCallParametersOptions
  {
    // Defaults
    const ParameterAlignment ENUM_ParameterAlignmentDefault = ParameterAlignment.WithMethod;
    const Int32 INT_MinimalParamsCount = 3;
    const bool DEFAULT_IndentFirst = false;

    ParameterAlignment _ParameterAlignment;
    Int32 _ParamsCount;
    bool _IndentFirst;

    /// <summary>
    /// Because the constructor applies the defaults, LoadFrom and Default both start from the same
    /// values.
    /// </summary>
    public SplitCallParametersOptions()
    {
      ResetToDefaults();
    }

    private void ResetToDefaults()
    {
      _ParamsCount = INT_MinimalParamsCount;
      _ParameterAlignment = ParameterAlignment.WithMethod;
      _IndentFirst = DEFAULT_IndentFirst;
    }

    #region Persistance related members
    public static SplitCallParametersOptions LoadFrom(DecoupledStorage storage)
    {
      SplitCallParametersOptions result = new SplitCallParametersOptions();
      result.Load(storage);
      return result;
    }
    /// <summary>
    /// A null storage leaves the current values unchanged, and each missing key falls back to its
    /// default, so a partly saved page still loads.
    /// </summary>
    public void Load(DecoupledStorage storage)
    {
      if (storage == null)
        return;
      _ParameterAlignment = (ParameterAlignment)storage.ReadEnum("General", "ParameterAlignment", typeof(ParameterAlignment), ParameterAlignment.WithMethod);
      _ParamsCount = storage.ReadInt32("General", "ParamsCount", INT_MinimalParamsCount);
      _IndentFirst = storage.ReadBoolean("General", "IndentFirst", DEFAULT_IndentFirst);
    }

    public void Save(DecoupledStorage storage)
    {
      if (storage == null)
        return;
      storage.WriteEnum("General", "ParameterAlignment", _ParameterAlignment);
      storage.WriteInt32("General", "ParamsCount", _ParamsCount);
      storage.WriteBoolean("General", "IndentFirst", _IndentFirst);
    }

    /// <summary>
    /// Returns a new object on every read, so changing the returned defaults never affects later
    /// callers.
    /// </summary>
    public static SplitCallParametersOptions Default { get { return new SplitCallParametersOptions(); } }
    #endregion

    public ParameterAlignment ParameterAlignment
    {
      get { return _ParameterAlignment; }
      set
      {
        if (_ParameterAlignment == value)
          return;

        _ParameterAlignment = value;
      }
    }
    /// <summary>
    /// No range check is made here; the page's spin editor limits the value to 2 through 99.
    /// </summary>
    public Int32 ParamsCount
    {
      get { return _ParamsCount; }
      set { _ParamsCount = value; }
    }
    public Boolean IndentFirst
    {
      get { return _IndentFirst; }
      set { _IndentFirst = value; }
    }
  }
}
