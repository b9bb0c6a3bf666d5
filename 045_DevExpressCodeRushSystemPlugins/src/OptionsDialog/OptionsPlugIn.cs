/*
 * Provides a single integrated options window, exported through IIntegratedOptionsDialogEngine and
 * also opened by the Options action, whose Page and InitStr parameters pick the start page. The
 * first request builds an OptionsWindow from the registered page types and shows it as a modal
 * dialog. Requests arriving while it is open reuse it and only switch pages. The
 * optionsWindowIsShown flag and the optionsWindow field hold that state; the Closed handler resets
 * both and unregisters the window from the option services.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Clipboard;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Foundation.Options.UI;
using DevExpress.CodeRush.Foundation.Options.UI.ViewModels;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.SystemPlugins.OptionsDialog {
    [Export(typeof(IIntegratedOptionsDialogEngine))]
    public class OptionsPlugIn : StandardPlugIn, IIntegratedOptionsDialogEngine {

        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Engine.Action cmdShowOptions;

        [Import]
        public IOptionServices OptionService { get; set; }
        [Import]
        public IActiveContextServices ActiveContext { get; set; }
        [Import]
        public IClipboardService ClipboardService { get; set; }

        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors")]
        public OptionsPlugIn()
            : base() {
            InitializeComponent();
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Public members
        /// <summary>
        /// Settable so another dialog service can replace the default; GetDialogWindowService
        /// creates DefaultDialogWindowService lazily, only when nothing was set.
        /// </summary>
        public IDialogWindowService DialogWindowService { get; set; }
        IDialogWindowService GetDialogWindowService() {
            if (DialogWindowService == null)
                DialogWindowService = new DefaultDialogWindowService();
            return DialogWindowService;
        }

        bool optionsWindowIsShown = false;
        /// <summary>
        /// The shorter overloads fill missing arguments with empty strings, so every request ends
        /// in the three-argument form.
        /// </summary>
        public void DisplayIntegratedOptions() {
            DisplayIntegratedOptions(string.Empty);
        }

        public void DisplayIntegratedOptions(string pageName) {
            DisplayIntegratedOptions(pageName, string.Empty);
        }

        public void DisplayIntegratedOptions(string pageName, string initStr) {
            if (!OptionsWindowIsShown) {
                ShowOptionsWindow(pageName, initStr);
            } else {
                // If the flag is set but no window is held, for example after
                // SetOptionsWindow(null), the request does nothing.
                if (optionsWindow != null) {
                    optionsWindow.Activate();
                    optionsWindow.ShowOptionsPage(pageName, initStr);
                }
            }
        }

        void ShowOptionsWindow(string pageName, string initStr) {
            // Stays null when OptionService is missing, and the window is then built without page
            // types.
            OptionsPageType[] optionsPageTypes = null;

            if (OptionService != null) {
                optionsPageTypes = OptionService.GetRegisteredOptionsPageTypes();
            }
            optionsWindow = new OptionsWindow(optionsPageTypes);
            // This static switch is turned on before showing and is not reset in this class, so it
            // also applies to later TreeViewOptionsViewModel instances.
            TreeViewOptionsViewModel.AllowDelayedSelectedModelChangedNotification = true;
            try {
                // Set before the modal ShowDialog call, so requests made while the dialog is open
                // take the reuse branch instead of building a second window.
                optionsWindowIsShown = true;
                if (ActiveContext != null)
                    optionsWindow.ActiveLanguage = ActiveContext.GetActiveDocumentLanguage();
                RegisterServices(optionsWindow);
                // This subscription is what clears the state on close. Without it, the flag would
                // stay set and later requests would go to the stale window.
                optionsWindow.Closed += new EventHandler(ehWindowClosed);
                if (OptionService != null) {
                    OptionService.RegisterIntegratedOptionsDialog(optionsWindow);
                }
                optionsWindow.ShowOptionsPage(pageName, initStr);
                if (System.Windows.Application.Current != null)
                    optionsWindow.Owner = System.Windows.Application.Current.MainWindow;
                IDialogWindowService dialogService = GetDialogWindowService();
                if (dialogService != null)
                    dialogService.ShowDialog(optionsWindow);
            } catch (Exception ex) {
                Log.SendException(ex);
                // On failure only the flag is reset; optionsWindow keeps the failed instance until
                // the next ShowOptionsWindow replaces it.
                optionsWindowIsShown = false;
            }
        }
        void RegisterServices(OptionsWindow optionsWindow) {
            if (optionsWindow == null)
                return;
            // Each check returns quietly, so a window whose DataContext is not a ViewModelBase
            // with a ServiceContainer gets no clipboard service.
            ViewModelBase viewModel = optionsWindow.DataContext as ViewModelBase;
            if (viewModel == null)
                return;
            ISupportServices supportServices = viewModel as ISupportServices;
            if (supportServices == null || supportServices.ServiceContainer == null)
                return;
            if (ClipboardService != null) {
                supportServices.ServiceContainer.RegisterService(ClipboardService, false);
            }
        }

        public bool OptionsWindowIsShown {
            get { return optionsWindowIsShown; }
        }
        OptionsWindow optionsWindow;
        public OptionsWindow OptionsWindow {
            get { return optionsWindow; }
        }

        #region Events
        void ehWindowClosed(object sender, EventArgs e) {
            OnWindowClosed();
        }      
        #endregion

        internal void OnWindowClosed() {
            try {
                if (optionsWindow != null)
                    optionsWindow.Closed -= new EventHandler(ehWindowClosed);
                optionsWindow = null;
                optionsWindowIsShown = false;
                if (OptionService != null) {
                    OptionService.UnRegisterIntegratedOptionsDialog();
                }
            } catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        internal void SetOptionsWindow(OptionsWindow optionsWindow) {
            // Replaces the held window without changing optionsWindowIsShown or the Closed
            // subscription.
            this.optionsWindow = optionsWindow;
        }

        #endregion
        #region actions
        private void cmdShowOptionsExecute(ExecuteEventArgs ea) {
            string pageName = cmdShowOptions.GetParameterValueAsString("Page");
            string initStr = cmdShowOptions.GetParameterValueAsString("InitStr");
            DisplayIntegratedOptions(pageName, initStr);
            ea.Handled = true;
        }
        #endregion

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Registers the Options action in the host with shortcut syncing on and no separate menu
        /// button, and routes Execute to cmdShowOptionsExecute.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.cmdShowOptions = new DevExpress.CodeRush.Engine.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cmdShowOptions)).BeginInit();
            this.cmdShowOptions.ActionName = "Options";
            this.cmdShowOptions.ButtonText = "&Options...";
            this.cmdShowOptions.CommonMenu = "DevExpress";
            this.cmdShowOptions.Description = "Displays the Options dialog";
            this.cmdShowOptions.Register = true;
            this.cmdShowOptions.RegisterInHost = true;
            this.cmdShowOptions.RegisterMenuButton = false;
            this.cmdShowOptions.SyncHostShortcut = true;
            this.cmdShowOptions.Execute += new CommandExecuteEventHandler(this.cmdShowOptionsExecute);
            ((System.ComponentModel.ISupportInitialize)(this.cmdShowOptions)).EndInit();
        }
    }
}
