/*
 * Analysis row that lists the types deriving from one type definition. DerivedTypesAnalyzer
 * gathers them from every assembly in the provider's scope, and the results are converted into
 * type rows.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class DerivedTypesAnalyzeItem : AnalyzedItemBase
	{
		public const string NAME = "Derived Types ...";

		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// There is no owner check here: each scoped assembly is searched in turn, so derived
			// types declared outside the base type's assembly are found too.
			var item = (DerivedTypesAnalyzeItem)currentItem;
			var types = new DerivedTypesAnalyzer(scope.Enumerate(), item.Definition, assemblyItem, true).Analyze();
			foreach (var type in types)
				if (AnalyzeExt.TryConvertToTypeItem((IAnalyzeItem)item, type, out var typeItem))
					yield return typeItem;
		}

		public DerivedTypesAnalyzeItem(IAssemblyItem item, TypeDefinition definition, IMetadataScopeProvider provider)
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
