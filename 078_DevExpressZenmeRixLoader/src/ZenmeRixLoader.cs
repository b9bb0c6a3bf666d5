/*
 * Starts and stops ZenmeRix inside Visual Studio through static entry points. Load checks that the
 * core is fully unloaded, records the manual-load preference and calls LoadZenmeRix. LoadZenmeRix
 * refuses to run for command-line builds or embedding starts. It then brings up the Visual Studio
 * and synchronization managers, services, settings, the event nexus, the monitor and service
 * managers and the core, and hands command registration and the loaded events to the loader engine
 * as a callback. Unload tears these down, largely in reverse, through UnloadZenmeRix and then
 * stops the two managers; a user-closed unload also turns auto-loading off, and nothing here turns
 * it back on.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Loader;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Loader;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Threading;
using DevExpress.ZenmeRix.Win32;
using EnvDTE;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Extensibility;
using DevExpress.CodeRush.Interop;

namespace DevExpress.ZenmeRix.Loader {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public static class ZenmeRixLoader {
        /// <summary>
        /// STR_Identifier is the extension identifier that IsMefComponentsInstalled looks up in the
        /// extension manager.
        /// </summary>
        const string STR_Author = "DevExpress",
                     STR_Name = "DevExpress Tools",
                     STR_Identifier = "DevExpress.ZenmeRix.MefComponents";

        /// <summary>
        /// Returns the arguments in lower case, or an empty string when there is no DTE or no
        /// arguments, so callers can match lowercase switches however the user typed them.
        /// </summary>
        static string GetCommandLineArgs(DTE applicationObject) {
            if (applicationObject == null)
                return string.Empty;

            string CommandLineArgs = applicationObject.CommandLineArguments;
            if (CommandLineArgs == null || CommandLineArgs.Length == 0)
                return string.Empty;

            return CommandLineArgs.ToLower();
        }

        /// <summary>
        /// Cleared only in UnloadZenmeRix when the user closes ZenmeRix, and never set back to true
        /// in this class, so AutoLoad does nothing after that.
        /// </summary>
        static bool _AutoLoadEnabled = true;

        /// <summary>
        /// Kept in lower case to match the lowercased arguments; finding any one of them blocks a
        /// load that is not manual.
        /// </summary>
        static string[] BuildCommandLineArgs = new string[] { "/build", "/rebuild", "/clean", "/deploy" };

        /// <summary>
        /// A manual load always passes. Otherwise an empty command line passes, an auto-start with
        /// "-embedding" fails, and any build switch fails. Example: "Foo.sln /Build Release"
        /// becomes "foo.sln /build release", which contains "/build", so the result is false.
        /// </summary>
        static bool CanLoadZenmeRix(CodeRushStateCause state, DTE applicationObject) {
            if (state == CodeRushStateCause.Manual)
                return true;

            string commandLineArgs = GetCommandLineArgs(applicationObject);
            if (commandLineArgs == null || commandLineArgs.Length == 0)
                return true;

            if (state == CodeRushStateCause.AutoStart && commandLineArgs.IndexOf("-embedding") >= 0)
                return false;

            // A plain substring match, so "/rebuild" and any argument text that contains a switch
            // also match.
            for (int i = 0; i < BuildCommandLineArgs.Length; i++)
                if (commandLineArgs.IndexOf(BuildCommandLineArgs[i]) >= 0)
                    return false;

            return true;
        }

        /// <summary>
        /// A missing extension manager counts as installed and the load goes ahead. Only an
        /// extension manager that reports the extension missing or disabled stops it, and that case
        /// logs an error.
        /// </summary>
        static bool IsMefComponentsInstalled() {
            IExtensionManager ExtensionManager = DevExpress.CodeRush.VSCore.Manager.ExtensionManager;
            if (ExtensionManager == null)
                return true;

            if (!ExtensionManager.IsExtensionInstalled(STR_Identifier)) {
                Log.SendError("{0} extension is not installed!", STR_Identifier);
                return false;
            }
            if (!ExtensionManager.IsExtensionEnabled(STR_Identifier)) {
                Log.SendError("{0} extension is not enabled!", STR_Identifier);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null without starting anything when there is no DTE or CanLoadZenmeRix refuses.
        /// It also returns null, after logging was switched on and then off again, when the MEF
        /// extension check fails. Otherwise it returns a LoadProperties with WasLoaded set as soon
        /// as StartUpLoader returns, while the finishing work lives in the callback passed to it.
        /// </summary>
        static LoadProperties LoadZenmeRix(CodeRushStateCause state) {
            try {
                // Any failure while starting the error-reporting service is swallowed, so it
                // cannot block the load.
                DevExpress.CodeRush.Common.Logify.LogifyService.Start();
            } catch {
            }

            DTE DTEObject = Interop.VisualStudioServices.Env_DTE;

            if (DTEObject == null)
                return null;

            if (!CanLoadZenmeRix(state, DTEObject))
                return null;

            // Enable logging in the middle of loading, when we read Options.xml
            bool logEnabled = false;
            // Enable logging to log even heading of loading process
            MasterLog.EnableLoggingMessages = true;
            // Logging is switched on before anything is logged so that the load header reaches the
            // log; the options value read later decides whether it stays on.
            DiskLogManager.Enabled = true;

            HighResolutionTimer CLoadTimer = new HighResolutionTimer(true);

            ExceptionDialog.SetOwner(Interop.VisualStudioServices.Env_DTE);

            string logText = string.Format("Loading ZenmeRix: {0}", GetConnectModeText(state));
            Log.Send(logText);

            try {

                // This early return sits inside the try but throws nothing, so no error dialog
                // appears; logging is turned back off before returning.
                if (!IsMefComponentsInstalled()) {
                    MasterLog.EnableLoggingMessages = false;
                    DiskLogManager.Enabled = false;
                    return null;
                }

                VisualStudioManager.Start(DTEObject);
                SynchronizationManager.Start(DTEObject);
                Connect.OnLoading();

                // The core is marked Loading before services, settings and the event nexus start.
                // The load state becomes Loaded only in the callback's finally.
                CodeRush.ChangeLoadState(ZenmeRixLoadState.Loading);
                StartInternalServices(DTEObject);
                IFeedback CFeedback = new Feedback(IDEState.Loading);
                CFeedback.Title = "Loading ZenmeRix";
                UpdateState(CodeRushState.Loading, CodeRushState.Unloaded, state);
                SetSettigsPaths();
                SetSettingsScheme();
                // Applies the message log options just read, and the next line captures their
                // logging value. At the end of the callback that value is used to switch logging
                // off again if the options had it off.
                LoadMessageLogSettings();
                // After Options.xml is loaded again - check if we need to enable logging - then disable
                logEnabled = MasterLog.EnableLoggingMessages;

                StartEventNexus(DTEObject, CFeedback);
                // The nexus stays locked while the managers and core are set up. The loader
                // callback unlocks it first, before commands are registered and the loaded events
                // fire.
                EventNexus.Lock();
                SetupMonitorManager(CFeedback);
                SetupServiceManager(CFeedback);
                InitializeCore(DTEObject, CFeedback, state);

                LoaderEngine CLoaderEngine = new LoaderEngine(CFeedback);
                CodeRush.RegisterLoaderEngine(CLoaderEngine);

                // The trial dialog appears only when the product manager is waiting for trial
                // dates, and it runs before the loader engine starts.
                if (ProductManager.WaitingForTrialDates)
                    AskForTrialDates();

                LoadProperties LP = new LoadProperties();
                LP.WasLoaded = true;

                // The callback unlocks events, registers commands, raises the before-loaded and
                // loaded events, and then swaps Loading for LoadedCompleted.
                CLoaderEngine.StartUpLoader(() => {
                    try {
                        EventNexus.Unlock();
                        LoadCommands(CFeedback);
                        CodeRush.OnBeforeLoaded();
                        EventNexus.OnZenmeRixLoaded(new ZenmeRixLoadedEventArgs());
                        CodeRush.OnLoaded(new ZenmeRixLoadedEventArgs());

                        UpdateState(CodeRushState.LoadedCompleted, CodeRushState.Loading, state);
                    } finally {
                        // Runs even when a step above throws. It clears the feedback, sets the
                        // Loaded state, logs the elapsed time and saves the "Load" log.
                        CFeedback.Clear();
                        CodeRush.ChangeLoadState(ZenmeRixLoadState.Loaded);

                        Connect.OnLoaded();

                        CLoadTimer.Stop();
                        Log.SendMsg("{0} - {1}", logText, CLoadTimer);

                        SaveLog("Load");
                        if (!logEnabled) {
                            MasterLog.EnableLoggingMessages = false;
                            DiskLogManager.Enabled = false;
                        }
                    }
                });

                return LP;
            } catch (Exception E) {
                Log.SendException("Exception occurred while loading ZenmeRix", E);
                ExceptionDialog.Show("Unexpected error while loading ZenmeRix", E);
                throw;
            }
        }

        /// <summary>
        /// The trial dialog is WPF: kept out of the load's own method, so that the load compiles
        /// where WPF is missing until the dialog is needed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void AskForTrialDates() {
            TrialWelcome dialog = new TrialWelcome();
            TrialWindowResult result = dialog.ShowTrialWelcome();
            // Any result other than these two changes nothing.
            if (result == TrialWindowResult.ContinueTrial) {
                DevExpress.CodeRush.Common.ProductManager.UpdateEvalDates();
            }
            if (result == TrialWindowResult.Register) {
                DevExpress.CodeRush.Common.ProductManager.UpdateTrialStatus();
            }
        }

        /// <summary>
        /// Applies the user override path only when one is set; an empty value leaves the user path
        /// as it is.
        /// </summary>
        static void SetSettigsPaths() {
            string settingsPath = ZenmeRixPaths.GetInstance().UserOverridePath;
            if (!String.IsNullOrEmpty(settingsPath)) {
                ZenmeRixPaths.GetInstance().UpdateUserPath(settingsPath);
            }
        }

        static void SetSettingsScheme() {
            string schemeToSet = ZenmeRixPaths.GetInstance().OptionsSchemeName;
            ZenmeRixPaths.GetInstance().SetCurrentScheme(schemeToSet);
        }

        /// <summary>
        /// The base name, "Load" or "ShutDown" here, selects the log file. The file is prepared
        /// before its path is asked for, and then the master log is written to it.
        /// </summary>
        static void SaveLog(string baseFileName) {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            paths.PrepareLogFile(baseFileName);
            string fileName = paths.GetLogFilePath(baseFileName);
            MasterLog.SaveToXmlFile(fileName);
        }

        /// <summary>
        /// The finally logs the elapsed time and clears the progress message even when registration
        /// throws, and the exception still propagates.
        /// </summary>
        static void LoadCommands(IFeedback feedback) {
            HighResolutionTimer CLoadTimer = new HighResolutionTimer();
            feedback.Message = "Loading commands...";
            Log.Send("Loading commands");
            try {
                CLoadTimer.Start();
                CodeRush.Command.RegisterAllWithIDE();
            } finally {
                CLoadTimer.Stop();
                Log.SendMsg("Loading commands - {0}", CLoadTimer.Duration);
                feedback.ClearMessage();
            }
        }

        /// <summary>
        /// Any cause other than AutoStart or Manual gives "Unknown value".
        /// </summary>
        static string GetConnectModeText(CodeRushStateCause state) {
            switch (state) {
                case CodeRushStateCause.AutoStart:
                    return "at startup";
                case CodeRushStateCause.Manual:
                    return "after startup";
            }
            return "Unknown value";
        }

        /// <summary>
        /// Each setup helper sets the progress message before its step, so the feedback shows which
        /// step is running.
        /// </summary>
        static void InitializeCore(DTE applicationObject, IFeedback feedback, CodeRushStateCause state) {
            feedback.Message = "Initializing...";

            CodeRush.InitializeZenmeRix(applicationObject, state);
        }

        static void SetupMonitorManager(IFeedback feedback) {
            feedback.Message = "Setting up monitor manager...";

            CodeRush.SetupMonitorManager(new MonitorManager());
        }

        static void SetupServiceManager(IFeedback feedback) {
            feedback.Message = "Setting up service manager...";

            CodeRush.SetupServiceManager(new ServiceManager());
        }

        static void StartEventNexus(DTE applicationObject, IFeedback feedback) {
            feedback.Message = "Starting event nexus...";

            EventNexus.Start(applicationObject);
        }

        static void StartInternalServices(DTE applicationObject) {
            Services.Start(applicationObject);
        }

        static void LoadMessageLogSettings() {
            MessageLogOptions.SetAll();
        }

        /// <summary>
        /// Adds one state flag and removes another in a single call, so every transition names both
        /// sides, for example Loading in and Unloaded out.
        /// </summary>
        static void UpdateState(CodeRushState stateToAdd, CodeRushState stateToRemove, CodeRushStateCause cause) {
            CodeRush.UpdateState(stateToAdd, stateToRemove, cause);
        }

        static void UnloadPlugIns(IFeedback feedback) {
            feedback.Message = "Unloading plug-ins...";

            CodeRush.LoaderEngine.UnloadAll();
        }

        static void StopEventNexus(IFeedback feedback) {
            feedback.Message = "Stopping event nexus...";

            if (EventNexus.IsStarted)
                EventNexus.Stop();
        }

        static void StopInternalServices(IFeedback feedback) {
            feedback.Message = "Stopping internal services...";

            Services.Stop();
        }

        /// <summary>
        /// Only a host shutdown maps to AutoStart; every other disconnect mode, a user close
        /// included, maps to Manual.
        /// </summary>
        static CodeRushStateCause GetStateCause(ext_DisconnectMode disconnectMode) {
            if (disconnectMode == ext_DisconnectMode.ext_dm_HostShutdown)
                return CodeRushStateCause.AutoStart;

            return CodeRushStateCause.Manual;
        }

        /// <summary>
        /// The inner finally always sets the Unloaded load state and calls Connect.OnUnloaded. The
        /// outer finally always saves the "ShutDown" log and clears the dialog owner, even when the
        /// exception is rethrown.
        /// </summary>
        static void UnloadZenmeRix(ext_DisconnectMode disconnectMode) {
            Log.Send("Unloading ZenmeRix.");

            try {
                if (disconnectMode == ext_DisconnectMode.ext_dm_UserClosed)
                    _AutoLoadEnabled = false;

                Connect.OnUnloading();

                // Loading serves as the in-between load state while unloading, and the inner
                // finally moves it on to Unloaded.
                CodeRush.ChangeLoadState(ZenmeRixLoadState.Loading);
                try {
                    UpdateState(CodeRushState.Unloading, CodeRushState.LoadedCompleted, GetStateCause(disconnectMode));
                    EventNexus.OnZenmeRixUnloading(new ZenmeRixUnloadingEventArgs());
                    CodeRush.OnUnloading(new ZenmeRixUnloadingEventArgs());
                    IFeedback CFeedback = new Feedback(disconnectMode);
                    CFeedback.Title = "Unloading ZenmeRix";
                    EventNexus.OnBeginShutdown();
                    // Plug-ins are unloaded while the event nexus still runs. The nexus is stopped
                    // before the core is finalized, and internal services stop after that.
                    UnloadPlugIns(CFeedback);
                    StopEventNexus(CFeedback);
                    CodeRush.FinalizeZenmeRix(disconnectMode);
                    StopInternalServices(CFeedback);
                    CFeedback.Clear();
                    CodeRush.UnregisterLoaderEngine();
                    UpdateState(CodeRushState.Unloaded, CodeRushState.Unloading, GetStateCause(disconnectMode));
                } finally {
                    CodeRush.ChangeLoadState(ZenmeRixLoadState.Unloaded);

                    Connect.OnUnloaded();
                }
            } catch (Exception E) {
                Log.SendException("Exception occurred while unloading ZenmeRix", E);
                ExceptionDialog.Show("Unexpected error while unloading ZenmeRix", E);
                throw;
            } finally {
                SaveLog("ShutDown");
                ExceptionDialog.SetOwner(null);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static LoadProperties Load(CodeRushStateCause state) {
            // The state must be exactly Unloaded plus Finalized (as at start and after an unload:
            // the load initializes the core itself), with no other flags set. Any other
            // combination is logged and the load is refused.
            if (CodeRush.CurrentState != (CodeRushState.Unloaded | CodeRushState.Finalized)) {
                Log.SendError("Attempt was made to load the ZenmeRix when it is not unloaded. Current state = {0}", CodeRush.CurrentState);
                return null;
            }
            // Pairs with Unload: a user close stores true when load status is remembered, and a
            // manual load stores false again. Errors from these settings are ignored so they
            // cannot block the load.
            try {
                if ((state == CodeRushStateCause.Manual) && (ZenmeRixPaths.GetInstance().RememberLoadStatus))
                    ZenmeRixPaths.GetInstance().SetLoadManuallyValue(false);
            } catch {
            }
            return LoadZenmeRix(state);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static LoadProperties Load() {
            return Load(CodeRushStateCause.AutoStart);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void AutoLoad() {
            if (!_AutoLoadEnabled)
                return;

            // Marks the auto-load context before loading, and the returned LoadProperties is
            // discarded.
            CodeRush.LoadedAsAutoLoadContext = true;

            Load(CodeRushStateCause.AutoStart);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Unload() {
            Unload(ext_DisconnectMode.ext_dm_HostShutdown);
        }

        /// <summary>
        /// A user close stores the manual-load flag when load status is remembered. The unload runs
        /// inside a catch that swallows every exception, so the one rethrown by UnloadZenmeRix
        /// stops here after its dialog, and in that case the two managers are not stopped.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Unload(ext_DisconnectMode disconnectMode) {
            try {
                if ((disconnectMode == ext_DisconnectMode.ext_dm_UserClosed) && (ZenmeRixPaths.GetInstance().RememberLoadStatus))
                    ZenmeRixPaths.GetInstance().SetLoadManuallyValue(true);
            } catch {
            }
            try {
                // Nothing to do when already unloaded, and the managers are left as they are.
                if (CodeRush.IsUnloaded)
                    return;

                UnloadZenmeRix(disconnectMode);

                // These are stopped in the reverse of their start order in LoadZenmeRix.
                SynchronizationManager.Stop();
                VisualStudioManager.Stop();
            } catch {
            }
        }
    }
}
