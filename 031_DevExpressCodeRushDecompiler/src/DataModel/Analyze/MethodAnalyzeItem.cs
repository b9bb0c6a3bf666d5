/*
 * Builds the analysis node for a method and decides which category children it gets. Under the
 * owning assembly's scope, the collector yields them in a fixed order. A base-method node comes
 * first when ValidForBaseMethod allows it, then a usages node in every case. Implemented-by and
 * overridden-by nodes follow when their checks against the declaring type pass. The name, icon and
 * navigation path come from the method definition read through Owner.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class MethodAnalyzeItem : AnalyzedItemBase, ISupportMetadataNavigation {
        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
            IAssemblyItem scope,
            IMetadataTreeListRow currentItem,
            IAssemblyItem assemblyItem) {
            // Other scopes yield nothing; a child such as OverriddenByAnalyzeItem runs its own
            // analysis for each scope when it is expanded.
            if(scope != assemblyItem)
                yield break;
            var item = (MethodAnalyzeItem)currentItem;
            var md = item.Definition;
            // The declaring type is looked up once here because both the implemented-by and the
            // overridden-by checks need it.
            var parent = assemblyItem.Reader.GetTypeDefinition(md.GetDeclaringType());

            var provider = item.Provider;
            if(assemblyItem.ValidForBaseMethod(md))
                yield return new BaseMethodAnalyzeItem(assemblyItem, md, provider);
            yield return new MethodUsagesItem(assemblyItem, md, provider);
            if(assemblyItem.ValidForImplementedBy(md, parent))
                yield return new ImplementedByAnalyzeItem(assemblyItem, md, provider);
            if(assemblyItem.ValidForOverriddenBy(md, parent))
                yield return new OverriddenByAnalyzeItem(assemblyItem, md, provider);
        }
        public MethodAnalyzeItem(IAssemblyItem item, MethodDefinition definition, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Definition = definition;
        }
        public MethodDefinition Definition { get; private set; }
        protected override string GetName() {
            return Owner.Reader.GetString(Definition.Name);
        }
        protected override string GetDisplayName() {
            return Definition.GetDisplayName(Owner);
        }
        public override IconKind IconKind {
            get {
                return Definition.GetIconKind();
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
