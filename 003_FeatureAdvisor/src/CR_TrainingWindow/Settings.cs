/*
 * Holds the training window's settings as static state shared by all callers. Display flags and
 * zoom values live in plain fields that ReadSettings loads from the Features group of
 * DecoupledStorage and WriteSettings saves back under the same keys. Colors are kept apart: the
 * Colors getter builds a TrainingWindowColorSettings group once, from the DefaultColor list made
 * by GetDefaultColors. The color properties then find a live setting by the "Group.Name" key that
 * TWColorSetting.GetName builds. The four template-page colors come from a separate fixed
 * dictionary and never go through that group.
 */
namespace CR_TrainingWindow
{
    using DevExpress.CRDevelopmentServices;
    using DevExpress.CodeRush.Core;
    using System.Collections.Generic;
    using System.Drawing;

    class Settings
    {
        #region Colors Defaults

        /// <summary>
        /// Light-scheme defaults for the Main group's Background and Text entries; GetDefaultColors
        /// pairs each with the dark-scheme value declared just below.
        /// </summary>
        public static Color DefaultBackgroundColor = Color.White;
        public static Color DefaultPlainTextColor = Color.Black;

        /// <summary>
        /// Opaque colour with all three channels at 30, passed as Background's dark-scheme color;
        /// DefaultPlainTextColorForDarkScheme is reused as the dark-scheme color for Text,
        /// ContinuePart and DynamicTypeLetter.
        /// </summary>
        public static Color DefaultBackgroundColorForDarkScheme = Color.FromArgb(255, 30, 30, 30);
        public static Color DefaultPlainTextColorForDarkScheme = Color.White;

        /// <summary>
        /// Group names become the prefix of each color setting's name, for example "Templates.Typed
        /// part". FeaturesGroupName is also the storage group that ReadSettings and WriteSettings
        /// use for every flag and zoom value.
        /// </summary>
        const string TemplateGroupName = "Templates";

        const string FeaturesGroupName = "Features";
        public const string MainGroupName = "Main";

        /// <summary>
        /// UseDefaultColorName joins this prefix to a color name with no separator.
        /// </summary>
        const string UseDefaultColorPrefix = "use default color";



        const string SectionName = "TrainingWindow";

        /// <summary>
        /// Light-scheme defaults passed into GetDefaultColors; of all the entries built there, only
        /// Background, Text, ContinuePart and DynamicTypeLetter also get an explicit dark-scheme
        /// color.
        /// </summary>
        public static Color DefaultDynamicTypeLetterOptColor = Color.Gray;
        public static Color DefaultMnemonicLetterOptColor = Color.Pink;
        public static Color DefaultTypedPartColor = Color.Gray;
        public static Color DefaultContinuePartColor = Color.Black;
        public static Color DefaultDescriptionColor = Color.CornflowerBlue;
        public static Color DefaultDynamicTypeLetterColor = Color.Black;
        public static Color DefaultMnemonicLetterColor = Color.Red;
        public static Color DefaultShortcutColor = Color.FromArgb(0x00, 0x00, 0xff);
        public static Color DefaultRefactorBlockColor = Color.FromArgb(0xa7, 0x11, 0x11);
        public static Color DefaultCodeBlockColor = Color.FromArgb(0x00, 0x47, 0x9c);
        public static Color DefaultJumpToBlockColor = Color.FromArgb(0x3e, 0x76, 0x00);
        public static Color DefaultShortcutBlockColor = Color.FromArgb(0x98, 0x48, 0x06);

        /// <summary>
        /// Caption colors pair one-to-one with the four block colors above and are registered under
        /// the matching "... caption" names.
        /// </summary>
        public static Color DefaultCaptionRefactorBlockColor = Color.FromArgb(0xd5, 0x89, 0x87);
        public static Color DefaultCaptionCodeBlockColor = Color.FromArgb(0x95, 0xb3, 0xd7);
        public static Color DefaultCaptionJumpToBlockColor = Color.FromArgb(0xa5, 0xc7, 0x7f);
        public static Color DefaultCaptionShortcutBlockColor = Color.FromArgb(0xd5, 0xb1, 0xa7);

