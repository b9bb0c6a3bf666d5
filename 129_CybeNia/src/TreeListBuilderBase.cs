/*
 * Base helpers for filling a tree list with nodes that carry INodeInfo tags. AddNode appends a
 * node with the info's QuickText, tags it, expands it and sets its check image from the NodeInfo
 * state. AddParentElement builds a parent info through a delegate and reuses a node cached under
 * the parent node and key, so siblings share one parent. RemoveNodeFromTreeList removes a node and
 * its cache entry, then removes any ancestors left empty. Line readers are cached per file path
 * only between BeginLineReaders and EndLineReaders. FilterByScope decides whether a file falls
 * within the requested scope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.UserControls;

namespace CybeNia
{
    public class TreeListBuilderBase
    {
        /// <summary>
        /// Null outside a Begin/End pair. It uses the default string comparer, so paths that differ
        /// only in case get separate readers.
        /// </summary>
        private Dictionary<string, LineReaderBase> _LineReaders;

        protected void BeginLineReaders()
        {
            // Calling Begin again discards any readers cached earlier.
            _LineReaders = new Dictionary<string, LineReaderBase>();
        }

        protected void EndLineReaders()
        {
            _LineReaders = null;
        }

        /// <summary>
        /// Returns null for a null file or outside a Begin/End pair. Otherwise one reader is
        /// created per file path and reused.
        /// </summary>
        protected virtual LineReaderBase GetLineReader(SourceFile file)
        {
            if (file == null)
                return null;
            if (_LineReaders == null)
                return null;
            LineReaderBase lineReader;
            if (_LineReaders.TryGetValue(file.FilePath, out lineReader))
                return lineReader;
            lineReader = LineReaderFactory.CreateLineTextHelper(file);
            _LineReaders.Add(file.FilePath, lineReader);
            return lineReader;
        }

        protected virtual bool Contains<T>(IEnumerable<T> list, T obj)
        {
            foreach (T item in list)
            {
                // This resolves to the static object.Equals, so a null item matches a null obj,
                // and otherwise the item's Equals override decides. A null list throws on
                // enumeration.
                if (Equals(item, obj))
                    return true;
            }
            return false;
        }

        protected virtual TreeListNode AddNode(TreeList list, TreeListNode parentNode, INodeInfo info)
        {
            TreeListNode node = null;
            if (list == null || info == null)
                return node;
            node = list.AppendNode(new object[] { info.QuickText }, parentNode);
            node.Tag = info;
            node.Expanded = true;
            // Infos that are not NodeInfo default to Selected and skip the parent check update
            // below.
            CheckOption option = CheckOption.Selected;
            NodeInfo treeInfo = info as NodeInfo;
            if (treeInfo != null)
            {
                option = (treeInfo.State == ReplacementState.Selected ?
                    CheckOption.Selected : CheckOption.NotSelected);
            }
            // The enum value is used directly as the state image index, so CheckOption's numeric
            // values must line up with the images.
            node.StateImageIndex = (int)option;
            node.SelectImageIndex = 0;
            if (treeInfo != null)
                TreeListVisualizer.SetParentNodeCheck(node, option);
            return node;
        }

        protected virtual TreeListNode AddParentElement(NodeCache nodeCache, TreeList list, TreeListNode parentNode, object element, NodeInfoFunction function)
        {
            TreeListNode result = null;
            if (list == null || element == null || function == null)
                return result;
            INodeInfo parentInfo = function(element);
            if (parentInfo == null)
                return result;
            object key = parentInfo.GetNodeCacheKey();
            // Nodes are cached per parent node and key, so the same key under two parents yields
            // two nodes. On a miss, the new node is created and cached so that later siblings
            // reuse it.
            result = nodeCache.GetNode(parentNode, key) as TreeListNode;
            if (result != null)
                return result;
            result = AddNode(list, parentNode, parentInfo);
            nodeCache.AddNode(parentNode, key, result);
            return result;
        }

        protected virtual void RemoveNodeFromTreeList(NodeCache nodeCache, TreeList list, TreeListNode node)
        {
            if (list == null || node == null)
                return;
            // The parent is read before removal because the cache entry is keyed by it and the
            // upward cleanup starts from it.
            TreeListNode parentNode = node.ParentNode;
            list.Nodes.Remove(node);
            INodeInfo info = node.Tag as INodeInfo;
            if (info != null)
                nodeCache.RemoveNode(parentNode, info.GetNodeCacheKey());
            // Empty parents are removed by recursion. For example, removing the only leaf under B,
            // which is the only child of A, removes B and then A.
            if (parentNode != null && parentNode.Nodes.Count == 0)
                RemoveNodeFromTreeList(nodeCache, list, parentNode);
        }

        protected virtual void RemoveNodesFromTreeList(NodeCache nodeCache, TreeList list, ArrayList oldNodes)
        {
            // A null list does nothing, and entries that are not TreeListNode are skipped.
            if (oldNodes == null)
                return;
            foreach (object obj in oldNodes)
            {
                TreeListNode node = obj as TreeListNode;
                if (node != null)
                    RemoveNodeFromTreeList(nodeCache, list, node);
            }
        }

        protected virtual SourceModelServices GetSourceModelService() { return CodeRush.Source; }

        protected virtual bool FilterByScope(SourceFile file, ScopeOptions scopeOptions)
        {
            if (file == null)
                return false;
            // None applies no filter, and a missing source service lets every file through.
            if (scopeOptions == ScopeOptions.None)
                return true;
            SourceModelServices source = GetSourceModelService();
            if (source == null)
                return true;
            if (scopeOptions == ScopeOptions.ProjectFiles)
                return source.ActiveProject == file.Project;
            if (scopeOptions == ScopeOptions.CurrentFile)
            {
                SourceFile activeFile = source.ActiveFileNode as SourceFile;
                // CurrentFile compares paths ignoring case. If the active file node is not a
                // SourceFile, no file matches. Any other scope value lets the file through.
                return activeFile != null && String.Compare(activeFile.FilePath, file.FilePath, true) == 0;
            }
            return true;
        }
    }
}
