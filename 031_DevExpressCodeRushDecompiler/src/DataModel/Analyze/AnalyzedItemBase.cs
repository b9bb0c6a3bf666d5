/*
 * Base class for the analysis rows in the metadata tree whose children are filled in lazily. Each
 * subclass supplies a name, an icon and a static collector delegate, and this class runs that
 * delegate once for each assembly in the provider's scope. The asynchronous base class calls
 * CollectChildren with that scope. The rows it yields go into a sorted list, and progress advances
 * by one for each assembly scanned.
 */
using System.Collections.Generic;
using System.Windows.Media;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Platform.Collections;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
	public abstract class AnalyzedItemBase : AsyncChildrenCollectorBase<IAssemblyItem>, IMetadataTreeListRow, IAnalyzeItem {
		string name;
		string displayName;
		public abstract IconKind IconKind { get; }
		protected abstract string GetName();
		protected virtual string GetDisplayName() { return Name; }
		protected override IList<ITreeListRow> CreateInternalList() {
			// Children are kept ordered by DefaultTreeListRowComparer, not in the order the
			// analyzers produce them.
			return new SortedCollection<ITreeListRow>(new DefaultTreeListRowComparer());
		}
		protected override IEnumerable<ITreeListRow> CollectChildren(IEnumerable<IAssemblyItem> scope, AsyncChildrenCollectorBase<IAssemblyItem>.AsyncRowCollectorOperation operation) {
			foreach (var assemblyItem in scope) {
				// The arguments are the assembly being scanned, this row, and the assembly this
				// row belongs to. Collectors compare the first and last arguments when they want
				// to do their work only once, for the owning assembly.
				var childs = ChildrenCollectorDelegate(assemblyItem, this, Owner);
				foreach (var item in childs)
					yield return item;
				// Progress is bumped only after all of an assembly's children have been yielded,
				// so a scope of three assemblies ends at three. The lock serialises the
				// read-modify-write of ProgressInfo.
				lock (operation.SyncObj)
					operation.ProgressInfo = operation.ProgressInfo.Increment(1);
			}
		}
		public AnalyzedItemBase(IAssemblyItem assemblyItem, ChildrenCollectorByScopeDelegate childrenCollector, IMetadataScopeProvider provider)
			: base(false) {
			Owner = assemblyItem;
			Provider = provider;
			ChildrenCollectorDelegate = childrenCollector;
		}
		public ChildrenCollectorByScopeDelegate ChildrenCollectorDelegate { get; private set; }
		public IMetadataScopeProvider Provider { get; private set; }
		public override IEnumerable<IAssemblyItem> Scope { get { return Provider.Scope; } }
		public string Name {
			// The name is cached on first read. A null from GetName is not cached and is computed
			// again on the next read.
			get { return name ?? (name = GetName()); }
		}
		public override string DisplayName { get { return displayName ?? (displayName = GetDisplayName()); } }
		public IAssemblyItem Owner { get; private set; }
		public bool HasImageKind { get { return true; } }
		public string IconUri { get { return null; } }
		public ImageSource Icon {
			get {
				return DecompilerIconService.GetImage(IconKind);
			}
		}
	}
}
