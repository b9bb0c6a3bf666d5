using System.ComponentModel;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// A custom expression the user shows in place of a value of one type: its template, whether it
    /// is the type's default and whether it is in use. Tells its list of each change, so that the
    /// list keeps one default per type.
    /// </summary>
    internal class DynamicExpression : INotifyPropertyChanged
    {
        private string _Type;
        private string _Template;
        private bool _IsDefault;
        private bool _IsEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Type
        {
            get { return _Type; }
            set { if (_Type != value) { _Type = value; OnPropertyChanged("Type"); } }
        }
        public string Template
        {
            get { return _Template; }
            set { if (_Template != value) { _Template = value; OnPropertyChanged("Template"); } }
        }
        public bool IsDefault
        {
            get { return _IsDefault; }
            set { if (_IsDefault != value) { _IsDefault = value; OnPropertyChanged("IsDefault"); } }
        }
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { if (_IsEnabled != value) { _IsEnabled = value; OnPropertyChanged("IsEnabled"); } }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
