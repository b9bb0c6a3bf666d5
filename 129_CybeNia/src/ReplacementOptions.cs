/*
 * Holds the three replacement settings in memory and moves them to and from one DecoupledStorage
 * section. The parameterless Load and Save open OptReplacement.Storage, pass it to the overloads
 * that take a storage, and dispose it afterwards; the overloads can also be called with a storage
 * the caller owns. A value that is missing from storage is read as its DEFAULT_ constant.
 */
using DevExpress.CodeRush.Core;

namespace CybeNia
{
  /// <summary >
  /// Contains all options what control Replacement Manager.
  /// </summary >
  public class ReplacementOptions
  {
    #region Constant Strings

    /// <summary>
    /// All three settings live under this one section, and the STR_ keys below name the entries
    /// within it. Renaming any of these strings leaves previously saved values unmatched, so they
    /// load as their defaults.
    /// </summary>
    private const string SECTION_Replacement = "Replacement";

    private const string STR_ShowDialog = "ShowDialog";
    private const string STR_DialogMode = "Dialog Mode";
    private const string STR_SetFocusToWindow = "SetFocusToWindow";

    #endregion Constant Strings

    #region Private Field

    private const bool DEFAULT_ShowDialog = false;
    private const bool DEFAULT_SetFocusToWindow = false;
    private const DialogMode DEFAULT_DialogMode = DialogMode.Hint;

    private bool _ShowDialog;
    private bool _SetFocusToWindow;
    private DialogMode _DialogMode;

    #endregion Private Field

    #region Fields

    /// <summary>
    /// Shared instance built with the constructor's defaults; nothing here loads it from storage,
    /// so its values stay at the defaults until Load is called on it.
    /// </summary>
    public static readonly ReplacementOptions Default = new ReplacementOptions();

    #endregion Fields

    #region Constructors

    public ReplacementOptions( )
    {
      ResetToDefaults();
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// ShowDialog, DialogMode and SetFocusToWindow are read and written.
    /// </summary>
    public void Load( DevExpress.CodeRush.Core.DecoupledStorage storage )
    {
      _ShowDialog = storage.ReadBoolean( SECTION_Replacement, STR_ShowDialog, DEFAULT_ShowDialog );
      _DialogMode = storage.ReadEnum<DialogMode>( SECTION_Replacement, STR_DialogMode, DEFAULT_DialogMode );
      _SetFocusToWindow = storage.ReadBoolean( SECTION_Replacement, STR_SetFocusToWindow, DEFAULT_SetFocusToWindow );
    }

    /// <summary>
    /// Loads user settings from state file.
    /// </summary>
    public void Load()
    {
      // The using block disposes the storage once Load returns, and also when reading throws.
      using( DecoupledStorage storage = OptReplacement.Storage )
      {
        Load( storage );
      }
    }

    public void Save( DevExpress.CodeRush.Core.DecoupledStorage storage )
    {
      storage.WriteBoolean( SECTION_Replacement, STR_ShowDialog, _ShowDialog );
      // Written under the same section and key that Load reads with ReadEnum<DialogMode>, so the
      // two calls must keep the same names.
      storage.WriteEnum( SECTION_Replacement, STR_DialogMode, _DialogMode );
      storage.WriteBoolean( SECTION_Replacement, STR_SetFocusToWindow, _SetFocusToWindow );
    }

    public void Save()
    {
      using( DecoupledStorage storage = OptReplacement.Storage )
      {
        Save( storage );
      }
    }

    /// <summary>
    /// ShowDialog and DialogMode are reset. SetFocusToWindow keeps its current value; on a
    /// new instance this is the zero value of its type.
    /// </summary>
    public void ResetToDefaults( )
    {
      _ShowDialog = DEFAULT_ShowDialog;
      _DialogMode = DEFAULT_DialogMode;
    }

    #endregion Methods

    #region Properties

    public bool ShowDialog
    {
      get
      {
        return _ShowDialog;
      }
      set
      {
        // Assigning the current value returns early; since neither branch does anything more, the
        // setter acts like the plain setters below.
        if ( _ShowDialog == value )
        {
          return;
        }
        _ShowDialog = value;
      }
    }

    public DialogMode DialogMode
    {
      get
      {
        return _DialogMode;
      }
      set
      {
        _DialogMode = value;
      }
    }

    public bool SetFocusToWindow
    {
      get
      {
        return _SetFocusToWindow;
      }
      set
      {
        _SetFocusToWindow = value;
      }
    }

    #endregion Properties
  }
}
