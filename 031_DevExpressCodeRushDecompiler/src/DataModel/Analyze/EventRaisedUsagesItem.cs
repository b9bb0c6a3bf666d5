/*
 * Analysis row that lists the methods in which EventRaiseUsageAnalyzer finds the event raised or
 * used, searching each assembly in scope. Every finding is shown as a method row.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class EventRaisedUsagesItem : AnalyzedItemBase
	{
		private const string NAME = "Raised/Usages ...";
		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// There is no owner check: each scoped assembly, passed in through Enumerate, is
			// analyzed on its own pass, so usages in other assemblies are collected too.
			var item = (EventRaisedUsagesItem)currentItem;
			var def = item.Definition;
			var raises = new EventRaiseUsageAnalyzer(scope.Enumerate(), def, assemblyItem).Analyze();
			foreach (var raise in raises)
				if (AnalyzeExt.TryConvertToMethodItem(item, raise, out var methodItem))
					yield return methodItem;
		}

		public EventRaisedUsagesItem(IAssemblyItem item, EventDefinition definition, IMetadataScopeProvider provider)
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
