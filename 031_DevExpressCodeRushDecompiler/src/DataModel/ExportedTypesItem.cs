using System.Collections.Generic;

using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.Common;
using DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList;
using DevExpress.CodeRush.Metadata;

namespace DevExpress.CodeRush.Decompiler.DataModel {
    public class ExportedTypesItem : ItemWithChildrenBase {
        public static readonly string NAME = "Exported Types";

        public ExportedTypesItem(IAssemblyItem assemblyItem) : base(assemblyItem, ChildrenCollector) { }

        public override IconKind IconKind { get { return IconKind.CollectionSort; } }
        public override string Name { get { return NAME; } }

        /// <summary>
        /// Sorts children by display name. SortedList.Add throws on a duplicate name, so two
        /// exported types that display the same will fail.
        /// </summary>
        private static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem) {
            SortedList<string, IMetadataTreeListRow> result = new SortedList<string, IMetadataTreeListRow>();
            foreach(var exportedType in ((AssemblyItem)assemblyItem).EnumerateExportedTypes()) {
                result.Add(exportedType.DisplayName, exportedType);
            }
            return result.Values;
        }

        /// <summary>
        /// Always reports children so the node can expand without enumerating first.
        /// </summary>
        public override bool HasChildren => true;
    }
}