        /// <summary>
        /// Defaults for the four template-page colors. They feed only GetDefaultPageColors, so
        /// CategoryColor and the three properties after it return these values rather than anything
        /// set in the Colors group.
        /// </summary>
        public static Color DefaultTemplateCategoryColor = Color.FromArgb(0x44, 0x79, 0xd0);
        public static Color DefaultTemplateItemColor = Color.Black;
        public static Color DefaultTemplateDescriptionColor = Color.Black;
        public static Color DefaultTemplateSelectedLetterColor = Color.Red;

        #endregion

        #region Publics



        /// <summary>
        /// Bounds for zoom percentages; both FixedZoomValue and EditZoomValue start at 100, inside
        /// this range.
        /// </summary>
        public const int MinZoomValue = 50;
        public const int MaxZoomValue = 400;
        /// <summary>
        /// Display names of the color entries, each also used as the part after the group prefix in
        /// the setting name. Renaming one changes the name that TWColorSetting builds and GetColor
        /// looks up. DescriptionColorName and TemplateDescriptionColorName share the text
        /// "Description" without clashing, because the template one lives only in the page
        /// dictionary.
        /// </summary>
        public const string BackgroundColorName = "Background";
        public const string PlainTextColorName = "Text";
        public const string TypedPartColorName = "Typed part";
        public const string ContinuePartColorName = "Continue part";
        public const string DescriptionColorName = "Description";
        public const string DynamicTypeLetterOptColorName = "Dynamic type letter(opt)";
        public const string MnemonicLetterOptColorName = "Mnemonic letter(opt)";
        public const string DynamicTypeLetterColorName = "Dynamic type letter";
        public const string MnemonicLetterColorName = "Mnemonic letter";
        public const string ShortcutColorName = "Shortcuts";
        public const string TemplateCategoryColorName = "Category";
        public const string TemplateItemColorName = "Item";
        public const string TemplateDescriptionColorName = "Description";
        public const string TemplateSelectedLetterColorName = "Selected letter";
        public const string RefactorBlockColorName = "Refactor block";
        public const string CodeBlockColorName = "Code block";
        public const string JumpToBlockColorName = "Jump To block";
        public const string ShortcutBlockColorName = "Shortcuts block";
        public const string RefactorBlockCaptionColorName = "Refactor block caption";
        public const string CodeBlockCaptionColorName = "Code block caption";
        public const string JumpToBlockCaptionColorName = "Jump To block caption";
        public const string ShortcutBlockCaptionColorName = "Shortcuts block caption";

        /// <summary>
        /// Live visibility flags for the four feature blocks. They start true, but when storage has
        /// no value ReadSettings falls back to the false defaults just below, and RestoreDeaults
        /// sets those same false values.
        /// </summary>
        public static bool ShowRefactorBlock = true;
        public static bool ShowCodeBlock = true;
        public static bool ShowJumpToBlock = true;
        public static bool ShowShortcutsBlock = true;

        static bool DefaultShowFeatureBlock = false;
        static bool DefaultShowShortcutsBlock = false;

        /// <summary>
        /// GoToEditor and the display flags below each pair with a Default* field. That field is
        /// the fallback when storage has no value and the value RestoreDeaults puts back.
        /// </summary>
        public static bool GoToEditor = true;
        public static bool DefaultGoToEditor = true;

        /// <summary>
        /// Zoom percentages persisted as Int32 through ReadSettings and WriteSettings;
        /// RestoreDeaults does not touch them.
        /// </summary>
        public static int FixedZoomValue = 100;
        public const int DefaultFixedZoomValue = 100;

        public static int EditZoomValue = 100;
        public const int DefaultEditZoomValue = 100;

        public static bool ShowGroupingTypesColor = true;
        public static bool ShowUnderlineMnemonics = false;
        public static bool ShowMnemonicsForTypes = false;

        public static bool DefaultShowGroupingTypesColor = true;
        public static bool DefaultShowUnderlineMnemonics = false;
        public static bool DefaultShowMnemonicsForTypes = false;

        public static bool OptionsConditionForMnemonis = true;

        #endregion


