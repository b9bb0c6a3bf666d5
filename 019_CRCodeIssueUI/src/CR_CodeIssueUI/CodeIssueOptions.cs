/*
 * Holds the plugin's option values in memory and moves them to and from a DecoupledStorage, all
 * under the one "General" section. The constructor calls ResetToDefaults, so a new instance starts
 * at the DEFAULT_ values. Load then overwrites every field from storage, falling back to the
 * default for each missing key, and Save writes the current values back. The skip-mask text is
 * kept as one string and split into a list only when GetFileSkipMasks is called. That list is
 * cached until MasksEdit is assigned again.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    public class CodeIssueOptions
    {
        #region Storage schema

        // Default values

        private static readonly bool DEFAULT_Enabled             = false;
        private static readonly bool DEFAULT_ShowCodeFixHint     = true;
        private static readonly bool DEFAULT_ShowProjectBar      = false;
        /// <summary>
        /// No range is enforced on these counts: neither the setters nor Load check them, so any
        /// Int32 found in storage is accepted as is.
        /// </summary>
        private static readonly int  DEFAULT_PixelsCount         = 4;
        private static readonly int  DEFAULT_FilesCount          = 7;

        private static readonly bool DEFAULT_SolutionWide        = false;

        private static readonly bool DEFAULT_CheckDesignerGeneratedFiles = false;
        private static readonly bool DEFAULT_CheckXAMLFiles      = true;

        private static readonly bool DEFAULT_ShowSummaryHint     = true;
        private static readonly bool DEFAULT_ShowRightMarginBar  = true;
        private static readonly string DEFAULT_Masks             = string.Empty;

        // Sections

        private const string SECTION_General   = "General";

        // Keys

        private const string KEY_Enabled       = "Enabled";

        /// <summary>
        /// These key strings are the names values are persisted under; renaming one makes Load miss
        /// the stored value and fall back to its default.
        /// </summary>
        private const string KEY_ShowCodeFixHint   = "ShowCodeFixHint";
        private const string KEY_PixelsCount       = "PixelsCount";
        private const string KEY_FilesCount        = "FilesCount";

        private const string KEY_ShowProjectBar     = "ShowProjectBar";

        private const string KEY_SolutionWide     = "SolutionWide";
        private const string KEY_CheckDesignerGeneratedFiles = "CheckDesignerGeneratedFiles";
        private const string KEY_CheckXAMLFiles      = "CheckXAMLFiles";

        private const string KEY_ShowSummaryHint    = "ShowSummaryHint";
        private const string KEY_ShowRightMarginBar = "ShowRightMarginBar";
        private const string KEY_Masks              = "Masks";

        #endregion

        /// <summary>
        /// Static field initializers run in textual order, so the DEFAULT_ fields above are already
        /// set when this constructor calls ResetToDefaults; declared above them, the instance would
        /// get false, 0 and null instead.
        /// </summary>
        public static readonly CodeIssueOptions Default = new CodeIssueOptions();

        /// <summary>
        /// Cached result of splitting _MasksEdit; null means not built yet, or cleared by the
        /// MasksEdit setter.
        /// </summary>
        private List<string> _Masks;
        /// <summary>
        /// Raw mask text as edited and persisted; it is the only source _Masks is built from.
        /// </summary>
        private string _MasksEdit;
        
        public CodeIssueOptions()
        {
            ResetToDefaults();
        }


        #region Members

        /// <summary>
        /// Each read falls back to its DEFAULT_ value when the key is absent. The masks text is
        /// assigned through the MasksEdit setter, so _Masks is cleared and rebuilt from the new
        /// text.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            _Enabled                    = storage.ReadBoolean(SECTION_General, KEY_Enabled, DEFAULT_Enabled);
            _SolutionWide               = storage.ReadBoolean(SECTION_General, KEY_SolutionWide,   DEFAULT_SolutionWide);
            _ShowCodeFixHint            = storage.ReadBoolean(SECTION_General, KEY_ShowCodeFixHint, DEFAULT_ShowCodeFixHint);
            _ShowProjectBar             = storage.ReadBoolean(SECTION_General, KEY_ShowProjectBar, DEFAULT_ShowProjectBar);
            _PixelsCount                = storage.ReadInt32(SECTION_General, KEY_PixelsCount, DEFAULT_PixelsCount);
            _FilesCount                 = storage.ReadInt32(SECTION_General, KEY_FilesCount, DEFAULT_FilesCount);
            _CheckDesignerGeneratedFiles= storage.ReadBoolean(SECTION_General, KEY_CheckDesignerGeneratedFiles, DEFAULT_CheckDesignerGeneratedFiles);
            _CheckXAMLFiles             = storage.ReadBoolean(SECTION_General, KEY_CheckXAMLFiles, DEFAULT_CheckXAMLFiles);
            _ShowSummaryHint            = storage.ReadBoolean(SECTION_General, KEY_ShowSummaryHint, DEFAULT_ShowSummaryHint);
            _ShowRightMarginBar         = storage.ReadBoolean(SECTION_General, KEY_ShowRightMarginBar, DEFAULT_ShowRightMarginBar);
            MasksEdit                   = storage.ReadString(SECTION_General, KEY_Masks, DEFAULT_Masks);
        }

        public void Load()
        {
            // The using block disposes the storage object as soon as Load(storage) returns.
            using (DecoupledStorage storage = OptCodeIssues.Storage)
                Load(storage);
        }

        /// <summary>
        /// The caller owns the storage here and this method does not dispose it; the mask text is
        /// written as typed, not the split list, so Load rebuilds the same list.
        /// </summary>
        public void Save(DecoupledStorage storage)
        {
            storage.WriteBoolean(SECTION_General, KEY_Enabled,     Enabled);
            storage.WriteBoolean(SECTION_General, KEY_SolutionWide,SolutionWide);
            storage.WriteBoolean(SECTION_General, KEY_ShowProjectBar, ShowProjectBar);
            storage.WriteBoolean(SECTION_General, KEY_ShowCodeFixHint, ShowCodeFixHint);
            storage.WriteInt32(  SECTION_General, KEY_PixelsCount, PixelsCount);
            storage.WriteInt32(  SECTION_General, KEY_FilesCount, FilesCount);

            storage.WriteBoolean(SECTION_General, KEY_CheckDesignerGeneratedFiles, CheckDesignerGeneratedFiles);
            storage.WriteBoolean(SECTION_General, KEY_CheckXAMLFiles, CheckXAMLFiles);
            storage.WriteBoolean(SECTION_General, KEY_ShowSummaryHint, ShowSummaryHint);
            storage.WriteBoolean(SECTION_General, KEY_ShowRightMarginBar, ShowRightMarginBar);
            storage.WriteString( SECTION_General, KEY_Masks, MasksEdit);
        }

        /// <summary>
        /// Like Load, this sets the masks text through MasksEdit, which clears _Masks.
        /// </summary>
        public void ResetToDefaults()
        {
            // Only the in-memory values change; nothing is written to storage until Save is
            // called.
            _Enabled                     = DEFAULT_Enabled;
            _ShowCodeFixHint             = DEFAULT_ShowCodeFixHint;
            _SolutionWide                = DEFAULT_SolutionWide;
            _ShowProjectBar              = DEFAULT_ShowProjectBar;
            _PixelsCount                 = DEFAULT_PixelsCount;
            _FilesCount                  = DEFAULT_FilesCount;
            _CheckDesignerGeneratedFiles = DEFAULT_CheckDesignerGeneratedFiles;
            _CheckXAMLFiles              = DEFAULT_CheckXAMLFiles;
            _ShowSummaryHint             = DEFAULT_ShowSummaryHint;
            _ShowRightMarginBar          = DEFAULT_ShowRightMarginBar;
            MasksEdit                    = DEFAULT_Masks;
        }


        #endregion

        #region Options

        public bool Enabled
        {
            get { return _Enabled; }
            set 
            { 
                if (_Enabled == value)
                    return;

                _Enabled = value; 
            }
        }
        public bool SolutionWide
        {
            get { return _SolutionWide; }
            set { _SolutionWide = value; }
        }
        public bool ShowProjectBar
        {
            get { return _ShowProjectBar; }
            set 
            {
                if (_ShowProjectBar == value)
                    return;

                _ShowProjectBar = value;
            }
        }

        #region Masks
        /// <summary>
        /// Splits on ';' and on space with no removal of empty entries, so "*.g.cs; *.xaml" yields
        /// "*.g.cs", "", "*.xaml". Null or empty text gives null, not an empty list.
        /// </summary>
        private List<string> BuildMasks()
        {
            if (string.IsNullOrEmpty(_MasksEdit))
                return null;

            return new List<string>(_MasksEdit.Split(new[] { ';', ' ' }));
        }
        /// <summary>
        /// Builds the list on first use and then returns that same instance until MasksEdit is set
        /// again; callers can receive null and must check for it.
        /// </summary>
        public List<string> GetFileSkipMasks()
        {
            if (_Masks == null)
                _Masks = BuildMasks();

            return _Masks;
        }
        #endregion
        public bool ShowCodeFixHint
        {
            get { return _ShowCodeFixHint; }
            set
            {
                if (_ShowCodeFixHint == value)
                    return;

                _ShowCodeFixHint = value;
            }
        }
        public int FilesCount
        {
            get { return _FilesCount; }
            set { _FilesCount = value; }
        }
        public int PixelsCount
        {
            get { return _PixelsCount; }
            set { _PixelsCount = value; }
        }
        public bool CheckDesignerGeneratedFiles
        {
            get { return _CheckDesignerGeneratedFiles; }
            set { _CheckDesignerGeneratedFiles = value; }
        }
        public bool CheckXAMLFiles
        {
            get { return _CheckXAMLFiles; }
            set { _CheckXAMLFiles = value; }
        }
        public bool ShowSummaryHint
        {
            get { return _ShowSummaryHint; }
            set { _ShowSummaryHint = value; }
        }
        public bool ShowRightMarginBar
        {
            get { return _ShowRightMarginBar; }
            set { _ShowRightMarginBar = value; }
        }
        /// <summary>
        /// Setting the text nulls the cache so the next GetFileSkipMasks re-splits it; assigning
        /// _MasksEdit directly would leave a stale list in _Masks.
        /// </summary>
        public string MasksEdit
        {
            get { return _MasksEdit; }
            set 
            {
                _MasksEdit = value;
                _Masks = null;
            }
        }
        /// <summary>
        /// Load and ResetToDefaults assign these fields directly, bypassing the property setters;
        /// only the mask text goes through its property.
        /// </summary>
        private bool _Enabled;
        private bool _ShowCodeFixHint;
        private bool _SolutionWide;
        private bool _ShowProjectBar;
        private int _PixelsCount;
        private int _FilesCount;
        private bool _CheckDesignerGeneratedFiles;
        private bool _CheckXAMLFiles;
        private bool _ShowSummaryHint;
        private bool _ShowRightMarginBar;
        #endregion
    }
}
