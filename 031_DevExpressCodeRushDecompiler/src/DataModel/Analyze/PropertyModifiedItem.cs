/*
 * Represents the "Modified ..." node under a property. For each scope it is expanded with, the
 * collector runs a PropertyModifiedAnalyzer over that scope's assemblies and the property
 * definition. It converts each result to a method row through AnalyzeExt.TryConvertToMethodItem
 * and drops results that do not convert.
 */
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class PropertyModifiedItem : AnalyzedItemBase {
        private const string NAME = "Modified ...";

        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
         IAssemblyItem scope,
         IMetadataTreeListRow currentItem,
         IAssemblyItem assemblyItem) {
            var item = (PropertyModifiedItem)currentItem;
            PropertyDefinition md = item.Definition;
            // The scope is not compared with assemblyItem here, so every scope adds its own
            // results.
            var analyzer = new PropertyModifiedAnalyzer(scope.Enumerate(), md, assemblyItem);
            foreach (var v in analyzer.Analyze()) {
                IMetadataTreeListRow newItem;
                // Only method rows are produced; a result that cannot become a method item yields
                // nothing rather than an error.
                if (AnalyzeExt.TryConvertToMethodItem(item, v, out newItem))
                    yield return newItem;
            }
        }

        public PropertyModifiedItem(IAssemblyItem item, PropertyDefinition definition, IMetadataScopeProvider provider)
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
