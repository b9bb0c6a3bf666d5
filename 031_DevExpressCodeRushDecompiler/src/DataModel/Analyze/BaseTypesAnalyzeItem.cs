/*
 * Analysis row that lists the base types BaseTypesAnalyzer finds for one type definition, searched
 * only in the owning assembly. It also decides cheaply, from metadata alone, whether there is
 * anything to expand.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class BaseTypesAnalyzeItem : AnalyzedItemBase
	{
		public const string NAME = "Base Types ...";

		private static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// The skip keeps the analysis to a single run, however many assemblies the scope
			// holds.
			if (scope != assemblyItem)
				yield break;
			var item = (BaseTypesAnalyzeItem)currentItem;
			var types = new BaseTypesAnalyzer(item.Definition, assemblyItem).Analyze();
			foreach (var type in types)
				if (AnalyzeExt.TryConvertToTypeItem((IAnalyzeItem)item, type, out var typeItem))
					yield return typeItem;
		}

		public BaseTypesAnalyzeItem(IAssemblyItem item, TypeDefinition definition, IMetadataScopeProvider provider)
			: base(item, ChildrenCollector, provider)
		{
			Definition = definition;
		}
		public TypeDefinition Definition { get; private set; }
		protected override string GetName()
		{
			return NAME;
		}
		public override IconKind IconKind { get { return IconKind.Base; } }

		public override bool HasChildren
		{
			get
			{
				// A nil base type, as on interfaces and on System.Object, leaves only the
				// implemented interfaces to show. An interface with no base interfaces therefore
				// reports false and gets no expander. Any type that has a base type reports true
				// without running the analyzer.
				if (Definition.BaseType.IsNil)
					return Definition.GetInterfaceImplementations().Count > 0;
				return true;
			}
		}
	}
}
