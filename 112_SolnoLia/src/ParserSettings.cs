/*
 * Holds the parsing and painting options, reads them from a DecoupledStorage, writes them back,
 * and can return them to built-in defaults. Load reads each value under a section and key, falling
 * back to a default constant, and Store writes the values under the same section and key pairs
 * after clearing the storage. ResetToDefaults sets the fields from the same constants without
 * touching storage, so Store must follow if the reset should persist. AutoSelectParsingMode picks
 * a mode from a document's line count and assigns it through the ParsingMode property, so a real
 * change is logged.
 */
using System.Collections.Generic;
using System.Drawing;

using DevExpress.CodeRush.Diagnostics.Parser;
using DevExpress.CodeRush.Core;

namespace SolnoLia {
  public class ParserSettings{
    #region Constants
    // Sections
    private const string SECTION_PARSING = "Parsing";
    /// <summary>
    /// Section names group the keys in storage; Load and Store must use the same section for a key,
    /// or a stored value would be read back as its default.
    /// </summary>
    private const string SECTION_PAINTING = "Painting";

    // Options
    private const string KEY_PARSINGMODE = "ParsingMode";
    /// <summary>
    /// Load and Store find values by these exact strings, so changing one makes settings saved
    /// under the old text come back as defaults.
    /// </summary>
    private const string KEY_FULLPARSEONSAVE = "FullParseOnSave";
    private const string KEY_LINE_CHANGE_COMMIT_IDLE_TIME = "LineChangeCommitIdleTime";
    private const string KEY_CHANGE_IDLE_TIME = "ChangeIdleTime";
    private const string KEY_PARSING_MODE_THRESHOLD = "ParsingModeThreshold";
    private const string KEY_AUTO_PARSING_MODE = "AutoParsingMode";
    private const string KEY_PAINTINGENABLED = "Enabled";
    private const string KEY_TEXTINSERTIONSCOLOR = "TextInsertionsColor";
    private const string KEY_PARSEREGIONSCOLOR = "ParseRegionsColor";
    private const string KEY_NODESTOBEREPLACEDCOLOR = "NodesToReplaceColor";
    private const string KEY_LOGMESSAGES = "LogMessages";
    private const string KEY_DISABLEDLANGUAGES = "DisabledLanguages";
    private const string KEY_USEDELAYFORLARGESOLUTIONS = "UseDelayForLargeSolutions";
    private const string KEY_LARGESOLUTIONSIZE = "LargeSolutionSize";
    private const string KEY_WAITTIME = "WaitTime";
    private const string KEY_FULLPARSEAFTERTEMPLATEEXPANSION = "FullParseAfterTemplateEpansion";

    // Values
    private static readonly Color DEFAULT_TEXTINSERTIONSCOLOR = Color.FromArgb(25, Color.Red);
    /// <summary>
    /// Color.FromArgb(alpha, color) keeps the base color's RGB and replaces only alpha, so 25 and
    /// 30 out of 255 make these overlays mostly see-through, and 130 on the next line is about half
    /// opaque.
    /// </summary>
    private static readonly Color DEFAULT_PARSEREGIONSCOLOR = Color.FromArgb(30, Color.Blue);
    private static readonly Color DEFAULT_NODESTOBEREPLACEDCOLOR = Color.FromArgb(130, Color.Green);
    private const ParsingMode DEFAULT_PARSINGMODE = ParsingMode.Incremental;
    private const bool DEFAULT_FULLPARSEONSAVE = true;
    private const bool DEFAULT_FULLPARSEAFTERTEMPLATEEXPANSION = false;
    private const int DEFAULT_LINE_CHANGE_COMMIT_IDLE_TIME = 250;
    private const int DEFAULT_CHANGE_IDLE_TIME = 1000;
    /// <summary>
    /// Line-count limit used by AutoSelectParsingMode: with 1000, a 1000-line document gets Full
    /// parsing and a 1001-line one gets Incremental.
    /// </summary>
    private const int DEFAULT_PARSING_MODE_THRESHOLD = 1000;
    private const bool DEFAULT_AUTO_PARSING_MODE = true;
    private const bool DEFAULT_PAINTINGENABLED = false;
    private const bool DEFAULT_LOGMESSAGES = false;
    private const bool DEFAULT_USEDELAYFORLARGESOLUTIONS = false;
    private const int DEFAULT_LARGESOLUTIONSIZE = 300;
    private const int DEFAULT_WAITTIME = 30;
    #endregion

