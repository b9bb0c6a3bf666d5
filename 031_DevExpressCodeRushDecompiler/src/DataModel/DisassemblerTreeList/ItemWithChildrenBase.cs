using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Metadata;

namespace DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList {
	/// <summary>A row of the assembly tree that has child rows: the tree asks it for them as it expands it.</summary>
	public interface IHasChildRows {
		bool HasChildren { get; }
		IEnumerable<IMetadataTreeListRow> Children { get; }
	}

	/// <summary>
	/// A row whose children its collector gives (called with the row and its assembly), collected once, when first
	/// asked for.
	/// </summary>
	public abstract class ItemWithChildrenBase : ItemBase, IHasChildRows {
		readonly ChildrenCollectorDelegate collector;
		List<IMetadataTreeListRow> children;

		protected ItemWithChildrenBase(IAssemblyItem owner, ChildrenCollectorDelegate collector) {
			Owner = owner;
			this.collector = collector;
		}
		public IEnumerable<IMetadataTreeListRow> Children => children ?? (children = collector(this, Owner).ToList());
		public virtual bool HasChildren => Children.Any();
	}
}
