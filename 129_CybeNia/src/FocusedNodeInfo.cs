/*
 * Records which tree-list node has focus as the chain of node-info objects from the root down to
 * it, so that focus can later be put on a matching node. Save keeps the focused node and walks up
 * through ParentNode, collecting each Tag that is an INodeInfo. Restore does nothing if the saved
 * node still belongs to a tree list and is still focused. Otherwise it descends from the list's
 * top-level nodes, matching each saved info in turn among the children of the previous match, and
 * focuses the deepest node it reaches.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CybeNia
{
    public class FocusedNodeInfo
    {
        private TreeListNode _FocusedNode;
        private List<INodeInfo> _Parents;

        private FocusedNodeInfo()
        {
            _Parents = new List<INodeInfo>();
        }

        private void SaveParents(TreeListNode node)
        {
            _Parents.Clear();
            if (node == null)
                return;
            while (node != null)
            {
                INodeInfo info = node.Tag as INodeInfo;
                if (info == null)
                    break;
                // Inserting at index 0 keeps the list root first. The walk stops at the first node
                // whose Tag is not an INodeInfo, so a focused node without one leaves the list
                // empty.
                _Parents.Insert(0, info);
                node = node.ParentNode;
            }
        }

        private bool HasSameInfo(INodeInfo firstInfo, INodeInfo secondInfo)
        {
            // Infos of different NodeType never match, so HasSameInfo on the info itself is only
            // asked about pairs of the same type.
            if (firstInfo == null || secondInfo == null || (firstInfo.NodeType != secondInfo.NodeType))
                return false;

            return firstInfo.HasSameInfo(secondInfo);
        }

        private TreeListNode FindNode(TreeList list, TreeListNode parentNode, INodeInfo nodeInfo)
        {
            if (list == null || nodeInfo == null)
                return null;
            // A null parentNode searches the top-level nodes. Only direct children are scanned,
            // and the first match wins.
            TreeListNodes nodes = list.Nodes;
            if (parentNode != null)
                nodes = parentNode.Nodes;
            if (nodes == null)
                return null;
            foreach (TreeListNode node in nodes)
            {
                if (node != null && HasSameInfo(node.Tag as INodeInfo, nodeInfo))
                    return node;
            }
            return null;
        }

        private TreeListNode LocateNodeByParents(TreeList list)
        {
            TreeListNode parentNode = null;
            int count = _Parents.Count;
            // Suppose the saved chain is A, B, C and only A and B still exist: the loop stops at C
            // and returns B. An empty chain returns null, so Restore leaves focus as it is.
            for (int i = 0; i < count; i++)
            {
                TreeListNode node = FindNode(list, parentNode, _Parents[i]);
                if (node == null)
                    break;
                parentNode = node;
            }
            return parentNode;
        }

        public static FocusedNodeInfo Save(TreeList list)
        {
            FocusedNodeInfo info = new FocusedNodeInfo();
            if (list != null)
            {
                TreeListNode focusedNode = list.FocusedNode;
                info._FocusedNode = focusedNode;
                info.SaveParents(focusedNode);
            }
            return info;
        }

        public void Restore(TreeList list)
        {
            if (list == null)
                return;
            // Skip when the original node is still attached to a tree list and still focused.
            if (_FocusedNode != null && _FocusedNode.TreeList != null && _FocusedNode.Focused)
                return;
            TreeListNode focusedNode = LocateNodeByParents(list);
            if (focusedNode == null)
                return;
            list.FocusedNode = focusedNode;
        }
    }
}
