/*
 * Represents the "Overridden By ..." node under a method. For each scope, the collector runs an
 * OverriddenByAnalyzer over that scope's assemblies for the method definition. It yields a method
 * row for each result that AnalyzeExt.TryConvertToMethodItem accepts, and rejected results are
 * skipped without error.
 */
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class OverriddenByAnalyzeItem : AnalyzedItemBase {
        private const string NAME = "Overridden By ...";

        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
         IAssemblyItem scope,
         IMetadataTreeListRow currentItem,
         IAssemblyItem assemblyItem) {
            // The cast expects currentItem to be an OverriddenByAnalyzeItem, because this private
            // collector is only passed to the base by this class's constructor.
            var item = (OverriddenByAnalyzeItem)currentItem;
            MethodDefinition md = item.Definition;
            var analyzer = new OverriddenByAnalyzer(scope.Enumerate(), md, assemblyItem);
            // Nothing is analyzed until the children are actually enumerated.
            foreach (var v in analyzer.Analyze()) {
                IMetadataTreeListRow newItem;
                if (AnalyzeExt.TryConvertToMethodItem(item, v, out newItem))
                    yield return newItem;
            }
        }

        public OverriddenByAnalyzeItem(IAssemblyItem item, MethodDefinition definition, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Definition = definition;
        }
        public MethodDefinition Definition { get; private set; }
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
