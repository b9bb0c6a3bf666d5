/*
 * View model for a dialog that asks the user how to supply a missing package. Setting Installer
 * fills Items with one ProviderViewModel for each ordered provider that can install PackageId.
 * Each ProviderViewModel gets this dialog as its context. The dialog ends when DialogResult is
 * set: Cancel sets it to false, Ok takes the result from the Apply handler, and SetResult records
 * the chosen path and provider and sets it to true. The constructor registers a default open-file
 * dialog and the model itself as IDialogContext in the ServiceContainer.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Services;
using DevExpress.CodeRush.Wpf;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI {
    public class DialogViewModel : ViewModelBase, IDialogContext {
        bool? dialogResult;
        IPackageInstaller installer;
        IEnumerable<ProviderViewModel> items;
        string packageId;
        string projectFilePath;
        public DialogViewModel() {
            RegisterDefaultServices();
            InitCommands();
        }

        #region command handlers
        void CancelCommandHandler() {
            DialogResult = false;
        }
        /// <summary>
        /// The result stays false when Apply has no subscriber, when the handler leaves the args at
        /// their default, or when the handler throws; the exception is logged.
        /// </summary>
        void OkCommandHandler() {
            bool success = false;

            try {
                // Copying the event to a local keeps an unsubscribe between the null check and the
                // call from causing a null invocation.
                var handler = Apply;

                if (handler != null) {
                    var args = new ApplyEventArgs();
                    handler(this, args);

                    success = args.DialogResult;
                }
            } catch (Exception ex) {
                success = false;
                Log.SendException(ex);
            }

            DialogResult = success;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Uses packageId as it is at this moment, so PackageId must be set before Installer. A
        /// null installer or provider list leaves Items as it was.
        /// </summary>
        void Init(IPackageInstaller installer) {
            if (installer == null || installer.OrderedProviders == null)
                return;

            // ToList evaluates CanInstallPackage once, so a later PackageId change does not
            // refilter Items.
            Items = installer
                .OrderedProviders
                .Where(x => x.CanInstallPackage(packageId))
                .Select(x => new ProviderViewModel(x, this))
                .ToList();
        }

        void InitCommands() {
            CancelCommand = new DelegateCommand(CancelCommandHandler);
            OkCommand = new DelegateCommand(OkCommandHandler);
        }

        void RegisterDefaultServices() {
            RegisterService<IOpenFileDialog>(new DefaultOpenFileDialog());
            // Registering the model as IDialogContext lets provider views reach SetResult through
            // the service container.
            RegisterService((IDialogContext)this);
        }

        internal TService GetServiceInternal<TService>() where TService : class {
            return ServiceContainer.GetService<TService>();
        }
        #endregion

        #region public methods
        public void RegisterService<TService>(TService service) where TService : class {
            ServiceContainer.RegisterService(service);
        }

        /// <summary>
        /// Path and provider are stored before DialogResult changes, so code reacting to the result
        /// already sees both.
        /// </summary>
        public void SetResult(string packagePath, IPackageInstallerProvider provider) {
            PackageInstallPath = packagePath;
            SelectedProvider = provider;
            DialogResult = true;
        }

        internal void OnDialogClosing() {
            var eventHandler = DialogClosing;

            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }
        #endregion

        public ICommand CancelCommand { get; private set; }
        public ICommand OkCommand { get; private set; }
        public bool? DialogResult {
            get { return dialogResult; }
            set { SetProperty(ref dialogResult, value, () => DialogResult); }
        }
        public string HeaderMessage1 {
            get {
                return string.Format("Test Runner is unable to resolve the location of the '{0}' package, which is required to run JavaScript tests.", PackageId);
            }
        }
        public string HeaderMessage2 {
            get {
                return string.Format("Please provide the '{0}' package using one of the following methods:", PackageId);
            }
        }
        public IPackageInstaller Installer {
            get { return installer; }
            set {
                installer = value;
                Init(installer);
            }
        }
        public IEnumerable<ProviderViewModel> Items {
            get { return items; }
            set {
                items = value;
                RaisePropertyChanged("Items");
            }
        }
        public string PackageId {
            get { return packageId; }
            set {
                // An unchanged value raises nothing. Otherwise both header messages are raised
                // too, because they are built from PackageId. For example, "karma" gives "Please
                // provide the 'karma' package using one of the following methods:". A null
                // PackageId leaves the quotes empty.
                if (packageId == value)
                    return;

                packageId = value;
                RaisePropertiesChanged("PackageId", "HeaderMessage1", "HeaderMessage2");
            }
        }
        public string ProjectFilePath {
            get { return projectFilePath; }
            set {
                projectFilePath = value;
                RaisePropertyChanged("ProjectFilePath");
            }
        }
        public IPackageInstallerProvider SelectedProvider { get; set; }
        public string PackageInstallPath { get; set; }

        public event EventHandler DialogClosing;
        public event EventHandler<ApplyEventArgs> Apply;
    }

    /// <summary>
    /// DialogResult starts false, so an Apply handler must set it to true to accept.
    /// </summary>
    public class ApplyEventArgs : EventArgs {
        public ApplyEventArgs() {
            DialogResult = false;
        }

        public bool DialogResult { get; set; }
    }
}
