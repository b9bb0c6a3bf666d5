/*
 * Holds the user options for encapsulating a field: where the new property goes, how references
 * are replaced, and two visibility flags, plus a FieldVisibilityAccordingOptions flag. Each
 * instance starts with the class defaults. Load overwrites them from a DecoupledStorage and Save
 * writes them back, both using the same "General" section and the same key names, so a saved set
 * reads back unchanged. LoadFrom combines construction and Load, and Default returns a fresh
 * default instance.
 */
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_Declarations
{
  public class EncapsulateFieldOptions
  {    
    //---------------------------- user options ------------------------------    
    private static MemberPosition ENUM_PropertyPosition_Default = MemberPosition.Here;
    /// <summary>
    /// These static defaults serve both ResetToDefaults and the fallback values in Load, so a key
    /// missing from storage reads as the same value a new instance has.
    /// </summary>
    private static ReplaceMethod ENUM_ReplaceMethod_Default = ReplaceMethod.RefactorCode;
    private static bool BOOL_UseSourceVisibility_Default = false;
    private static bool BOOL_ChangeFieldVisibility_Default = true;

    public EncapsulateFieldOptions()
    {
      // PropertyPosition is reset here too, so before Load it holds ENUM_PropertyPosition_Default.
      ResetToDefaults();
    }

    private void ResetToDefaults()
    {
      PropertyPosition = ENUM_PropertyPosition_Default;
      ReplaceMethod = ENUM_ReplaceMethod_Default;
      UseSourceVisibility = BOOL_UseSourceVisibility_Default;
      ChangeFieldVisibility = BOOL_ChangeFieldVisibility_Default;
      // This flag has no named default constant; the literal false here matches the fallback used
      // in Load.
      FieldVisibilityAccordingOptions = false;
    }

    public static EncapsulateFieldOptions LoadFrom(DecoupledStorage storage)
    {
      // Load is called on a freshly constructed instance, so any value it cannot read stays at its
      // default.
      EncapsulateFieldOptions options = new EncapsulateFieldOptions();
      options.Load(storage);
      return options;
    } 

    public void Load(DecoupledStorage storage)
    {
      // A null storage leaves every current value unchanged, which for LoadFrom means all
      // defaults.
      if (storage == null)
        return;
      // The key strings must match the ones in Save; renaming a key on one side only would make
      // that option silently fall back to its default.
      PropertyPosition = (MemberPosition)storage.ReadEnum("General", "PropertyPosition", typeof(MemberPosition), ENUM_PropertyPosition_Default);
      ReplaceMethod = (ReplaceMethod)storage.ReadEnum("General", "ReplaceMethod", typeof(ReplaceMethod), ENUM_ReplaceMethod_Default);
      UseSourceVisibility = storage.ReadBoolean("General", "UseSourceVisibility", BOOL_UseSourceVisibility_Default);
      ChangeFieldVisibility = storage.ReadBoolean("General", "ChangeFieldVisibility", BOOL_ChangeFieldVisibility_Default);
      FieldVisibilityAccordingOptions = storage.ReadBoolean("General", "FieldVisibilityAccordingOptions", false);
    }

    public void Save(DecoupledStorage storage)
    {
      if (storage == null)
        return;
      storage.WriteEnum("General", "PropertyPosition", PropertyPosition);
      storage.WriteEnum("General", "ReplaceMethod", ReplaceMethod);
      storage.WriteBoolean("General", "UseSourceVisibility", UseSourceVisibility);
      storage.WriteBoolean("General", "ChangeFieldVisibility", ChangeFieldVisibility);
      storage.WriteBoolean("General", "FieldVisibilityAccordingOptions", FieldVisibilityAccordingOptions);
    }

    public static EncapsulateFieldOptions Default
    {
      get
      {
        // A new instance is built on each read, so callers can change the returned options without
        // affecting later reads of Default.
        return new EncapsulateFieldOptions();
      }
    } 
    //---------------------------- end user options ------------------------------    
    private MemberPosition _PropertyPosition;
    public MemberPosition PropertyPosition
    {
      set { _PropertyPosition = value; }
      get { return _PropertyPosition; }
    }
    private ReplaceMethod _ReplaceMethod;
    public ReplaceMethod ReplaceMethod
    {
      set { _ReplaceMethod = value; }
      get { return _ReplaceMethod; }
    }
    private bool _UseSourceVisibility;
    public bool UseSourceVisibility
    {
      set { _UseSourceVisibility = value; }
      get { return _UseSourceVisibility; }
    }

    private bool _ChangeFieldVisibility;
    public bool ChangeFieldVisibility
    {
      set
      {
        // When the value is unchanged the setter returns early; otherwise it just stores the value
        // and nothing else runs.
        if (_ChangeFieldVisibility == value)
          return;
        _ChangeFieldVisibility = value;
      }
      get { return _ChangeFieldVisibility; }
    }

    private bool _FieldVisibilityAccordingOptions;
    public bool FieldVisibilityAccordingOptions
    {
      set
      {
        if (_FieldVisibilityAccordingOptions == value)
          return;
        _FieldVisibilityAccordingOptions = value;
      }
      get { return _FieldVisibilityAccordingOptions; }
    }
  }
}
