/*
 * A fixed "Exported Types" folder row under an assembly. The base class receives ChildrenCollector
 * at construction and calls it to produce the rows beneath. Those rows are the assembly's exported
 * types, ordered by display name. HasChildren is always true, so the node can show as expandable
 * before its children are gathered.
 */
using System.Collections.Generic;
using System.Linq;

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
        /// Sorts children by display name. Exported types that display the same are all kept,
        /// in enumeration order.
        /// </summary>
        private static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem) {
            List<KeyValuePair<string, IMetadataTreeListRow>> result = new List<KeyValuePair<string, IMetadataTreeListRow>>();
            // The cast requires the owning item to be an AssemblyItem; any other IAssemblyItem
            // implementation throws InvalidCastException here.
            foreach(var exportedType in ((AssemblyItem)assemblyItem).EnumerateExportedTypes()) {
                result.Add(new KeyValuePair<string, IMetadataTreeListRow>(exportedType.DisplayName, exportedType));
            }
            // Comparer<string>.Default compares using the current culture, so the order can differ
            // between cultures. ToList builds the sorted list once instead of returning a deferred
            // query.
            return result.OrderBy(pair => pair.Key, Comparer<string>.Default).Select(pair => pair.Value).ToList();
        }

        public override bool HasChildren => true;
    }
}
