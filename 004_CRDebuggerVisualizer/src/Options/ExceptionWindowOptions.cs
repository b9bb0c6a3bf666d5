/*
 * Holds the exception window's settings on top of CallStackOptions and moves them to and from
 * storage. LoadOptions and SaveOptions read and write five booleans under the "ToolWindow"
 * section, and Load and Save wrap them around the OptExceptionWindow storage, disposing it
 * afterwards. SetDefaults resets those five plus IncludeInnerExceptions and
 * ShowStackLineOnlyIfFileExists, which are not read or written here, and restores the color group
 * that ExceptionColors resolves lazily.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CallStack;
using Storage = DevExpress.CodeRush.Core.DecoupledStorage;

namespace CR_DebuggerVisualizer.Options
{
    internal class ExceptionWindowOptions : CallStackOptions
    {
        /// <summary>
        /// Section name shared by every key read and written below.
        /// </summary>
        private const string STR_ExceptionWindow = "ToolWindow";

        private const string STR_AutomaticallyPasteFromClipboard = "AutomaticallyPasteFromClipboard";
        private const string STR_CompactRecurrentStackLines  = "CompactRecurrentStackLines";
        private const string STR_DisplayHResult              = "DisplayHResult";
        private const string STR_ShowStackInTreeView         = "ShowStackInTreeView";
        private const string STR_OutlineLines                = "OutlineLines";

        /// <summary>
        /// These constants serve both LoadOptions, as the fallback when a key is absent, and
        /// SetDefaults, so both give the same values.
        /// </summary>
        private const bool Default_AutomaticallyPasteFromClipboard = true;
        private const bool Default_CompactRecurrentStackLines      = true;
        private const bool Default_DisplayHResult                  = false;
        private const bool Default_ShowStackInTreeView             = false;
        private const bool Default_OutlineLines                    = true;

        private ExceptionWindowColorSettings _ColorSettings;

        public bool AutomaticallyPasteFromClipboard {get;set;}
        public bool IncludeInnerExceptions { get; set; }

        public bool DisplayHResult {get; set;}

        public ExceptionWindowColorSettings ExceptionColors
        {
            get
            {
                if (_ColorSettings != null)
                    return _ColorSettings;

                // If CodeRush is not ready or no matching group is registered under the exception
                // window page name, the as-cast leaves null and a standalone instance is created
                // instead; the result is cached, so a group registered later is not picked up by
                // this object.
                if (_ColorSettings == null && CodeRush.Initialized && CodeRush.Color != null)
                {
                    _ColorSettings = CodeRush.Color.GetColorSettingGroup(OptExceptionWindow.GetPageName()) as ExceptionWindowColorSettings;
                }

                if (_ColorSettings == null)
                    _ColorSettings = new ExceptionWindowColorSettings();

                return _ColorSettings;
            }
        }

        /// <summary>
        /// Fills and returns the same instance it was given, so a null options argument throws
        /// NullReferenceException.
        /// </summary>
        public static ExceptionWindowOptions LoadOptions(Storage storage, ExceptionWindowOptions options)
        {
            options.AutomaticallyPasteFromClipboard = storage.ReadBoolean(STR_ExceptionWindow, STR_AutomaticallyPasteFromClipboard, Default_AutomaticallyPasteFromClipboard);
            options.CompactRecurrentStackLines      = storage.ReadBoolean(STR_ExceptionWindow, STR_CompactRecurrentStackLines , Default_CompactRecurrentStackLines);
            options.DisplayHResult                  = storage.ReadBoolean(STR_ExceptionWindow, STR_DisplayHResult, Default_DisplayHResult);
            options.ShowStackInTreeView             = storage.ReadBoolean(STR_ExceptionWindow, STR_ShowStackInTreeView , Default_ShowStackInTreeView);
            options.OutlineLines                    = storage.ReadBoolean(STR_ExceptionWindow, STR_OutlineLines, Default_OutlineLines);

            return options;
        }

        public static void SaveOptions(Storage storage, ExceptionWindowOptions options)
        {
            storage.WriteBoolean(STR_ExceptionWindow, STR_AutomaticallyPasteFromClipboard, options.AutomaticallyPasteFromClipboard);
            storage.WriteBoolean(STR_ExceptionWindow, STR_CompactRecurrentStackLines , options.CompactRecurrentStackLines);
            storage.WriteBoolean(STR_ExceptionWindow, STR_DisplayHResult, options.DisplayHResult);
            storage.WriteBoolean(STR_ExceptionWindow, STR_ShowStackInTreeView , options.ShowStackInTreeView);
            storage.WriteBoolean(STR_ExceptionWindow, STR_OutlineLines, options.OutlineLines);
        }

        /// <summary>
        /// Colors are restored first; IncludeInnerExceptions and ShowStackLineOnlyIfFileExists take
        /// a literal false because they have no default constant.
        /// </summary>
        public void SetDefaults()
        {
            ExceptionColors.RestoreDefaults();
            CompactRecurrentStackLines = Default_CompactRecurrentStackLines;
            DisplayHResult             = Default_DisplayHResult;
            ShowStackLineOnlyIfFileExists = false;
            IncludeInnerExceptions = false;
            AutomaticallyPasteFromClipboard = Default_AutomaticallyPasteFromClipboard;
            ShowStackInTreeView        = Default_ShowStackInTreeView;
            OutlineLines               = Default_OutlineLines;
        }

        public void Load()
        {
            // The using block disposes the storage returned by OptExceptionWindow.Storage once
            // loading finishes.
            using (var storage = OptExceptionWindow.Storage) 
                LoadOptions(storage, this);
        }

        public void Save()
        {

            // Mirrors Load: the storage is disposed after the five values are written.
            using (var storage = OptExceptionWindow.Storage)
                SaveOptions(storage, this);
        }
    }
}
