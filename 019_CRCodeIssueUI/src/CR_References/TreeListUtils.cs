using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_References
{
	/// <summary>
	/// Builds the References window's tree (with NodeInfo/NodeCache): each
	/// reference is a row under the nodes that locate it. Grouped by location, these are its project, file, namespace,
	/// type and member, each as the window's Show buttons choose; grouped by usage, only the member that uses it.
	/// A grouping node is made once per parent (NodeCache) and carries a NodeInfo of its element.
	/// </summary>
	internal static class TreeListUtils
	{
		public static TreeListNode AddReferenceToList(TreeList treeList, LineReaderBase lineReader, IElement reference, SourceFile file,
			bool showProjects, bool showNamespaces, bool showFiles, bool showClasses, bool showMembers, GroupingOption grouping, int fileIndex)
		{
			if (treeList == null || reference == null)
				return null;
			TreeListNode parent = null;
			IMemberElement member = GetMember(reference);
			if (grouping == GroupingOption.ByLocation)
			{
				if (showProjects)
					parent = GetGroupNode(treeList, parent, file != null ? (IElement)file.Project : null, fileIndex);
				if (showFiles)
					parent = GetGroupNode(treeList, parent, file, fileIndex);
				if (showNamespaces)
					parent = GetGroupNode(treeList, parent, GetAncestor<INamespaceElement>(reference), fileIndex);
				if (showClasses)
					parent = GetGroupNode(treeList, parent, GetAncestor<ITypeElement>(reference), fileIndex);
				if (showMembers)
					parent = GetGroupNode(treeList, parent, member, fileIndex);
			}
			else
				parent = GetGroupNode(treeList, parent, member, fileIndex);
			NodeInfo nodeInfo = NodeInfo.Create(lineReader, reference, fileIndex);
			TreeListNode node = treeList.AppendNode(new object[] { nodeInfo.QuickText }, parent);
			node.Tag = nodeInfo;
			return node;
		}

		/// <summary>The node of the element under the parent, made the first time; the parent itself where there is no element.</summary>
		static TreeListNode GetGroupNode(TreeList treeList, TreeListNode parent, IElement element, int fileIndex)
		{
			if (element == null)
				return parent;
			TreeListNode node = NodeCache.GetNode(parent, element);
			if (node != null)
				return node;
			NodeInfo nodeInfo = NodeInfo.Create(element, fileIndex);
			node = treeList.AppendNode(new object[] { nodeInfo.QuickText }, parent);
			node.Tag = nodeInfo;
			node.StateImageIndex = nodeInfo.ImageIndex;
			NodeCache.AddNode(parent, element, node);
			return node;
		}

		/// <summary>The member (not a type, which is a member too) the reference stands in.</summary>
		static IMemberElement GetMember(IElement reference)
		{
			IMemberElement member = GetAncestor<IMemberElement>(reference);
			return member is ITypeElement ? null : member;
		}

		/// <summary>The nearest element above the reference that is a T (a reference inside a member: that member).</summary>
		static T GetAncestor<T>(IElement element) where T : class
		{
			for (IElement parent = element.Parent; parent != null; parent = parent.Parent)
			{
				if (parent is ISourceFile || parent is IProjectElement)
					return null;
				T result = parent as T;
				if (result != null)
					return result;
			}
			return null;
		}
	}
}
