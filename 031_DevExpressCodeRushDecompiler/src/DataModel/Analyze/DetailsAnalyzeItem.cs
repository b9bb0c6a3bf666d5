/*
 * Detail row that carries the metadata scope provider next to the ordinary detail data, so that
 * analysis collectors run beneath it can still reach the current scope.
 */
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class DetailsAnalyzeItem : DetailsItem, IAnalyzeItem
	{
		public DetailsAnalyzeItem(IAssemblyItem item, string name, IEnumerable childData, ChildrenCollectorDelegate collector, IconKind iconKind, IMetadataScopeProvider provider)
			: base(item, name, childData, collector, iconKind)
		{
			Provider = provider;
		}

		public IMetadataScopeProvider Provider { get; private set; }
		/// <summary>
		/// The scope is read through the provider on each access, so it reflects whatever the
		/// provider returns at that moment.
		/// </summary>
		public IEnumerable<IAssemblyItem> Scope { get { return Provider.Scope; } }
	}
}
