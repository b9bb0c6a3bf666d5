/*
 * Represents the "Instantiated in ..." node for a type. For each scope, the collector asks the
 * item's assembly for a dictionary built from that scope's assemblies and the type definition. It
 * yields one DetailsAnalyzeItem per entry, built from the entry's key and value, shown with the
 * class icon and expanded later through AnalyzeExt.MethodsCollector.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeAnalysis;

using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class InstantiatedItem : AnalyzedItemBase {
        private const string NAME = "Instantiated in ...";

        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
            IAssemblyItem scope,
            IMetadataTreeListRow currentItem,
            IAssemblyItem assemblyItem) {
            var item = (InstantiatedItem)currentItem;
            // There is no scope check here, unlike in TypeAnalyzeItem, so each scope adds its own
            // entries, and an empty dictionary yields no children.
            var dictionary = assemblyItem.GetInstantiatedDictionary(scope.Enumerate(), item.Definition);
            foreach (var pair in dictionary)
                yield return new DetailsAnalyzeItem(
                    assemblyItem,
                    pair.Key,
                    pair.Value,
                    new ChildrenCollectorDelegate(AnalyzeExt.MethodsCollector),
                    IconKind.Class,
                    item.Provider);
        }

        public InstantiatedItem(IAssemblyItem item, TypeDefinition definition, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Definition = definition;
        }
        public TypeDefinition Definition { get; private set; }
        protected override string GetName() {
            return NAME;
        }
        public override IconKind IconKind {
            get {
                return IconKind.Event;
            }
        }
    }
}
