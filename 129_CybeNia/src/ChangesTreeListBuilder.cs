/*
 * Fills a tree list with the replacements marked Replace in a ReplacementsInfo. DisplayChanges
 * saves the focused node and clears the cache and the list. It then turns each such range into a
 * node info backed by a line reader, and hangs each node under a chain of parent nodes chosen by
 * the display options. ConvertToNodeInfoCollection is a lazy iterator, so its work happens inside
 * AddChangesToList, while the line readers opened by BeginLineReaders are still open. Each leaf
 * node that is added is recorded in the node cache against its file.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.TextBuffers;

namespace CybeNia {
    public class ChangesTreeListBuilder : TreeListBuilderBase {

        private INamespaceElement GetParentNamespace(INodeInfo info) {
            return null;
        }

        private ITypeElement GetParentType(INodeInfo info) {
            return null;
        }

        private IMemberElement GetParentMember(INodeInfo info) {
            return null;
        }

        /// <summary>
        /// Returns null and adds nothing when the list or node info is missing; a null parentNode
        /// puts the node at the root level.
        /// </summary>
        private TreeListNode AddReference(TreeList list, TreeListNode parentNode, INodeInfo nodeInfo) {
            if(list == null || nodeInfo == null)
                return null;
            return AddNode(list, parentNode, nodeInfo);
        }

        private TreeListNode AddParentElement(NodeCache nodeCache, TreeList list, TreeListNode parentNode, IElement element) {
            // The lambda ignores its argument and always builds node info from the captured
            // element.
            return AddParentElement(nodeCache, list, parentNode, element, new NodeInfoFunction((obj) => ElementNodeInfo.Create(element)));
        }

        /// <summary>
        /// Each enabled level that yields an element becomes the parent of the next level. With
        /// project and file shown, the chain is project, then file, then the reference. Disabled or
        /// missing levels are skipped, so the reference attaches to the nearest level that was
        /// added, or to the root. Returns the leaf node, or null when list, proxy or info is null.
        /// options is used without a null check.
        /// </summary>
        private TreeListNode AddIssueToList(NodeCache nodeCache, TreeList list, SourceFile proxy, INodeInfo info, ReplasementsTreeOptions options) {
            if(list == null || proxy == null || info == null)
                return null;

            bool showProject = options.ShowProjectNodes;
            bool showNamespace = options.ShowNamespaceNodes;
            bool showClass = options.ShowClassNodes;
            bool showMember = options.ShowMemberNodes;
            bool showFile = options.ShowFileNodes;

            TreeListNode parentNode = null;
            if(proxy != null) {
                // A project that is not a ProjectElement adds no node, so the file node, if shown,
                // becomes the top level.
                var project = proxy.Project as ProjectElement;
                if(showProject && project != null)
                    parentNode = AddParentElement(nodeCache, list, parentNode, project);
                if(showFile)
                    parentNode = AddParentElement(nodeCache, list, parentNode, proxy);
            }
            if(showNamespace) {
                var element = GetParentNamespace(info);
                if(element != null)
                    parentNode = AddParentElement(nodeCache, list, parentNode, element);
            }
            if(showClass) {
                var element = GetParentType(info);
                if(element != null)
                    parentNode = AddParentElement(nodeCache, list, parentNode, element);
            }
            if(showMember) {
                var element = GetParentMember(info);
                if(element != null)
                    parentNode = AddParentElement(nodeCache, list, parentNode, element);
            }

            parentNode = AddReference(list, parentNode, info);
            return parentNode;
        }

        private void AddChangesToList(
                NodeCache nodeCache,
                TreeList list,
                ReplasementsTreeOptions displayOptions,
                IEnumerable<INodeInfo> nodeInfos
            ) {
            // Nodes that come back null are not cached; the cache key is the file stored on the
            // node info itself.
            foreach(var info in nodeInfos) {
                TreeListNode node = AddIssueToList(nodeCache, list, info.File, info, displayOptions);
                if(node != null)
                    nodeCache.AddLeafNode(info.File, node);
            }
        }

        /// <summary>
        /// Nothing runs until the sequence is enumerated. A null info yields an empty sequence. A
        /// range is skipped when its mode is not Replace or when its source file or line reader
        /// cannot be found.
        /// </summary>
        private IEnumerable<INodeInfo> ConvertToNodeInfoCollection(ReplacementsInfo info) {
            if(info == null)
                yield break;
            foreach(FileSourceRange range in info.Replacements) {
                if(info.GetReplacementMode(range) != ConfirmChangesMode.Replace)
                    continue;
                SourceFile sourceFile = GetSourceFile(range);
                if(sourceFile == null)
                    continue;
                var proxy = SourceModelUtils.GetSourceFileProxy(sourceFile);
                // This call runs while DisplayChanges holds the readers between BeginLineReaders
                // and EndLineReaders.
                LineReaderBase buffer = GetLineReader(proxy);
                if(buffer == null)
                    continue;
                ReplacementState state = info.GetReplacementState(range);
                INodeInfo nodeInfo = NodeInfo.Create(buffer, range, state);
                yield return nodeInfo;
            }
        }

        /// <summary>
        /// A FileSourceRange gives its File directly. A FileChange is resolved by looking up the
        /// text document for its file name. Null, an empty file name or any other type gives null.
        /// </summary>
        private SourceFile GetSourceFile(object infoSource) {
            if(infoSource == null)
                return null;
            if(infoSource is FileSourceRange)
                return ((FileSourceRange)infoSource).File;
            if(infoSource is FileChange) {
                string fileName = ((FileChange)infoSource).File;
                if(string.IsNullOrEmpty(fileName))
                    return null;
                return CodeRush.Documents.GetTextDocument(fileName).FileNode as SourceFile;
            }
            return null;
        }

        public void DisplayChanges(
                NodeCache nodeCache,
                TreeList list,
                ReplacementsInfo info,
                ReplasementsTreeOptions displayOptions
            ) {
            if(list == null || info == null)
                return;

            // Focus is captured before the nodes are cleared so that it can be restored on the
            // rebuilt tree afterwards.
            FocusedNodeInfo focusedNodeInfo = FocusedNodeInfo.Save(list);
            nodeCache.Clear();
            list.BeginUnboundLoad();
            BeginLineReaders();
            try {
                // Only the iterator is created here; ranges are read when AddChangesToList
                // enumerates it.
                IEnumerable<INodeInfo> infos = ConvertToNodeInfoCollection(info);
                list.ClearNodes();
                AddChangesToList(nodeCache, list, displayOptions, infos);
            } finally {
                EndLineReaders();
                list.EndUnboundLoad();
                list.ExpandAll();
                if(focusedNodeInfo != null)
                    focusedNodeInfo.Restore(list);
            }
        }
    }
}
