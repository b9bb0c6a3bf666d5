/*
 * Holds the settings for an extract-method refactoring and moves them to and from a
 * DecoupledStorage, with every key under the "General" section. The constructor sets the defaults,
 * and each read in Load passes those same values as its fallback argument. LoadFrom builds a
 * default instance and then overlays whatever Load reads. Save writes the same keys that Load
 * reads, so saving and then loading round-trips the persisted fields. ExtractedMethodName is never
 * read or written, so it lives only on the instance.
 */
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Windows;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_Extractions {
  public class ExtractMethodOptions {
    /// <summary>
    /// Shared by the constructor and by the ReturnFlagName read in Load, so both use the same
    /// default name.
    /// </summary>
    private const string STR_DefaultVariableNameForShouldReturn = "shouldReturn";
    private bool _AllowFunctions;
    private bool _ReturnIfOneOutParam;
    private bool _ReturnIfMoreThanOneOutParam;
    private bool _AllowReturns;
    private string _ReturnFlagName;
    /// <summary>
    /// Not persisted, so it starts null on every new or loaded instance until a caller sets it.
    /// </summary>
    private string _ExtractedMethodName;
    private ReturnParam _ReturnParam;
    private InsertCode _InsertCode;
    private bool _SmartPasteIsEnabled;
    private int _MaxNameLength;
    private InsertNewLine _NewLine;
    private bool _IsStaticMethod;
    /// <summary>
    /// Each value set here matches the fallback argument of the corresponding read in Load.
    /// </summary>
    public ExtractMethodOptions() {
      _AllowFunctions = true;
      _ReturnIfOneOutParam = true;
      _ReturnIfMoreThanOneOutParam = false;
      _ReturnParam = Refactor_Extractions.ReturnParam.LastAssignOut;
      _InsertCode = InsertCode.CallToExtractedFunction;
      _AllowReturns = true;
      _ReturnFlagName = STR_DefaultVariableNameForShouldReturn;
      _SmartPasteIsEnabled = true;
      _MaxNameLength = 20;
      _NewLine = InsertNewLine.None;
      _IsStaticMethod = true;
    }

    /// <summary>
    /// Starts from the constructor defaults, so any field Load does not touch keeps its default.
    /// </summary>
    public static ExtractMethodOptions LoadFrom(DecoupledStorage storage) {
      ExtractMethodOptions result = new ExtractMethodOptions();
      result.Load(storage);
      return result;
    }

    public void Load(DecoupledStorage storage) {
      // A null storage leaves every current value as it was instead of resetting to defaults.
      if (storage == null)
        return;
      _AllowFunctions = storage.ReadBoolean("General", "AllowFunctions", true);
      _ReturnIfOneOutParam = storage.ReadBoolean("General", "ReturnIfOneOutParam", true);
      _ReturnIfMoreThanOneOutParam = storage.ReadBoolean("General", "ReturnIfMoreThanOneOutParam", false);

      // Enums are read by their type and cast back, with the constructor's value as the fallback.
      _ReturnParam = (ReturnParam)storage.ReadEnum("General", "ReturnParam", typeof(ReturnParam), Refactor_Extractions.ReturnParam.LastAssignOut);
      _InsertCode = (InsertCode)storage.ReadEnum("General", "InsertCode", typeof(InsertCode), InsertCode.CallToExtractedFunction);
      _AllowReturns = storage.ReadBoolean("General", "AllowReturns", true);
      _ReturnFlagName = storage.ReadString("General", "ReturnFlagName", STR_DefaultVariableNameForShouldReturn);
      _SmartPasteIsEnabled = storage.ReadBoolean("General", "SmartPasteIsEnabled", true);
      _MaxNameLength = storage.ReadInt32("General", "MaxNameLength", 20);
      // The field is called _NewLine, but the storage key is "InsertNewLine", and Save uses that
      // same key.
      _NewLine = (InsertNewLine)storage.ReadEnum("General", "InsertNewLine", typeof(InsertNewLine), InsertNewLine.None);
      _IsStaticMethod = storage.ReadBoolean("General", "IsStaticMethod", true);
    }
    /// <summary>
    /// Writes the same eleven keys that Load reads; a null storage writes nothing.
    /// </summary>
    public void Save(DecoupledStorage storage) {
      if (storage == null)
        return;
      storage.WriteBoolean("General", "AllowFunctions", _AllowFunctions);
      storage.WriteBoolean("General", "ReturnIfOneOutParam", _ReturnIfOneOutParam);
      storage.WriteBoolean("General", "ReturnIfMoreThanOneOutParam", _ReturnIfMoreThanOneOutParam);

      storage.WriteEnum("General", "ReturnParam", _ReturnParam);
      storage.WriteEnum("General", "InsertCode", _InsertCode);
      storage.WriteBoolean("General", "AllowReturns", _AllowReturns);
      storage.WriteString("General", "ReturnFlagName", _ReturnFlagName);
      storage.WriteBoolean("General", "SmartPasteIsEnabled", _SmartPasteIsEnabled);
      storage.WriteInt32("General", "MaxNameLength", _MaxNameLength);
      storage.WriteEnum("General", "InsertNewLine", _NewLine);
      storage.WriteBoolean("General", "IsStaticMethod", _IsStaticMethod);
    }

    /// <summary>
    /// Returns a new instance on each access, so changes made to one result never reach another
    /// caller.
    /// </summary>
    public static ExtractMethodOptions Default { get { return new ExtractMethodOptions(); } }
    public bool AllowFunctions {
      get { return _AllowFunctions; }
      // An equal value returns early; otherwise the field is simply assigned, and the other
      // guarded setters work the same way.
      set {
        if (_AllowFunctions == value)
          return;
        _AllowFunctions = value;
      }
    }
    public bool ReturnIfOneOutParam {
      get { return _ReturnIfOneOutParam; }
      set {
        if (_ReturnIfOneOutParam == value)
          return;
        _ReturnIfOneOutParam = value;
      }
    }
    public bool ReturnIfMoreThanOneOutParam {
      get { return _ReturnIfMoreThanOneOutParam; }
      set {
        if (_ReturnIfMoreThanOneOutParam == value)
          return;
        _ReturnIfMoreThanOneOutParam = value;
      }
    }
    public ReturnParam ReturnParam {
      get { return _ReturnParam; }
      set {
        if (_ReturnParam == value)
          return;
        _ReturnParam = value;
      }
    }
    public InsertCode InsertCode {
      get { return _InsertCode; }
      set {
        if (_InsertCode == value)
          return;
        _InsertCode = value;
      }
    }
    public bool AllowReturns {
      get { return _AllowReturns; }
      set {
        if (_AllowReturns == value)
          return;
        _AllowReturns = value;
      }
    }
    public bool IsStaticMethod {
      get { return _IsStaticMethod; }
      set {
        if (_IsStaticMethod == value)
          return;
        _IsStaticMethod = value;
      }
    }
    public string ReturnFlagName {
      get { return _ReturnFlagName; }
      set {
        if (_ReturnFlagName == value)
          return;
        _ReturnFlagName = value;
      }
    }
    public bool SmartPasteIsEnabled {
      get { return _SmartPasteIsEnabled; }
      set {
        if (_SmartPasteIsEnabled == value)
          return;
        _SmartPasteIsEnabled = value;
      }
    }
    /// <summary>
    /// No range check: any int, including zero or a negative value, is stored and saved as given.
    /// </summary>
    public int MaxNameLength {
      get { return _MaxNameLength; }
      set { _MaxNameLength = value; }
    }
    public string ExtractedMethodName {
      get { return _ExtractedMethodName; }
      set { _ExtractedMethodName = value; }
    }
    /// <summary>
    /// True only for a non-null, non-empty name. For example, null or "" gives false, while "Foo"
    /// gives true.
    /// </summary>
    public bool OverrideExtractedMethodName { get { return _ExtractedMethodName != null && _ExtractedMethodName.Length > 0; } }
    /// <summary>
    /// Assigned without the equality check the other setters use, though the result is the same.
    /// </summary>
    public InsertNewLine NewLine {
      get { return _NewLine; }
      set { _NewLine = value; }
    }
  }
}
