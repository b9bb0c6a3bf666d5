/*
 * Shows a "Base Types ..." node under a type definition. Its children come from InternalCollector,
 * which the base class calls once for each assembly in scope.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DataModel;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.DataModel
{
    public class BaseTypeCollectorItem : TypeCollectorItemBase
    {
        public static readonly string NAME = "Base Types ...";

        public BaseTypeCollectorItem(IAssemblyItem item, TypeDefinition definition)
            : base(item, definition, InternalCollector)
        {
            Name = NAME;
            IconKind = IconKind.BaseType;
        }

        /// <summary>
        /// The collector returns the base types only when the scope assembly is the node's own
        /// Owner, and returns an empty sequence for every other assembly. This way the base types
        /// are listed once rather than once per scoped assembly.
        /// </summary>
        static IEnumerable<IMetadataTreeListRow> InternalCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
        {
            if (scope != assemblyItem)
                return Enumerable.Empty<IMetadataTreeListRow>();

            return currentItem.BaseTypesCollector(assemblyItem);
        }
    }
}
