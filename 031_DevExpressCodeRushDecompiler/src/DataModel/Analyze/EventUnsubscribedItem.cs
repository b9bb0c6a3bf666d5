/*
 * Analysis row that lists the methods EventUnsubscribedAnalyzer reports as detaching handlers from
 * the event, checking every assembly in the provider's scope. Each result is converted into a
 * method row.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class EventUnsubscribedItem : AnalyzedItemBase
	{
		private const string NAME = "Unsubscribed ...";
		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// Every assembly in scope is examined, not only the event's own assembly, because
			// handlers can be removed from code in any assembly that references the event.
			var item = (EventUnsubscribedItem)currentItem;
			var def = item.Definition;
			var subscribers = new EventUnsubscribedAnalyzer(scope.Enumerate(), def, assemblyItem).Analyze();
			foreach (var sub in subscribers)
				if (AnalyzeExt.TryConvertToMethodItem(item, sub, out var methodItem))
					yield return methodItem;
		}

		public EventUnsubscribedItem(IAssemblyItem item, EventDefinition definition, IMetadataScopeProvider provider)
			: base(item, ChildrenCollector, provider)
		{
			Definition = definition;
		}
		public EventDefinition Definition { get; private set; }

		protected override string GetName()
		{
			return NAME;
		}
		public override IconKind IconKind { get { return IconKind.Method; } }
	}
}
