/*
 * Holds the profiling settings: a master enable flag, several per-area flags, a time tolerance, a
 * log-to-disk flag and one profiling entry per event key, and moves them to and from a
 * DecoupledStorage. The constructor fills every field with a default. Load then overwrites each
 * field from the "Options" and "Events" sections, falling back to a default for any key the
 * storage lacks. Save wipes the storage and writes every value back, so afterwards the storage
 * holds exactly what this object holds. Each private Read/Write helper pair maps one field to one
 * storage key.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using static DevExpress.CodeRush.Core.EventNexus;

namespace DX_Profiling
{
    public class ProfilingOptions
    {
        /// <summary>
        /// Section names and the keys under the "Options" section; entries in the "Events" section
        /// are keyed by the enum member name instead of a constant.
        /// </summary>
        private const string
            SECTION_ProfilingEvents = "Events",
            SECTION_Options = "Options",

            Key_Enable = "Enable",
            Key_ProfileContentProviders = "ProfileContentProviders",
            Key_TimeTolerance = "TimeTolerance",
            Key_ProfileParsing = "ProfileParsing",
            Key_ProfileResolving = "ProfileResolving",
            Key_ProfileTemplateExpansion = "ProfileTemplateExpansion",
            Key_ProfileDocumentClosing = "ProfileDocumentClosing",
            Key_ProfileTrainingWindow = "ProfileTrainingWindow",
            Key_ProfileDebugVisualizer = "ProfileDebugVisualizer",
            Key_LogToDisk = "LogToDisk";

        /// <summary>
        /// Initial values for a new instance, also passed as fallbacks by most readers when a key
        /// is absent; only LogToDisk starts on.
        /// </summary>
        private const bool
            Default_EnableFlag = false,
            Default_ProfileContentProvidersFlag = false,
            Default_ProfileParsing = false,
            Default_ProfileResolving = false,
            Default_ProfileTemplateExpansion = false,
            Default_ProfileDocumentClosing = false,
            Default_ProfileTrainingWindow = false,
            Default_ProfileDebugVisualizer = false,
            Default_LogToDisk = true;

        /// <summary>
        /// Current values behind the public properties; Load and Save copy them to and from storage
        /// one by one.
        /// </summary>
        private
            bool _Enable,
            _ProfileContentProviders,
            _ProfileParsing,
            _ProfileResolving,
            _ProfileDocumentClosing,
            _ProfileTrainingWindow,
            _ProfileTemplateExpansion,
            _ProfileDebugVisualizer,
            _LogToDisk;
        /// <summary>
        /// Default time tolerance; the plug-in hands the loaded value to each ProfilingTask it
        /// creates.
        /// </summary>
        private const double Default_TimeTolerance = 0;
        /// <summary>
        /// Event keys that are profiled by default; ContainsKey consults it when building or
        /// reading the per-event list, so it must be set before either runs.
        /// </summary>
        private CodeRushEventKey[] _DefaultProfilingEvents;
        /// <summary>
        /// One entry per CodeRushEventKey value, in the order Enum.GetValues yields them, each
        /// saying whether that event is profiled.
        /// </summary>
        private EventProfilingInfo[] _EventProfilingInfos;
        private double _TimeTolerance;
        /// <summary>
        /// Builds an instance holding only defaults; GetDefaults returns exactly this, and LoadFrom
        /// starts from it.
        /// </summary>
        public ProfilingOptions()
        {
            _Enable = Default_EnableFlag;
            _TimeTolerance = Default_TimeTolerance;
            _ProfileContentProviders = Default_ProfileContentProvidersFlag;
            _ProfileParsing = Default_ProfileParsing;
            _ProfileResolving = Default_ProfileResolving;
            _ProfileTemplateExpansion = Default_ProfileTemplateExpansion;
            _LogToDisk = Default_LogToDisk;
            // Assigned before the next line, which reads it through ContainsKey; if the two were
            // swapped, ContainsKey would see null and no event could be on by default.
            _DefaultProfilingEvents = GetDefaultProfilingEvents();
            _EventProfilingInfos = GetDefaultEventProfilingInfos();
            _ProfileDocumentClosing = Default_ProfileDocumentClosing;
            _ProfileTrainingWindow = Default_ProfileTrainingWindow;
            _ProfileDebugVisualizer = Default_ProfileDebugVisualizer;
        }
        /// <summary>
        /// Builds the array from an empty ArrayList, so the default list is empty and every event
        /// starts out not profiled.
        /// </summary>
        private CodeRushEventKey[] GetDefaultProfilingEvents()
        {
            return (CodeRushEventKey[])new ArrayList().ToArray(typeof(CodeRushEventKey));
        }
        /// <summary>
        /// Linear search; a null or empty array contains nothing, so callers need no null check of
        /// their own.
        /// </summary>
        private bool ContainsKey(CodeRushEventKey[] profilingEvents, CodeRushEventKey key)
        {
            if(profilingEvents == null || profilingEvents.Length == 0)
                return false;
            for(int i = 0, count = profilingEvents.Length; i < count; i++)
                if(profilingEvents[i] == key)
                    return true;
            return false;
        }
        /// <summary>
        /// Walks every value of CodeRushEventKey and pairs it with its default flag; with the empty
        /// default list, every entry comes out as not profiled.
        /// </summary>
        private EventProfilingInfo[] GetDefaultEventProfilingInfos()
        {
            ArrayList list = new ArrayList();
            foreach(CodeRushEventKey eventKey in System.Enum.GetValues(typeof(CodeRushEventKey)))
            {
                bool needsProfiling = ContainsKey(_DefaultProfilingEvents, eventKey);
                EventProfilingInfo info = new EventProfilingInfo(eventKey, needsProfiling);
                list.Add(info);
            }
            return (EventProfilingInfo[])list.ToArray(typeof(EventProfilingInfo));
        }
        /// <summary>
        /// Shared guard for the Read/Write helpers; Load and Save already return on a null storage
        /// before calling any helper.
        /// </summary>
        private void ValidateStorage(DecoupledStorage storage)
        {
            if(storage == null)
                throw new ArgumentNullException("storage");
        }
        /// <summary>
        /// Reads one boolean per enum value from the "Events" section, keyed by the name from
        /// Enum.GetName; a missing key falls back to membership in the default list, so an event
        /// with no stored entry gets false.
        /// </summary>
        private EventProfilingInfo[] ReadEventsProfilingInformation(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            ArrayList list = new ArrayList();
            foreach(CodeRushEventKey eventKey in System.Enum.GetValues(typeof(CodeRushEventKey)))
            {
                string keyName = System.Enum.GetName(typeof(CodeRushEventKey), eventKey);
                bool defaultNeedsProfiling = ContainsKey(_DefaultProfilingEvents, eventKey);
                bool needsProfiling = storage.ReadBoolean(SECTION_ProfilingEvents, keyName, defaultNeedsProfiling);
                EventProfilingInfo info = new EventProfilingInfo(eventKey, needsProfiling);
                list.Add(info);
            }
            return (EventProfilingInfo[])list.ToArray(typeof(EventProfilingInfo));
        }
        /// <summary>
        /// Erases the whole "Events" section first so stale names do not linger, then writes one
        /// boolean per entry under its enum member name; a null or empty array leaves the section
        /// empty.
        /// </summary>
        private void WriteEventsProfilingInformation(DecoupledStorage storage, EventProfilingInfo[] infos)
        {
            ValidateStorage(storage);
            storage.EraseSection(SECTION_ProfilingEvents);
            if(infos == null || infos.Length == 0)
                return;
            for(int i = 0, count = infos.Length; i < count; i++)
            {
                EventProfilingInfo info = infos[i];
                CodeRushEventKey eventKey = info.EventKey;
                bool needsProfiling = info.NeedsProfiling;
                string keyName = System.Enum.GetName(typeof(CodeRushEventKey), eventKey);
                storage.WriteBoolean(SECTION_ProfilingEvents, keyName, needsProfiling);
            }
        }
        /// <summary>
        /// Each Read helper returns the value stored under its key in "Options", or the given
        /// default when the key is missing; the matching Write helper stores under the same key, so
        /// a Read after a Write returns the written value.
        /// </summary>
        private bool ReadEnableFlag(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadBoolean(SECTION_Options, Key_Enable, Default_EnableFlag);
        }
        private void WriteEnableFlag(DecoupledStorage storage, bool value)
        {
            ValidateStorage(storage);
            storage.WriteBoolean(SECTION_Options, Key_Enable, value);
        }
        private bool ReadProfileContentProvidersFlag(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadBoolean(SECTION_Options, Key_ProfileContentProviders, Default_ProfileContentProvidersFlag);
        }
        private void WriteProfileContentProvidersFlag(DecoupledStorage storage, bool value)
        {
            ValidateStorage(storage);
            storage.WriteBoolean(SECTION_Options, Key_ProfileContentProviders, value);
        }
        private bool ReadProfileParsingFlag(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadBoolean(SECTION_Options, Key_ProfileParsing, Default_ProfileParsing);
        }
        private void WriteProfileParsingFlag(DecoupledStorage storage, bool value)
        {
            ValidateStorage(storage);
            storage.WriteBoolean(SECTION_Options, Key_ProfileParsing, value);
        }
        private bool ReadProfileDocumentClosingFlag(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadBoolean(SECTION_Options, Key_ProfileDocumentClosing, Default_ProfileDocumentClosing);
        }
        private void WriteProfileDocumentClosingFlag(DecoupledStorage storage, bool value)
        {
            ValidateStorage(storage);
            storage.WriteBoolean(SECTION_Options, Key_ProfileDocumentClosing, value);
        }
        private bool ReadProfileTrainingWindowFlag(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadBoolean(SECTION_Options, Key_ProfileTrainingWindow, Default_ProfileDocumentClosing);
        }
        private void WriteProfileTrainingWindowFlag(DecoupledStorage storage, bool value)
        {
            ValidateStorage(storage);
            storage.WriteBoolean(SECTION_Options, Key_ProfileTrainingWindow, value);
        }
        private bool ReadProfileDebugVisualizerFlag(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadBoolean(SECTION_Options, Key_ProfileDebugVisualizer, Default_ProfileDebugVisualizer);
        }
        private void WriteProfileDebugVisualizerFlag(DecoupledStorage storage, bool value)
        {
            ValidateStorage(storage);
            storage.WriteBoolean(SECTION_Options, Key_ProfileDebugVisualizer, value);
        }
        private bool ReadProfileResolvingFlag(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadBoolean(SECTION_Options, Key_ProfileResolving, Default_ProfileResolving);
        }
        private void WriteProfileResolvingFlag(DecoupledStorage storage, bool value)
        {
            ValidateStorage(storage);
            storage.WriteBoolean(SECTION_Options, Key_ProfileResolving, value);
        }
        private bool ReadProfileTemplateExpansionFlag(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadBoolean(SECTION_Options, Key_ProfileTemplateExpansion, Default_ProfileTemplateExpansion);
        }
        private void WriteProfileTemplateExpansionFlag(DecoupledStorage storage, bool value)
        {
            ValidateStorage(storage);
            storage.WriteBoolean(SECTION_Options, Key_ProfileTemplateExpansion, value);
        }
        private bool ReadLogToDiskFlag(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadBoolean(SECTION_Options, Key_LogToDisk, Default_LogToDisk);
        }
        private void WriteLogToDiskFlag(DecoupledStorage storage, bool value)
        {
            ValidateStorage(storage);
            storage.WriteBoolean(SECTION_Options, Key_LogToDisk, value);
        }
        /// <summary>
        /// The tolerance is a double, so it goes through ReadDouble/WriteDouble rather than the
        /// boolean calls, in the same "Options" section.
        /// </summary>
        private double ReadTimeTolerance(DecoupledStorage storage)
        {
            ValidateStorage(storage);
            return storage.ReadDouble(SECTION_Options, Key_TimeTolerance, Default_TimeTolerance);
        }
        private void WriteTimeTolerance(DecoupledStorage storage, double value)
        {
            ValidateStorage(storage);
            storage.WriteDouble(SECTION_Options, Key_TimeTolerance, value);
        }
        /// <summary>
        /// Same as the constructor; no storage is touched.
        /// </summary>
        public static ProfilingOptions GetDefaults()
        {
            return new ProfilingOptions();
        }
        /// <summary>
        /// Starts from defaults and overlays what storage holds; with a null storage, Load returns
        /// at once and the defaults come back unchanged.
        /// </summary>
        public static ProfilingOptions LoadFrom(DecoupledStorage storage)
        {
            ProfilingOptions options = new ProfilingOptions();
            options.Load(storage);
            return options;
        }
        /// <summary>
        /// Replaces every field from storage; a null storage is ignored and the current values
        /// stay. The event list is rebuilt in full, so any enum value without a stored entry gets
        /// its default.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            if(storage == null)
                return;
            _Enable = ReadEnableFlag(storage);
            _TimeTolerance = ReadTimeTolerance(storage);
            _ProfileContentProviders = ReadProfileContentProvidersFlag(storage);
            _ProfileParsing = ReadProfileParsingFlag(storage);
            _ProfileResolving = ReadProfileResolvingFlag(storage);
            _ProfileTemplateExpansion = ReadProfileTemplateExpansionFlag(storage);
            _ProfileDocumentClosing = ReadProfileDocumentClosingFlag(storage);
            _ProfileTrainingWindow = ReadProfileTrainingWindowFlag(storage);
            _ProfileDebugVisualizer = ReadProfileDebugVisualizerFlag(storage);
            _LogToDisk = ReadLogToDiskFlag(storage);
            _EventProfilingInfos = ReadEventsProfilingInformation(storage);
        }
        /// <summary>
        /// Clears the entire storage before writing, so any key this class does not write is lost;
        /// afterwards it holds exactly the ten options below plus the "Events" section.
        /// </summary>
        public void Save(DecoupledStorage storage)
        {
            if(storage == null)
                return;
            storage.Clear();
            WriteEnableFlag(storage, _Enable);
            WriteTimeTolerance(storage, _TimeTolerance);
            WriteProfileContentProvidersFlag(storage, _ProfileContentProviders);
            WriteProfileParsingFlag(storage, _ProfileParsing);
            WriteProfileResolvingFlag(storage, _ProfileResolving);
            WriteProfileTemplateExpansionFlag(storage, _ProfileTemplateExpansion);
            WriteProfileDocumentClosingFlag(storage, _ProfileDocumentClosing);
            WriteProfileTrainingWindowFlag(storage, _ProfileTrainingWindow);
            WriteProfileDebugVisualizerFlag(storage, _ProfileDebugVisualizer);
            WriteLogToDiskFlag(storage, _LogToDisk);
            // Written last; it erases and rewrites the "Events" section by itself.
            WriteEventsProfilingInformation(storage, _EventProfilingInfos);
        }
        /// <summary>
        /// These properties only change fields; nothing reaches storage until the next Save.
        /// </summary>
        public bool Enable
        {
            get { return _Enable; }
            set { _Enable = value; }
        }
        public bool ProfileContentProviders
        {
            get { return _ProfileContentProviders; }
            set { _ProfileContentProviders = value; }
        }
        public bool ProfileParsing
        {
            get { return _ProfileParsing; }
            set { _ProfileParsing = value; }
        }
        public bool ProfileResolving
        {
            get { return _ProfileResolving; }
            set { _ProfileResolving = value; }
        }
        public bool ProfileTemplateExpansion
        {
            get { return _ProfileTemplateExpansion; }
            set { _ProfileTemplateExpansion = value; }
        }
        public bool ProfileDocumentClosing
        {
            get { return _ProfileDocumentClosing; }
            set { _ProfileDocumentClosing = value; }
        }
        public bool ProfileTrainingWindow
        {
            get { return _ProfileTrainingWindow; }
            set { _ProfileTrainingWindow = value; }
        }
        public bool ProfileDebugVisualizer
        {
            get { return _ProfileDebugVisualizer; }
            set { _ProfileDebugVisualizer = value; }
        }
        public bool LogToDisk
        {
            get { return _LogToDisk; }
            set { _LogToDisk = value; }
        }
        public double TimeTolerance
        {
            get { return _TimeTolerance; }
            set { _TimeTolerance = value; }
        }
        /// <summary>
        /// Read-only, and the getter returns the field itself rather than a copy; only Load
        /// replaces the array.
        /// </summary>
        public EventProfilingInfo[] EventProfilingInfos
        {
            get { return _EventProfilingInfos; }
        }
    }
}
