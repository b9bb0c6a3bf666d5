/*
 * Builds the analysis node for a type defined in the owning assembly. Under that assembly's scope,
 * the collector yields base-types and derived-types nodes when their checks allow. Unless the
 * provider's options ask for base and derived types only, it also yields usages, instantiation and
 * extension-method nodes. Other scopes yield nothing, and the icon is computed once and kept in
 * iconKind.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class TypeAnalyzeItem : AnalyzedItemBase, ISupportMetadataNavigation {
        /// <summary>
        /// Null until IconKind is first read; it holds the computed icon after that.
        /// </summary>
        private IconKind? iconKind;
        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
            IAssemblyItem scope,
            IMetadataTreeListRow currentItem,
            IAssemblyItem assemblyItem) {
            if(scope != assemblyItem)
                yield break;
            var item = (TypeAnalyzeItem)currentItem;
            if(assemblyItem.ValidForBaseType(item.Definition))
                yield return new BaseTypesAnalyzeItem(assemblyItem, item.Definition, item.Provider);
            if(assemblyItem.ValidForDerivedType(item.Definition))
                yield return new DerivedTypesAnalyzeItem(assemblyItem, item.Definition, item.Provider);
            // With BaseAndDerivedTypesOnly set, the iterator stops here, so a type that fails both
            // checks ends up with no children.
            if(item.Provider.Options.BaseAndDerivedTypesOnly)
                yield break;
            yield return new TypeUsagesItem(assemblyItem, item.Definition, item.Provider);
            yield return new InstantiatedItem(assemblyItem, item.Definition, item.Provider);
            yield return new ExtensionMethodsItem(assemblyItem, item.Definition, item.Provider);
        }
        public TypeAnalyzeItem(IAssemblyItem item, TypeDefinition definition, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Definition = definition;
        }
        public TypeDefinition Definition { get; private set; }
        protected override string GetName() {
            return Definition.GetDisplayName(Owner);
        }
        public override IconKind IconKind {
            get {
                // The first read computes the icon from Owner and stores it, and later reads
                // return the stored value; default(IconKind) is returned only if the stored value
                // is null.
                return iconKind ?? (iconKind = Definition.GetIconKind(Owner)) ?? default(IconKind);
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
