/*
 * Analysis row that groups extension methods for one type. For each scoped assembly,
 * GetExtensionMethodsDictionary is asked for methods that apply to the type. Each dictionary entry
 * becomes a detail row that expands through AnalyzeExt.MethodsCollector.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class ExtensionMethodsItem : AnalyzedItemBase
	{
		private const string NAME = "Extension methods ...";
		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			var item = (ExtensionMethodsItem)currentItem;
			// Unlike the dll import row, there is no owner check, so each scoped assembly
			// contributes its own set of detail rows.
			var dds = assemblyItem.GetExtensionMethodsDictionary(scope.Enumerate(), item.Definition);
			foreach (var result in dds)
				yield return new DetailsAnalyzeItem(assemblyItem, result.Key, result.Value, AnalyzeExt.MethodsCollector, IconKind.BrokenStaticMethod, item.Provider);
		}

		public ExtensionMethodsItem(IAssemblyItem item, TypeDefinition definition, IMetadataScopeProvider provider)
			: base(item, ChildrenCollector, provider)
		{
			Definition = definition;
		}
		public TypeDefinition Definition { get; private set; }

		protected override string GetName()
		{
			return NAME;
		}
		public override IconKind IconKind { get { return IconKind.Method; } }
	}
}
