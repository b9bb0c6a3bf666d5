/*
 * Builds the analysis node for a property. Under the owning assembly's scope, its collector yields
 * two children, a PropertyModifiedItem and then a PropertyReadItem, both sharing the property
 * definition and provider. Any other scope yields none. Display text, icon and navigation path are
 * derived from the definition, with the icon read through Owner's metadata reader.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class PropertyAnalyzeItem : AnalyzedItemBase, ISupportMetadataNavigation {
        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
            IAssemblyItem scope,
            IMetadataTreeListRow currentItem,
            IAssemblyItem assemblyItem) {
            // Unlike fields, properties get no constant check, so the Modified child is present
            // whenever the owning scope is expanded.
            if(scope != assemblyItem)
                yield break;
            var item = (PropertyAnalyzeItem)currentItem;
            yield return new PropertyModifiedItem(assemblyItem, item.Definition, item.Provider);
            yield return new PropertyReadItem(assemblyItem, item.Definition, item.Provider);
        }
        /// <summary>
        /// Definition is set once here and has a private setter, so the node describes a single
        /// property for its whole lifetime.
        /// </summary>
        public PropertyAnalyzeItem(IAssemblyItem item, PropertyDefinition definition, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Definition = definition;
        }
        public PropertyDefinition Definition { get; private set; }
        protected override string GetName() {
            return Owner.Reader.GetString(Definition.Name);
        }
        protected override string GetDisplayName() {
            return Definition.GetDisplayName(Owner);
        }
        public override IconKind IconKind {
            get {
                return Definition.GetIconKind(Owner.Reader);
            }
        }
        public IAssemblyItem TargetAssembly {
            get {
                return Owner;
            }
        }
        public string NavigationPath(INavigationPathBuilder builder) {
            return NavigationPathBuilder.NavPath(TargetAssembly, Definition.NavName(TargetAssembly));
        }
    }
}
