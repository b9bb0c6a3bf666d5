/*
 * Holds fixed integer command ids and three GUIDs, plus two process-wide boolean options that are
 * loaded from and saved to a DecoupledStorage. Each GUID is kept both as a string constant and as
 * a Guid parsed from it. Load and Save use the same "General" keys, so a saved value reads back on
 * the next Load.
 */
using System;

namespace DevExpress.Refactor.Core {
  public sealed class Constants {
    public const int IDM_ST_REFACTOR = 0x101,
      IDM_CXT_REFACTOR = 0x102,

      icmdRefactorFirst = 0x2001,

      icmdRefactorLast = 0x2025,
      icmdSurroundWith = 0x2200;

    private Constants() {
    }
  }

  public class EarlyExperienceOptions {
    public EarlyExperienceOptions() {
    }
    /// <summary>
    /// A null storage returns at once and leaves both flags as they were; a key missing from the
    /// store reads back as Default, which is false.
    /// </summary>
    public static void Load(CodeRush.Core.DecoupledStorage storage) {
      if(storage == null)
        return;
      _Enabled = storage.ReadBoolean("General", "Enabled", Default);
      _UseAdvancedChecks = storage.ReadBoolean("General", "UseAdvancedChecks", Default);
    }
    public static void Save(CodeRush.Core.DecoupledStorage storage) {
      if(storage == null)
        return;
      // Key names and section must match Load exactly, or saved values would be read back as
      // Default.
      storage.WriteBoolean("General", "Enabled", _Enabled);
      storage.WriteBoolean("General", "UseAdvancedChecks", _UseAdvancedChecks);
    }

    public static bool Default {
      get { return false; }
    }

    /// <summary>
    /// Static, so every reader in the process shares one pair of values until Load or a setter
    /// changes them.
    /// </summary>
    private static bool _Enabled,
      _UseAdvancedChecks;
    public static bool Enabled {
      get { return _Enabled; }
      set { _Enabled = value; }
    }
    public static bool UseAdvancedChecks {
      get { return _UseAdvancedChecks; }
      set { _UseAdvancedChecks = value; }
    }
  }

  public sealed class Guids {
    private Guids() {
    }
    /// <summary>
    /// The string form is a compile-time constant and can appear in attribute arguments; the Guid
    /// below is parsed from it once, when the type is initialized.
    /// </summary>
    public const string PKG_Refactor = "02BD4ECB-C032-4ced-B3C1-51AD29309225";
    public static readonly Guid PKGID_Refactor = 
      new Guid(PKG_Refactor);

    public const string CMD_Refactor = "DC440E6D-EDD9-4B69-9244-E1E0A356B98B";
    public static readonly Guid CMDID_Refactor = 
      new Guid(CMD_Refactor);

    public const string GRP_Refactor = "AE323270-FC0D-4516-8B16-9730CDFDEBAE";
    public static readonly Guid GRPID_Refactor = new Guid(GRP_Refactor);
  }
}