        #region StrCat
        /// <summary>
        /// Storage keys inside the Features group. ReadSettings and WriteSettings must use the same
        /// key for each value, or a value that is written is never read back.
        /// </summary>
        const string GoToEditorName = "GoToEdior";
        const string ShowGroupingTypesColorName = "ShowGroupingTypesColor";
        const string ShowUnderlineMnemonicsName = "ShowUnderlineMnemonics";
        const string ShowMnemonicsForTypesName = "ShowMnemonicsForTypes";
        const string ShowRefactorName = "Refactor!";
        const string ShowCodeName = "Code!";
        const string ShowJumpToName = "Jump to";
        const string ShowShortcutsName = "ShowShortcuts";

        const string FixedZoomValueName = "FixedZoomValue";
        const string EditZoomValueName = "EditZoomValue";

        #endregion

        #region Colors

        /// <summary>
        /// Built on first access by the Colors getter and never reset here; _DefaultColors is
        /// likewise built once, by the DefaultColors getter.
        /// </summary>
        static TrainingWindowColorSettings colorSettings;
        static List<DefaultColor> _DefaultColors = null;
        #endregion

        #region Methods

        /// <summary>
        /// Returns the name for someColorName when this color has default values.
        /// </summary>
        /// <param name="colorName"></param>
        /// <returns></returns>
        public static string UseDefaultColorName(string colorName)
        {
            // Null or empty input gives an empty string. Otherwise the prefix is joined directly,
            // so "Text" becomes "use default colorText".
            if (string.IsNullOrEmpty(colorName))
                return string.Empty;
            return UseDefaultColorPrefix + colorName;
        }

        /// <summary>
        /// Builds an entry from a name, a group and a light-scheme color only, with no dark-scheme
        /// color or binding name passed.
        /// </summary>
        static DefaultColor GetDefaultColorValue(string colorName, string groupName, Color color)
        {
            return new DefaultColor(colorName, groupName, color);
        }

        /// <summary>
        /// Builds an entry that also carries a dark-scheme color and the name of the setting it
        /// binds to.
        /// </summary>
        static DefaultColor GetDefaultColorValue(string colorName, string groupName, Color color, Color darkSchemeColor, string bindingName)
        {
            return new DefaultColor(colorName, groupName, color, darkSchemeColor, bindingName);
        }

        /// <summary>
        /// Builds the four template-page colors, keyed by display name. GetDefaultPageColor calls
        /// it once and caches the result in defaultPageColors.
        /// </summary>
        static Dictionary<string, DefaultColor> GetDefaultPageColors()
        {
            Dictionary<string, DefaultColor> colors = new Dictionary<string, DefaultColor>{
            {TemplateCategoryColorName, GetDefaultColorValue(TemplateCategoryColorName, TemplateGroupName, DefaultTemplateCategoryColor)},
            {TemplateItemColorName, GetDefaultColorValue(TemplateItemColorName, TemplateGroupName, DefaultTemplateItemColor)},
            {TemplateDescriptionColorName, GetDefaultColorValue(TemplateDescriptionColorName, TemplateGroupName, DefaultTemplateDescriptionColor)},
            {TemplateSelectedLetterColorName, GetDefaultColorValue(TemplateSelectedLetterColorName, TemplateGroupName, DefaultTemplateSelectedLetterColor)}
           };
            return colors;
        }

