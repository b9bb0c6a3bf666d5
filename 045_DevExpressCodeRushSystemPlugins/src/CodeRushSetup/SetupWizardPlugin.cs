/*
 * Offers the setup wizard two ways: through a host-registered RunSetupWizard action, and through a
 * notification tried when a text view is first activated after initialization. Both paths end in
 * RunSetupWizard, which hands the options storage service to WizardHelper. The action path first
 * records the notification state as Shown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.TextEditor.Events;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush;
using System.Diagnostics.CodeAnalysis;
using System;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
    public class SetupWizardPlugIn : StandardPlugIn {
        TryCodeRushNotificationManager notificationManager;
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Engine.Action actRunCodeRushSetupWizard;

        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors")]
        public SetupWizardPlugIn()
            : base() {
            InitializeComponent();
        }


        [Import(typeof(IActionServices))]
        public IActionServices ActionsService { get; set; }
        [Import(typeof(IOptionsStorageService))]
        public IOptionsStorageService OptionsService { get; set; }
        /// <summary>
        /// Assigned in InitializePlugIn, so it is null until the plugin has been initialized.
        /// </summary>
        public static SetupWizardPlugIn Instance { get; private set; }

        [Import]
        internal IDispatcherService Dispatcher { get; set; }
        [ImportMany(typeof(IQuickOptionDisable))]
        internal List<IQuickOptionDisable> ImportedQuickOptions { get; set; }
        [Import]
        internal IEditorNotificationService Notifications { get; set; }
        [Import]
        internal ITextViewServices TextViewService { get; set; }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
            Instance = this;
            TryCodeRushNotificationDataReaderWriter readWriter = new TryCodeRushNotificationDataReaderWriter();
            // RunSetupWizard is passed as the manager's callback, giving the notification the same
            // launch path as the action.
            notificationManager = new TryCodeRushNotificationManager(Dispatcher, Notifications, readWriter, RunSetupWizard);
            TextViewService.TextViewActivated += TextViewService_TextViewActivated;
        }

        void actRunCodeRushSetupWizard_Execute(ExecuteEventArgs ea) {
            // The manager is null if the action fires before InitializePlugIn; the state update is
            // then skipped, but the wizard still launches.
            if (notificationManager != null)
                notificationManager.UpdateState(TryCodeRushNotificationState.Shown);
            EventTracker.SendMenus(@"Main_RunSetupWizard");
            RunSetupWizard();
            ea.Handled = true;
        }

        void TextViewService_TextViewActivated(object sender, TextViewEventArgs e) {
            try {
                // Guid.Empty is the argument. The handler then detaches itself, so the
                // notification is tried only once. If ShowNotification throws, the detach is
                // skipped and the next activation tries again.
                if (notificationManager != null)
                    notificationManager.ShowNotification(Guid.Empty);
                TextViewService.TextViewActivated -= TextViewService_TextViewActivated;
            } catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        public void RunSetupWizard() {
            WizardHelper.LaunchWizard(OptionsService);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Registers the action in the host without a menu button or shortcut syncing, and routes
        /// Execute to actRunCodeRushSetupWizard_Execute.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.actRunCodeRushSetupWizard = new DevExpress.CodeRush.Engine.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actRunCodeRushSetupWizard)).BeginInit();
            this.actRunCodeRushSetupWizard.ActionName = "RunSetupWizard";
            this.actRunCodeRushSetupWizard.CommonMenu = null;
            this.actRunCodeRushSetupWizard.Register = true;
            this.actRunCodeRushSetupWizard.SyncHostShortcut = false;
            this.actRunCodeRushSetupWizard.RegisterMenuButton = false;
            this.actRunCodeRushSetupWizard.RegisterInHost = true;
            this.actRunCodeRushSetupWizard.Execute += new CommandExecuteEventHandler(this.actRunCodeRushSetupWizard_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.actRunCodeRushSetupWizard)).EndInit();
        }
    }
}
