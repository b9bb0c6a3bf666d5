/*
 * Holds five settings (a default name, three flags and a VariablePosition), starting from built-in
 * defaults, and copies them to and from a DecoupledStorage under the "General" section. LoadFrom
 * passes each built-in default as the fallback, so the constructor and loading agree on starting
 * values. A single shared instance is exposed through Default.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_Extractions
{
    public class IntroduceLocalOptions
    {
        #region Constants

        /// <summary>
        /// These keys name the stored entries; renaming one means values saved under the old key
        /// are no longer read, and loading falls back to the default.
        /// </summary>
        const string KEY_DefaultName = "DefaultName";
        const string KEY_TryToSuggestName = "TryToSuggestName";
        const string KEY_EmbedInParens = "EmbedInParens";
        const string KEY_SmartPasteEnabled = "SmartPasteEnabled";
        const string KEY_VariablePosition = "VariablePosition";

        static string STR_DefaultName_Default = "NewVariable";
        static bool BOOL_TryToSuggestName_Default = true;
        static bool BOOL_EmbedInParens_Default = false;
        static bool BOOL_SmartPasteEnabled_Default = true;
        static VariablePosition ENUM_VariablePositionDefault = VariablePosition.NearFirstUse;
        /// <summary>
        /// Static initializers run in textual order, so this instance is built after the defaults
        /// above are assigned; moved above them, it would get a null name and zero-valued flags and
        /// position.
        /// </summary>
        static IntroduceLocalOptions _Default = new IntroduceLocalOptions();
        #endregion Constants

        #region Fields

        string _DefaultName;
        bool _TryToSuggestName;
        bool _EmbedInParens;
        bool _SmartPasteIsEnabled;
        VariablePosition _VariablePosition;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Copies every built-in default so a new instance matches what LoadFrom yields for an
        /// empty store.
        /// </summary>
        public IntroduceLocalOptions()
        {
            _DefaultName = STR_DefaultName_Default;
            _TryToSuggestName = BOOL_TryToSuggestName_Default;
            _EmbedInParens = BOOL_EmbedInParens_Default;
            _SmartPasteIsEnabled = BOOL_SmartPasteEnabled_Default;
            _VariablePosition = ENUM_VariablePositionDefault;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// A null storage is ignored; otherwise all five values are written with the same section
        /// and keys LoadFrom reads.
        /// </summary>
        public void SaveTo(DecoupledStorage storage)
        {
            if (storage == null) return;

            storage.WriteString("General", KEY_DefaultName, _DefaultName);
            storage.WriteBoolean("General", KEY_TryToSuggestName, _TryToSuggestName);
            storage.WriteBoolean("General", KEY_EmbedInParens, _EmbedInParens);
            storage.WriteBoolean("General", KEY_SmartPasteEnabled, _SmartPasteIsEnabled);
            storage.WriteEnum("General", KEY_VariablePosition, _VariablePosition);
        }

        /// <summary>
        /// A null storage leaves the current values untouched. ReadEnum returns an object, hence
        /// the cast back to VariablePosition.
        /// </summary>
        public void LoadFrom(DecoupledStorage storage)
        {
            if (storage == null) return;

            _DefaultName = storage.ReadString("General", KEY_DefaultName, STR_DefaultName_Default);
            _TryToSuggestName = storage.ReadBoolean("General", KEY_TryToSuggestName, BOOL_TryToSuggestName_Default);
            _EmbedInParens = storage.ReadBoolean("General", KEY_EmbedInParens, BOOL_EmbedInParens_Default);
            _SmartPasteIsEnabled = storage.ReadBoolean("General", KEY_SmartPasteEnabled, BOOL_SmartPasteEnabled_Default);
            _VariablePosition = (VariablePosition)storage.ReadEnum("General", KEY_VariablePosition,
                typeof(VariablePosition), ENUM_VariablePositionDefault);
        }

        #endregion Methods

        #region Properties

        public string DefaultName { get { return _DefaultName; }
            set { if (_DefaultName != value) _DefaultName = value; } }
        public bool TryToSuggestName { get { return _TryToSuggestName; } 
            set { if (_TryToSuggestName != value) _TryToSuggestName = value; } }
        public bool EmbedInParens { get { return _EmbedInParens; } 
            set { if (_EmbedInParens != value) _EmbedInParens = value; } }
        public bool SmartPasteIsEnabled { get { return _SmartPasteIsEnabled; } 
            set { _SmartPasteIsEnabled = value; } }
        public VariablePosition VariablePosition {get {return _VariablePosition;} set { _VariablePosition = value; }}
        /// <summary>
        /// Returns the same instance on every call, so changes made through it are seen by all
        /// users of Default.
        /// </summary>
        public static IntroduceLocalOptions Default { get { return _Default; } }

        #endregion Properties
    }
}
