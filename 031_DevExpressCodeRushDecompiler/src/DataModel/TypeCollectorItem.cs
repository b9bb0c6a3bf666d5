/*
 * Shows a type-collector node that records the node it sits under and supports metadata
 * navigation. Its navigation path combines the owning assembly with the navigation name of its
 * type definition.
 */
using System.Windows;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DataModel;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel
{
    public class TypeCollectorItem : TypeCollectorItemBase, ISupportMetadataNavigation
    {
        public TypeCollectorItem(IAssemblyItem item, TypeDefinition definition, TypeCollectorItemBase parent, ChildrenCollectorByScopeDelegate childrenCollector)
            : base(item, definition, childrenCollector)
        {
            Parent = parent;
        }

        public TypeCollectorItemBase Parent { get; private set; }
        /// <summary>
        /// Navigation always targets the assembly that owns the definition.
        /// </summary>
        public IAssemblyItem TargetAssembly => Owner;

        /// <summary>
        /// The path is built from the owning assembly and the definition's navigation name.
        /// </summary>
        public string NavigationPath(INavigationPathBuilder builder)
            => NavigationPathBuilder.NavPath(TargetAssembly, MetadataPathBuilder.NavName(Definition, TargetAssembly));
    }
}
