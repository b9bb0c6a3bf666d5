/*
 * Base for classes that fill a tree list. DisplayNodes saves focus, opens an unbound-load batch
 * and a per-run line-reader cache, runs the subclass action, then closes both, expands all nodes
 * if asked, and restores focus. Within the action, AddParentElement creates or reuses nodes
 * through a NodeCache keyed by parent and cache key. RemoveNodeFromTreeList deletes nodes and
 * prunes parents left empty. FilterByScope decides whether a file falls in the chosen scope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace DevExpress.CodeRush.UserControls {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
		public class TreeListBuilderBase {
				/// <summary>
				/// Null outside DisplayNodes.
				/// </summary>
				Dictionary<string, LineReaderBase> _LineReaders;

				protected void BeginLineReaders() {
						_LineReaders = new Dictionary<string, LineReaderBase>();
				}

				protected void EndLineReaders() {
						_LineReaders = null;
				}

				/// <summary>
				/// Readers are cached by file path only while DisplayNodes runs, and null is
				/// returned outside it. Files sharing a path share one reader.
				/// </summary>
				protected virtual LineReaderBase GetLineReader(SourceFile file) {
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

				protected virtual bool Contains<T>(IEnumerable<T> list, T obj) {
						foreach (T item in list) {
								if (object.Equals(item, obj))
										return true;
						}
						return false;
				}

				/// <summary>
				/// The only column value is QuickText; the info goes into Tag, where focus
				/// restoring and removal read it back.
				/// </summary>
				protected virtual TreeListNode AddNode(TreeList list, TreeListNode parentNode, INodeInfo info) {
						TreeListNode node = null;
						if (list == null || info == null)
								return node;

						node = list.AppendNode(new object[] { info.QuickText }, parentNode);
						node.Tag = info;
						node.Expanded = true;
						node.StateImageIndex = 0;
						return node;
				}

				/// <summary>
				/// Converts the element through function and reuses a cached node when one exists
				/// under the same parent with the same key. For example, two issues from one
				/// provider map to a single provider node.
				/// </summary>
				protected virtual TreeListNode AddParentElement(NodeCache nodeCache, TreeList list, TreeListNode parentNode, object element, NodeInfoFunction function) {
						TreeListNode resultNode = null;
						if (list == null || element == null || function == null)
								return resultNode;
						INodeInfo nodeInfo = function(element);
						if (nodeInfo == null)
								return resultNode;

						object nodeInfoKey = nodeInfo.GetNodeCacheKey();

						resultNode = nodeCache.GetNode(parentNode, nodeInfoKey) as TreeListNode;
						if (resultNode != null)
								return resultNode;

						resultNode = AddNode(list, parentNode, nodeInfo);

						nodeCache.AddNode(parentNode, nodeInfoKey, resultNode);
						return resultNode;
				}

				protected virtual void RemoveNodeFromTreeList(NodeCache nodeCache, TreeList list, TreeListNode node) {
						if (list == null || node == null)
								return;

						// The parent is taken before removal; it is needed for the cache entry and
						// for pruning.
						TreeListNode parentNode = node.ParentNode;
						list.Nodes.Remove(node);

						INodeInfo info = node.Tag as INodeInfo;
						if (info != null)
								nodeCache.RemoveNode(parentNode, info.GetNodeCacheKey());

						// Recursion removes each ancestor left without children, up to the root.
						if (parentNode != null && parentNode.Nodes.Count == 0) {
								RemoveNodeFromTreeList(nodeCache, list, parentNode);
						}
				}

				protected virtual void RemoveNodesFromTreeList(NodeCache nodeCache, TreeList list, ArrayList oldNodes) {
						if (oldNodes == null)
								return;
						foreach (object oldElement in oldNodes) {
								TreeListNode oldNode = oldElement as TreeListNode;
								if (oldNode == null)
										continue;
								RemoveNodeFromTreeList(nodeCache, list, oldNode);
						}
				}

				protected virtual SourceModelServices GetSourceModelService() {
						return CodeRush.Source;
				}

				/// <summary>
				/// A null file gives false, and None or a missing service gives true. Project
				/// compares the active project by reference, File compares paths ignoring case, and
				/// any other value gives true.
				/// </summary>
				protected virtual bool FilterByScope(SourceFile file, ScopeOptions scopeOptions) {
						if (file == null)
								return false;
						if (scopeOptions == ScopeOptions.None)
								return true;

						SourceModelServices service = GetSourceModelService();
						if (service == null)
								return true;

						if (scopeOptions == ScopeOptions.Project) {
								IProjectElement project = service.ActiveProject;
								return project == file.Project;
						}
						if (scopeOptions == ScopeOptions.File) {
								SourceFile currentFile = service.ActiveFileNode as SourceFile;
								return currentFile != null && string.Compare(currentFile.FilePath, file.FilePath, true) == 0;
						}

						return true;
				}

				protected void DisplayNodes(TreeList list, TreeListBuilderAction displayAction) {
						DisplayNodes(list, displayAction, true);
				}

				protected void DisplayNodes(TreeList list, TreeListBuilderAction displayAction, bool expandNodes) {
						if (list == null)
								return;
						FocusedNodeInfo focusedNodeInfo = FocusedNodeInfo.Save(list);

						// The finally block drops the readers, ends the load and restores focus
						// even if the action throws.
						list.BeginUnboundLoad();
						BeginLineReaders();
						try {
								if (displayAction != null)
										displayAction();
						} finally {
								EndLineReaders();
								list.EndUnboundLoad();
								// Expansion runs before Restore, so the refocused node is already
								// expanded into view.
								if (expandNodes)
										list.ExpandAll();
								if (focusedNodeInfo != null)
										focusedNodeInfo.Restore(list);
						}
				}
		}
}
