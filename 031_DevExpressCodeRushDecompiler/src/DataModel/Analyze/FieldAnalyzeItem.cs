/*
 * Builds the analysis node for a field and its category children. Under the owning assembly's
 * scope, the collector yields a FieldModifiedItem, which constants skip, and then a FieldReadItem.
 * Every other scope gets no children. The name, display name, icon and navigation path are all
 * read from the field definition through Owner.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class FieldAnalyzeItem : AnalyzedItemBase, ISupportMetadataNavigation {
        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
            IAssemblyItem scope,
            IMetadataTreeListRow currentItem,
            IAssemblyItem assemblyItem) {
            // Any scope other than the owning assembly yields nothing, so the category children
            // appear once and are not repeated for each scope.
            if(scope != assemblyItem)
                yield break;
            var item = (FieldAnalyzeItem)currentItem;
            if(!item.IsConstant)
                yield return new FieldModifiedItem(assemblyItem, item.Definition, item.Provider);
            yield return new FieldReadItem(assemblyItem, item.Definition, item.Provider);
        }
        public FieldAnalyzeItem(IAssemblyItem item, FieldDefinition definition, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Definition = definition;
        }
        public FieldDefinition Definition { get; private set; }
        protected override string GetName() {
            return Owner.Reader.GetString(Definition.Name);
        }
        protected override string GetDisplayName() {
            return Definition.GetDisplayName(Owner);
        }
        public override IconKind IconKind {
            get {
                return Definition.GetIconKind(Owner);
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
        public bool IsConstant {
            get {
                // A field counts as constant when metadata stores a default value for it, as for
                // const int X = 5. It also counts when it carries DecimalConstantAttribute, which
                // marks a const decimal that has no metadata default value. A constant gets no
                // Modified child, and this value is re-read from metadata on each call.
                return !Definition.GetDefaultValue().IsNil || Owner.HasAttribute(Definition, "System.Runtime.CompilerServices.DecimalConstantAttribute");
            }
        }
    }
}
