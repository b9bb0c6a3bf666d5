/*
 * Analysis row that lists the usages of a method across every assembly in scope. It combines
 * direct usages from MethodUsagesAnalyzer with attribute applications that call the method as a
 * constructor, and turns each result into a method row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class MethodUsagesItem : AnalyzedItemBase
	{
		private const string NAME = "Usages ...";
		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			var item = (MethodUsagesItem)currentItem;
			// The result is held as a non-generic IEnumerable so that the attribute analyzer's
			// results can be appended to it with Union.
			IEnumerable usages = new MethodUsagesAnalyzer(scope.Enumerate(), item.Definition, assemblyItem).Analyze();
			// The attribute constructor analyzer is called through the AttributeTypeUsageAnalyzer
			// type. Its findings are merged with the plain method usages, so a constructor used
			// only in attributes still lists those places.
			usages = usages.Union(((AttributeTypeUsageAnalyzer)new AttributeCtorUsageAnalyzer(scope.Enumerate(), item.Definition, assemblyItem)).Analyze());
			foreach (var usage in usages)
				if (AnalyzeExt.TryConvertToMethodItem(item, usage, out var methodItem))
					yield return methodItem;
		}

		public MethodUsagesItem(IAssemblyItem item, MethodDefinition definition, IMetadataScopeProvider provider)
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
