/*
 * Analysis row that lists the methods ImplementedByAnalyzer reports for one method definition,
 * searching every assembly in scope. The results are converted into method rows.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class ImplementedByAnalyzeItem : AnalyzedItemBase
	{
		private const string NAME = "Implemented By ...";
		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// Implementations can sit in any assembly, so this collector has no owner check and
			// runs on each scoped assembly in turn.
			var item = (ImplementedByAnalyzeItem)currentItem;
			var def = item.Definition;
			var methodrefs = new ImplementedByAnalyzer(scope.Enumerate(), def, assemblyItem).Analyze();
			foreach (var methodRef in methodrefs)
				if (AnalyzeExt.TryConvertToMethodItem(item, methodRef, out var methodItem))
					yield return methodItem;
		}

		public ImplementedByAnalyzeItem(IAssemblyItem item, MethodDefinition definition, IMetadataScopeProvider provider)
			: base(item, ChildrenCollector, provider)
		{
			Definition = definition;
		}
		public MethodDefinition Definition { get; private set; }
		protected override string GetName()
		{
			return NAME;
		}

		public override IconKind IconKind { get { return IconKind.Method; } }
	}

}
