using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Threading;

namespace CR_DecompilerUI {
	/// <summary>
	/// The decompiler window's content: the tree of the loaded assemblies (their namespaces,
	/// types and members, filled as nodes expand) beside the code browser, which shows the focused
	/// node decompiled in the chosen language. Assemblies are loaded by the background loader.
	/// </summary>
	public class DecompilerUIControl : UserControl {
		TreeList _TreeList;
		CodeBrowser _CodeBrowser;
		ParserLanguageID _LanguageID;
		DecompilerOptions _Options;
		readonly List<string> _LoadedAssemblies = new List<string>();
		readonly List<AssemblyItem> _Items = new List<AssemblyItem>();
		LanguageElement _ActiveElement;

		public DecompilerUIControl() {
			_TreeList = new TreeList();
			_TreeList.Columns.Add().Visible = true;
			_TreeList.Dock = DockStyle.Left;
			_TreeList.Width = 250;
			_TreeList.BeforeExpand += ehBeforeExpand;
			_TreeList.FocusedNodeChanged += ehFocusedNodeChanged;
			_CodeBrowser = new CodeBrowser();
			_CodeBrowser.Dock = DockStyle.Fill;
			Controls.Add(_CodeBrowser);
			Controls.Add(_TreeList);
		}

		void ehItemProcessed(object sender, ItemProcessedEventArgs<AssemblyItem> e) {
			if (IsHandleCreated && InvokeRequired)
				BeginInvoke(new Action<AssemblyItem>(AddAssemblyTree), e.Item);
			else
				AddAssemblyTree(e.Item);
		}
		void AddAssemblyTree(AssemblyItem item) {
			if (item == null || item.Tree == null || !_Items.Contains(item))
				return;
			TreeListNode node = AppendNode(item.Tree, null);
			if (item.PostLoadAction != null)
				item.PostLoadAction(item.Tree);
			if (_TreeList.FocusedNode == null)
				_TreeList.FocusedNode = node;
		}
		TreeListNode AppendNode(TreeNode treeNode, TreeListNode parent) {
			TreeListNode node = _TreeList.AppendNode(new object[] { treeNode.Name }, parent, treeNode);
			node.ImageIndex = treeNode.ImageIndex;
			node.SelectImageIndex = treeNode.ImageIndex;
			// Children are made when the node expands; until then it only shows that it has some.
			node.HasChildren = !(treeNode is MemberTreeNode) || treeNode.Children.GetEnumerator().MoveNext();
			return node;
		}
		void FillChildren(TreeListNode node) {
			TreeNode treeNode = node.Tag as TreeNode;
			if (treeNode == null || node.Nodes.Count > 0)
				return;
			foreach (TreeNode child in treeNode.Children)
				if (child != null)
					AppendNode(child, node);
			node.HasChildren = node.Nodes.Count > 0;
		}
		void ehBeforeExpand(object sender, BeforeExpandEventArgs e) {
			FillChildren(e.Node);
		}
		void ehFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
			ShowNode(e.Node == null ? null : e.Node.Tag as TreeNode);
		}
		/// <summary>Decompiles the node and shows its code; a node that fails shows its error as a comment.</summary>
		void ShowNode(TreeNode treeNode) {
			LanguageElement element = null;
			if (treeNode != null) {
				try {
					ElementsCache cache;
					InstructionProcessor processor = new InstructionProcessor();
					element = treeNode.GetLanguageElement(_LanguageID, processor, out cache);
				}
				catch (Exception ex) {
					Comment comment = new Comment();
					comment.Name = ex.Message;
					element = comment;
				}
			}
			_ActiveElement = element;
			_CodeBrowser.ShowCode(element, null);
		}
		TreeListNode FindNode(TreeListNodes nodes, TreeNode treeNode) {
			foreach (TreeListNode node in nodes)
				if (node.Tag == treeNode)
					return node;
			return null;
		}

		public void StartLoader() {
			AssemblyLoader.Instance.ItemProcessed -= ehItemProcessed;
			AssemblyLoader.Instance.ItemProcessed += ehItemProcessed;
			AssemblyLoader.Start();
		}
		public void StopLoader() {
			AssemblyLoader.Instance.ItemProcessed -= ehItemProcessed;
			AssemblyLoader.Stop();
		}
		/// <summary>Queues each assembly not loaded yet; each one joins the tree when it is loaded.</summary>
		public void LoadAssemblies(IEnumerable<string> paths) {
			foreach (string path in paths) {
				if (string.IsNullOrEmpty(path) || _LoadedAssemblies.Contains(path))
					continue;
				AssemblyItem item = AssemblyLoader.Instance.AddAssembly(path);
				if (item == null)
					continue;
				_LoadedAssemblies.Add(path);
				_Items.Add(item);
			}
		}
		public void Clear() {
			foreach (AssemblyItem item in _Items)
				if (item.Tree != null)
					item.Tree.Clear();
			_Items.Clear();
			_LoadedAssemblies.Clear();
			_TreeList.Nodes.Clear();
			ShowNode(null);
		}
		public void UpdateOptions(DecompilerOptions options) {
			_Options = options;
		}
		/// <summary>Selects the node of the element's declaration in the loaded assembly that holds it, opening the nodes on its way.</summary>
		public void NaviagateToElement(IElement element) {
			if (element == null)
				return;
			foreach (TreeListNode assemblyNode in _TreeList.Nodes) {
				AssemblyTreeNode assembly = assemblyNode.Tag as AssemblyTreeNode;
				if (assembly == null)
					continue;
				IMetaDataInfo info = assembly.FindAppropriateInfo(element);
				TreeNode target = info == null ? null : assembly.FindTreeNode(info);
				if (target == null)
					continue;
				List<TreeNode> path = new List<TreeNode>();
				for (TreeNode current = target; current != null && current != assembly; current = current.Parent)
					path.Insert(0, current);
				TreeListNode node = assemblyNode;
				foreach (TreeNode step in path) {
					FillChildren(node);
					node.Expanded = true;
					TreeListNode next = FindNode(node.Nodes, step);
					if (next == null)
						break;
					node = next;
				}
				_TreeList.FocusedNode = node;
				return;
			}
		}

		public TreeList TreeList { get { return _TreeList; } }
		/// <summary>The element the code browser shows: the focused node decompiled.</summary>
		public LanguageElement ActiveElement { get { return _ActiveElement; } }
		public IEnumerable<string> LoadedAssemblies { get { return _LoadedAssemblies; } }
		public ParserLanguageID LanguageID {
			get { return _LanguageID; }
			set {
				_LanguageID = value;
				_CodeBrowser.LanguageID = value;
				if (_TreeList.FocusedNode != null)
					ShowNode(_TreeList.FocusedNode.Tag as TreeNode);
			}
		}
	}
}
