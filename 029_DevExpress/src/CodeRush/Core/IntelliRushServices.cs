/*
 * Exposes IntelliRush settings through a service whose values come from one static engine
 * registered elsewhere. Each instance property reads the engine's IntelliRushOptions. When there
 * is no engine or no options, it falls back to a fixed default, so callers can query settings
 * before an engine is registered. IntelliRushOptions holds the settings and stores them as keys
 * under one "General" section of a DecoupledStorage. It also supplies the default constants that
 * both classes fall back to. The two colors are looked up lazily from the host's color settings
 * and cached once found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Forwards every setting to the static Engine and also implements the engine interface itself,
    /// so an instance can stand where an IIntelliRushEngine is expected.
    /// </summary>
    public sealed class IntelliRushServices : Service, IIntelliRushEngine
    {
        public const string ExtensionName = "IntelliRush";
        protected internal override string Name
        {
            get { return ExtensionName; }
        }
        /// <summary>
        /// Shared by all instances; every instance property reads through this one field.
        /// </summary>
        private static IIntelliRushEngine _Engine;
        /// <summary>
        /// Write-once slot: the first non-null engine stays until null is assigned, which clears
        /// the slot so a new engine can be registered.
        /// </summary>
        public static IIntelliRushEngine Engine
        {
            get
            {
                return _Engine;
            }
            set
            {
                // Only replacing one engine with another throws; null to engine, engine to null
                // and null to null all pass.
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("IntelliRush.Engine is already set.");
                _Engine = value;
            }
        }
        /// <summary>
        /// Returns null when no engine is registered, so callers must handle a null service.
        /// </summary>
        public object EngineService
        {
            get
            {
                if (Engine != null)
                    return Engine.EngineService;
                return null;
            }
        }
        /// <summary>
        /// The setting properties below read this getter twice, once for the null check and once
        /// for the value, and each read goes to the engine; null means either no engine or an
        /// engine without options.
        /// </summary>
        public IntelliRushOptions Options
        {
            get
            {
                if (Engine != null)
                    return Engine.Options;
                return null;
            }
        }
        /// <summary>
        /// With no options the feature counts as enabled, matching BOOL_EnabledDefault; otherwise
        /// the stored flag decides.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return Options == null || Options.Enabled;
            }
        }
        /// <summary>
        /// Falls back to false without options, matching BOOL_InsertCharacterDefault;
        /// InsertArgumentList, HandleHomeEnd and ShowFullyQualifiedPathToTypes follow the same
        /// pattern with their own false defaults.
        /// </summary>
        public bool InsertCharacter
        {
            get
            {
                return Options != null && Options.InsertCharacter;
            }
        }
        public bool InsertArgumentList
        {
            get
            {
                return Options != null && Options.InsertArgumentList;
            }
        }
        /// <summary>
        /// Without options returns CodeRush, the same value as ENUM_TextFieldTypeDefault.
        /// </summary>
        public IntelliRushTextFieldType TextFieldType
        {
            get
            {
                if (Options != null)
                    return Options.TextFieldType;
                return IntelliRushTextFieldType.CodeRush;
            }
        }
        /// <summary>
        /// Without options returns INT_TapDelayDefault, which is 3000.
        /// </summary>
        public int TapDelay
        {
            get
            {
                if (Options != null)
                    return Options.TapDelay;
                return IntelliRushOptions.INT_TapDelayDefault;
            }
        }
        /// <summary>
        /// Defaults to true without options, matching BOOL_HighlightText.
        /// </summary>
        public bool HighlightText
        {
            get
            {
                return Options == null || Options.HighlightText;
            }
        }
        /// <summary>
        /// Color settings cached per instance; each is filled on the first read after the host has
        /// loaded and is then kept.
        /// </summary>
        private ColorSetting clrsHighlightColor;
        private ColorSetting clrsFilterShortcutLetter;
        
        public Color HighlightColor
        {
            get
            {
                // The lookup runs only while nothing is cached and CodeRush is loaded, so reads
                // before loading leave the field null and retry next time. The setting name must
                // stay equal to ColorSettingName_MatchedCompletionColor in IntelliRushOptions, or
                // a different setting is read.
                if (clrsHighlightColor == null && CodeRush.IsLoaded)
                    clrsHighlightColor = CodeRush.Color.GetColorSetting(ExtensionName, "Matched Completion Color");
                if (clrsHighlightColor != null)
                    return clrsHighlightColor.Color;
                // Reached before the host loads or when the lookup yields null; returns the fixed
                // RGB (0, 102, 255).
                return IntelliRushOptions.GetDefaultHighlightColor();
            }
        }
        public Color FilterShortcutLetterColor
        {
            get
            {
                // Same lazy lookup as HighlightColor; the name matches
                // ColorSettingName_FilterShortcutLetter, and the fallback is Color.Red.
                if (clrsFilterShortcutLetter == null && CodeRush.IsLoaded)
                    clrsFilterShortcutLetter = CodeRush.Color.GetColorSetting(ExtensionName, "Filter Shortcut Letter");
                if (clrsFilterShortcutLetter != null)
                    return clrsFilterShortcutLetter.Color;
                return IntelliRushOptions.GetDefaultFilterShortcutLetterColor();
            }
        }
        public bool HandleHomeEnd
        {
            get
            {
                return Options != null && Options.HandleHomeEnd;
            }
        }
        public bool ShowFullyQualifiedPathToTypes
        {
            get
            {
                return Options != null && Options.ShowFullyQualifiedPathToTypes;
            }
        }
    }
    /// <summary>
    /// Settings holder whose properties can be set freely. Load and Save copy them to and from
    /// storage, and SetDefault restores the constants declared below.
    /// </summary>
    public class IntelliRushOptions
    {
        /// <summary>
        /// Section and key names. Load and Save use the same pair for each property, so renaming a
        /// key leaves values already stored under the old name unread.
        /// </summary>
        private const string STR_General = "General";
        private const string STR_Enabled = "Enabled";
        private const string STR_InsertCharacter = "InsertCharacter";
        private const string STR_InsertArgumentList = "InsertArgumentList";
        private const string STR_TextFieldType = "TextFieldType";
        private const string STR_TapDelay = "TapDelay";
        private const string STR_HighlightText = "HighlightText";
        private const string STR_DisabledLanguages = "DisabledLanguages";
        private const string STR_HandleHomeEnd = "HandleHomeEnd";
        private const string STR_ShowFullyQualifiedPathToTypes = "ShowFullyQualifiedPathToTypes";
        private const string STR_LimitLineCount = "LimitLineCount";
        private const string STR_MaxLineCount = "MaxLineCount";
        private const string STR_UserDefinedHeight = "UserDefinedHeight";
        private const string STR_UserDefinedWidth = "UserDefinedWidth";

        /// <summary>
        /// Defaults used by the constructor and SetDefault, as fallbacks in Load for absent keys,
        /// and by IntelliRushServices when no options exist.
        /// </summary>
        public const bool BOOL_EnabledDefault = true;
        public const bool BOOL_InsertCharacterDefault = false;
        public const bool BOOL_InsertArgumentListDefault = false;
        public const bool BOOL_ShowFullyQualifiedPathToTypes = false;
        public const IntelliRushTextFieldType ENUM_TextFieldTypeDefault = IntelliRushTextFieldType.CodeRush;
        public const int INT_TapDelayDefault = 3000;
        public const bool BOOL_HighlightText = true;
        public const bool BOOL_HandleHomeEnd = false;
        public const bool BOOL_LimitLineCountDefault = false;
        public const int INT_MaxLineCountDefault = 10;
        /// <summary>
        /// The stored default for both sizes is -1, which Load returns when nothing was saved.
        /// </summary>
        public const double DBL_UserDefinedHeightDefault = -1;
        public const double DBL_UserDefinedWidthDefault = -1;

        /// <summary>
        /// Names of the host color settings and their group, hidden from property grids. The first
        /// two equal the literal names IntelliRushServices passes to the color lookup.
        /// </summary>
        [Browsable(false)]
        public const string ColorSettingName_FilterShortcutLetter = "Filter Shortcut Letter";
        [Browsable(false)]
        public const string ColorSettingName_MatchedCompletionColor = "Matched Completion Color";
        [Browsable(false)]
        public const string ColorSettingGroupName = "IntelliRush";
        public static Color GetDefaultHighlightColor()
        {
            return Color.FromArgb(0, 102, 255);
        }
        public static Color GetDefaultFilterShortcutLetterColor()
        {
            return Color.Red;
        }
        public IntelliRushOptions()
        {
            // The list must exist before SetDefault runs, because SetDefault calls Clear on it.
            DisabledLanguages = new List<string>();
            SetDefault();
        }
        /// <summary>
        /// Reads every setting from the "General" section and uses the matching default constant
        /// for any absent key, so an empty storage yields the same values as SetDefault.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            // A null storage leaves every current value untouched rather than resetting it.
            if (storage == null)
            {
                return;
            }

            this.Enabled = storage.ReadBoolean(STR_General, STR_Enabled, BOOL_EnabledDefault);
            this.InsertCharacter = storage.ReadBoolean(STR_General, STR_InsertCharacter, BOOL_InsertCharacterDefault);
            this.InsertArgumentList = storage.ReadBoolean(STR_General, STR_InsertArgumentList, BOOL_InsertArgumentListDefault);
            // TextFieldType round-trips as its underlying integer, which Save writes with the
            // matching cast.
            this.TextFieldType = (IntelliRushTextFieldType)storage.ReadInt32(STR_General, STR_TextFieldType, (int)ENUM_TextFieldTypeDefault);
            this.TapDelay = storage.ReadInt32(STR_General, STR_TapDelay, INT_TapDelayDefault);
            this.HighlightText = storage.ReadBoolean(STR_General, STR_HighlightText, BOOL_HighlightText);
            this.HandleHomeEnd = storage.ReadBoolean(STR_General, STR_HandleHomeEnd, BOOL_HandleHomeEnd);
            this.ShowFullyQualifiedPathToTypes = storage.ReadBoolean(STR_General, STR_ShowFullyQualifiedPathToTypes, BOOL_ShowFullyQualifiedPathToTypes);
            this.LimitLineCount = storage.ReadBoolean(STR_General, STR_LimitLineCount, BOOL_LimitLineCountDefault);
            this.MaxLineCount = storage.ReadInt32(STR_General, STR_MaxLineCount, INT_MaxLineCountDefault);
            this.UserDefinedHeight = storage.ReadDouble(STR_General, STR_UserDefinedHeight, DBL_UserDefinedHeightDefault);
            this.UserDefinedWidth = storage.ReadDouble(STR_General, STR_UserDefinedWidth, DBL_UserDefinedWidthDefault);
            var disabledLanguages = storage.ReadStrings(STR_General, STR_DisabledLanguages, new string[] { });
            // Clears and refills the existing list instead of assigning a new one, so code already
            // holding a reference to DisabledLanguages sees the loaded values.
            DisabledLanguages.Clear();
            DisabledLanguages.AddRange(disabledLanguages);

        }
        /// <summary>
        /// Writes every property under the same section and keys that Load reads, and writes
        /// nothing when storage is null. Each value is addressed by key name, so the write order
        /// does not matter.
        /// </summary>
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
            {
                return;
            }

            storage.WriteBoolean(STR_General, STR_Enabled, this.Enabled);
            storage.WriteBoolean(STR_General, STR_InsertCharacter, this.InsertCharacter);
            storage.WriteBoolean(STR_General, STR_InsertArgumentList, this.InsertArgumentList);
            storage.WriteInt32(STR_General, STR_TextFieldType, (int)this.TextFieldType);
            storage.WriteInt32(STR_General, STR_TapDelay, this.TapDelay);
            storage.WriteBoolean(STR_General, STR_HighlightText, this.HighlightText);
            storage.WriteBoolean(STR_General, STR_HandleHomeEnd, this.HandleHomeEnd);
            // The languages are written as a string array, the same form ReadStrings hands back in
            // Load.
            storage.WriteStrings(STR_General, STR_DisabledLanguages, DisabledLanguages.ToArray());
            storage.WriteBoolean(STR_General, STR_ShowFullyQualifiedPathToTypes, this.ShowFullyQualifiedPathToTypes);
            storage.WriteBoolean(STR_General, STR_LimitLineCount, this.LimitLineCount);
            storage.WriteInt32(STR_General, STR_MaxLineCount, this.MaxLineCount);
            storage.WriteDouble(STR_General, STR_UserDefinedHeight, this.UserDefinedHeight);
            storage.WriteDouble(STR_General, STR_UserDefinedWidth, this.UserDefinedWidth);
        }
        /// <summary>
        /// Restores every property to its constant default; DisabledLanguages is emptied in place
        /// rather than replaced.
        /// </summary>
        public void SetDefault()
        {
            this.Enabled = BOOL_EnabledDefault;
            this.InsertCharacter = BOOL_InsertCharacterDefault;
            this.InsertArgumentList = BOOL_InsertArgumentListDefault;
            this.TextFieldType = ENUM_TextFieldTypeDefault;
            this.TapDelay = INT_TapDelayDefault;
            this.HighlightText = BOOL_HighlightText;
            this.HandleHomeEnd = BOOL_HandleHomeEnd;
            this.DisabledLanguages.Clear();
            this.ShowFullyQualifiedPathToTypes = BOOL_ShowFullyQualifiedPathToTypes;
            this.LimitLineCount = BOOL_LimitLineCountDefault;
            this.MaxLineCount = INT_MaxLineCountDefault;
            this.UserDefinedHeight = DBL_UserDefinedHeightDefault;
            this.UserDefinedWidth = DBL_UserDefinedWidthDefault;
        }
        public bool Enabled { get; set; }
        /// <summary>
        /// Gets and Sets a boolean value indicating if character would be inserted in active text view.
        /// </summary>
        public bool InsertCharacter { get; set; }
        /// <summary>
        /// Gets and Sets a boolean value indicating if argument list should be inserted automatically.
        /// </summary>
        public bool InsertArgumentList { get; set; }
        /// <summary>
        /// Gets and Sets a text filed type.
        /// </summary>
        public IntelliRushTextFieldType TextFieldType { get; set; }
        /// <summary>
        /// Gets and Sets a tap delay value.
        /// </summary>
        public int TapDelay { get; set; }
        /// <summary>
        /// Gets and Sets a boolean value indicating if matched text can be highlighted.
        /// </summary>
        public bool HighlightText { get; set; }
        /// <summary>
        /// Gets and Sets a boolean value indicating if Home/End keys are available for filter editing.
        /// </summary>
        public bool HandleHomeEnd { get; set; }
        /// <summary>
        /// Gets and Sets a boolean value indicating if text field show fully qualified path to types.
        /// </summary>
        public bool ShowFullyQualifiedPathToTypes { get; set; }
        /// <summary>
        /// Gets and Sets a list of programming languages to be excluded from the feature.
        /// </summary>
        public List<string> DisabledLanguages { get; set; }
        /// <summary>
        /// Gets and Sets a boolean value indicating if height of completion popup window is limited properly.
        /// </summary>
        public bool LimitLineCount { get; set; }
        /// <summary>
        /// Gets and Sets a maximum line count which completion popup window would take.
        /// </summary>
        public int MaxLineCount { get; set; }
        /// <summary>
        /// Sets minimum height for completion popup window.
        /// </summary>
        public double UserDefinedHeight { get; set; }
        /// <summary>
        /// Sets minimum width for completion popup window.
        /// </summary>
        public double UserDefinedWidth { get; set; }
        /// <summary>
        /// Places the options page under category "Editor" with page name "IntelliRush" taken from
        /// ColorSettingGroupName, so the page and the color group share one name.
        /// </summary>
        public static string PageCategory
        {
            get
            {
                return "Editor";
            }
        }
        public static string PageName
        {
            get
            {
                return ColorSettingGroupName;
            }
        }
    }
}
