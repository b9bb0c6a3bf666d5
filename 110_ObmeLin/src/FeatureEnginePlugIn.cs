/*
 * Decides whether named features, code templates and shortcut actions may run, and explains
 * first-time requests in a "What happened?" hint window. CanExecuteShortcut, CanExecuteTemplate
 * and CanExecuteFeature each ask FeatureIsNone, which reads the shared static settings table: a
 * stored Enabled or Disabled state decides the result directly, while a name with no decision is
 * added to the table and gets the hint plus a default from the engine options.
 * IncreaseQueryIfNeeded then counts allowed requests when statistics are on. ShowWindow keeps a
 * single active hint tied to the editor window that was focused at the time, and focus, key, close
 * and deactivation events show, hide or clear it. The settings table is only created when the
 * loaded event fires, so the query methods depend on that event having run first.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Text;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.Utils.About;
using DevExpress.ZenmeRix.Localization;

using EnvDTE;

using Microsoft.Win32;
using Process = System.Diagnostics.Process;

namespace ObmeLin
{
    public class FeatureEnginePlugIn : StandardPlugIn, IFeatureService
    {
        /// <summary>
        /// Grace period in seconds after a hint is shown. CanHideWindow refuses to hide it sooner,
        /// so a hint shown 0.4 seconds ago survives a key press or focus change, but one shown 1.5
        /// seconds ago does not.
        /// </summary>
        private const double DBL_HandleKeysTime = 1.0d;

        /// <summary>
        /// Passed to the brace and quote conflict control as the name of the Visual Studio feature
        /// that clashes.
        /// </summary>
        private const string STR_VSAutomaticBraceCompletion = "Automatic brace completion";
        /// <summary>
        /// Visual Studio options page opened by the conflict control's VS options link.
        /// </summary>
        private const string STR_VSTextEditorGeneral = @"Text Editor\General";

        /// <summary>
        /// NeedConflictActionWindow compares against these five names to choose the conflict hint
        /// over the standard one.
        /// </summary>
        private const string STR_SmartParentheses = "Smart parentheses";
        private const string STR_SmartBrackets = "Smart brackets";
        private const string STR_SmartCurlyBrackets = "Smart curly brackets";
        private const string STR_SmartDoubleQuotes = "Smart double quotes";
        private const string STR_SmartQuotes = "Smart quotes";

        /// <summary>
        /// Shared by every instance and exposed through FeatureSettings. It stays null until
        /// EventNexus_ZenmeRixLoaded creates and loads it; only IsFeatureEnabled checks for null.
        /// </summary>
        private static FeatureSettingsTable _FeatureSettings;
        /// <summary>
        /// Filled lazily by the EngineOptions property and replaced by LoadOptions when its options
        /// page changes.
        /// </summary>
        private FeatureEngineOptions _EngineOptions;

        /// <summary>
        /// At most one hint is held at a time. ShowWindow replaces it and HideActiveWindow(true)
        /// forgets it.
        /// </summary>
        private ActionWindowHint _ActiveWindow;
        /// <summary>
        /// Reset each time the hint is shown or re-requested; CanHideWindow measures the grace
        /// period from here.
        /// </summary>
        private DateTime _ActiveWindowShowTime;
        /// <summary>
        /// Window that was active when the hint was created. The hint is only redisplayed while
        /// this window has focus.
        /// </summary>
        private Window _ActiveDteWindow;
        /// <summary>
        /// Cached once found by the ModalDialog property.
        /// </summary>
        private ContextProviderBase _ModalDialog;

        private IContainer components = null;
        /// <summary>
        /// These defaults are overwritten with localized text in the constructor. The scope names
        /// are stored in each entry's FeatureScope and compared by CorrectSettingsIfNeeded and
        /// GetRequestCount.
        /// </summary>
        private string STR_WhatHappenedCaption = "What happened?";
        private string STR_TemplatesName = "Templates";
        private string STR_ConflictShortcutsName = "Conflict shortcuts";
        private string STR_OtherFeaturesName = "Other features";
        /// <summary>
        /// Registered context provider whose handler reports whether the hint is visible.
        /// </summary>
        private ContextProvider ctxFeatureUIIsActive;

        public FeatureEnginePlugIn()
        {
            InitializeComponent();
            // Replaces the field defaults with localized strings, so stored scope names follow the
            // current language.
            STR_WhatHappenedCaption = Loc.GetString(740, "What happened?");
            STR_TemplatesName = Loc.GetString(741, "Templates");
            STR_ConflictShortcutsName = Loc.GetString(742, "Conflict shortcuts");
            STR_OtherFeaturesName = Loc.GetString(743, "Other features");
        }

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            // Registering as the feature engine routes the IFeatureService calls below to this
            // instance. Events are hooked afterwards, and a start event carrying the host version
            // is reported last.
            base.InitializePlugIn();
            CodeRush.Interfaces.RegisterFeatureEngine(this);
            HandleEvents();
            UAlgo.Default.DoEvent(10, 10,
                       String.Format("CRC_Started_{0}_{1}", GetHostVersion(), "16.1.12.0"));
        }
        public override void FinalizePlugIn()
        {
            // Teardown runs in the reverse order of InitializePlugIn: events are unhooked before
            // the engine is unregistered, so no handler fires against an unregistered engine.
            UnHandleEvents();
            CodeRush.Interfaces.UnRegisterFeatureEngine();
            base.FinalizePlugIn();
            UAlgo.Default.DoEvent(10, 10,
String.Format("CRC_Finished_{0}_{1}", GetHostVersion(), "16.1.12.0"));
        }

        /// <summary>
        /// Reads the file version of the current process's executable. A null process, module or
        /// file name, or any exception, yields "Unknown".
        /// </summary>
        public static String GetHostVersion()
        {
            try
            {
                Process curProcess = Process.GetCurrentProcess();
                if (curProcess == null)
                    return "Unknown";

                ProcessModule mainModule = curProcess.MainModule;
                if (mainModule == null)
                    return "Unknown";

                string exeName = mainModule.FileName;
                if (String.IsNullOrEmpty(exeName))
                    return "Unknown";

                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(exeName);
                return myFileVersionInfo.FileVersion;
            }
            catch
            {
            }
            return "Unknown";
        }

        /// <summary>
        /// Each handler added here has a matching removal in UnHandleEvents. Removing with a
        /// freshly built delegate works because delegates with the same target and method compare
        /// equal.
        /// </summary>
        private void HandleEvents()
        {
            EventNexus.WindowActivated += new WindowActivatedHandler(EventNexus_WindowActivated);
            EventNexus.VisualStudioDeactivated += new DefaultHandler(EventNexus_VisualStudioDeactivated);
            EventNexus.KeyPressed += new KeyPressedEventHandler(EventNexus_KeyPressed);
            EventNexus.WindowClosing += new WindowHandler(EventNexus_WindowClosing);
            EventNexus.TextViewDeactivated += new TextViewHandler(EventNexus_TextViewDeactivated);
            EventNexus.TextViewActivated += new TextViewHandler(EventNexus_TextViewActivated);
            EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);
            SchemesHelper.SchemeChanged += new SchemeChangedEventHandler(SchemesHelper_SchemeChanged);
        }
        private void UnHandleEvents()
        {
            EventNexus.WindowActivated -= new WindowActivatedHandler(EventNexus_WindowActivated);
            EventNexus.VisualStudioDeactivated -= new DefaultHandler(EventNexus_VisualStudioDeactivated);
            EventNexus.KeyPressed -= new KeyPressedEventHandler(EventNexus_KeyPressed);
            EventNexus.WindowClosing -= new WindowHandler(EventNexus_WindowClosing);
            EventNexus.TextViewDeactivated -= new TextViewHandler(EventNexus_TextViewDeactivated);
            EventNexus.TextViewActivated -= new TextViewHandler(EventNexus_TextViewActivated);
            EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);
            SchemesHelper.SchemeChanged -= new SchemeChangedEventHandler(SchemesHelper_SchemeChanged);
        }

        #endregion

        #region Settings
        /// <summary>
        /// Requires _FeatureSettings to exist, which holds only after EventNexus_ZenmeRixLoaded has
        /// run.
        /// </summary>
        private void LoadSettings()
        {
            _FeatureSettings.Load(OptFeatureEngine.Storage);
        }
        private void SaveSettings()
        {
            _FeatureSettings.Save(OptFeatureEngine.Storage);
        }
        private void LoadOptions()
        {
            EngineOptions.Load(OptFeatureEngine.Storage);
        }
        /// <summary>
        /// An existing name is forced to Enabled, so a previously Disabled entry becomes Enabled. A
        /// new name gets an entry with the given metadata. The whole table is saved in both cases.
        /// </summary>
        private void AddNewFeature(string featureName, string description, string optionsPage, string scope)
        {
            FeatureSettings settings = null;
            if (_FeatureSettings.ContainsKey(featureName))
            {
                settings = _FeatureSettings[featureName];
                settings.State = FeatureState.Enabled;
            }
            else
            {
                settings = new FeatureSettings(featureName, description, optionsPage, 0);
                settings.FeatureScope = scope;
                _FeatureSettings.Add(featureName, settings);
            }
            SaveSettings();
        }
        /// <summary>
        /// Returns true when the name has no stored decision and the caller should use its default
        /// and show a hint. Returns false when a stored Enabled or Disabled state decides, with
        /// enabled set to match. An empty name returns false with enabled false, so callers treat
        /// it as not allowed.
        /// </summary>
        private bool FeatureIsNone(string featureName, string description, string optionsPage, string scope, out bool enabled)
        {
            enabled = false;
            if (String.IsNullOrEmpty(featureName))
                return false;

            // A null page is normalized to empty so that it is compared and stored as empty.
            if (String.IsNullOrEmpty(optionsPage))
                optionsPage = String.Empty;

            FeatureSettings settings = _FeatureSettings.ContainsKey(featureName) ? _FeatureSettings[featureName] : null;
            FeatureState state = (settings != null) ? settings.State : FeatureState.None;
            // Metadata is refreshed before the state check, so entries with a stored decision
            // still pick up a changed description, page or scope.
            CorrectSettingsIfNeeded(settings, description, optionsPage, scope);
            if (state == FeatureState.Enabled || state == FeatureState.Disabled)
            {
                enabled = (state == FeatureState.Enabled);
                return false;
            }
            if (state == FeatureState.None)
            {
                // The first request for an unseen name (state None, including a missing entry)
                // adds it to the table. Later requests then find a stored entry.
                AddNewFeature(featureName, description, optionsPage, scope);
                return true;
            }
            return true;
        }
        /// <summary>
        /// Saves only this one entry, and only when at least one of the three fields actually
        /// changed.
        /// </summary>
        private void CorrectSettingsIfNeeded(FeatureSettings settings, string description, string optionsPage, string scope)
        {
            if (settings == null)
                return;

            bool needSave = false;
            if (settings.Description != description)
            {
                settings.Description = description;
                needSave = true;
            }
            if (settings.OptionsPage != optionsPage)
            {
                settings.OptionsPage = optionsPage;
                needSave = true;
            }
            if (settings.FeatureScope != scope)
            {
                settings.FeatureScope = scope;
                needSave = true;
            }
            if (needSave)
            {
                using (DecoupledStorage storage = OptFeatureEngine.Storage)
                    settings.Save(storage);
            }
        }
        private bool FeatureIsNone(IFeature feature, out bool enabled)
        {
            enabled = false;
            if (feature == null)
                return false;

            // Features that don't supply a non-empty scope fall into the localized "Other
            // features" group.
            string scope = STR_OtherFeaturesName;
            IFeatureWithScope f = feature as IFeatureWithScope;
            if (f != null && !String.IsNullOrEmpty(f.Scope))
                scope = f.Scope;

            return FeatureIsNone(feature.Name, feature.Description, feature.OptionsPage, scope, out enabled);
        }
        #endregion

        #region Actions
        private void ShowWindow(ActionWindowHint hint)
        {
            // Hiding with clear keeps a single hint alive. The old one is hidden and forgotten
            // before the new one takes its place.
            HideActiveWindow();
            _ActiveWindow = hint;
            _ActiveWindow.CloseButtonVisible = true;
            // Clicking any link or disposing the hint hides and clears it through these handlers.
            _ActiveWindow.ActionExecute += new ActionWindowHint.ActionHandler(ActiveWindow_ActionExecute);
            _ActiveWindow.Disposed += new EventHandler(ActiveWindow_Disposed);
            _ActiveWindow.HandleKeys = false;
            _ActiveWindow.NavigationEnabled = false;
            // If a modal dialog is open, the hint is not shown now. ChangeVisibleState shows it
            // once this recorded window regains focus.
            _ActiveDteWindow = CodeRush.Windows.Active;
            if (!IsModalDialogActive)
                ShowActiveWindow();
        }
        private void ShowActiveWindow()
        {
            ShowActiveWindow(CodeRush.Windows.Active);
        }
        /// <summary>
        /// Shows the hint only when focus is on the window recorded by ShowWindow. Each display
        /// restarts the grace period.
        /// </summary>
        private void ShowActiveWindow(Window focused)
        {
            if (_ActiveWindow != null && _ActiveDteWindow == focused)
            {
                CodeRush.Hints.ShowHint(_ActiveWindow);
                _ActiveWindowShowTime = DateTime.Now;
            }
        }
        /// <summary>
        /// True only for a visible hint whose last display was more than DBL_HandleKeysTime seconds
        /// ago.
        /// </summary>
        private bool CanHideWindow()
        {
            if (_ActiveWindow == null || !_ActiveWindow.Visible)
                return false;
            return TimeSpan.FromTicks(DateTime.Now.Ticks - _ActiveWindowShowTime.Ticks) > TimeSpan.FromSeconds(DBL_HandleKeysTime);
        }
        private void HideActiveWindow()
        {
            HideActiveWindow(true);
        }
        /// <summary>
        /// With clear false, the hint is hidden but its references are kept, so focusing its window
        /// again redisplays it. With clear true, both references are dropped.
        /// </summary>
        private void HideActiveWindow(bool clear)
        {
            if (_ActiveWindow == null)
                return;

            if (CodeRush.Hints != null)
                CodeRush.Hints.HideHint(_ActiveWindow);

            if (!clear)
                return;

            _ActiveWindow = null;
            _ActiveDteWindow = null;
        }
        /// <summary>
        /// Refocusing the hint's own window shows it again. Focus moving elsewhere hides it
        /// (without clearing) only after the grace period or while a modal dialog is open. For
        /// example, a switch 0.5 seconds after showing, with no dialog, leaves it visible.
        /// </summary>
        private void ChangeVisibleState(Window activeWindow)
        {
            if (_ActiveDteWindow == activeWindow)
            {
                ShowActiveWindow(activeWindow);
                return;
            }

            if (CanHideWindow() || IsModalDialogActive) 
                HideActiveWindow(false);
        }

        /// <summary>
        /// A repeat of the same conflict request already held in the hint is not rebuilt. It is
        /// reshown if hidden, its timer is restarted, and false is returned. Any other case returns
        /// true.
        /// </summary>
        private bool NeedToShowShortcutWindowHint(ConflictShortcutRequest request)
        {
            if (request == null)
                return true;

            if (_ActiveWindow == null)
                return true;

            ConflictShortcutRequest r = _ActiveWindow.Tag as ConflictShortcutRequest;
            if (r == null)
                return true;

            if (!r.Equals(request))
                return true;

            if (!_ActiveWindow.Visible)
                CodeRush.Hints.ShowHint(_ActiveWindow);
            _ActiveWindowShowTime = DateTime.Now;
            return false;
        }
        /// <summary>
        /// Reached from CanExecuteShortcut only with a non-empty conflict list. The request is
        /// stored in the hint's Tag so that NeedToShowShortcutWindowHint can recognize a repeat.
        /// </summary>
        private void ShowShortcutWindowHint(ShortcutBase firstShortcut, ShortcutBase secondShortcut, string actionName, string description, string optionPage, VsBindingList conflicts)
        {
            ConflictShortcutRequest request = new ConflictShortcutRequest(firstShortcut, secondShortcut, actionName);
            if (!NeedToShowShortcutWindowHint(request))
                return;

            ShortcutActionControls control = new ShortcutActionControls();
            // This row's options link opens the composed options page, and its always link enables
            // the action.
            control.AddDXShortcut(ConflictShortcutMode, actionName, GetShortcutName(firstShortcut, secondShortcut), description);
            control.LastOptionsLink.TargetObject = optionPage;
            control.LastOptionsLink.Execute += new EventHandler(DXOptions_Execute);
            control.LastAlwayDoThisLink.TargetObject = actionName;
            control.LastAlwayDoThisLink.Execute += new EventHandler(Enable_Execute);
            control.AddVSHeader(ConflictShortcutMode, conflicts.Count);
            foreach (VsBinding binding in conflicts)
            {
                control.AddVSShortcut(binding.CommandName, GetShortcutName(binding.FirstKey, binding.SecondKey));
                // Attaches the Visual Studio options handler to the options link most recently
                // added, the one for this binding's row.
                control.LastOptionsLink.Execute += new EventHandler(VSOptions_Execute);
            }
            // This closing row's always link disables the action, leaving the conflicting Visual
            // Studio bindings in effect.
            control.AddVSAlwaysDoThisLink(ConflictShortcutMode, GetShortcutName(firstShortcut, secondShortcut), conflicts.Count);
            control.LastAlwayDoThisLink.TargetObject = actionName;
            control.LastAlwayDoThisLink.Execute += new EventHandler(Disable_Execute);

            ActionWindowHint hint = new ActionWindowHint(STR_WhatHappenedCaption, control);
            hint.Tag = request;
            ShowWindow(hint);
        }

        /// <summary>
        /// Joins the key names with ", ". For example, keys A and B give "A, B", a lone first key
        /// gives "A", and a lone second key gives ", B".
        /// </summary>
        private string GetShortcutName(VsBindingKey firstKey, VsBindingKey secondKey)
        {
            StringBuilder builder = new StringBuilder();
            if (firstKey != null)
                builder.Append(firstKey);
            if (secondKey != null)
                builder.AppendFormat(", {0}", secondKey);
            return builder.ToString();
        }
        private string GetShortcutName(ShortcutBase firstShortcut, ShortcutBase secondShortcut)
        {
            // With no first shortcut, the result is empty even if a second one is given.
            if (firstShortcut == null)
                return String.Empty;

            StringBuilder builder = new StringBuilder();
            builder.Append(CodeRush.Key.GetName(firstShortcut.KeyState, firstShortcut.KeyCode, firstShortcut.Ctrl, firstShortcut.Shift, firstShortcut.Alt));
            if (secondShortcut != null)
            {
                string second = CodeRush.Key.GetName(secondShortcut.KeyState, secondShortcut.KeyCode, secondShortcut.Ctrl, secondShortcut.Shift, secondShortcut.Alt);
                // An empty name for the second key is dropped rather than leaving a trailing ", ".
                if (!String.IsNullOrEmpty(second))
                    builder.AppendFormat(", {0}", second);
            }
            return builder.ToString();
        }

        private void ShowTemplateWindowHint(string templateName, string expansionText, string comments, string optionPage)
        {
            // The last argument tells the control whether the engine's mode lets unseen features
            // run.
            TemplateActionControls control = new TemplateActionControls(templateName, comments, expansionText, "Templates Options", EngineOptions.FeaturesMode == FeaturesMode.AllowExecuting);
            control.OptionPageLink.TargetObject = optionPage;
            control.OptionPageLink.Execute += new EventHandler(DXOptions_Execute);
            // The always link enables the template by name and the never link disables it.
            control.AlwaysDoThisLink.TargetObject = templateName;
            control.AlwaysDoThisLink.Execute += new EventHandler(Enable_Execute);
            control.NeverDoThisLink.TargetObject = templateName;
            control.NeverDoThisLink.Execute += new EventHandler(Disable_Execute);

            ActionWindowHint hint = new ActionWindowHint(STR_WhatHappenedCaption, control);
            ShowWindow(hint);
        }

        /// <summary>
        /// If the same feature already occupies the hint, only its timer restarts. Bracket and
        /// quote features on VS2013 or later get the conflict control; all others get the standard
        /// one. The feature is stored in Tag for this repeat check.
        /// </summary>
        private void ShowStdFeatureWindow(IFeature feature, bool executed)
        {
            if (feature == null)
                return;

            ActionWindowHint hint;
            if (_ActiveWindow != null)
            {
                IFeature f = _ActiveWindow.Tag as IFeature;
                if (f != null && f.Name == feature.Name)
                {
                    _ActiveWindowShowTime = DateTime.Now;
                    return;
                }
            }
            if (NeedConflictActionWindow(feature))
            {
                ConflictActionControls cac = new ConflictActionControls(feature, STR_VSAutomaticBraceCompletion);
                cac.DXOptions.Execute += new EventHandler(DXOptions_Execute);
                cac.DXOptions.TargetObject = feature.OptionsPage;
                cac.AlwaysDoThis.Execute += new EventHandler(Enable_Execute);
                cac.AlwaysDoThis.TargetObject = feature.Name;
                cac.VSOptions.Execute += new EventHandler(VSOptions_Execute);
                cac.VSOptions.TargetObject = STR_VSTextEditorGeneral;
                cac.EnableVSFeature.Execute += new EventHandler(EnableAutoBraceCompletion);
                // Used by EnableAutoBraceCompletion as the options page to reload after the
                // change.
                cac.EnableVSFeature.TargetObject = feature.OptionsPage;
                hint = new ActionWindowHint(STR_WhatHappenedCaption, cac);
            }
            else
            {
                StdActionControls control = new StdActionControls(feature, executed);

                // The standard control may leave any of these links null, so each one is wired
                // only if present.
                if (control.OptionsPageLink != null)
                    control.OptionsPageLink.Execute += new EventHandler(DXOptions_Execute);
                if (control.DisableLink != null)
                    control.DisableLink.Execute += new EventHandler(Disable_Execute);
                if (control.EnableLink != null)
                    control.EnableLink.Execute += new EventHandler(Enable_Execute);

                hint = new ActionWindowHint(STR_WhatHappenedCaption, control);
            }
            hint.Tag = feature;
            ShowWindow(hint);
        }

        /// <summary>
        /// True only for the five smart bracket and quote names, and only on Visual Studio 2013 or
        /// later.
        /// </summary>
        private bool NeedConflictActionWindow(IFeature feature)
        {
            if (feature.Name != STR_SmartParentheses &&
                feature.Name != STR_SmartBrackets &&
                feature.Name != STR_SmartCurlyBrackets &&
                feature.Name != STR_SmartDoubleQuotes &&
                feature.Name != STR_SmartQuotes)
                return false;

            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2013))
                return false;

            return true;
        }
        #endregion

        #region Actions Logic
        /// <summary>
        /// Clears the option that disables Visual Studio's brace completion, reloads the options
        /// page named by the link so it reflects the change, then turns brace completion on in
        /// Visual Studio.
        /// </summary>
        private void EnableAutoBraceCompletion(Object sender, EventArgs e)
        {
            CodeRush.Options.SetDisableVSAutoBraceCompletion(false);

            ActionLink actionLink = sender as ActionLink;
            if (actionLink != null)
            {
                string option = actionLink.TargetObject as string;
                if (!String.IsNullOrEmpty(option))
                    CodeRush.Options.Reload(option);
            }
            CodeRush.VSSettings.ChangeAutoBraceCompletion(true);
        }

        /// <summary>
        /// Always returns executed unchanged. As a side effect, when statistics are on, the request
        /// was allowed and an entry exists, the count is incremented and the entry saved.
        /// </summary>
        private bool IncreaseQueryIfNeeded(string featureName, bool executed)
        {
            if (!EngineOptions.EnableStatistics)
                return executed;

            FeatureSettings settings = _FeatureSettings[featureName];
            if (settings == null || !executed)
                return executed;

            settings.IncrementQuery();
            using (DecoupledStorage storage = OptFeatureEngine.Storage)
                settings.Save(storage);
            return executed;
        }
        #endregion

        private ConflictShortcutsMode ConflictShortcutMode
        {
            get { return EngineOptions.ConflictShortcutMode; }
        }
        /// <summary>
        /// Always returns Point.Empty.
        /// </summary>
        internal Point GetStartPoint()
        {
            return Point.Empty;
        }

        private FeatureEngineOptions EngineOptions
        {
            get
            {
                if (_EngineOptions == null)
                    _EngineOptions = FeatureEngineOptions.Load();
                return _EngineOptions;
            }
        }
        /// <summary>
        /// Searches the context providers by display name and caches the first match. If none
        /// matches, the search repeats on every access.
        /// </summary>
        private ContextProviderBase ModalDialog
        {
            get
            {
                if (_ModalDialog != null)
                    return _ModalDialog;

                foreach (ContextProviderBase provider in CodeRush.Context.Providers)
                    if (provider.DisplayName == "Focus\\Modal Dialog")
                    {
                        _ModalDialog = provider;
                        break;
                    }
                return _ModalDialog;
            }
        }
        /// <summary>
        /// False when no modal dialog provider exists; otherwise reports whether its context is
        /// satisfied.
        /// </summary>
        private bool IsModalDialogActive
        {
            get
            {
                if (ModalDialog == null)
                    return false;

                return ModalDialog.IsContextSatisfied(String.Empty);
            }
        }

        #region IFeatureService impl
        /// <summary>
        /// Both Enable and Disable save the whole table right after changing the state.
        /// </summary>
        public void Enable(string featureName)
        {
            _FeatureSettings.ChangeState(featureName, FeatureState.Enabled);
            SaveSettings();
        }
        public void Disable(string featureName)
        {
            _FeatureSettings.ChangeState(featureName, FeatureState.Disabled);
            SaveSettings();
        }
        public FeatureState GetFeatureState(string featureName)
        {
            return _FeatureSettings.GetFeatureState(featureName);
        }
        public FeatureState GetFeatureState(IFeature feature)
        {
            // A null feature yields default(FeatureState) without a lookup.
            if (feature == null)
                return default(FeatureState);
            return GetFeatureState(feature.Name);
        }
        public bool VSBindingHasMachesFirstKey(ShortcutBase firstKey)
        {
            // Returns false when the IDE has no binding list.
            VsBindingList list = CodeRush.Command.GetVsCommandBindings();
            if (list == null)
                return false;
            return list.HasFirstKey(firstKey);
        }
        /// <summary>
        /// Without a first key or an action name, the shortcut always runs. With no conflicting
        /// Visual Studio binding, it is judged like any other feature. With conflicts, a stored
        /// decision wins; otherwise the hint is shown and the result is true only in DXShortcuts
        /// mode.
        /// </summary>
        public bool CanExecuteShortcut(ShortcutBase firstKey, ShortcutBase secondKey, string actionName, string description, string optionPage)
        {
            if (firstKey == null || String.IsNullOrEmpty(actionName))
                return true;

            bool defaultQueryResult = EngineOptions.ConflictShortcutMode == ConflictShortcutsMode.DXShortcuts;

            string firstControl = CodeRush.Key.GetName(firstKey.KeyState, firstKey.KeyCode, firstKey.Ctrl, firstKey.Shift, firstKey.Alt);
            string secondControl = secondKey != null ? CodeRush.Key.GetName(secondKey.KeyState, secondKey.KeyCode, secondKey.Ctrl, secondKey.Shift, secondKey.Alt) : String.Empty;
            // Composes "page,action;key". For example, page "P", action "A" and first key "Ctrl+K"
            // give "P,A;Ctrl+K", which is stored as the entry's OptionsPage.
            optionPage = String.Format("{0},{1};{2}", optionPage, actionName, firstControl);
            VsBindingList conflicts = CodeRush.Command.GetVsCommandConflicts(firstKey, secondKey, actionName);
            bool executed = false;
            try
            {
                if (conflicts == null || conflicts.Count == 0)
                {
                    // Even without conflicts, the action gets its own settings entry through
                    // CanExecuteFeature, so its decision is remembered the same way.
                    executed = CanExecuteFeature(new StandardFeature(actionName, description, optionPage));
                    return executed;
                }

                bool enabled;
                if (!FeatureIsNone(actionName, description, optionPage, STR_ConflictShortcutsName, out enabled))
                {
                    executed = IncreaseQueryIfNeeded(actionName, enabled);
                    return executed;
                }

                if (EngineOptions.ShowWindow)
                    ShowShortcutWindowHint(firstKey, secondKey, actionName, description, optionPage, conflicts);

                executed = IncreaseQueryIfNeeded(actionName, defaultQueryResult);
                return executed;
            }
            finally
            {
                // The finally block reports only allowed shortcuts, whichever branch returned.
                if (executed)
                    UAlgo.Default.DoEvent(10, 10, String.Format("Shortcut ({0} + {1}): {2}", firstControl, secondControl, actionName));
            }
        }
        public bool CanExecuteTemplate(string templateName, string expansionText, string comments, string optionPage)
        {
            // Missing name or expansion text means the template is refused outright.
            if (String.IsNullOrEmpty(templateName) || String.IsNullOrEmpty(expansionText))
                return false;

            // The template named "cc" is sent to the Smart Constructor options page in place of
            // the supplied page.
            if (templateName == "cc")
                optionPage = @"Editor\Text Commands\Smart Constructor";
            // Default for a template without a stored decision: allowed only in AllowExecuting
            // mode.
            bool executed = EngineOptions.FeaturesMode == FeaturesMode.AllowExecuting;

            bool queryResult = false;
            try
            {
                bool enabled;
                if (!FeatureIsNone(templateName, comments, optionPage, STR_TemplatesName, out enabled))
                {
                    queryResult = IncreaseQueryIfNeeded(templateName, enabled);
                    return queryResult;
                }
                if (EngineOptions.ShowWindow)
                    ShowTemplateWindowHint(templateName, expansionText, comments, optionPage);

                queryResult = IncreaseQueryIfNeeded(templateName, executed);
                return queryResult;
            }
            finally
            {
                if (queryResult)
                    UAlgo.Default.DoEvent(10, 10, String.Format("Template: {0}", templateName));
            }
        }
        /// <summary>
        /// Same flow as templates. A stored decision wins; otherwise the hint is shown and the
        /// mode's default applies. queryResult is assigned inside each return so the finally block
        /// sees it.
        /// </summary>
        public bool CanExecuteFeature(IFeature feature)
        {
            if (feature == null)
                return false;

            bool executed = EngineOptions.FeaturesMode == FeaturesMode.AllowExecuting;

            bool queryResult = false;
            try
            {
                bool enabled;

                if (!FeatureIsNone(feature, out enabled))
                    return queryResult = IncreaseQueryIfNeeded(feature.Name, enabled);

                if (EngineOptions.ShowWindow)
                    ShowStdFeatureWindow(feature, executed);

                return queryResult = IncreaseQueryIfNeeded(feature.Name, executed);
            }
            finally
            {
                if (queryResult)
                    UAlgo.Default.DoEvent(10, 10, String.Format("Feature: {0}", feature.Name));
            }
        }

        /// <summary>
        /// Requests from providers are keyed by display name. An unseen provider gets an entry
        /// hidden from the feature options, scoped by its type name, and the table count is saved
        /// with it. The request is then counted as executed.
        /// </summary>
        public void IncreaseQuery(ProviderBase provider)
        {
            if (provider == null)
                return;

            string featureName = provider.DisplayName;
            if (!_FeatureSettings.ContainsKey(featureName))
            {
                FeatureSettings settings = new FeatureSettings(featureName, provider.Description, String.Empty, 0);
                settings.ShowInFeatureOptions = false;
                settings.FeatureScope = provider.GetType().Name;
                _FeatureSettings.Add(featureName, settings);
                using (DecoupledStorage storage = OptFeatureEngine.Storage)
                {
                    _FeatureSettings.SaveCount(storage);
                    settings.Save(storage);
                }
            }
            UAlgo.Default.DoEvent(10, 10, String.Format("{0}: {1}", provider.GetType().Name, featureName));
            IncreaseQueryIfNeeded(featureName, true);
        }
        /// <summary>
        /// AddFeature, AddShortcut and AddTemplate differ only in the scope they store, and each
        /// re-enables an existing entry.
        /// </summary>
        public void AddFeature(string name)
        {
            AddNewFeature(name, String.Empty, String.Empty, STR_OtherFeaturesName);
        }
        public void AddShortcut(string name)
        {
            AddNewFeature(name, String.Empty, String.Empty, STR_ConflictShortcutsName);
        }
        /// <summary>
        /// Changes only the in-memory table; unlike Enable and Disable, no save follows here.
        /// </summary>
        public void RemoveFeature(string featureName)
        {
            if (_FeatureSettings.ContainsKey(featureName))
                _FeatureSettings.Remove(featureName);
        }
        public void AddTemplate(string name)
        {
            AddNewFeature(name, String.Empty, String.Empty, STR_TemplatesName);
        }
        public void ShowHintWindow(ActionWindowHint hint)
        {
            if (hint == null)
                return;

            ShowWindow(hint);
        }

        /// <summary>
        /// Returns 0 for an unknown name, a null entry or an entry stored under a different scope.
        /// </summary>
        public int GetRequestCount(string featureName, string scope)
        {
            if (!_FeatureSettings.ContainsKey(featureName))
                return 0;

            FeatureSettings settings = _FeatureSettings[featureName];
            if (settings == null || settings.FeatureScope != scope)
                return 0;

            return settings.QueryCount;
        }
        #endregion

        public static FeatureSettingsTable FeatureSettings
        {
            get { return _FeatureSettings; }
        }

        #region ActionWindowHint Links
        /// <summary>
        /// The hint is hidden and cleared before the link target is read, even when the target
        /// turns out empty.
        /// </summary>
        private void Enable_Execute(Object sender, EventArgs e)
        {
            HideActiveWindow();
            ActionLink actionLink = sender as ActionLink;
            if (actionLink == null)
                return;

            string featureName = (actionLink.TargetObject as string);
            if (String.IsNullOrEmpty(featureName))
                return;

            Enable(featureName);
        }
        private void Disable_Execute(Object sender, EventArgs e)
        {
            HideActiveWindow();
            ActionLink actionLink = sender as ActionLink;
            if (actionLink == null)
                return;

            string featureName = (actionLink.TargetObject as string);
            if (String.IsNullOrEmpty(featureName))
                return;

            Disable(featureName);
        }

        /// <summary>
        /// Falls back to the Keyboard page when the link has no target. Builds the page's key under
        /// the IDE registry root's ToolsOptionsPages, demands read access, and opens Tools.Options
        /// on the key's "Page" value, or with an empty argument when the value is missing.
        /// </summary>
        private void VSOptions_Execute(object sender, EventArgs e)
        {
            HideActiveWindow();
            DTE dte = CodeRush.ApplicationObject;
            string defaultPageFileName = System.IO.Path.Combine("Environment", "Keyboard");
            ActionLink actionLink = sender as ActionLink;
            if (actionLink != null)
            {
                string fileName = (actionLink.TargetObject as string);
                if (!String.IsNullOrEmpty(fileName))
                    defaultPageFileName = fileName;
            }
            string pageFileName = System.IO.Path.Combine(dte.RegistryRoot, System.IO.Path.Combine("ToolsOptionsPages", defaultPageFileName));
            string registryPath = System.IO.Path.Combine(Registry.LocalMachine.Name, pageFileName);
            new RegistryPermission(RegistryPermissionAccess.Read, registryPath).Demand();

            string optionPage = String.Empty;
            using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(pageFileName, false))
            {
                if (subKey != null)
                    optionPage = subKey.GetValue("Page") as string;
            }
            if (!String.IsNullOrEmpty(optionPage))
            {
                // Drops the first and last characters of the stored value; a value of "{X}" in
                // quotes becomes {X}.
                optionPage = optionPage.Substring(1, optionPage.Length - 2); // Remove '"' chars
            }
            dte.ExecuteCommand("Tools.Options", optionPage);
        }
        /// <summary>
        /// Opens the options page named by the link target; an empty target only hides the hint.
        /// </summary>
        private void DXOptions_Execute(object sender, EventArgs e)
        {
            HideActiveWindow();
            ActionLink actionLink = sender as ActionLink;
            if (actionLink == null)
                return;

            string fileName = (actionLink.TargetObject as string);
            if (String.IsNullOrEmpty(fileName))
                return;
            CodeRush.Options.Show(fileName);
        }
        #endregion

        #region EventHandlers

        private void FeatureEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Either options page changing reloads both the engine options and the feature table.
            if (ea.OptionsPages.Contains(typeof(OptFeatureEngine)) || ea.OptionsPages.Contains(typeof(OptFeaturesStatistic)))
            {
                LoadOptions();
                LoadSettings();
            }
        }
        private void ActiveWindow_ActionExecute(ActionLink action)
        {
            HideActiveWindow();
        }
        private void ActiveWindow_Disposed(object sender, EventArgs e)
        {
            HideActiveWindow();
        }

        private void EventNexus_WindowActivated(Window gotFocusWindow, Window lostFocusWindow)
        {
            ChangeVisibleState(gotFocusWindow);
        }
        private void EventNexus_TextViewActivated(TextViewEventArgs ea)
        {
            ChangeVisibleState(CodeRush.Windows.Active);
        }
        private void EventNexus_TextViewDeactivated(TextViewEventArgs ea)
        {
            // Passing null hides the hint after the grace period, unless it was recorded when no
            // window was active.
            ChangeVisibleState(null);
        }
        /// <summary>
        /// Hidden without clearing, so the hint comes back when its window is focused again.
        /// </summary>
        private void EventNexus_VisualStudioDeactivated()
        {
            HideActiveWindow(false);
        }

        /// <summary>
        /// After the grace period, a key press hides the hint. It is cleared unless a modal dialog
        /// is open, in which case it is kept for redisplay.
        /// </summary>
        private void EventNexus_KeyPressed(KeyPressedEventArgs ea)
        {
            if (CanHideWindow())
                HideActiveWindow(!IsModalDialogActive);
        }

        /// <summary>
        /// Only closing the window the hint belongs to hides and clears it. Failures are logged,
        /// not thrown.
        /// </summary>
        private void EventNexus_WindowClosing(Window window)
        {
            try
            {
                if (window == null)
                    return;

                if (_ActiveDteWindow == window)
                    HideActiveWindow();
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }
        private void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
        {
            // Records first-run settings when the first-run window would otherwise be due.
            if (FirstRunWindow.NeedToShow())
                FirstRunWindow.SaveSettings(true, false);

            // The static settings table is created and loaded here, once ZenmeRix has loaded, not in
            // InitializePlugIn.
            _FeatureSettings = new FeatureSettingsTable();
            LoadSettings();

            // Turns Visual Studio brace completion off when the disable option is set. Unlike
            // SchemesHelper_SchemeChanged, an unset option leaves the Visual Studio setting
            // untouched here.
            bool isSchemeChanged = CodeRush.Options.GetDisableVSAutoBraceCompletion();
            if (isSchemeChanged)
                CodeRush.VSSettings.ChangeAutoBraceCompletion(!isSchemeChanged);
        }

        /// <summary>
        /// On every scheme change, Visual Studio brace completion is set to the opposite of the
        /// disable option, turning it on or off.
        /// </summary>
        private void SchemesHelper_SchemeChanged(EventArgs ea)
        {
            bool isSchemeChanged = CodeRush.Options.GetDisableVSAutoBraceCompletion();
            CodeRush.VSSettings.ChangeAutoBraceCompletion(!isSchemeChanged);
        }
        #endregion

        /// <summary>
        /// False before the table exists or for an unknown name. Any state except Disabled, None
        /// included, counts as enabled.
        /// </summary>
        private bool IsFeatureEnabled(string featureName)
        {
            if (_FeatureSettings == null)
                return false;

            FeatureSettings settings;
            return _FeatureSettings.TryGetValue(featureName, out settings) && settings.State != FeatureState.Disabled;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ctxFeatureUIIsActive = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ctxFeatureUIIsActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // ctxFeatureUIIsActive
            // 
            this.ctxFeatureUIIsActive.Description = "Satisfied when the \"Whats Happened\" window is visible.";
            this.ctxFeatureUIIsActive.ProviderName = "System\\FeatureUI is active";
            this.ctxFeatureUIIsActive.Register = true;
            this.ctxFeatureUIIsActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxFeatureUIIsActive_ContextSatisfied);
            // 
            // FeatureEnginePlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.FeatureEnginePlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.ctxFeatureUIIsActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// The context is satisfied exactly while a hint is held and visible.
        /// </summary>
        private void ctxFeatureUIIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (_ActiveWindow != null && _ActiveWindow.Visible);
        }

        /// <summary>
        /// Disposes the designer container, which owns the context provider, before the base
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

    }
}
