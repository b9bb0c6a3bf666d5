namespace DevExpress.CodeRush.Update {
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// The versions offered in the picker: the gallery's main version first, then the server's
    /// other newer versions.
    /// </summary>
    public class VersionsSelectorViewModel {
        UpdateRepository selectedVersion;
        public VersionsSelectorViewModel() {
            Versions = new ObservableCollection<UpdateRepository>();
        }
        public ObservableCollection<UpdateRepository> Versions { get; private set; }
        public Action<UpdateRepository> SelectionChanged { get; set; }
        public UpdateRepository SelectedVersion {
            get { return selectedVersion; }
            set {
                if (selectedVersion == value)
                    return;
                selectedVersion = value;
                if (value != null && SelectionChanged != null)
                    SelectionChanged(value);
            }
        }
        public void InitVersionsFromServer(UpdateMainRepository mainRep, Version currentVersion) {
            Versions.Clear();
            Versions.Add(mainRep);
            foreach (UpdateRepository rep in UpdateManager.GetOtherNewVersions(mainRep, currentVersion))
                Versions.Add(rep);
        }
    }

    /// <summary>
    /// Drop-down of the versions the user may install, shown beside the update button.
    /// </summary>
    public class VersionsSelector : UserControl {
        ComboBox comboBox;
        public VersionsSelector() {
            SelectorModel = new VersionsSelectorViewModel();
            comboBox = new ComboBox();
            comboBox.ItemsSource = SelectorModel.Versions;
            comboBox.SelectionChanged += (s, e) => SelectorModel.SelectedVersion = comboBox.SelectedItem as UpdateRepository;
            Content = comboBox;
        }
        public VersionsSelectorViewModel SelectorModel { get; private set; }
        public UpdateRepository SelectedItem { get { return SelectorModel.SelectedVersion; } }
        /// <summary>
        /// Selects the first version, the main one.
        /// </summary>
        public void SetStartIndex() {
            if (comboBox.Items.Count > 0)
                comboBox.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Shown while the version data is on its way.
    /// </summary>
    public class VersionsProgressBar : ProgressBar {
        public VersionsProgressBar() {
            IsIndeterminate = true;
            MinHeight = 4;
        }
    }

    public class UpdateCommand : ICommand {
        Action execute;
        public UpdateCommand(Action execute) {
            this.execute = execute;
        }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) {
            return true;
        }
        public void Execute(object parameter) {
            execute();
        }
    }
}