    /// <summary>
    /// Load and ResetToDefaults assign this field directly and so log nothing; only the ParsingMode
    /// setter logs a change.
    /// </summary>
    private ParsingMode _ParsingMode;
    private bool _FullParseOnSave;
    private bool _PaintingEnabled;
    private Color _TextInsertionsColor;
    private Color _ParseRegionsColor;
    private Color _NodesToBeReplacedColor;

    private int _LineChangeCommitIdleTime;
    private int _ChangeIdleTime;
    private bool _AutomaticParsingMode;
    private int _ParsingModeThreshold;

    private bool _LogMessages;
    /// <summary>
    /// Created once and never replaced; Load and ResetToDefaults clear and refill it in place, so a
    /// reference obtained from DisabledLanguages keeps showing the current contents.
    /// </summary>
    private List<string> _DisabledLanguages = new List<string>();

    private bool _UseDelayForLargeSolutions;
    private int _LargeSolutionSize;
    private int _WaitTime;

    private bool _FullParseAfterTemplateEpansion;
    /// <summary>
    /// Called only by the ParsingMode setter after a real change. Automatic has the same value as
    /// Incremental, so it logs the incremental message; a value outside the three named cases logs
    /// nothing.
    /// </summary>
    private void LogParsingModeChanged(ParsingMode mode) {
      switch (mode) {
        case ParsingMode.Incremental:
          Log.SendMsg("Incremental parsing turned on");
          break;
        case ParsingMode.Full:
          Log.SendMsg("Full parsing turned on");
          break;
        case ParsingMode.None:
          Log.SendMsg("Parsing turned off");
          break;
      }
    }
    /// <summary>
    /// Each read passes its default constant, which is what the field gets when the key has no
    /// stored value. The enum read takes the enum type and returns an object, hence the cast back
    /// to ParsingMode.
    /// </summary>
    public void Load(DecoupledStorage storage) {
      _ParsingMode = (ParsingMode)storage.ReadEnum(SECTION_PARSING, KEY_PARSINGMODE, typeof(ParsingMode), DEFAULT_PARSINGMODE);
      _FullParseOnSave = storage.ReadBoolean(SECTION_PARSING, KEY_FULLPARSEONSAVE, DEFAULT_FULLPARSEONSAVE);
      _FullParseAfterTemplateEpansion = storage.ReadBoolean(SECTION_PARSING, KEY_FULLPARSEAFTERTEMPLATEEXPANSION, DEFAULT_FULLPARSEAFTERTEMPLATEEXPANSION);
      _LineChangeCommitIdleTime = storage.ReadInt32(SECTION_PARSING, KEY_LINE_CHANGE_COMMIT_IDLE_TIME, DEFAULT_LINE_CHANGE_COMMIT_IDLE_TIME);
      _ChangeIdleTime = storage.ReadInt32(SECTION_PARSING, KEY_CHANGE_IDLE_TIME, DEFAULT_CHANGE_IDLE_TIME);
      _AutomaticParsingMode = storage.ReadBoolean(SECTION_PARSING, KEY_AUTO_PARSING_MODE, DEFAULT_AUTO_PARSING_MODE);
      _ParsingModeThreshold = storage.ReadInt32(SECTION_PARSING, KEY_PARSING_MODE_THRESHOLD, DEFAULT_PARSING_MODE_THRESHOLD);
      _PaintingEnabled = storage.ReadBoolean(SECTION_PAINTING, KEY_PAINTINGENABLED, DEFAULT_PAINTINGENABLED);
      _TextInsertionsColor = storage.ReadColor(SECTION_PAINTING, KEY_TEXTINSERTIONSCOLOR, DEFAULT_TEXTINSERTIONSCOLOR);
      _ParseRegionsColor = storage.ReadColor(SECTION_PAINTING, KEY_PARSEREGIONSCOLOR, DEFAULT_PARSEREGIONSCOLOR);
      _NodesToBeReplacedColor = storage.ReadColor(SECTION_PAINTING, KEY_NODESTOBEREPLACEDCOLOR, DEFAULT_NODESTOBEREPLACEDCOLOR);
      _LogMessages = storage.ReadBoolean(SECTION_PARSING, KEY_LOGMESSAGES, DEFAULT_LOGMESSAGES);
      // An empty array is the fallback, so a missing key leaves no disabled languages. The list is
      // cleared first so entries from an earlier Load don't pile up; duplicates inside the stored
      // array are kept as they are.
      string[] disabledLanguages = storage.ReadStrings(SECTION_PARSING, KEY_DISABLEDLANGUAGES, new string[0]);
      _DisabledLanguages.Clear();
      _DisabledLanguages.AddRange(disabledLanguages);
      _UseDelayForLargeSolutions = storage.ReadBoolean(SECTION_PARSING, KEY_USEDELAYFORLARGESOLUTIONS, DEFAULT_USEDELAYFORLARGESOLUTIONS);
      _WaitTime = storage.ReadInt32(SECTION_PARSING, KEY_WAITTIME, DEFAULT_WAITTIME);
      _LargeSolutionSize = storage.ReadInt32(SECTION_PARSING, KEY_LARGESOLUTIONSIZE, DEFAULT_LARGESOLUTIONSIZE);
    }
    public void Store(DecoupledStorage storage) {
      // Clearing first means the storage afterwards holds only the keys written below; any other
      // entry in this storage object is dropped.
      storage.Clear();
      storage.WriteEnum(SECTION_PARSING, KEY_PARSINGMODE, _ParsingMode);
      storage.WriteBoolean(SECTION_PARSING, KEY_FULLPARSEONSAVE, _FullParseOnSave);
      storage.WriteBoolean(SECTION_PARSING, KEY_FULLPARSEAFTERTEMPLATEEXPANSION, _FullParseAfterTemplateEpansion);
      storage.WriteInt32(SECTION_PARSING, KEY_LINE_CHANGE_COMMIT_IDLE_TIME, _LineChangeCommitIdleTime);
      storage.WriteInt32(SECTION_PARSING, KEY_CHANGE_IDLE_TIME, _ChangeIdleTime);
      storage.WriteBoolean(SECTION_PARSING, KEY_AUTO_PARSING_MODE, _AutomaticParsingMode);
      storage.WriteInt32(SECTION_PARSING, KEY_PARSING_MODE_THRESHOLD, _ParsingModeThreshold);
      storage.WriteBoolean(SECTION_PAINTING, KEY_PAINTINGENABLED, _PaintingEnabled);
      storage.WriteColor(SECTION_PAINTING, KEY_TEXTINSERTIONSCOLOR, _TextInsertionsColor);
      storage.WriteColor(SECTION_PAINTING, KEY_PARSEREGIONSCOLOR, _ParseRegionsColor);
      storage.WriteColor(SECTION_PAINTING, KEY_NODESTOBEREPLACEDCOLOR, _NodesToBeReplacedColor);

      storage.WriteBoolean(SECTION_PARSING, KEY_LOGMESSAGES, _LogMessages);
      storage.WriteStrings(SECTION_PARSING, KEY_DISABLEDLANGUAGES, _DisabledLanguages.ToArray());
      storage.WriteBoolean(SECTION_PARSING, KEY_USEDELAYFORLARGESOLUTIONS, _UseDelayForLargeSolutions);
      storage.WriteInt32(SECTION_PARSING, KEY_WAITTIME, _WaitTime);
      storage.WriteInt32(SECTION_PARSING, KEY_LARGESOLUTIONSIZE, _LargeSolutionSize);
    }
    /// <summary>
    /// Writes the fields directly, so a mode change here is not logged, and nothing is saved until
    /// Store is called.
    /// </summary>
    public void ResetToDefaults() {
      _ParsingMode = DEFAULT_PARSINGMODE;
      _FullParseOnSave = DEFAULT_FULLPARSEONSAVE;
      _LineChangeCommitIdleTime = DEFAULT_LINE_CHANGE_COMMIT_IDLE_TIME;
      _ChangeIdleTime = DEFAULT_CHANGE_IDLE_TIME;
      _AutomaticParsingMode = DEFAULT_AUTO_PARSING_MODE;
      _ParsingModeThreshold = DEFAULT_PARSING_MODE_THRESHOLD;
      _PaintingEnabled = DEFAULT_PAINTINGENABLED;
      _TextInsertionsColor = DEFAULT_TEXTINSERTIONSCOLOR;
      _ParseRegionsColor = DEFAULT_PARSEREGIONSCOLOR;
      _NodesToBeReplacedColor = DEFAULT_NODESTOBEREPLACEDCOLOR;
      _LogMessages = DEFAULT_LOGMESSAGES;
      _DisabledLanguages.Clear();
      _UseDelayForLargeSolutions = DEFAULT_USEDELAYFORLARGESOLUTIONS;
      _WaitTime = DEFAULT_WAITTIME;
      _LargeSolutionSize = DEFAULT_LARGESOLUTIONSIZE;
    }
    /// <summary>
    /// Uses whichever document is active at the time of the call; with none active, the overload
    /// turns parsing off.
    /// </summary>
    public void AutoSelectParsingMode() {
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      AutoSelectParsingMode(document);
    }
    public void AutoSelectParsingMode(TextDocument document) {
      // No document means nothing to parse, so the mode becomes None rather than being left at its
      // previous value.
      if(document == null) {
        ParsingMode = ParsingMode.None;
        return;
      }
      int lineCount = document.LineCount;
      // The comparison includes the threshold: with ParsingModeThreshold 1000, LineCount 1000
      // selects Full and 1001 falls through to Incremental.
      if (lineCount <= ParsingModeThreshold) {
        ParsingMode = ParsingMode.Full;
        return;
      }
      ParsingMode = ParsingMode.Incremental;
    }
    #region Properties
    /// <summary>
    /// The setter returns early when the value is unchanged, so LogParsingModeChanged runs only on
    /// an actual switch, e.g. Full to None.
    /// </summary>
    public ParsingMode ParsingMode {
      get { return _ParsingMode; }
      set {
        if(_ParsingMode == value)
          return;
        _ParsingMode = value;
        LogParsingModeChanged(_ParsingMode);
      }
    }
    /// <summary>
    /// Like the setters below, this skips the assignment when the value is the same; no event or
    /// log follows either way, so the check has no visible effect.
    /// </summary>
    public bool FullParseOnSave {
      get { return _FullParseOnSave; }
      set {
        if(_FullParseOnSave == value)
          return;
        _FullParseOnSave = value;
      }
    }
    public bool PaintingEnabled {
      get { return _PaintingEnabled; }
      set {
        if(_PaintingEnabled == value)
          return;
        _PaintingEnabled = value;
      }
    }
    public Color TextInsertionsColor {
      get { return _TextInsertionsColor; }
      set {
        if(_TextInsertionsColor == value)
          return;
        _TextInsertionsColor = value;
      }
    }
    public Color ParseRegionsColor {
      get { return _ParseRegionsColor; }
      set {
        if(_ParseRegionsColor == value)
          return;
        _ParseRegionsColor = value;
      }
    }
    public Color NodesToBeReplacedColor {
      get { return _NodesToBeReplacedColor; }
      set {
        if(_NodesToBeReplacedColor == value)
          return;
        _NodesToBeReplacedColor = value;
      }
    }
    /// <summary>
    /// Fixed at false with no backing field, setter, or storage key, so Load, Store and
    /// ResetToDefaults do not affect it.
    /// </summary>
    public bool ParseCodeBlocksOnDemand{
      get{ return false; }
    }
    public int LineChangeCommitIdleTime {
      get { return _LineChangeCommitIdleTime; }
      set {
        if(_LineChangeCommitIdleTime == value)
          return;
        _LineChangeCommitIdleTime = value;
      }
    }
    public int ChangeIdleTime {
      get { return _ChangeIdleTime; }
      set {
        if(_ChangeIdleTime == value)
          return;
        _ChangeIdleTime = value;
      }
    }
    public bool AutomaticParsingMode {
      get { return _AutomaticParsingMode; }
      set {
        if(_AutomaticParsingMode == value)
          return;
        _AutomaticParsingMode = value;
      }
    }
    public int ParsingModeThreshold {
      get { return _ParsingModeThreshold; }
      set {
        if(_ParsingModeThreshold == value)
          return;
        _ParsingModeThreshold = value;
      }
    }
    public bool LogMessages {
      get { return _LogMessages; }
      set {
        if(_LogMessages == value)
          return;
        _LogMessages = value;
      }
    }
    /// <summary>
    /// There is no setter; callers add or remove names on this list, and Store writes whatever it
    /// holds at that moment.
    /// </summary>
    public List<string> DisabledLanguages {
      get { return _DisabledLanguages; }
    }
    /// <summary>
    /// This setter and the three after it assign without an equality check; as with the others, no
    /// side effect follows.
    /// </summary>
    public bool UseDelayForLargeSolutions {
      get { return _UseDelayForLargeSolutions; }
      set { _UseDelayForLargeSolutions = value; }
    }
    public int WaitTime {
      get { return _WaitTime; }
      set { _WaitTime = value; }
    }
    public int LargeSolutionSize {
      get { return _LargeSolutionSize; }
      set { _LargeSolutionSize = value; }
    }
    /// <summary>
    /// Load and Store handle this value, but ResetToDefaults does not assign it.
    /// </summary>
    public bool FullParseAfterTemplateEpansion {
      get { return _FullParseAfterTemplateEpansion; }
      set { _FullParseAfterTemplateEpansion = value; }
    }
    #endregion
  }
}
