/*
 * Describes one achievement and converts it to and from XML. It holds the title, the criteria and
 * their comma-separated parameters, the layout values, the gradient brush, a list of levels and a
 * list of badges. LoadFromStream and LoadFromFile build a fresh instance and walk the root
 * element's children through LoadDataFromXml and ReadProperty, which hands nested lists to
 * LoadLevels, LoadGradientStops and LoadItems. WriteToStream emits the same element names in a
 * fixed order. The macro table built in the constructor lets badge texts and criteria parameters
 * use tokens such as $Level$, which resolve against a given badge.
 */
using System;
using System.IO;
using System.Drawing;

using System.ComponentModel;
using System.Xml;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Achievements {
  public class AchievementInfo {
    /// <summary>
    /// Default for every Scale and Opacity property, used in the constructor and as the fallback
    /// when those elements are read.
    /// </summary>
    const int INT_DefaultScaleValue = 100;

    /// <summary>
    /// These names serve both reading and writing, so renaming one stops files written earlier from
    /// loading that value.
    /// </summary>
    const string STR_Achievement = "Achievement";
    const string STR_Achievements = "Achievements";
    const string STR_Title = "Title";
    const string STR_Criteria = "Criteria";
    const string STR_CriteriaParameter = "CriteriaParameter";
    const string STR_Category = "Category";

    const string STR_Badges = "Badges";
    const string STR_Badge = "Badge";

    const string STR_TextDeltaX = "TextDeltaX";
    const string STR_TextDeltaY = "TextDeltaY";
    const string STR_TextScale = "TextScale";
    const string STR_TextOpacity = "TextOpacity";

    const string STR_InfoDeltaX = "InfoDeltaX";
    const string STR_InfoDeltaY = "InfoDeltaY";
    const string STR_InfoScale = "InfoScale";
    const string STR_InfoOpacity = "InfoOpacity";

    const string STR_LevelDeltaX = "LevelDeltaX";
    const string STR_LevelDeltaY = "LevelDeltaY";
    const string STR_LevelScale = "LevelScale";
    const string STR_LevelOpacity = "LevelOpacity";

    const string STR_CategoryDeltaX = "CategoryDeltaX";
    const string STR_CategoryDeltaY = "CategoryDeltaY";
    const string STR_CategoryScale = "CategoryScale";
    const string STR_CategoryOpacity = "CategoryOpacity";
    const string STR_Shape = "Shape";
    const string STR_AchievementFactoryInfos = "AchievementFactoryInfos";
    const string STR_AchievementFactoryInfo = "AchievementFactoryInfo";

    const string STR_Color = "Color";
    const string STR_Hue = "Hue";

    const string STR_BrushIsRadial = "BrushIsRadial";
    const string STR_ShowReflection = "ShowReflection";

    const string STR_GradientOriginX = "GradientOriginX";
    const string STR_GradientOriginY = "GradientOriginY";

    const string STR_StartPointX = "StartPointX";
    const string STR_StartPointY = "StartPointY";

    const string STR_EndPointX = "EndPointX";
    const string STR_EndPointY = "EndPointY";

    const string STR_GradientStops = "GradientStops";

    const string STR_Levels = "Levels";
    /// <summary>
    /// Turns a badge into the text that replaces a macro token; some entries ignore the badge and
    /// read this achievement's own state.
    /// </summary>
    delegate string AchievementMacro(AchievementItemInfo item);
    /// <summary>
    /// Separator for the entries in Parameters.
    /// </summary>
    const char CH_ParamSplitter = ',';
    /// <summary>
    /// The tokens are matched exactly and case-sensitively, both as whole parameter entries and as
    /// substrings in GetTextWithoutMacro.
    /// </summary>
    const string STR_ParamMacrosKey = "$Params$";
    const string STR_LevelMacrosKey = "$Level$";
    const string STR_TitleMacrosKey = "$Title$";
    const string STR_InfoMacrosKey = "$Info$";
    /// <summary>
    /// Both lists start non-null and the macro table is ready before any load, while GradientStops
    /// stays null until a GradientStops element is read.
    /// </summary>
    public AchievementInfo() {
      LevelsInfo = new List<LevelInfo>();
      Items = new List<AchievementItemInfo>();

      TextScale = INT_DefaultScaleValue;
      TextOpacity = INT_DefaultScaleValue;

      InfoScale = INT_DefaultScaleValue;
      InfoOpacity = INT_DefaultScaleValue;

      LevelScale = INT_DefaultScaleValue;
      LevelOpacity = INT_DefaultScaleValue;

      CategoryScale = INT_DefaultScaleValue;
      CategoryOpacity = INT_DefaultScaleValue;

      RegisterMacroCalls();
    }

    /// <summary>
    /// Maps each macro token to its resolver; it is filled once in the constructor and only read
    /// after that.
    /// </summary>
    Dictionary<string, AchievementMacro> _MacroCalls;
    /// <summary>
    /// The Title resolver reads Title when it is called, not when it is registered, so changes made
    /// later to Title are seen.
    /// </summary>
    void RegisterMacroCalls() {
      _MacroCalls = new Dictionary<string, AchievementMacro>();

      _MacroCalls.Add(STR_ParamMacrosKey,
        new AchievementMacro(delegate(AchievementItemInfo item) { return item.Parameters; }));
      _MacroCalls.Add(STR_TitleMacrosKey,
        new AchievementMacro(delegate(AchievementItemInfo item) { return Title; }));
      _MacroCalls.Add(STR_LevelMacrosKey,
        new AchievementMacro(delegate(AchievementItemInfo item) { return GetLevelName(item); }));
      _MacroCalls.Add(STR_InfoMacrosKey,
        new AchievementMacro(delegate(AchievementItemInfo item) { return item.Info; }));
    }

    /// <summary>
    /// A badge's position in Items is its level index: the third badge (index 2) gets
    /// LevelsInfo[2].Name. A badge not in Items (IndexOf gives -1), or one with no matching level,
    /// gets an empty string.
    /// </summary>
    string GetLevelName(AchievementItemInfo item) {
      int level = Items.IndexOf(item);
      LevelInfo levelInfo = GetLevel(level);
      if(levelInfo == null) {
        return string.Empty;
      }
      return levelInfo.Name;
    }

    /// <summary>
    /// Returns true only when paramPart equals a registered token in full; the output is empty
    /// whenever it returns false.
    /// </summary>
    bool TryGetMacroCallResult(string paramPart, AchievementItemInfo item, out string macroCallResult) {
      macroCallResult = string.Empty;
      AchievementMacro call;
      if(!_MacroCalls.TryGetValue(paramPart, out call)) {
        return false;
      }
      macroCallResult = call(item);
      return true;
    }

    /// <summary>
    /// A trimmed entry that is a macro token becomes its resolved value, and any other entry is
    /// returned trimmed as written; null or empty input gives an empty string.
    /// </summary>
    string GetParameterValue(string paramString, AchievementItemInfo item) {
      if(string.IsNullOrEmpty(paramString)) {
        return string.Empty;
      }
      paramString = paramString.Trim();
      string result;
      if(TryGetMacroCallResult(paramString, item, out result)) {
        return result;
      }
      return paramString;
    }

    /// <summary>
    /// Splits Parameters on commas and trims each part before filtering. For "$Params$, Foo ,Bar",
    /// a check that keeps only "$Params$" yields ["$Params$"], and the negated check yields
    /// ["Foo","Bar"]. Empty entries such as the middle one in "a,,b" are kept as "".
    /// </summary>
    List<string> GetParameters(Predicate<string> check) {
      List<string> parameters = new List<string>();
      if(string.IsNullOrEmpty(Parameters)) {
        return parameters;
      }
      string[] strings = Parameters.Split(CH_ParamSplitter);
      if(strings == null || strings.Length == 0) {
        return parameters;
      }
      // A Parameters value that is only whitespace gives no entries, not one empty entry.
      if(strings.Length == 1) {
        string first = strings[0].Trim();
        if(string.IsNullOrEmpty(first)) {
          return parameters;
        }
      }
      foreach(string item in strings) {
        string paramPart = item == null ? string.Empty : item.Trim();
        // A null check keeps every part.
        if(check == null || check(paramPart)) {
          parameters.Add(paramPart);
        }
      }
      return parameters;
    }
    /// <summary>
    /// Resolves the filtered entries through the macro table, keeping their order.
    /// </summary>
    string[] GetParameterValues(AchievementItemInfo item, Predicate<string> check) {
      List<string> strings = GetParameters(check);
      List<string> parameters = new List<string>();
      foreach(string itemPart in strings) {
        string parameterValue = GetParameterValue(itemPart, item);
        parameters.Add(parameterValue);
      }
      return parameters.ToArray();
    }
    /// <summary>
    /// Case-sensitive, so "$params$" counts as an ordinary criteria parameter.
    /// </summary>
    bool IsAchievementParameter(string param) {
      return !string.IsNullOrEmpty(param) &&
      (string.Compare(STR_ParamMacrosKey, param, false) == 0);
    }
    void AddItem(AchievementItemInfo badge) {
      Items.Add(badge);
    }

    /// <summary>
    /// Reads the Badges children in order. Each Badge is parsed by AchievementItemInfo.Read, which
    /// consumes the whole element, and any other child is skipped.
    /// </summary>
    void LoadItems(XmlReader reader) {
      // An empty Badges element returns with the reader still on it; LoadDataFromXml steps over
      // empty elements before they get here.
      if(reader.IsEmptyElement) {
        return;
      }
      reader.Read();
      while(reader.IsStartElement()) {
        // Skip is needed here so that the loop always moves forward past child elements it does
        // not know.
        if(reader.Name != STR_Badge) {
          reader.Skip();
          continue;
        }
        AchievementItemInfo badge = new AchievementItemInfo();
        badge.Read(reader);
        AddItem(badge);
      }
      // End of items
      reader.Skip();
    }

    /// <summary>
    /// Collects consecutive stops until ReadFromXml returns null at the first element that is not a
    /// stop, then steps past the closing tag.
    /// </summary>
    void LoadGradientStops(XmlReader reader) {
      reader.Read();
      List<GradientStopInfo> gsis = new List<GradientStopInfo>();
      while(true) {
        GradientStopInfo gsi = GradientStopInfo.ReadFromXml(reader);
        if(gsi == null) {
          break;
        }
        gsis.Add(gsi);
      }
      // Replaces any earlier list with a read-only wrapper, so later Add calls on GradientStops
      // throw.
      GradientStops = gsis.AsReadOnly();
      reader.Skip();
    }
    /// <summary>
    /// Appends to LevelsInfo rather than replacing it, so a second Levels element adds its levels
    /// after the first one's. The loop stops at the first element that is not a LevelName.
    /// </summary>
    void LoadLevels(XmlReader reader) {
      reader.Read();
      while(true) {
        LevelInfo level = LevelInfo.ReadFromXml(reader);
        if(level == null) {
          break;
        }
        LevelsInfo.Add(level);
      }
      reader.Skip();
    }

    /// <summary>
    /// Every branch must move the reader past the current element; a branch that left it in place
    /// would make the loop in LoadDataFromXml repeat forever on the same element.
    /// </summary>
    void ReadProperty(XmlReader reader) {
      switch(reader.Name) {
        case STR_Title:
          Title = reader.ReadElementString(STR_Title);
          break;
        case STR_Criteria:
          Criteria = reader.ReadElementString(STR_Criteria);
          break;
        case STR_CriteriaParameter:
          Parameters = reader.ReadElementString(STR_CriteriaParameter);
          break;
        case STR_Category:
          Category = reader.ReadElementString(STR_Category);
          break;
        case STR_Shape:
          // A missing value reads as an empty string rather than null.
          Shape = ReadWriteUtils.ReadValue<string>(reader, STR_Shape, string.Empty);
          break;
        case STR_Hue:
          Hue = ReadWriteUtils.ReadValue<int>(reader, STR_Hue);
          break;
        case STR_ShowReflection:
          ShowReflection = ReadWriteUtils.ReadValue<bool>(reader, STR_ShowReflection);
          break;
        #region Text
        case STR_TextDeltaX:
          TextDeltaX = ReadWriteUtils.ReadValue<int>(reader, STR_TextDeltaX);
          break;
        case STR_TextDeltaY:
          TextDeltaY = ReadWriteUtils.ReadValue<int>(reader, STR_TextDeltaY);
          break;
        case STR_TextScale:
          // Scale and opacity elements that have no usable value fall back to 100, matching the
          // constructor.
          TextScale = ReadWriteUtils.ReadValue<int>(reader, STR_TextScale, INT_DefaultScaleValue);
          break;
        case STR_TextOpacity:
          TextOpacity = ReadWriteUtils.ReadValue<int>(reader, STR_TextOpacity, INT_DefaultScaleValue);
          break;
        #endregion Text
        #region Info
        case STR_InfoDeltaX:
          InfoDeltaX = ReadWriteUtils.ReadValue<int>(reader, STR_InfoDeltaX);
          break;
        case STR_InfoDeltaY:
          InfoDeltaY = ReadWriteUtils.ReadValue<int>(reader, STR_InfoDeltaY);
          break;
        case STR_InfoScale:
          InfoScale = ReadWriteUtils.ReadValue<int>(reader, STR_InfoScale, INT_DefaultScaleValue);
          break;
        case STR_InfoOpacity:
          InfoOpacity = ReadWriteUtils.ReadValue<int>(reader, STR_InfoOpacity, INT_DefaultScaleValue);
          break;
        #endregion Info
        #region Level
        case STR_LevelDeltaX:
          LevelDeltaX = ReadWriteUtils.ReadValue<int>(reader, STR_LevelDeltaX);
          break;
        case STR_LevelDeltaY:
          LevelDeltaY = ReadWriteUtils.ReadValue<int>(reader, STR_LevelDeltaY);
          break;
        case STR_LevelScale:
          LevelScale = ReadWriteUtils.ReadValue<int>(reader, STR_LevelScale, INT_DefaultScaleValue);
          break;
        case STR_LevelOpacity:
          LevelOpacity = ReadWriteUtils.ReadValue<int>(reader, STR_LevelOpacity, INT_DefaultScaleValue);
          break;
        #endregion Level
        #region Category
        case STR_CategoryDeltaX:
          CategoryDeltaX = ReadWriteUtils.ReadValue<int>(reader, STR_CategoryDeltaX);
          break;
        case STR_CategoryDeltaY:
          CategoryDeltaY = ReadWriteUtils.ReadValue<int>(reader, STR_CategoryDeltaY);
          break;
        case STR_CategoryScale:
          CategoryScale = ReadWriteUtils.ReadValue<int>(reader, STR_CategoryScale, INT_DefaultScaleValue);
          break;
        case STR_CategoryOpacity:
          CategoryOpacity = ReadWriteUtils.ReadValue<int>(reader, STR_CategoryOpacity, INT_DefaultScaleValue);
          break;
        #endregion Category
        #region GradientBrush
        case STR_BrushIsRadial:
          BrushIsRadial = ReadWriteUtils.ReadValue<bool>(reader, STR_BrushIsRadial);
          break;
        // Reads the X element and then expects the Y element to follow at once; the writer emits
        // them as a pair only for radial brushes, so GradientOrigin keeps its default otherwise.
        case STR_GradientOriginX:
          GradientOrigin = new PointInfo(ReadWriteUtils.ReadValue<double>(reader, STR_GradientOriginX),
                                         ReadWriteUtils.ReadValue<double>(reader, STR_GradientOriginY));
          break;
        case STR_GradientStops:
          LoadGradientStops(reader);
          break;
        #endregion GradientBrush
        case STR_Levels:
          LoadLevels(reader);
          break;
        case STR_Badges:
          LoadItems(reader);
          break;
        default:
          // Unknown elements are skipped, so files that hold extra properties still load.
          reader.Skip();
          break;
      }
    }

    /// <summary>
    /// The reader must stand on the root start element, and its name is not checked. The method
    /// reads each non-empty child through ReadProperty and finally steps past the root's end tag.
    /// </summary>
    void LoadDataFromXml(XmlReader reader) {
      if(!reader.IsStartElement()) {
        return;
      }
      reader.Read();
      while(reader.IsStartElement()) {
        // Empty child elements carry no value here and are stepped over, so their properties keep
        // their defaults.
        if(reader.IsEmptyElement) {
          reader.Read();
          continue;
        }
        ReadProperty(reader);
      }
      reader.Skip();
    }

    /// <summary>
    /// Properties missing from the XML keep the constructor defaults.
    /// </summary>
    static AchievementInfo LoadFromXml(XmlReader reader) {
      AchievementInfo info = new AchievementInfo();
      info.LoadDataFromXml(reader);
      return info;
    }

    /// <summary>
    /// The Levels element is always written, even with no levels.
    /// </summary>
    void WriteLevels(XmlWriter writer) {
      writer.WriteStartElement(STR_Levels);
      foreach(LevelInfo level in LevelsInfo) {
        level.SaveToXml(writer);
      }
      writer.WriteEndElement();
    }

    void WriteItems(XmlWriter writer) {
      writer.WriteStartElement(STR_Badges);
      foreach(AchievementItemInfo item in Items) {
        item.Write(writer);
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Writes the radial flag, then the origin only when the brush is radial, then the stops; with
    /// GradientStops null no GradientStops element is written at all.
    /// </summary>
    void WriteBrush(XmlWriter writer) {
      ReadWriteUtils.WriteValue(writer, STR_BrushIsRadial, BrushIsRadial);
      if(BrushIsRadial) {
        ReadWriteUtils.WriteValue(writer, STR_GradientOriginX, GradientOrigin.X);
        ReadWriteUtils.WriteValue(writer, STR_GradientOriginY, GradientOrigin.Y);
      }
      if(GradientStops == null) {
        return;
      }
      writer.WriteStartElement(STR_GradientStops);
      foreach(GradientStopInfo gsi in GradientStops) {
        gsi.WriteToXml(writer);
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Writes one element per property in a fixed order. ReadProperty accepts them in any order
    /// except that GradientOriginY must directly follow GradientOriginX.
    /// </summary>
    void WriteProperties(System.Xml.XmlWriter writer) {
      #region General
      ReadWriteUtils.WriteValue(writer, STR_Title, Title);
      ReadWriteUtils.WriteValue(writer, STR_Criteria, Criteria);
      ReadWriteUtils.WriteValue(writer, STR_CriteriaParameter, Parameters);
      ReadWriteUtils.WriteValue(writer, STR_Category, Category);
      ReadWriteUtils.WriteValue(writer, STR_Shape, Shape);
      ReadWriteUtils.WriteValue(writer, STR_Hue, Hue);
      ReadWriteUtils.WriteValue(writer, STR_ShowReflection, ShowReflection);
      #endregion General
      #region Text
      ReadWriteUtils.WriteValue(writer, STR_TextDeltaX, TextDeltaX);
      ReadWriteUtils.WriteValue(writer, STR_TextDeltaY, TextDeltaY);
      ReadWriteUtils.WriteValue(writer, STR_TextScale, TextScale);
      ReadWriteUtils.WriteValue(writer, STR_TextOpacity, TextOpacity);
      #endregion Text
      #region Info
      ReadWriteUtils.WriteValue(writer, STR_InfoDeltaX, InfoDeltaX);
      ReadWriteUtils.WriteValue(writer, STR_InfoDeltaY, InfoDeltaY);
      ReadWriteUtils.WriteValue(writer, STR_InfoScale, InfoScale);
      ReadWriteUtils.WriteValue(writer, STR_InfoOpacity, InfoOpacity);
      #endregion Info
      #region Level
      ReadWriteUtils.WriteValue(writer, STR_LevelDeltaX, LevelDeltaX);
      ReadWriteUtils.WriteValue(writer, STR_LevelDeltaY, LevelDeltaY);
      ReadWriteUtils.WriteValue(writer, STR_LevelScale, LevelScale);
      ReadWriteUtils.WriteValue(writer, STR_LevelOpacity, LevelOpacity);
      #endregion Level
      #region Category
      ReadWriteUtils.WriteValue(writer, STR_CategoryDeltaX, CategoryDeltaX);
      ReadWriteUtils.WriteValue(writer, STR_CategoryDeltaY, CategoryDeltaY);
      ReadWriteUtils.WriteValue(writer, STR_CategoryScale, CategoryScale);
      ReadWriteUtils.WriteValue(writer, STR_CategoryOpacity, CategoryOpacity);
      #endregion Category
      WriteBrush(writer);
      WriteLevels(writer);
      WriteItems(writer);
    }

    /// <summary>
    /// CloseOutput makes the writer close the caller's stream when it is disposed, so the stream
    /// cannot be used after this call.
    /// </summary>
    public void WriteToStream(Stream stream) {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.CloseOutput = true;
      using(XmlWriter writer = XmlWriter.Create(stream, settings)) {
        writer.WriteStartDocument();
        writer.WriteStartElement("AchievementInfo");
        WriteProperties(writer);
        writer.WriteEndElement();
        writer.WriteEndDocument();
      }
    }

    /// <summary>
    /// Load information from stream
    /// Stream will be disposed
    /// </summary>
    public static AchievementInfo LoadFromStream(Stream stream) {
      // Disposing both the reader and the stream happens even when parsing throws.
      using(stream) {
        using(XmlReader reader = XmlReader.Create(stream)) {
          return LoadFromXml(reader);
        }
      }
    }
    /// <summary>
    /// The file is opened read-only and closed before the method returns.
    /// </summary>
    public static AchievementInfo LoadFromFile(string filePath) {
      using(Stream stream = File.OpenRead(filePath)) {
        using(XmlReader reader = XmlReader.Create(stream)) {
          return LoadFromXml(reader);
        }
      }
    }
    /// <summary>
    /// Returns null for a negative index or one past the end; for 3 levels, only 0 to 2 give a
    /// level.
    /// </summary>
    public LevelInfo GetLevel(int infoNumber) {
      if(LevelsInfo == null || infoNumber < 0 || infoNumber > LevelsInfo.Count - 1) {
        return null;
      }
      return LevelsInfo[infoNumber];
    }

    /// <summary>
    /// Returns the value of the first "$Params$" entry, which resolves to the badge's own
    /// Parameters, or an empty string when no entry is "$Params$".
    /// </summary>
    public string GetAchievementParameter(AchievementItemInfo item) {
      string[] paramValues = GetParameterValues(item, param => IsAchievementParameter(param));
      if(paramValues == null || paramValues.Length == 0) {
        return string.Empty;
      }
      return paramValues[0];
    }
    /// <summary>
    /// Every entry except "$Params$", in order. Macro tokens are resolved and empty entries come
    /// back as "".
    /// </summary>
    public string[] GetCriteriaParameters(AchievementItemInfo item) {
      return GetParameterValues(item, param => !IsAchievementParameter(param));
    }
    /// <summary>
    /// Replaces each token with its resolved value. With Title "Refactorer" and text "$Title$
    /// $Level$", a badge at index 5 with only 3 levels gives "Refactorer $Level$", because an empty
    /// result leaves its token in place. Null or empty text gives an empty string.
    /// </summary>
    public string GetTextWithoutMacro(AchievementItemInfo item, string text) {
      if(string.IsNullOrEmpty(text)) {
        return string.Empty;
      }
      foreach(string currentCommand in _MacroCalls.Keys) {
        AchievementMacro call = _MacroCalls[currentCommand];
        string levelName = call(item);
        if(!string.IsNullOrEmpty(levelName)) {
          text = text.Replace(currentCommand, levelName);
        }
      }
      return text;
    }
    /// <summary>
    /// The title doubles as the display text, and it is null when no Title was set or read.
    /// </summary>
    public override string ToString() {
      return Title;
    }
    #region Properties
    #region General
    public string Title { get; set; }
    public string Criteria { get; set; }
    /// <summary>
    /// The comma-separated entries behind GetAchievementParameter and GetCriteriaParameters, read
    /// from and written to the CriteriaParameter element.
    /// </summary>
    public string Parameters { get; set; }
    public string Category { get; set; }
    public string Shape { get; set; }
    public bool ShowReflection { get; set; }
    public int Hue { get; set; }
    #endregion General
    #region Text
    public int TextDeltaX { get; set; }
    public int TextDeltaY { get; set; }
    public int TextScale { get; set; }
    public int TextOpacity { get; set; }
    #endregion Text
    #region Info
    public int InfoDeltaX { get; set; }
    public int InfoDeltaY { get; set; }
    public int InfoScale { get; set; }
    public int InfoOpacity { get; set; }
    #endregion Info
    #region Level
    public int LevelDeltaX { get; set; }
    public int LevelDeltaY { get; set; }
    public int LevelScale { get; set; }
    public int LevelOpacity { get; set; }
    #endregion Level
    #region Category
    public int CategoryDeltaX { get; set; }
    public int CategoryDeltaY { get; set; }
    public int CategoryScale { get; set; }
    public int CategoryOpacity { get; set; }
    #endregion Category
    #region GradientBrush
    public bool BrushIsRadial { get; set; }
    public PointInfo GradientOrigin { get; set; }
    /// <summary>
    /// Null until a GradientStops element is loaded or the property is assigned; the loaded list is
    /// read-only.
    /// </summary>
    public IList<GradientStopInfo> GradientStops { get; set; }
    #endregion GradientBrush
    /// <summary>
    /// Index i holds the level shown for Items[i] (see GetLevelName).
    /// </summary>
    public IList<LevelInfo> LevelsInfo { get; private set; }
    public IList<AchievementItemInfo> Items { get; private set; }
    #endregion Properties
  }
}
