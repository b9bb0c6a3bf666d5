// Stand-in for DevExpress.Mvvm.NotifyPropertyChanged of the maker's MVVM suite (not served by any registry): the
// property-bag base of view models (GetProperty/SetProperty from BindableBase) that also raises a change by name.
namespace DevExpress.Mvvm {
    public abstract class NotifyPropertyChanged : BindableBase {
        protected void OnPropertyChanged(string propertyName) {
            RaisePropertyChanged(propertyName);
        }
    }
}