        static List<DefaultColor> GetDefaultColors()
        {
            // The order here is the order in which TrainingWindowColorSettings adds settings to
            // the group. Background and Text bind to settings of the same name. ContinuePart and
            // DynamicTypeLetter bind to Text (PlainTextColorName) and take the plain-text
            // dark-scheme color. Every other entry carries only a light color.
            List<DefaultColor> colors = new List<DefaultColor>{
                    GetDefaultColorValue(BackgroundColorName,       MainGroupName,     DefaultBackgroundColor,DefaultBackgroundColorForDarkScheme,BackgroundColorName),
                    GetDefaultColorValue(PlainTextColorName,        MainGroupName,     DefaultPlainTextColor,DefaultPlainTextColorForDarkScheme,PlainTextColorName),
                    GetDefaultColorValue(TypedPartColorName,        TemplateGroupName, DefaultTypedPartColor),
                    GetDefaultColorValue(ContinuePartColorName,     TemplateGroupName, DefaultContinuePartColor,DefaultPlainTextColorForDarkScheme,PlainTextColorName),
                    GetDefaultColorValue(DescriptionColorName,      TemplateGroupName, DefaultDescriptionColor),
                    GetDefaultColorValue(DynamicTypeLetterColorName,     TemplateGroupName, DefaultDynamicTypeLetterColor,DefaultPlainTextColorForDarkScheme,PlainTextColorName),
                    GetDefaultColorValue(MnemonicLetterColorName,   TemplateGroupName, DefaultMnemonicLetterColor),
                    GetDefaultColorValue(DynamicTypeLetterOptColorName, TemplateGroupName, DefaultDynamicTypeLetterOptColor),
                    GetDefaultColorValue(MnemonicLetterOptColorName, TemplateGroupName, DefaultMnemonicLetterOptColor),
                    GetDefaultColorValue(ShortcutColorName,         FeaturesGroupName, DefaultShortcutColor),
                    GetDefaultColorValue(RefactorBlockColorName,    FeaturesGroupName, DefaultRefactorBlockColor),
                    GetDefaultColorValue(CodeBlockColorName,        FeaturesGroupName, DefaultCodeBlockColor),
                    GetDefaultColorValue(JumpToBlockColorName,      FeaturesGroupName, DefaultJumpToBlockColor),
                    GetDefaultColorValue(ShortcutBlockColorName,    FeaturesGroupName, DefaultShortcutBlockColor),
                    GetDefaultColorValue(RefactorBlockCaptionColorName,             FeaturesGroupName, DefaultCaptionRefactorBlockColor),
                    GetDefaultColorValue(CodeBlockCaptionColorName,                 FeaturesGroupName, DefaultCaptionCodeBlockColor),
                    GetDefaultColorValue(JumpToBlockCaptionColorName,               FeaturesGroupName, DefaultCaptionJumpToBlockColor),
                    GetDefaultColorValue(ShortcutBlockCaptionColorName,             FeaturesGroupName, DefaultCaptionShortcutBlockColor),
    };

            return colors;
        }

        static void GetColor(string groupName, string colorName, DefaultColor defaultColor)
        {
        }

        /// <summary>
        /// Loads the ten flags and zoom values from the Features group, each falling back to its
        /// Default* value when nothing is stored. The using block disposes the storage object.
        /// Colors are not read here; the Colors group handles them.
        /// </summary>
        public static void ReadSettings()
        {
            ProfilingHelper.Enter();

            using (DecoupledStorage storage = OptTrainingWindow.Storage)
            {
                GoToEditor = storage.ReadBoolean(FeaturesGroupName, GoToEditorName, DefaultGoToEditor);
                ShowGroupingTypesColor = storage.ReadBoolean(FeaturesGroupName, ShowGroupingTypesColorName, DefaultShowGroupingTypesColor);
                ShowUnderlineMnemonics = storage.ReadBoolean(FeaturesGroupName, ShowUnderlineMnemonicsName, DefaultShowUnderlineMnemonics);
                ShowMnemonicsForTypes = storage.ReadBoolean(FeaturesGroupName, ShowMnemonicsForTypesName, DefaultShowMnemonicsForTypes);
                FixedZoomValue = storage.ReadInt32(FeaturesGroupName, FixedZoomValueName, DefaultFixedZoomValue);
                EditZoomValue = storage.ReadInt32(FeaturesGroupName, EditZoomValueName, DefaultEditZoomValue);
                ShowRefactorBlock = storage.ReadBoolean(FeaturesGroupName, ShowRefactorName, DefaultShowFeatureBlock);
                ShowCodeBlock = storage.ReadBoolean(FeaturesGroupName, ShowCodeName, DefaultShowFeatureBlock);
                ShowJumpToBlock = storage.ReadBoolean(FeaturesGroupName, ShowJumpToName, DefaultShowFeatureBlock);
                ShowShortcutsBlock = storage.ReadBoolean(FeaturesGroupName, ShowShortcutsName, DefaultShowShortcutsBlock);

            }

            ProfilingHelper.Exit();
        }

