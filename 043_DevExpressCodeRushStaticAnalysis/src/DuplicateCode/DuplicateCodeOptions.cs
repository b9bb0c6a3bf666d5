/*
 * Holds the duplicate-code analysis settings and tool-window display choices, and moves them to
 * and from a DecoupledStorage. A new instance starts at the hard-coded defaults through
 * ResetToDefaults. Load then overwrites every field from two sections, "General" for analysis
 * triggers and thresholds and "ToolWindowOptions" for view settings, and uses each default as the
 * fallback for a missing key. Save writes the same keys under the same sections, so the key
 * strings form the storage format that both methods share. Load and Save both dispose the storage
 * they are given.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using System;
namespace DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode {
    public class DuplicateCodeOptions {
        #region Consts
        /// <summary>
        /// Section and key names. Renaming one leaves previously saved values unreachable, and Load
        /// then falls back to the default for that key.
        /// </summary>
        const string StrGeneral = "General",
                     StrUseRealTimeAnalysis = "UseRealTimeAnalysis",
                     StrAnalysisLevel = "AnalysisLevel",
                     StrTimeSpan = "TimeSpan",
                     StrTimeSpanEnabled = "TimeSpanEnabled",
                     StrChangedLinesCountChecking = "ChangedLinesCountChecking",
                     StrChangedLinesCountCheckingEnabled = "ChangedLinesCountCheckingEnabled",
                     StrAnalyzeOnSolutionOpen = "AnalyzeOnSolutionOpen",
                     StrAnalyzeOnFileAddRemove = "AnalyzeOnFileAddRemove",
                     StrAnalyzeOnProjectAddRemove = "AnalyzeOnProjectAddRemove",
                     StrDrawLinks = "DrawLinks",
                     StrSortByConsolidationAvailability = "SortByConsolidationAvailability",
                     StrToolWindowOptions = "ToolWindowOptions",
                     StrShowProjects = "ShowProjects",
                     StrShowFiles = "ShowFiles",
                     StrUseExtendedClustersView = "UseExtendedClustersView",
                     StrSyncScrollBars = "SyncScrollBars",
                     StrShowLog = "ShowLog",
                     StrCodeViewOrientation = "CodeViewOrientation";

        const bool BoolDefaultCodeIssuesEnabled = false,
                   BoolDefaultUseRealTimeAnalysis = false;
        /// <summary>
        /// These defaults are used by the constructor, by ResetToDefaults and as read fallbacks in
        /// Load, so changing one shifts all three.
        /// </summary>
        const DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeAnalysisBlockLevel DefaultAnalysisLevel = DuplicateCodeAnalysisBlockLevel.StructTypeMember;
        const bool BoolDefaultTimeSpanEnabled = true;
        /// <summary>
        /// Serves both as the default and as the replacement Load uses for any stored time span
        /// below 1.
        /// </summary>
        const double DoubleDefaultTimeSpan = 60;
        const bool BoolDefaultChangedLinesCountCheckingEnabled = true;
        /// <summary>
        /// Default count for changed-lines checking; Load accepts the stored count without any
        /// range check.
        /// </summary>
        const int IntDefaultChangedLinesCountChecking = 25;
        const bool BoolDefaultAnalyzeOnSolutionOpen = true,
                   BoolDefaultAnalyzeOnFileAddRemove = true,
                   BoolDefaultAnalyzeOnProjectAddRemove = true;
        const bool BoolDefaultDrawLinks = true;
        const bool BoolDefaultSortByConsolidationAvailability = false;
        const bool BoolDefaultShowProjects = false;
        const bool BoolDefaultShowFiles = false;
        const bool BoolDefaultUseExtendedClustersView = true;
        const bool BoolDefaultSyncScrollBars = true;
        const bool BoolDefaultShowLog = false;
        const CodeViewOrientation DefaultCodeViewOrientation = CodeViewOrientation.Vert;
        #endregion

        /// <summary>
        /// Backing fields, one per public property; each one gets a value in ResetToDefaults and in
        /// Load.
        /// </summary>
        double _TimeSpan;
        bool _TimeSpanEnabled;
        bool _UseRealTimeAnalysis;
        bool _AnalyzeOnSolutionOpen;
        bool _AnalyzeOnFileAddRemove;
        bool _AnalyzeOnProjectAddRemove;
        bool _DrawLinks;
        DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeAnalysisBlockLevel _AnalysisLevel;
        bool _ChangedLinesCountCheckingEnabled;
        int _ChangedLinesCountChecking;
        bool _SortByConsolidationAvailability;
        bool _ShowProjects;
        bool _ShowFiles;
        bool _UseExtendedClustersView;
        bool _SyncScrollBars;
        bool _ShowLog;
        CodeViewOrientation _CodeViewOrientation;
        /// <summary>
        /// Construction goes through ResetToDefaults so no field keeps its CLR zero value. For
        /// example, the orientation would otherwise be the enum's zero value rather than Vert.
        /// </summary>
        public DuplicateCodeOptions() {
            ResetToDefaults();
        }
        /// <summary>
        /// Restores every setting to its constant. It covers the same fields as Load and Save, so a
        /// new setting needs a line in all three places plus a key constant.
        /// </summary>
        public void ResetToDefaults() {
            _UseRealTimeAnalysis = BoolDefaultUseRealTimeAnalysis;
            _AnalysisLevel = DefaultAnalysisLevel;
            _TimeSpan = DoubleDefaultTimeSpan;
            _TimeSpanEnabled = BoolDefaultTimeSpanEnabled;
            _ChangedLinesCountCheckingEnabled = BoolDefaultChangedLinesCountCheckingEnabled;
            _ChangedLinesCountChecking = IntDefaultChangedLinesCountChecking;
            _AnalyzeOnSolutionOpen = BoolDefaultAnalyzeOnSolutionOpen;
            _AnalyzeOnFileAddRemove = BoolDefaultAnalyzeOnFileAddRemove;
            _AnalyzeOnProjectAddRemove = BoolDefaultAnalyzeOnProjectAddRemove;
            _DrawLinks = BoolDefaultDrawLinks;
            _SortByConsolidationAvailability = BoolDefaultSortByConsolidationAvailability;
            _ShowProjects = BoolDefaultShowProjects;
            _ShowFiles = BoolDefaultShowFiles;
            _UseExtendedClustersView = BoolDefaultUseExtendedClustersView;
            _SyncScrollBars = BoolDefaultSyncScrollBars;
            _ShowLog = BoolDefaultShowLog;
            _CodeViewOrientation = DefaultCodeViewOrientation;
        }
        /// <summary>
        /// Builds an instance from the defaults, then layers the stored values over it; a null
        /// storage yields plain defaults.
        /// </summary>
        public static DuplicateCodeOptions LoadFrom(DecoupledStorage storage) {
            DuplicateCodeOptions result = new DuplicateCodeOptions();
            result.Load(storage);
            return result;
        }
        /// <summary>
        /// A null storage is ignored and leaves the current values untouched. Otherwise every field
        /// is overwritten, so a key missing from storage reverts that setting to its default rather
        /// than keeping the value it had before the call.
        /// </summary>
        public void Load(DecoupledStorage storage) {
            if (storage == null)
                return;
            // The using block disposes the caller's storage when reading ends, so the same
            // DecoupledStorage object cannot be handed to Save afterwards.
            using (storage) {
                _UseRealTimeAnalysis = storage.ReadBoolean(StrGeneral, StrUseRealTimeAnalysis, BoolDefaultUseRealTimeAnalysis);
                _AnalysisLevel = storage.ReadEnum<DuplicateCodeAnalysisBlockLevel>(StrGeneral, StrAnalysisLevel, DefaultAnalysisLevel);
                _TimeSpan = storage.ReadDouble(StrGeneral, StrTimeSpan, DoubleDefaultTimeSpan);
                // Values under 1 fall back to the default, so a stored 0.5 or 0 becomes 60. The
                // setter and Save do not apply this rule, so saving 0.5 and loading it again
                // yields 60.
                if (_TimeSpan < 1)
                    _TimeSpan = DoubleDefaultTimeSpan;

                _TimeSpanEnabled = storage.ReadBoolean(StrGeneral, StrTimeSpanEnabled, BoolDefaultTimeSpanEnabled);
                _ChangedLinesCountChecking = storage.ReadInt32(StrGeneral, StrChangedLinesCountChecking, IntDefaultChangedLinesCountChecking);
                _ChangedLinesCountCheckingEnabled = storage.ReadBoolean(StrGeneral, StrChangedLinesCountCheckingEnabled, BoolDefaultChangedLinesCountCheckingEnabled);
                _AnalyzeOnSolutionOpen = storage.ReadBoolean(StrGeneral, StrAnalyzeOnSolutionOpen, BoolDefaultAnalyzeOnSolutionOpen);
                _AnalyzeOnFileAddRemove = storage.ReadBoolean(StrGeneral, StrAnalyzeOnFileAddRemove, BoolDefaultAnalyzeOnFileAddRemove);
                _AnalyzeOnProjectAddRemove = storage.ReadBoolean(StrGeneral, StrAnalyzeOnProjectAddRemove, BoolDefaultAnalyzeOnProjectAddRemove);
                _DrawLinks = storage.ReadBoolean(StrGeneral, StrDrawLinks, BoolDefaultDrawLinks);
                _SortByConsolidationAvailability = storage.ReadBoolean(StrGeneral, StrSortByConsolidationAvailability, BoolDefaultSortByConsolidationAvailability);

                // The remaining reads come from the tool-window section instead of the general
                // one.
                _ShowProjects = storage.ReadBoolean(StrToolWindowOptions, StrShowProjects, BoolDefaultShowProjects);
                _ShowFiles = storage.ReadBoolean(StrToolWindowOptions, StrShowFiles, BoolDefaultShowFiles);
                _UseExtendedClustersView = storage.ReadBoolean(StrToolWindowOptions, StrUseExtendedClustersView, BoolDefaultUseExtendedClustersView);
                _SyncScrollBars = storage.ReadBoolean(StrToolWindowOptions, StrSyncScrollBars, BoolDefaultSyncScrollBars);
                _ShowLog = storage.ReadBoolean(StrToolWindowOptions, StrShowLog, BoolDefaultShowLog);
                _CodeViewOrientation = storage.ReadEnum<CodeViewOrientation>(StrToolWindowOptions, StrCodeViewOrientation, DefaultCodeViewOrientation);
            }
        }
        /// <summary>
        /// Mirrors Load key for key and disposes the storage afterwards. Values are written as
        /// held, with no clamping.
        /// </summary>
        public void Save(DecoupledStorage storage) {
            if (storage == null)
                return;
            using (storage) {
                storage.WriteBoolean(StrGeneral, StrUseRealTimeAnalysis, _UseRealTimeAnalysis);
                // Enum settings go through WriteEnum so that Load's ReadEnum calls can read them
                // back with the same type and key.
                storage.WriteEnum(StrGeneral, StrAnalysisLevel, _AnalysisLevel);
                storage.WriteDouble(StrGeneral, StrTimeSpan, _TimeSpan);
                storage.WriteBoolean(StrGeneral, StrTimeSpanEnabled, _TimeSpanEnabled);
                storage.WriteInt32(StrGeneral, StrChangedLinesCountChecking, _ChangedLinesCountChecking);
                storage.WriteBoolean(StrGeneral, StrChangedLinesCountCheckingEnabled, _ChangedLinesCountCheckingEnabled);
                storage.WriteBoolean(StrGeneral, StrAnalyzeOnSolutionOpen, _AnalyzeOnSolutionOpen);
                storage.WriteBoolean(StrGeneral, StrAnalyzeOnFileAddRemove, _AnalyzeOnFileAddRemove);
                storage.WriteBoolean(StrGeneral, StrAnalyzeOnProjectAddRemove, _AnalyzeOnProjectAddRemove);
                storage.WriteBoolean(StrGeneral, StrDrawLinks, _DrawLinks);
                storage.WriteBoolean(StrGeneral, StrSortByConsolidationAvailability, _SortByConsolidationAvailability);

                storage.WriteBoolean(StrToolWindowOptions, StrShowProjects, _ShowProjects);
                storage.WriteBoolean(StrToolWindowOptions, StrShowFiles, _ShowFiles);
                storage.WriteBoolean(StrToolWindowOptions, StrUseExtendedClustersView, _UseExtendedClustersView);
                storage.WriteBoolean(StrToolWindowOptions, StrSyncScrollBars, _SyncScrollBars);
                storage.WriteBoolean(StrToolWindowOptions, StrShowLog, _ShowLog);
                storage.WriteEnum(StrToolWindowOptions, StrCodeViewOrientation, _CodeViewOrientation);
            }
        }

        /// <summary>
        /// Returns a fresh instance on every access, so changes made to it never affect the next
        /// read of Default.
        /// </summary>
        static public DuplicateCodeOptions Default {
            get { return new DuplicateCodeOptions(); }
        }
        public bool UseRealTimeAnalysis {
            get { return _UseRealTimeAnalysis; }
            set { _UseRealTimeAnalysis = value; }
        }
        public DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeAnalysisBlockLevel AnalysisLevel {
            get { return _AnalysisLevel; }
            set { _AnalysisLevel = value; }
        }
        /// <summary>
        /// Accepts any value; only Load enforces the lower bound of 1.
        /// </summary>
        public double TimeSpan {
            get { return _TimeSpan; }
            set { _TimeSpan = value; }
        }
        public bool TimeSpanEnabled {
            get { return _TimeSpanEnabled; }
            set { _TimeSpanEnabled = value; }
        }
        public int ChangedLinesCountChecking {
            get { return _ChangedLinesCountChecking; }
            set { _ChangedLinesCountChecking = value; }
        }
        public bool ChangedLinesCountCheckingEnabled {
            get { return _ChangedLinesCountCheckingEnabled; }
            set { _ChangedLinesCountCheckingEnabled = value; }
        }
        public bool AnalyzeOnSolutionOpen {
            get { return _AnalyzeOnSolutionOpen; }
            set { _AnalyzeOnSolutionOpen = value; }
        }
        public bool AnalyzeOnFileAddRemove {
            get { return _AnalyzeOnFileAddRemove; }
            set { _AnalyzeOnFileAddRemove = value; }
        }
        public bool AnalyzeOnProjectAddRemove {
            get { return _AnalyzeOnProjectAddRemove; }
            set { _AnalyzeOnProjectAddRemove = value; }
        }
        public bool DrawLinks {
            get { return _DrawLinks; }
            set { _DrawLinks = value; }
        }
        public bool SortByConsolidationAvailability {
            get { return _SortByConsolidationAvailability; }
            set { _SortByConsolidationAvailability = value; }
        }
        public bool ShowProjects {
            get { return _ShowProjects; }
            set { _ShowProjects = value; }
        }
        public bool ShowFiles {
            get { return _ShowFiles; }
            set { _ShowFiles = value; }
        }
        public bool UseExtendedClustersView {
            get { return _UseExtendedClustersView; }
            set { _UseExtendedClustersView = value; }
        }
        public bool SyncScrollBars {
            get { return _SyncScrollBars; }
            set { _SyncScrollBars = value; }
        }
        public bool ShowLog {
            get { return _ShowLog; }
            set { _ShowLog = value; }
        }
        public CodeViewOrientation CodeViewOrientation {
            get { return _CodeViewOrientation; }
            set { _CodeViewOrientation = value; }
        }
    }
}
