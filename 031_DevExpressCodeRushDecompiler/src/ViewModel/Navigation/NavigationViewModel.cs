namespace DevExpress.CodeRush.Decompiler.ViewModel.Navigation {
    using DevExpress.CodeRush.Wpf.TreeView.DataModel;
    using DevExpress.CodeRush.Wpf.TreeView.Navigation;

    public class NavigationViewModel : DevExpress.CodeRush.Wpf.TreeView.Navigation.NavigationViewModel {
        public NavigationViewModel(IScopeProvider<ITreeListRow> provider, IDecompilerViewModel model) : base(provider) {
            Model = model;
        }

        public IDecompilerViewModel Model { get; private set; }

        protected override INavigationPathBuilder CreateNavigationPathBuilder() {
            return new DataModel.NavigationPathBuilder();
        }

        protected override INavigationCommandArgs CreateArgs(ISupportNavigation item) {
            // This is a hard cast, so an item that does not implement the metadata navigation
            // interface throws here and never reaches the null check below; only a null item gives
            // null.
            var nav = (DataModel.ISupportMetadataNavigation)item;
            var args = new MetadataNavigationCommandArgs(item, Model.AssemblyLoader, this);
            if(nav != null) {
                // The target assembly is attached only when the item is metadata-aware; otherwise
                // the args keep their default target.
                args.SetTargetAssembly(nav.TargetAssembly);
            }
            return args;
        }
    }
}
