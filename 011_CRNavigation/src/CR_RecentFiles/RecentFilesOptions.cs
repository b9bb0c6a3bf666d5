/*
 * Holds the five recent-files settings in memory and moves them to and from a DecoupledStorage
 * under the "Options" section. The constructor applies the defaults. Load replaces every field
 * from storage, passing each default as the fallback, and Save writes every field back under the
 * same keys. The property setters only assign the value.
 */
using DevExpress.CodeRush.Core;

namespace CR_RecentFiles
{
	public class RecentFilesOptions
	{
    /// <summary>
    /// These defaults serve both the constructor and Load's fallbacks. DefaultNumFiles equals the
    /// options page's 500 minimum, and DefaultUseNetworkFiles equals the true default that
    /// RecentFilesPlugIn reads directly.
    /// </summary>
    const int DefaultNumFiles = 500;
    const string DefaultDefExt = "*"; 
    const bool DefaultDisplayTmpFiles = false;
    const bool DefaultUseNetworkFiles = true;
    const bool DefaultShowPathColumn = false;

    /// <summary>
    /// Section and key names in storage; renaming one changes where Load and Save look, and the
    /// plug-in reads the "Options"/"UseNetworkFiles" pair by its literal strings.
    /// </summary>
    private const string STR_Options = "Options";
    private const string STR_MaxCount = "MaxCount";
    private const string STR_DefFilterExt = "DefFilterExt";
    private const string STR_DisplayTmpFiles = "DisplayTmpFiles";
    private const string STR_UseNetworkFiles = "UseNetworkFiles";
    private const string STR_ShowPathColumn = "ShowPathColumn";

    private int _NumFiles;
    private string _DefExt;
    private bool _DisplayTmpFiles;
    private bool _UseNetworkFiles;
    private bool _ShowPathColumn;

    public RecentFilesOptions ()
    {
      this.ResetToDefaults ();
    }
    public void ResetToDefaults ()
    {
      _NumFiles = DefaultNumFiles;
      _DefExt = DefaultDefExt;
      _DisplayTmpFiles = DefaultDisplayTmpFiles;
      _UseNetworkFiles = DefaultUseNetworkFiles;
      _ShowPathColumn = DefaultShowPathColumn;
    }

    /// <summary>
    /// Each read passes the matching default constant as the fallback argument, so a key that was
    /// never saved yields its default.
    /// </summary>
    public void Load (DecoupledStorage storage)
    {
      _NumFiles = storage.ReadInt32(RecentFilesOptions.STR_Options, RecentFilesOptions.STR_MaxCount, RecentFilesOptions.DefaultNumFiles);
      _DefExt = storage.ReadString (RecentFilesOptions.STR_Options, RecentFilesOptions.STR_DefFilterExt, RecentFilesOptions.DefaultDefExt);
      _DisplayTmpFiles = storage.ReadBoolean (RecentFilesOptions.STR_Options, RecentFilesOptions.STR_DisplayTmpFiles, RecentFilesOptions.DefaultDisplayTmpFiles);
      _UseNetworkFiles = storage.ReadBoolean (RecentFilesOptions.STR_Options, RecentFilesOptions.STR_UseNetworkFiles, RecentFilesOptions.DefaultUseNetworkFiles);
      _ShowPathColumn  = storage.ReadBoolean (RecentFilesOptions.STR_Options, RecentFilesOptions.STR_ShowPathColumn, RecentFilesOptions.DefaultShowPathColumn);
    }

    public void Save (DecoupledStorage storage)
    {
      storage.WriteInt32 (RecentFilesOptions.STR_Options, RecentFilesOptions.STR_MaxCount, _NumFiles);
      storage.WriteString (RecentFilesOptions.STR_Options, RecentFilesOptions.STR_DefFilterExt, _DefExt);
      storage.WriteBoolean (RecentFilesOptions.STR_Options, RecentFilesOptions.STR_DisplayTmpFiles, _DisplayTmpFiles);
      storage.WriteBoolean (RecentFilesOptions.STR_Options, RecentFilesOptions.STR_UseNetworkFiles, _UseNetworkFiles);
      storage.WriteBoolean (RecentFilesOptions.STR_Options, RecentFilesOptions.STR_ShowPathColumn, _ShowPathColumn);
    }

    public int NumFiles
    {
      get { return _NumFiles; }
      set
      {
        // The equality check has no side effect, so this setter acts like a plain assignment; the
        // other four setters follow the same pattern.
        if (_NumFiles == value)
          return;
        _NumFiles = value;
      }
    }

    public string DefExt
    {
      get { return _DefExt; }
      set
      {
        if (_DefExt == value)
          return;
        _DefExt = value;
      }
    }

    public bool DisplayTmpFiles
    {
      get { return _DisplayTmpFiles; }
      set
      {
        if (_DisplayTmpFiles == value)
          return;
        _DisplayTmpFiles = value;
      }
    }

    public bool UseNetworkFiles
    {
      get { return _UseNetworkFiles; }
      set
      {
        if (_UseNetworkFiles == value)
          return;
        _UseNetworkFiles = value;
      }
    }

    public bool ShowPathColumn
    {
      get { return _ShowPathColumn; }
      set
      {
        if (_ShowPathColumn == value)
          return;
        _ShowPathColumn = value;
      }
    }

  }
}
