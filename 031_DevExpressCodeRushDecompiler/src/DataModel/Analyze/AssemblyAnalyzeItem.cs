/*
 * Represents an assembly as a row in the analysis tree. The row shows the assembly's name, display
 * name and icon, and its navigation path points to the assembly itself. The single child it can
 * have is a DllImportsItem, which is produced only when the tree is expanded within that same
 * assembly.
 */
namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    #region Using Directives
    using System.Collections.Generic;
    using System.Reflection.Metadata;

    using DevExpress.CodeAnalysis;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.CodeRush.Wpf.TreeView.Navigation;
    #endregion

    public class AssemblyAnalyzeItem : AnalyzedItemBase, ISupportMetadataNavigation {
        /// <summary>
        /// The interface operands compare by reference, so the DllImportsItem child appears only
        /// when the expansion scope is this very assembly; in any other scope the row has no
        /// children.
        /// </summary>
        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem) {
            if(scope != assemblyItem)
                yield break;
            var item = (IAnalyzeItem)currentItem;
            yield return new DllImportsItem(assemblyItem, item.Provider);
        }
        public AssemblyAnalyzeItem(IAssemblyItem item, IMetadataScopeProvider provider)
            : base(item, ChildrenCollector, provider) {
        }
        protected override string GetName() {
            return Owner.Name;
        }
        protected override string GetDisplayName() {
            return Owner.DisplayName;
        }
        public override IconKind IconKind {
            get { return IconKind.AssemblyOpen; }
        }
        #region ISupportMetadataNavigation implementation
        public IAssemblyItem TargetAssembly {
            get { return Owner; }
        }
        /// <summary>
        /// The builder argument is not used; the path is built from the target assembly alone, with
        /// null as the second argument.
        /// </summary>
        public string NavigationPath(INavigationPathBuilder builder) {
            return DataModel.NavigationPathBuilder.NavPath(TargetAssembly, null);
        }
        #endregion
    }
}
