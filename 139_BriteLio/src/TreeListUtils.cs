/*
 * Static helpers for a tree list whose nodes carry UserGuideWrapper tags. They find nodes by
 * help-file path or by display-text path, gather nodes by product and build documentation file
 * paths. A node's product is read from the wrapper on its root node. A "path topic" is a node
 * whose own product is set and differs from that root product. Nodes without a wrapper tag are
 * skipped by the product checks but are still searched through.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System.IO;
using DevExpress.CodeRush.Common;

namespace BriteLio
{
	public class TreeListUtils
	{
		private TreeListUtils()
		{
		}
		public static UserGuideWrapper ToWrapper(TreeListNode node)
		{
			if (node == null)
				return null;
			// The `is` test is already false for a null tag, so only a UserGuideWrapper tag is
			// returned.
			if ((node.Tag != null) && (node.Tag is UserGuideWrapper))
        return (UserGuideWrapper)node.Tag;
			return null;
		}
    /// <summary>
    /// Depth-first, pre-order search. Each wrapper's HtmlFile is resolved to a full path with
    /// RootedPath, then compared in lower case with backslashes turned into slashes, so
    /// "C:\Doc\A.htm" matches a search for "c:/doc/a.htm".
    /// </summary>
    public static TreeListNode FindNodeByPath(TreeListNodes nodes, string path)
    {
      path = path.ToLower();
			foreach(TreeListNode node in nodes) 
			{ 
				UserGuideWrapper wrapper = ToWrapper(node);
			  if (wrapper != null)
			  {
					string helpFile = UserGuidePaths.RootedPath(wrapper.HtmlFile );
				  string helpFileName = helpFile.ToLower().Replace ("\\", "/");
					string searchFileName = path.Replace ("\\", "/");
					if (helpFileName == searchFileName)
						return node;
			  }  				
        // Children are searched even when the node has a wrapper, and the first match found at any
        // depth is returned.
        TreeListNode temp = FindNodeByPath(node.Nodes, path);
				if (temp != null)
          return temp;
			}
			return null;
		}
		/// <summary>
		/// Splits the path on backslashes and matches each segment case-insensitively against the
		/// column-0 text at the current level, descending into the first match. For example,
		/// "Intro\Setup" finds a top-level "intro" and then its child "setup". The result is null
		/// as soon as a segment has no match.
		/// </summary>
		public static TreeListNode FindNodeByTreePath(TreeListNodes nodes, string path)
		{
			if (path == null || path == String.Empty)
				return null;
			string[] nodeNames = path.Split('\\');
			TreeListNodes currNodes = nodes;
			TreeListNode result = null;
			for (int i = 0; i < nodeNames.Length; i++)
			{
				result = null;
				for (int j = 0; j < currNodes.Count; j++)
				{
					if (String.Compare(nodeNames[i], currNodes[j].GetDisplayText (0), true) == 0)
					{
						result = currNodes[j];
						break;
					}
				}
				if (result == null)
					break;
				currNodes = result.Nodes;
			}
			return result;
		}
		public static TreeListNode FindNodeByTreePath(TreeList treeList, string path)
		{
			if (treeList == null)
				return null;
			return FindNodeByTreePath(treeList.Nodes, path);
		}
		/// <summary>
		/// Only top-level nodes are checked, and product names are compared case-sensitively.
		/// </summary>
		public static ArrayList GetRootNodesByProduct(TreeList treeList, string name)
		{
			ArrayList result = new ArrayList();
			if (treeList == null)
				return result;
			if (!treeList.HasChildren)
				return result;
			for (int i = 0; i < treeList.Nodes.Count; i++)
			{
				TreeListNode node = treeList.Nodes[i];
				UserGuideWrapper wrapper = ToWrapper(node);
				if (wrapper != null && wrapper.Entry.Product == name)
					result.Add(node);
			}
			return result;
		}
		public static bool IsPathTopic (TreeListNode node)
		{
			if (node == null)
				return false;
			string baseProduct = GetProduct(node);
			UserGuideWrapper wrapper = ToWrapper(node);
			if (wrapper == null)
				return false;
			string nodeProduct = wrapper.Entry.Product;
			if (nodeProduct != null && nodeProduct.Length > 0 && (nodeProduct != baseProduct) )
				return true;
			return false;
		}
		public static bool IsPathTopic(TreeListNode node, string name)
		{
			if (node == null)
				return false;

			string baseProduct = GetProduct(node);
			UserGuideWrapper wrapper = ToWrapper(node);
			if (wrapper == null)
				return false;
			string nodeProduct = wrapper.Entry.Product;
			if (nodeProduct != null && nodeProduct.Length > 0 && (nodeProduct != baseProduct) && (nodeProduct == name))
				return true;
			return false;
		}
		/// <summary>
		/// Appends to the caller's list. A matching node's subtree is not searched, so path topics
		/// nested under one are not collected.
		/// </summary>
		public static void CollectPathNodesByProduct(ArrayList result, TreeListNodes nodes, string name)
		{
			if (result == null || nodes == null || name == null)
				return;
			for (int i=0;i < nodes.Count; i++)
			{
				TreeListNode node = nodes[i];
				if (IsPathTopic(node, name))
					result.Add(node);
				else
					CollectPathNodesByProduct(result, node.Nodes, name);
			}
		}
		/// <summary>
		/// Returns null for a null tree but an empty list for a tree without nodes.
		/// </summary>
		public static ArrayList GetPathNodesByProduct(TreeList treeList, string name)
		{
			ArrayList result = new ArrayList();
      if (treeList == null)
				return null;
			if (!treeList.HasChildren)
				return result;
			CollectPathNodesByProduct(result, treeList.Nodes, name);
			return result;
		}
		public static TreeListNode GetRootParentNode (TreeListNode node)
		{
			if (node == null)
				return null;
			return node.RootNode;
		}
		public static string GetDocumentationFolderPath (TreeListNode node)
		{
			// A node without a product yields an empty folder.
			string product = GetProduct(node);
			if (product == null || product.Length == 0)
				return string.Empty;
			string result = UserGuidePaths.GetProductDocumentationFolder(product);
			// Falls back to the ZenmeRix documentation folder when the product folder path comes
			// back empty.
			if (result.Length == 0)
				result = UserGuidePaths.ZenmeRixPath;
			return result;
		}
		public static string GetProduct (TreeListNode node)
		{
			// May return null when the root entry was built without a product.
			TreeListNode rootNode = GetRootParentNode(node);
			if (rootNode == null)
				return string.Empty;
			UserGuideWrapper wrapper = ToWrapper(rootNode);			
			if (wrapper == null)
				return string.Empty;
      return wrapper.Entry.Product;
		}
		public static string GetDocumentationFilePath (TreeListNode node)
		{
			UserGuideWrapper wrapper = ToWrapper(node);
			if (wrapper == null)
				return string.Empty;
			// When the folder is empty, Path.Combine gives back the bare HtmlFile name.
			string docFileName = wrapper.HtmlFile;
			string docFolder = GetDocumentationFolderPath(node);
			return Path.Combine(docFolder, docFileName);
		}
		public static TreeListNodes GetNodeContainer(TreeListNode node)
		{
			// A node without a parent is top level, so its container is the tree's own Nodes. The
			// node must not be null.
			if (node.ParentNode != null)
				return node.ParentNode.Nodes;
			return node.TreeList.Nodes;
		}
		public static int GetNodeIndex(TreeListNode node)
		{
			TreeListNodes container = GetNodeContainer(node);
			if (container == null)
				return -1;
			return container.IndexOf(node);
		}
		/// <summary>
		/// Walks up through the parents, putting each display text and a backslash in front. For
		/// example, node "B" under "A" with startWith "C" gives "A\B\C", the form
		/// FindNodeByTreePath splits.
		/// </summary>
		public static string NodeToPath(TreeListNode node, string startWith)
		{
			string result = startWith;
			while(node != null)
			{				
				result = node.GetDisplayText(0) + '\\' + result;
				node = node.ParentNode;
			}
			return result;
		}
    public static string NodeToPath(TreeListNode node)
    {
      // Starts with the node's own text, so no trailing backslash is added.
      if (node == null)
        return "";
      return NodeToPath(node.ParentNode, node.GetDisplayText(0));
	  }
	}
}
