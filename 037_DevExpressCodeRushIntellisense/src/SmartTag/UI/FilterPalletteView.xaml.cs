/*
 * Keeps PART_PalletteContent's Visibility in step with the view model's GroupsVisibility. On each
 * DataContext change the view detaches from the old view model, copies the current value, and
 * subscribes to the new one's PropertyChanged so later changes are mirrored.
 */
namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public partial class FilterPalletteView {
        public FilterPalletteView () {
            InitializeComponent ();
            DataContextChanged += ehDataContextChanged;
        }
        void ehDataContextChanged (System.Object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            try {
                // Detaching first keeps a replaced view model from updating this view.
                if(e.OldValue is FilterPalletteViewModel oldViewModel)
                    oldViewModel.PropertyChanged -= ehPropertyChanged;
                if(ViewModel == default)
                    return;
                PART_PalletteContent.Visibility = ViewModel.GroupsVisibility;
                ViewModel.PropertyChanged += ehPropertyChanged;
            } catch(System.Exception x) {
                DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(x);
            }
        }
        void ehPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            try {
                // Changes to any other property are ignored.
                if(e.PropertyName == nameof(ViewModel.GroupsVisibility)) {
                    PART_PalletteContent.Visibility = ViewModel.GroupsVisibility;
                }
            } catch(System.Exception x) {
                DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(x);
            }
        }
        public FilterPalletteViewModel ViewModel { get => DataContext as FilterPalletteViewModel; }
    }
}
