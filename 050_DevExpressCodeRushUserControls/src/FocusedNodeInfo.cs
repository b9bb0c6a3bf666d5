/*
 * Records which tree list node had focus, plus the chain of node-info tags from the root down to
 * it, so focus can be put back after the tree is rebuilt. Save keeps the node and its ancestor
 * infos. Restore does nothing if the old node is still in a tree and focused. Otherwise it walks
 * the saved chain one level at a time, matching children by NodeType and HasSameInfo, and focuses
 * the deepest match. It is therefore useful only after the nodes have been repopulated.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace DevExpress.CodeRush.UserControls {
		public class FocusedNodeInfo {
				TreeListNode _FocusedNode = null;
				List<INodeInfo> _Parents = null;

				private FocusedNodeInfo() {
						_Parents = new List<INodeInfo>();
				}

				/// <summary>
				/// Walks upward and inserts at index 0, so the list runs from the root first. It
				/// stops at the first node whose Tag is not an INodeInfo, so only the unbroken
				/// tagged chain ending at the node is kept.
				/// </summary>
				private void SaveParents(TreeListNode node) {
						_Parents.Clear();
						while (node != null) {
								INodeInfo info = node.Tag as INodeInfo;
								if (info == null)
										break;
								_Parents.Insert(0, info);
								node = node.ParentNode;
						}
				}

				private bool HasSameInfo(INodeInfo firstInfo, INodeInfo secondInfo) {
						if (firstInfo == null || secondInfo == null || firstInfo.NodeType != secondInfo.NodeType)
								return false;
						return firstInfo.HasSameInfo(secondInfo);
				}

				private TreeListNode FindNode(TreeList list, TreeListNode parentNode, INodeInfo nodeInfo) {
						if (list == null || nodeInfo == null)
								return null;
						TreeListNodes nodes = list.Nodes;
						if (parentNode != null)
								nodes = parentNode.Nodes;
						if (nodes == null)
								return null;
						foreach (TreeListNode node in nodes) {
								if (node == null)
										continue;
								if (HasSameInfo(node.Tag as INodeInfo, nodeInfo))
										return node;
						}
						return null;
				}

				/// <summary>
				/// Stops at the first level with no match and returns the last matched ancestor.
				/// For example, with saved chain A &gt; B &gt; C where C no longer exists, B is
				/// returned. An empty chain gives null.
				/// </summary>
				private TreeListNode LocateNodeByParents(TreeList list) {
						TreeListNode result = null;
						int count = _Parents.Count;
						for (int i = 0; i < count; i++) {
								TreeListNode node = FindNode(list, result, _Parents[i]);
								if (node == null)
										break;
								result = node;
						}
						return result;
				}

				public static FocusedNodeInfo Save(TreeList list) {
						FocusedNodeInfo info = new FocusedNodeInfo();
						if (list != null) {
								TreeListNode focusedNode = list.FocusedNode;
								info._FocusedNode = focusedNode;
								info.SaveParents(focusedNode);
						}
						return info;
				}

				public void Restore(TreeList list) {
						if (list == null)
								return;

						if (_FocusedNode != null && _FocusedNode.TreeList != null && _FocusedNode.Focused)
								return;

						TreeListNode focusedNode = LocateNodeByParents(list);
						if (focusedNode == null)
								return;

						list.FocusedNode = focusedNode;
				}
		}

}
