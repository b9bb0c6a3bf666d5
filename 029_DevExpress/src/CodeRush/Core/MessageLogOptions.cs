/*
 * Holds the message-log settings, which are an item capacity and six on/off flags. It saves and
 * loads them in the "Settings" section of a DecoupledStorage opened for the Diagnostics "Message
 * Log" page. Every instance starts from the constant defaults. LoadFrom then replaces each field
 * with the stored value, passing the matching constant as the fallback. The static Load builds a
 * fresh instance and fills it. SetAll loads the stored settings and copies them into MasterLog,
 * DiskLogManager, EventNexus, ToolWindowsServices and KeyboardServices.
 */
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
    public class MessageLogOptions {
        private const string STR_Category = "Diagnostics";
        private const string STR_PageName = @"Message Log";

        /// <summary>
        /// These defaults serve both ResetToDefaults and the read fallbacks in LoadFrom. So a new
        /// instance and one loaded from storage that lacks every key agree: a capacity of 5000 and
        /// every flag off.
        /// </summary>
        private const int INT_MaxItemCountDefault = 5000;
        private const bool BOOL_LogVsCommands = false;
        private const bool BOOL_LogToolWindowInfo = false;
        private const bool BOOL_LogShortcutChecks = false;
        private const bool BOOL_LogDebuggerInfo = false;
        private const bool BOOL_LogToDisk = false;
        private const bool BOOL_EnableLogging = false;

        /// <summary>
        /// Section and key names shared by SaveTo and LoadFrom. Changing one means values saved
        /// under the old name are no longer read back.
        /// </summary>
        private const string STR_Settings = "Settings";
        private const string STR_MaxItemCount = "MaxItemCount";
        private const string STR_LogVsCommands = "LogVsCommands";
        private const string STR_LogToolWindowInfo = "LogToolWindowInfo";
        private const string STR_LogShortcutChecks = "LogShortcutChecks";
        private const string STR_LogDebuggerInfo = "LogDebuggerInfo";
        private const string STR_LogToDisk = "LogToDisk";
        private const string STR_EnableLogging = "EnableLogging";

        private int _MaxItemCount;
        private bool _LogVsCommands;
        private bool _LogToolWindowInfo;
        private bool _LogToDisk;
        private bool _EnableLogging;
        private bool _LogShortcutChecks;
        private bool _LogDebuggerInfo;

        /// <summary>
        /// Defaults are applied here, so an instance is complete before anything is loaded into it.
        /// </summary>
        public MessageLogOptions() {
            ResetToDefaults();
        }
        public void ResetToDefaults() {
            _MaxItemCount = INT_MaxItemCountDefault;
            _LogVsCommands = BOOL_LogVsCommands;
            _LogToolWindowInfo = BOOL_LogToolWindowInfo;
            _LogToDisk = BOOL_LogToDisk;
            _EnableLogging = BOOL_EnableLogging;
            _LogShortcutChecks = BOOL_LogShortcutChecks;
            _LogDebuggerInfo = BOOL_LogDebuggerInfo;
        }
        /// <summary>
        /// Opens the storage for the Diagnostics "Message Log" page, writes through SaveTo, and
        /// disposes the storage when the using block ends.
        /// </summary>
        public void Save() {
            using (DecoupledStorage storage = new DecoupledStorage(STR_Category, STR_PageName))
                SaveTo(storage);
        }
        /// <summary>
        /// A null storage is silently ignored, the same as in LoadFrom.
        /// </summary>
        public void SaveTo(DecoupledStorage storage) {
            if (storage == null)
                return;
            storage.WriteInt32(STR_Settings, STR_MaxItemCount, _MaxItemCount);
            storage.WriteBoolean(STR_Settings, STR_LogVsCommands, _LogVsCommands);
            storage.WriteBoolean(STR_Settings, STR_LogToolWindowInfo, _LogToolWindowInfo);
            storage.WriteBoolean(STR_Settings, STR_LogToDisk, _LogToDisk);
            storage.WriteBoolean(STR_Settings, STR_EnableLogging, _EnableLogging);
            storage.WriteBoolean(STR_Settings, STR_LogShortcutChecks, _LogShortcutChecks);
            storage.WriteBoolean(STR_Settings, STR_LogDebuggerInfo, _LogDebuggerInfo);
        }
        /// <summary>
        /// With a non-null storage every field is overwritten, so values set earlier on this
        /// instance don't survive a load. A null storage leaves the current values untouched.
        /// </summary>
        public void LoadFrom(DecoupledStorage storage) {
            if (storage == null)
                return;
            _MaxItemCount = storage.ReadInt32(STR_Settings, STR_MaxItemCount, INT_MaxItemCountDefault);
            _LogVsCommands = storage.ReadBoolean(STR_Settings, STR_LogVsCommands, BOOL_LogVsCommands);
            _LogToolWindowInfo = storage.ReadBoolean(STR_Settings, STR_LogToolWindowInfo, BOOL_LogToolWindowInfo);
            _LogToDisk = storage.ReadBoolean(STR_Settings, STR_LogToDisk, BOOL_LogToDisk);
            _EnableLogging = storage.ReadBoolean(STR_Settings, STR_EnableLogging, BOOL_EnableLogging);
            _LogShortcutChecks = storage.ReadBoolean(STR_Settings, STR_LogShortcutChecks, BOOL_LogShortcutChecks);
            _LogDebuggerInfo = storage.ReadBoolean(STR_Settings, STR_LogDebuggerInfo, BOOL_LogDebuggerInfo);
        }
        public static MessageLogOptions Load() {
            using (DecoupledStorage storage = new DecoupledStorage(STR_Category, STR_PageName))
                return Load(storage);
        }
        /// <summary>
        /// A null storage makes LoadFrom return at once, so the result then simply holds the
        /// defaults.
        /// </summary>
        public static MessageLogOptions Load(DecoupledStorage storage) {
            MessageLogOptions result = new MessageLogOptions();
            result.LoadFrom(storage);
            return result;
        }
        /// <summary>
        /// Reads the persisted settings afresh on each call instead of taking an instance, then
        /// pushes them into static switches. EnableLogging drives both MasterLog message logging
        /// and DiskLogManager, and MaxItemCount becomes the MasterLog capacity.
        /// </summary>
        public static void SetAll() {
            MessageLogOptions options = MessageLogOptions.Load();
            MasterLog.SetCapacity(options.MaxItemCount);
            MasterLog.LogToDisk = options.LogToDisk;
            MasterLog.EnableLoggingMessages = options.EnableLogging;
            DiskLogManager.Enabled = options.EnableLogging;
            EventNexus.LogVsCommands = options.LogVsCommands;
            ToolWindowsServices.LogToolWindowInfo = options.LogToolWindowInfo;
            KeyboardServices.LogShortcutChecks = options.LogShortcutChecks; 
        }

        public int MaxItemCount {
            get { return _MaxItemCount; }
            set { _MaxItemCount = value; }
        }
        public bool LogVsCommands {
            get { return _LogVsCommands; }
            set { _LogVsCommands = value; }
        }
        public bool LogToolWindowInfo {
            get { return _LogToolWindowInfo; }
            set { _LogToolWindowInfo = value; }
        }
        public bool LogToDisk {
            get { return _LogToDisk; }
            set { _LogToDisk = value; }
        }
        public bool EnableLogging {
            get { return _EnableLogging; }
            set { _EnableLogging = value; }
        }
        public bool LogShortcutChecks {
            get { return _LogShortcutChecks; }
            set { _LogShortcutChecks = value; }
        }
        public bool LogDebuggerInfo {
            get { return _LogDebuggerInfo; }
            set { _LogDebuggerInfo = value; }
        }
    }
}
