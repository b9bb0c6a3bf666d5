/*
 * Adapts the shared tree navigation view model to metadata. It supplies its own path builder and
 * wraps each navigated item in metadata command args that carry the assembly loader and the item's
 * target assembly. When such args hold a path, it follows that path row by row instead of using
 * the base navigation.
 */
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

        /// <summary>A metadata request whose path found rows goes along them (from the assembly down).</summary>
        protected override void Execute(NavigationCommandArgs args) {
            var metadata = args as MetadataNavigationCommandArgs;
            if(metadata != null && metadata.Path.Count != 0)
                NavigateAlong(System.Linq.Enumerable.Reverse(metadata.Path));
            else
                base.Execute(args);
        }

        /// <summary>
        /// The cast throws for an item that does not implement ISupportMetadataNavigation, so the
        /// null check only covers a null item. For a null item, the args are created without a
        /// target assembly.
        /// </summary>
        protected override INavigationCommandArgs CreateArgs(ISupportNavigation item) {
            var nav = (DataModel.ISupportMetadataNavigation)item;
            var args = new MetadataNavigationCommandArgs(item, Model.AssemblyLoader, this);
            if(nav != null) {
                args.SetTargetAssembly(nav.TargetAssembly);
            }
            return args;
        }
    }
}
