/*
 * Shows a "Derived Types ..." node for a type definition. AnalyzeExt.DerivedTypesCollector is
 * passed through with no scope filter, so the base class calls it for every assembly in scope.
 */
using System.Windows;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DataModel;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.DataModel
{
    public class DerivedTypeCollectorItem : TypeCollectorItemBase
    {
        public static readonly string NAME = "Derived Types ...";

        public DerivedTypeCollectorItem(IAssemblyItem item, TypeDefinition definition)
            : base(item, definition, AnalyzeExt.DerivedTypesCollector)
        {
            Name = NAME;
            IconKind = IconKind.DerivedType;
        }
    }
}
