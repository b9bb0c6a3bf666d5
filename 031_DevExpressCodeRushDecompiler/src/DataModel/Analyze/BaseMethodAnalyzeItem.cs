/*
 * Analysis row that lists the methods BaseMethodAnalyzer reports for one method definition,
 * searched only within the assembly that owns that method. Each result is turned into a navigable
 * method row under this node.
 */
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using System.Reflection.Metadata;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class BaseMethodAnalyzeItem : AnalyzedItemBase
	{
		private const string NAME = "Base Method ...";
		private static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// Only the pass for the owning assembly does any work. A scope of several assemblies
			// therefore runs the analyzer once and does not repeat the same results for every
			// assembly.
			if (scope != assemblyItem)
				yield break;
			var item = (BaseMethodAnalyzeItem)currentItem;
			var methods = new BaseMethodAnalyzer(item.Definition, assemblyItem).Analyze();
			foreach (var method in methods)
				if (AnalyzeExt.TryConvertToMethodItem(item, method, out var methodItem))
					yield return methodItem;
		}

		public BaseMethodAnalyzeItem(IAssemblyItem item, MethodDefinition definition, IMetadataScopeProvider provider)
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
