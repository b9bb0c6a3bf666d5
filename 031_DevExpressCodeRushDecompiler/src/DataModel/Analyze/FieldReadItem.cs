/*
 * Analysis row that lists the methods where FieldReadAnalyzer finds the field being read,
 * searching every assembly in the provider's scope. Each result becomes a method row.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class FieldReadItem : AnalyzedItemBase
	{
		private const string NAME = "Read ...";
		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// No owner check is made, so reads from other assemblies appear as well. One analyzer
			// runs for each scoped assembly.
			var item = (FieldReadItem)currentItem;
			var def = item.Definition;
			var uses = new FieldReadAnalyzer(scope.Enumerate(), def, assemblyItem).Analyze();
			foreach (var use in uses)
				if (AnalyzeExt.TryConvertToMethodItem(item, use, out var methodItem))
					yield return methodItem;
		}

		public FieldReadItem(IAssemblyItem item, FieldDefinition definition, IMetadataScopeProvider provider)
			: base(item, ChildrenCollector, provider)
		{
			Definition = definition;
		}
		public FieldDefinition Definition { get; private set; }
		protected override string GetName()
		{
			return NAME;
		}

		public override IconKind IconKind { get { return IconKind.Method; } }
	}
}
