/*
 * Represents the "Subscribed ..." node under an event in the analysis tree. When the node is
 * expanded for a scope, its collector runs an EventSubscribedAnalyzer over that scope's assemblies
 * for the event definition. Each result that AnalyzeExt.TryConvertToMethodItem accepts becomes a
 * child method row, and results that do not convert are dropped.
 */
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class EventSubscribedItem : AnalyzedItemBase {
        private const string NAME = "Subscribed ...";

        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
         IAssemblyItem scope,
         IMetadataTreeListRow currentItem,
         IAssemblyItem assemblyItem) {
            // The row handed in must be an EventSubscribedItem, since this private collector is
            // only given to the base by this class's constructor; any other row type would throw
            // InvalidCastException.
            var item = (EventSubscribedItem)currentItem;
            EventDefinition md = item.Definition;
            var analyzer = new EventSubscribedAnalyzer(scope.Enumerate(), md, assemblyItem);
            // The iterator is lazy, so the analyzer runs only when the children are enumerated,
            // and once for each scope passed in.
            foreach (var v in analyzer.Analyze()) {
                IMetadataTreeListRow newItem;
                if (AnalyzeExt.TryConvertToMethodItem(item, v, out newItem))
                    yield return newItem;
            }
        }

        public EventSubscribedItem(IAssemblyItem item, EventDefinition definition, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Definition = definition;
        }
        public EventDefinition Definition { get; private set; }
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