        /// <summary>
        /// Writes the same ten values under the same keys that ReadSettings reads, from whatever
        /// the static fields hold at the time of the call.
        /// </summary>
        public static void WriteSettings()
        {
            using (DecoupledStorage storage = OptTrainingWindow.Storage)
            {
                storage.WriteBoolean(FeaturesGroupName, GoToEditorName, GoToEditor);
                storage.WriteBoolean(FeaturesGroupName, ShowGroupingTypesColorName, ShowGroupingTypesColor);
                storage.WriteBoolean(FeaturesGroupName, ShowUnderlineMnemonicsName, ShowUnderlineMnemonics);
                storage.WriteBoolean(FeaturesGroupName, ShowMnemonicsForTypesName, ShowMnemonicsForTypes);
                storage.WriteInt32(FeaturesGroupName, FixedZoomValueName, FixedZoomValue);
                storage.WriteInt32(FeaturesGroupName, EditZoomValueName, EditZoomValue);
                storage.WriteBoolean(FeaturesGroupName, ShowRefactorName, ShowRefactorBlock);
                storage.WriteBoolean(FeaturesGroupName, ShowCodeName, ShowCodeBlock);
                storage.WriteBoolean(FeaturesGroupName, ShowJumpToName, ShowJumpToBlock);
                storage.WriteBoolean(FeaturesGroupName, ShowShortcutsName, ShowShortcutsBlock);
            }
        }

        /// <summary>
        /// Resolves the entry through its group and name to the live setting, so the result
        /// reflects user changes rather than the DefaultColor's own Color.
        /// </summary>
        public static Color GetColor(DefaultColor colorName)
        {
            return GetColor(colorName.GroupName, colorName.Name);
        }

        /// <summary>
        /// Builds the key the same way TWColorSetting names itself, so "Main" and "Background" give
        /// "Main.Background", then looks that key up in Colors. An empty group or name, an empty
        /// key, or a found item that is not a TWColorSetting all yield Color.Empty.
        /// </summary>
        public static Color GetColor(string groupName, string colorName)
        {
            if (string.IsNullOrEmpty(groupName) || string.IsNullOrEmpty(colorName))
                return Color.Empty;

            string name = TWColorSetting.GetName(groupName, colorName);
            if (string.IsNullOrEmpty(name))
                return Color.Empty;

            // The as cast turns an item of any other type into null, which the next check handles.
            TWColorSetting item = Colors[name] as TWColorSetting;
            if (item == null)
                return Color.Empty;
            return item.Color;
        }

        /// <summary>
        /// Resets the four block visibility flags and the four display flags to their defaults.
        /// Zoom values and colors stay as they are, and nothing is persisted until WriteSettings is
        /// called.
        /// </summary>
        public static void RestoreDeaults()
        {
            ShowRefactorBlock = DefaultShowFeatureBlock;
            ShowCodeBlock = DefaultShowFeatureBlock;
            ShowJumpToBlock = DefaultShowFeatureBlock;
            ShowShortcutsBlock = DefaultShowShortcutsBlock;

            GoToEditor = DefaultGoToEditor;
            ShowGroupingTypesColor = DefaultShowGroupingTypesColor;
            ShowUnderlineMnemonics = DefaultShowUnderlineMnemonics;
            ShowMnemonicsForTypes = DefaultShowMnemonicsForTypes;
        }

        #endregion Methods


        #region Properies

        #region  Color

        /// <summary>
        /// Creates the color group on first access from DefaultColors; every later call returns
        /// that same instance.
        /// </summary>
        public static TrainingWindowColorSettings Colors
        {
            get
            {
                if (colorSettings != null)
                    return colorSettings;

                if (colorSettings == null)
                {
                    colorSettings = new TrainingWindowColorSettings(DefaultColors);
                }

                return colorSettings;
            }
        }

        static List<DefaultColor> DefaultColors
        {
            get
            {
                if (_DefaultColors != null)
                    return _DefaultColors;

                _DefaultColors = GetDefaultColors();
                return _DefaultColors;
            }
        }

