/*
 * Analysis row that groups the owning assembly's dll imports. It yields one detail child per entry
 * in the assembly's dll import dictionary, and each child expands through
 * AnalyzeExt.MethodsCollector.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class DllImportsItem : AnalyzedItemBase
	{
		private const string NAME = "Dll imports ...";
		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// The dictionary belongs to the owning assembly alone, so the other passes over the
			// scope return nothing.
			if (scope != assemblyItem)
				yield break;
			// The row is cast to the interface only so that its provider can be handed to each
			// detail row.
			var item = (IAnalyzeItem)currentItem;
			var dds = assemblyItem.GetDllImportDictionary();
			foreach (var result in dds)
				yield return new DetailsAnalyzeItem(assemblyItem, result.Key, result.Value, AnalyzeExt.MethodsCollector, IconKind.BrokenStaticMethod, item.Provider);
		}

		public DllImportsItem(IAssemblyItem item, IMetadataScopeProvider provider)
			: base(item, ChildrenCollector, provider)
		{
		}
		protected override string GetName()
		{
			return NAME;
		}
		public override IconKind IconKind { get { return IconKind.Method; } }
	}
}
