using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Intellisense.UI {
    /// <summary>
    /// The IntelliRush list's root view model (the view's data context): once the presenter has registered its
    /// services and style, Activate builds the selected completion list's entries, the kind filter, the hierarchy
    /// filter and the status hint over them.
    /// </summary>
    public class IntelliRushViewModel : ViewModelBase {
        CompletionSetViewModel selectedCompletionSet;
        public void RegisterService(object service) {
            ServiceContainer.RegisterService(service);
        }
        public void Activate() {
            IIntelliRushService service = GetService<IIntelliRushService>();
            if (service == null)
                return;
            StatusHint = new StatusHintViewModel();
            ICompletionSet completionSet = service.Session?.SelectedCompletionSet;
            SelectedCompletionSet = completionSet == null ? null : new CompletionSetViewModel(service, completionSet);
            HierarchyFilter = new HierarchyFilterViewModel(this, StatusHint, GetService<IHierarchyTypeOrganizer>(), service.OverloadSearcher);
            Filter = new FilterViewModel(this, HierarchyFilter, StatusHint, service);
        }
        /// <summary>The mouse wheel turned over the editor while the list shows: the list's mouse processor (the view's) scrolls it.</summary>
        public void PreprocessMouseWheel(System.Windows.Input.MouseWheelEventArgs e) {
            GetService<IListBoxMouseProcessorService>()?.PreprocessMouseWheel(e);
        }
        public ICompletionPresenterStyle CompletionPresenterStyle { get; set; }
        public CompletionSetViewModel SelectedCompletionSet {
            get { return selectedCompletionSet; }
            private set { SetProperty(ref selectedCompletionSet, value, nameof(SelectedCompletionSet)); }
        }
        public StatusHintViewModel StatusHint { get; private set; }
        public HierarchyFilterViewModel HierarchyFilter { get; private set; }
        public FilterViewModel Filter { get; private set; }
    }
}