        /// <summary>
        /// Cache for GetDefaultPageColors, filled the first time GetDefaultPageColor gets a
        /// non-empty name.
        /// </summary>
        static Dictionary<string, DefaultColor> defaultPageColors = null;

        /// <summary>
        /// Returns Color.Empty for an empty name, a name missing from the page dictionary, or a
        /// null entry. Otherwise it returns the entry's light color, or its DarkSchemeColor when
        /// lightTheme is false.
        /// </summary>
        static Color GetDefaultPageColor(string colorName, bool lightTheme)
        {
            if (string.IsNullOrEmpty(colorName))
                return Color.Empty;

            if (defaultPageColors == null)
                defaultPageColors = GetDefaultPageColors();

            if (!defaultPageColors.ContainsKey(colorName))
                return Color.Empty;

            DefaultColor color = defaultPageColors[colorName];
            if (color == null)
                return Color.Empty;

            if (lightTheme)
                return color.Color;
            else
                return color.DarkSchemeColor;
        }

        /// <summary>
        /// These four always ask for the light-theme value and never consult the user-editable
        /// Colors group.
        /// </summary>
        public static Color CategoryColor { get { return GetDefaultPageColor(TemplateCategoryColorName, true); } }
        public static Color ItemColor { get { return GetDefaultPageColor(TemplateItemColorName, true); } }
        public static Color ItemDescriptionColor { get { return GetDefaultPageColor(TemplateDescriptionColorName, true); } }
        public static Color SelectedLetterColor { get { return GetDefaultPageColor(TemplateSelectedLetterColorName, true); } }

        /// <summary>
        /// Each of these properties looks up the current value in Colors by group and name on every
        /// call, so changes made on the options page show up with no caching here; an unknown pair
        /// gives Color.Empty.
        /// </summary>
        public static Color ContinuePartColor { get { return GetColor(TemplateGroupName, ContinuePartColorName); } }
        public static Color DescriptionColor { get { return GetColor(TemplateGroupName, DescriptionColorName); } }
        public static Color DynamicTypeLetterColor { get { return GetColor(TemplateGroupName, DynamicTypeLetterColorName); } }
        public static Color MnemonicLetterColor { get { return GetColor(TemplateGroupName, MnemonicLetterColorName); } }
        public static Color TypedPartColor { get { return GetColor(TemplateGroupName, TypedPartColorName); } }
        // Mnemonic Color for Optional front part
        public static Color DynamicTypeLetterOptColor { get { return GetColor(TemplateGroupName, DynamicTypeLetterOptColorName); } }
        public static Color MnemonicLetterOptColor { get { return GetColor(TemplateGroupName, MnemonicLetterOptColorName); } }
        public static Color ShortcutColor { get { return GetColor(FeaturesGroupName, ShortcutColorName); } }
        public static Color RefactorBlockColor { get { return GetColor(FeaturesGroupName, RefactorBlockColorName); } }
        public static Color CodeBlockColor { get { return GetColor(FeaturesGroupName, CodeBlockColorName); } }
        public static Color JumpToBlockColor { get { return GetColor(FeaturesGroupName, JumpToBlockColorName); } }
        public static Color ShortcutBlockColor { get { return GetColor(FeaturesGroupName, ShortcutBlockColorName); } }
        public static Color RefactorBlockCaptionColor { get { return GetColor(FeaturesGroupName, RefactorBlockCaptionColorName); } }
        public static Color CodeBlockCaptionColor { get { return GetColor(FeaturesGroupName, CodeBlockCaptionColorName); } }
        public static Color JumpToBlockCaptionColor { get { return GetColor(FeaturesGroupName, JumpToBlockCaptionColorName); } }
        public static Color ShortcutBlockCaptionColor { get { return GetColor(FeaturesGroupName, ShortcutBlockCaptionColorName); } }
        /// <summary>
        /// Background and Text are registered under the Main group, so they are looked up with
        /// MainGroupName rather than the Templates or Features group.
        /// </summary>
        public static Color BackgroundColor { get { return GetColor(MainGroupName, BackgroundColorName); } }
        public static Color PlainTextColor { get { return GetColor(MainGroupName, PlainTextColorName); } }
        #endregion
        #endregion Properies
    }
}
