/*
 * Analysis row that lists the methods where FieldModifiedAnalyzer finds the field being written,
 * scanning every assembly in scope. Each method found is shown as a method row.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class FieldModifiedItem : AnalyzedItemBase
	{
		private const string NAME = "Modified ...";
		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// The assembly currently being scanned is passed through Enumerate and analyzed
			// against the owning assembly's field definition. Each scoped assembly gets its own
			// pass.
			var item = (FieldModifiedItem)currentItem;
			var def = item.Definition;
			var uses = new FieldModifiedAnalyzer(scope.Enumerate(), def, assemblyItem).Analyze();
			foreach (var use in uses)
				if(AnalyzeExt.TryConvertToMethodItem(item, use, out var methodItem))
					yield return methodItem;
		}

		public FieldModifiedItem(IAssemblyItem item, FieldDefinition definition, IMetadataScopeProvider provider)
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
