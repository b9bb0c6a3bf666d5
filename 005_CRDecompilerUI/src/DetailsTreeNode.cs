namespace CR_DecompilerUI {

	using System.Collections.Generic;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.Decompiler;


	internal class DetailsTreeNode : TreeNode {
		string _Name;
		int _ImageIndex;
		List<TreeNode> _Children;
		bool _SortChildren;

		protected ChildCollector _Collector;

		/// <summary>
		/// Only this constructor turns sorting on; the collector constructor leaves it off unless
		/// SortChildren is set.
		/// </summary>
		public DetailsTreeNode(string name, int imageIndex) : this(name, imageIndex, null) {
			_SortChildren = true;
		}
		public DetailsTreeNode(string name, int imageIndex, ChildCollector collector) {
			_Name = name;
			_ImageIndex = imageIndex;
			_Children = new List<TreeNode>();
			_Collector = collector;
		}

		public void AddChild(TreeNode child) {
			if (child == null) {
				return;
			}
			child.SetParent(this);
			_Children.Add(child);
		}
		protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
			cache = new ElementsCache();
			ElementList elementList = new ElementList();
			ElementList list = elementList;
			DevExpress.CodeRush.StructuralParser.Comment comment = new DevExpress.CodeRush.StructuralParser.Comment();
			comment.Name = _Name;
			list.AddNode(comment);
			LoadChildren();
			foreach (TreeNode child in Children) {
				IDetailTreeNode detailChild = child as IDetailTreeNode;
				if (detailChild != null) {
					LanguageElement element = detailChild.GetDetailElement(languageID, processor, ref cache);
					if (detailChild != null) {
						SetAttributesParent(elementList, element as IHasAttributes);
						elementList.AddNode(element);
						cache.Add(element, child.Info);
					}
				}
			}
			return elementList;
		}

		public override string Name { get { return _Name; } }
		public override string FullName { get { return Name; } }

		/// <summary>
		/// The collector receives this node's parent, not the node itself; subclasses override this
		/// method to change that.
		/// </summary>
		protected virtual IEnumerable<TreeNode> CallCollector() {
			if (_Collector == null) {
				return null;
			}
			return _Collector(_Parent);
		}
		List<TreeNode> CollectChildren() {
			IEnumerable<TreeNode> treeNodes = CallCollector();
			if (treeNodes == null) {
				return new List<TreeNode>();
			}
			List<TreeNode> childList = new List<TreeNode>(treeNodes);
			foreach (TreeNode child in childList) {
				child.SetParent(this);
			}
			return childList;
		}
		/// <summary>
		/// Children are collected again on every call, which discards earlier children, including
		/// any added through AddChild; without a collector the list is left as it is.
		/// </summary>
		public void LoadChildren() {
			if (_Collector == null) {
				return;
			}
			_Children = CollectChildren();
		}
		public override TreeNode FindChildByName(string name) {
			LoadChildren();
			return base.FindChildByName(name);
		}
		/// <summary>
		/// Clears children recursively and drops the collector, so later loads keep the current
		/// list instead of collecting again.
		/// </summary>
		public override void Clear() {
			if (_Children != null) {
				foreach (TreeNode child in _Children) {
					if (child != null) {
						child.Clear();
					}
				}
			}
			if (_Collector != null) {
				_Collector = null;
			}
		}

		public override IEnumerable<TreeNode> Children {
			get {
				if (_Children == null) {
					yield break;
				}
				// The sort runs in place on each enumeration, so reading Children reorders the
				// stored list.
				if (_SortChildren) {
					_Children.Sort(new TreeNodeComparer());
				}
				foreach (TreeNode child in _Children) {
					yield return child;
				}
			}
		}

		public override int ImageIndex { get { return _ImageIndex; } }

		public ChildCollector Collector { set { _Collector = value; } }
		public bool SortChildren { set { _SortChildren = value; } }
	}
}
