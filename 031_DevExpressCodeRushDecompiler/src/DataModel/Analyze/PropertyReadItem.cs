/*
 * Represents the "Read ..." node under a property, the counterpart of PropertyModifiedItem.
 * Expanding it for a scope runs a PropertyReadAnalyzer over that scope's assemblies with the
 * property definition. Each result that AnalyzeExt.TryConvertToMethodItem accepts becomes a child
 * method row, and the rest are skipped.
 */
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class PropertyReadItem : AnalyzedItemBase {
        private const string NAME = "Read ...";

        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
         IAssemblyItem scope,
         IMetadataTreeListRow currentItem,
         IAssemblyItem assemblyItem) {
            // The cast requires currentItem to be a PropertyReadItem; this private collector is
            // only handed to the base by this class's constructor.
            var item = (PropertyReadItem)currentItem;
            PropertyDefinition md = item.Definition;
            // Enumeration is deferred, so the analyzer is created and run only when the children
            // are enumerated.
            var analyzer = new PropertyReadAnalyzer(scope.Enumerate(), md, assemblyItem);
            foreach (var v in analyzer.Analyze()) {
                IMetadataTreeListRow newItem;
                if (AnalyzeExt.TryConvertToMethodItem(item, v, out newItem))
                    yield return newItem;
            }
        }

        public PropertyReadItem(IAssemblyItem item, PropertyDefinition definition, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Definition = definition;
        }
        public PropertyDefinition Definition { get; private set; }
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
