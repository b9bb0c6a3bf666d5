/*
 * Fills a tree list control from duplicate-code clusters, laid out flat or grouped by file and/or
 * project according to display flags, and checks whether the clusters already shown can be
 * consolidated. The public DisplayClusters and CheckConsolidationAvailability pass a delegate to
 * the inherited RunWork. Inside it, while holding a lock on the tree list, they clear sorting, do
 * their work and then reapply the display options. Grouping helpers first build dictionaries, and
 * the Add methods then walk them, creating project, file, cluster and duplicate nodes with tag
 * objects attached. Each loop checks IsStopping and returns early, leaving a partly built tree.
 */
using DevExpress.CodeRush.Core;

using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using EnvDTE;

using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Win32;
using LineStyle = DevExpress.ZenmeRix.Controls.XtraTreeList.LineStyle;

namespace CR_DuplicateCodeUI {
	/// <summary>
	/// Worker that builds nodes into one tree list; the tree list and the image collection are
	/// shared state used by every node-creating method, and the tree list is also handed to the
	/// base constructor.
	/// </summary>
	public class DuplicateCodeUITreeListBuilder : DuplicateCodeThreadWorker {
		/// <summary>
		/// Target control; every node is appended to it, and both public operations lock on it so
		/// their bodies never run at the same time.
		/// </summary>
		TreeList _TreeList;
		/// <summary>
		/// Images given to project, file and duplicate tags, and used as the state image list in
		/// grouped view.
		/// </summary>
		ImageCollectionBase _TreeListImages;

		public DuplicateCodeUITreeListBuilder(ITaskProgress progress, TreeList treeList, ImageCollectionBase treeListImages)
			: base(progress, treeList) {
			_TreeList = treeList;
			_TreeListImages = treeListImages;
		}
		/// <summary>
		/// Appends a root node with empty text.
		/// </summary>
		TreeListNode AppendTreeListNode() {
			return AppendTreeListNode(null);
		}
		TreeListNode AppendTreeListNode(TreeListNode parentNode) {
			return AppendTreeListNode(string.Empty, parentNode);
		}
		/// <summary>
		/// Wraps the append in a delegate that returns the new node, or null when the tree list is
		/// null or the append throws (the exception is logged). When InvokeRequired is true the
		/// delegate runs through Control.Invoke, and the returned object is cast back to a node.
		/// </summary>
		TreeListNode AppendTreeListNode(string text, TreeListNode parentNode) {
			AppendTreeListNodeInvokeDelegate method = delegate {
				try {
					TreeListNode node = null;
					if (_TreeList != null) {
						node = _TreeList.AppendNode(new object[] { text }, parentNode);
					}
					return node;
				}
				catch (Exception ex) {
					LogException(ex);
					return null;
				}
			};
			if (_TreeList.InvokeRequired) {
				return _TreeList.Invoke(method) as TreeListNode;
			}
			else {
				return method();
			}
		}

		#region Threaded methods
		/// <summary>
		/// EndUnboundLoad sits in a finally, so it runs even when building throws or stops early.
		/// Null clusters leave the tree cleared and empty.
		/// </summary>
		void DisplayClustersThreadMethod(SolutionElement solution, IEnumerable<DuplicateCodeCluster> clusters, ClusterDisplayFlags displayFlags) {
			Invoke(delegate {
				_TreeList.BeginUnboundLoad();
			});
			try {
				Invoke(delegate {
					_TreeList.Nodes.Clear();
				});
				if (clusters != null) {
					AddClusters(solution, clusters, displayFlags);
				}
			}
			finally {
				Invoke(delegate {
					_TreeList.EndUnboundLoad();
				});
			}
		}
		/// <summary>
		/// Calls the static ClearTreeListSorting through the inherited Invoke; the inner call takes
		/// a TreeList, so it resolves to the static overload rather than recursing.
		/// </summary>
		void ClearTreeListSorting() {
			Invoke(delegate {
				ClearTreeListSorting(_TreeList);

			});
		}
		void UpdateTreeListDisplayOptions(ClusterDisplayFlags displayFlags) {
			Invoke(delegate {
				UpdateTreeListDisplayOptions(_TreeList, _TreeListImages, displayFlags);
			});
		}
		/// <summary>
		/// True only when every bit of flag is present in flags, e.g. ShowFiles|ShowProject tested
		/// against ShowFiles gives true, while ShowFiles tested against ShowFiles|ShowProject gives
		/// false.
		/// </summary>
		private static bool IsFlagSet(ClusterDisplayFlags flags, ClusterDisplayFlags flag) {
			return (flags & flag) == flag;
		}
		/// <summary>
		/// Maps each (file path, project path) pair to the clusters that have at least one
		/// duplicate there. A cluster with two duplicates in the same file is listed once, thanks
		/// to the Contains check. A cluster spread over files A and B appears under both keys. Null
		/// paths become empty strings so they compare equal.
		/// </summary>
		DuplicateCodeClusterFileGroup GroupClustersByFile(IEnumerable<DuplicateCodeCluster> clusters) {
			DuplicateCodeClusterFileGroup result = new DuplicateCodeClusterFileGroup();
			foreach (DuplicateCodeCluster cluster in clusters) {
				if (IsStopping) {
					return result;
				}
				foreach (DuplicateCodeItem item in cluster.Duplicates) {
					if (IsStopping) {
						return result;
					}
					string filePath = item.FilePath;
					string projectPath = item.ProjectPath;
					if (filePath == null) {
						filePath = string.Empty;
					}
					if (projectPath == null) {
						projectPath = string.Empty;
					}

					// SourceFileInfo overrides Equals and GetHashCode, so two items with the same
					// paths land in the same dictionary entry.
					SourceFileInfo key = new SourceFileInfo(filePath, projectPath);
					List<DuplicateCodeCluster> groupClusters;
					if (!result.TryGetValue(key, out groupClusters)) {
						groupClusters = new List<DuplicateCodeCluster>();
						result.Add(key, groupClusters);
					}
					if (!groupClusters.Contains(cluster)) {
						groupClusters.Add(cluster);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Regroups the file map by project path, giving project to (file to clusters). The source
		/// keys are distinct and each project gets a fresh inner dictionary, so fileGroup.Add never
		/// meets a duplicate key.
		/// </summary>
		DuplicateCodeClusterProjectGroup GroupClustersByProject(DuplicateCodeClusterFileGroup clustersGroup) {
			DuplicateCodeClusterProjectGroup result = new DuplicateCodeClusterProjectGroup();
			foreach (SourceFileInfo sourceFileInfo in clustersGroup.Keys) {
				if (IsStopping) {
					return result;
				}
				string projectPath = sourceFileInfo.ProjectPath;
				if (projectPath == null) {
					projectPath = string.Empty;
				}
				DuplicateCodeClusterFileGroup fileGroup;
				if (!result.TryGetValue(projectPath, out fileGroup)) {
					fileGroup = new DuplicateCodeClusterFileGroup();
					result.Add(projectPath, fileGroup);
				}
				fileGroup.Add(sourceFileInfo, clustersGroup[sourceFileInfo]);
			}
			return result;
		}
		/// <summary>
		/// Like GroupClustersByFile but keyed by project path alone; a cluster with duplicates in
		/// two projects is listed under both.
		/// </summary>
		DuplicateCodeClusterProjectPathGroup GroupClustersByProjectPath(IEnumerable<DuplicateCodeCluster> clusters) {
			DuplicateCodeClusterProjectPathGroup result = new DuplicateCodeClusterProjectPathGroup();
			foreach (DuplicateCodeCluster cluster in clusters) {
				if (IsStopping) {
					return result;
				}
				foreach (DuplicateCodeItem item in cluster.Duplicates) {
					if (IsStopping) {
						return result;
					}
					string projectPath = item.ProjectPath;
					if (projectPath == null) {
						projectPath = string.Empty;
					}
					List<DuplicateCodeCluster> groupClusters;
					if (!result.TryGetValue(projectPath, out groupClusters)) {
						groupClusters = new List<DuplicateCodeCluster>();
						result.Add(projectPath, groupClusters);
					}
					if (!groupClusters.Contains(cluster)) {
						groupClusters.Add(cluster);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Splits one cluster's duplicates by project path. No de-duplication is done here, so
		/// every item is kept.
		/// </summary>
		DuplicateCodeItemProjectGroup GroupByProjectPath(IEnumerable<DuplicateCodeItem> duplicates) {
			DuplicateCodeItemProjectGroup result = new DuplicateCodeItemProjectGroup();
			foreach (DuplicateCodeItem item in duplicates) {
				if (IsStopping) {
					return result;
				}
				string projectPath = item.ProjectPath;
				if (projectPath == null) {
					projectPath = string.Empty;
				}
				List<DuplicateCodeItem> groupItems;
				if (!result.TryGetValue(projectPath, out groupItems)) {
					groupItems = new List<DuplicateCodeItem>();
					result.Add(projectPath, groupItems);
				}
				groupItems.Add(item);
			}
			return result;
		}

		/// <summary>
		/// Both overloads build the tag, copy the view flags into it and attach it to the node. The
		/// linear view uses the info overload; the grouped views use the cluster overload.
		/// </summary>
		DuplicateCodeClusterTreeListNodeTag CreateDuplicateCodeClusterTag(TreeListNode clusterTreeNode, DuplicateCodeClusterInfo info, ClusterDisplayFlags displayFlags) {
			DuplicateCodeClusterTreeListNodeTag clusterTag = new DuplicateCodeClusterTreeListNodeTag(clusterTreeNode, info);
			SetDuplicateCodeClusterTagDisplayFlags(clusterTag, displayFlags);
			clusterTreeNode.Tag = clusterTag;
			return clusterTag;
		}
		DuplicateCodeClusterTreeListNodeTag CreateDuplicateCodeClusterTag(TreeListNode clusterTreeNode, DuplicateCodeCluster cluster, ClusterDisplayFlags displayFlags) {
			DuplicateCodeClusterTreeListNodeTag clusterTag = new DuplicateCodeClusterTreeListNodeTag(clusterTreeNode, cluster);
			SetDuplicateCodeClusterTagDisplayFlags(clusterTag, displayFlags);
			clusterTreeNode.Tag = clusterTag;
			return clusterTag;
		}
		void SetDuplicateCodeClusterTagDisplayFlags(DuplicateCodeClusterTreeListNodeTag clusterTag, ClusterDisplayFlags displayFlags) {
			clusterTag.IsLinearView = IsFlagSet(displayFlags, ClusterDisplayFlags.LinearView);
			clusterTag.CanShowExtendedInfo = IsFlagSet(displayFlags, ClusterDisplayFlags.UseExtendedClustersView);
		}
		/// <summary>
		/// Picks exactly one layout. LinearView wins over everything else, then files and project
		/// together, then files only, then project only. With none of these set, clusters go to the
		/// root ungrouped, with progress reported per cluster.
		/// </summary>
		void AddClusters(SolutionElement solution, IEnumerable<DuplicateCodeCluster> clusters, ClusterDisplayFlags displayFlags) {
			if (IsFlagSet(displayFlags, ClusterDisplayFlags.LinearView)) {
				AddLinearViewClusters(solution, clusters, displayFlags);
				return;
			}
			if (IsFlagSet(displayFlags, ClusterDisplayFlags.ShowFiles) && IsFlagSet(displayFlags, ClusterDisplayFlags.ShowProject)) {
				AddClustersGroupedByFileAndProject(solution, clusters, displayFlags);
				return;
			}
			if (IsFlagSet(displayFlags, ClusterDisplayFlags.ShowFiles)) {
				AddClustersGroupedByFile(solution, clusters, displayFlags);
				return;
			}
			if (IsFlagSet(displayFlags, ClusterDisplayFlags.ShowProject)) {
				AddClustersGroupedByProject(solution, clusters, displayFlags);
				return;
			}
			AddClustersGroup(solution, null, clusters, displayFlags, true);
		}
		/// <summary>
		/// Flat view: one root node per cluster with no child nodes. A second pass stores the
		/// largest LineCountComplexity on every tag as MaxComplexity; for sizes 3, 10 and 7, each
		/// tag gets 10. That value is known only after all clusters are loaded, so it can't be set
		/// in the first loop.
		/// </summary>
		void AddLinearViewClusters(SolutionElement solution, IEnumerable<DuplicateCodeCluster> clusters, ClusterDisplayFlags displayFlags) {
			if (clusters == null) {
				return;
			}

			List<DuplicateCodeClusterTreeListNodeTag> bigClusters = new List<DuplicateCodeClusterTreeListNodeTag>();
			// Copied only to count the clusters for StartWork; the loop below enumerates the
			// original sequence again.
			List<DuplicateCodeCluster> clustersTmp = new List<DuplicateCodeCluster>(clusters);

			int count = clustersTmp.Count;
			StartWork(count);

			int clusterIndex = 0;
			int bigestClusterSize = 0;
			foreach (DuplicateCodeCluster cluster in clusters) {
				LogInfo("Loading {0} cluster", clusterIndex);

				if (IsStopping) {
					return;
				}

				HighResolutionTimer timer = HighResolutionTimer.StartNew();
				DuplicateCodeClusterInfo info = new DuplicateCodeClusterInfo(cluster);
				TreeListNode clusterTreeNode = AppendTreeListNode();
				DuplicateCodeClusterTreeListNodeTag clusterTag = CreateDuplicateCodeClusterTag(clusterTreeNode, info, displayFlags);
				clusterIndex++;
				ProgressWork(clusterIndex);

				if(clusterTag.DuplicateCodeClusterInfo.LineCountComplexity > bigestClusterSize) {
					bigestClusterSize = clusterTag.DuplicateCodeClusterInfo.LineCountComplexity;
				}
				
				
				// Every tag is kept, not just the large ones, so each one receives MaxComplexity
				// below.
				bigClusters.Add(clusterTag);

				double time = timer.Stop();

				LogInfo("Cluster loaded in {0} sec...", time);

			}
			
			// Stopping during this pass leaves the remaining tags without MaxComplexity set.
			foreach (DuplicateCodeClusterTreeListNodeTag item in bigClusters) {
				if (IsStopping) {
					return;
				}
				item.DuplicateCodeClusterInfo.MaxComplexity = bigestClusterSize;
			}
			
		}
		/// <summary>
		/// Three-level tree of project nodes, file nodes under them, and clusters under those.
		/// Progress counts projects, so the inner AddClustersGroupedByFile is told not to report
		/// its own.
		/// </summary>
		void AddClustersGroupedByFileAndProject(SolutionElement solution, IEnumerable<DuplicateCodeCluster> clusters, ClusterDisplayFlags displayFlags) {
			DuplicateCodeClusterFileGroup clustersGroup = GroupClustersByFile(clusters);
			DuplicateCodeClusterProjectGroup projectClustersGroup = GroupClustersByProject(clustersGroup);

			StartWork(projectClustersGroup.Keys.Count);

			int projectIndex = 0;
			foreach (string projectPath in projectClustersGroup.Keys) {
				if (IsStopping) {
					return;
				}

				TreeListNode projectTreeNode = null;
				// An empty project path creates no project node, so those files are appended at
				// the root.
				if (!string.IsNullOrEmpty(projectPath)) {
					projectTreeNode = AppendTreeListNode();
					ProjectTreeListNodeTag projectTag = new ProjectTreeListNodeTag(projectTreeNode, projectPath);
					projectTag.Icons = _TreeListImages;
					projectTreeNode.Tag = projectTag;
				}
				else {
					projectTreeNode = null;
				}

				DuplicateCodeClusterFileGroup fileGroup = projectClustersGroup[projectPath];
				AddClustersGroupedByFile(solution, projectTreeNode, fileGroup, displayFlags, false);

				projectIndex++;
				ProgressWork(projectIndex);
			}
		}
		/// <summary>
		/// Two-level tree of project nodes over their clusters, with progress counted per project;
		/// clusters with an empty project path go to the root.
		/// </summary>
		void AddClustersGroupedByProject(SolutionElement solution, IEnumerable<DuplicateCodeCluster> clusters, ClusterDisplayFlags displayFlags) {
			DuplicateCodeClusterProjectPathGroup clusterParent = GroupClustersByProjectPath(clusters);

			StartWork(clusterParent.Keys.Count);

			int projectIndex = 0;
			foreach (string projectPath in clusterParent.Keys) {
				if (IsStopping) {
					return;
				}
				TreeListNode projectTreeNode = null;
				if (!string.IsNullOrEmpty(projectPath)) {
					projectTreeNode = AppendTreeListNode();
					ProjectTreeListNodeTag projectTag = new ProjectTreeListNodeTag(projectTreeNode, projectPath);
					projectTag.Icons = _TreeListImages;
					projectTreeNode.Tag = projectTag;
				}
				else {
					projectTreeNode = null;
				}
				List<DuplicateCodeCluster> clustersGroup = clusterParent[projectPath];
				AddClustersGroup(solution, projectTreeNode, clustersGroup, displayFlags, false);
				projectIndex++;
				ProgressWork(projectIndex);
			}
		}
		void AddClustersGroupedByFile(SolutionElement solution, IEnumerable<DuplicateCodeCluster> clusters, ClusterDisplayFlags displayFalgs) {
			DuplicateCodeClusterFileGroup group = GroupClustersByFile(clusters);
			AddClustersGroupedByFile(solution, null, group, displayFalgs, true);
		}
		/// <summary>
		/// Appends a file node per key under parent (the root when parent is null) and puts that
		/// file's clusters under it. An empty file path gives no file node, and those clusters are
		/// appended at the root rather than under parent.
		/// </summary>
		void AddClustersGroupedByFile(SolutionElement solution, TreeListNode parent, DuplicateCodeClusterFileGroup group, ClusterDisplayFlags displayFlags, bool invokeProgress) {
			// invokeProgress is true only on a top-level call, so progress isn't restarted inside
			// the project loop.
			if (invokeProgress) {
				StartWork(group.Keys.Count);
			}
			int fileIndex = 0;
			foreach (SourceFileInfo sourceFileInfo in group.Keys) {
				if (IsStopping) {
					return;
				}

				TreeListNode fileTreeNode;
				string filePath = sourceFileInfo.FilePath;
				if (!string.IsNullOrEmpty(filePath)) {
					fileTreeNode = AppendTreeListNode(parent);
					FileTreeListNodeTag fileTag = new FileTreeListNodeTag(fileTreeNode, filePath);
					fileTag.Icons = _TreeListImages;
					fileTreeNode.Tag = fileTag;
				}
				else {
					fileTreeNode = null;
				}
				List<DuplicateCodeCluster> fileGroup = group[sourceFileInfo];
				AddClustersGroup(solution, fileTreeNode, fileGroup, displayFlags, false);

				fileIndex++;
				if (invokeProgress) {
					ProgressWork(fileIndex);
				}
			}
		}
		/// <summary>
		/// Appends one cluster node per cluster under parentNode and fills it with its duplicates.
		/// The list copy exists only to count clusters for StartWork.
		/// </summary>
		void AddClustersGroup(SolutionElement solution, DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode parentNode, IEnumerable<DuplicateCodeCluster> clusters, ClusterDisplayFlags displayFlags, bool invokeProgress) {
			if (clusters == null) {
				return;
			}
			if (invokeProgress) {
				StartWork(new List<DuplicateCodeCluster>(clusters).Count);
			}


			int clusterIndex = 0;
			foreach (DuplicateCodeCluster cluster in clusters) {
				if (IsStopping) {
					return;
				}
				TreeListNode clusterTreeNode = AppendTreeListNode(parentNode);
				DuplicateCodeClusterTreeListNodeTag clusterTag = CreateDuplicateCodeClusterTag(clusterTreeNode, cluster, displayFlags);
				AddClusterDuplicates(solution, clusterTag, clusterTreeNode, cluster.Duplicates, displayFlags);
				
				clusterIndex++;
				if (invokeProgress) {
					ProgressWork(clusterIndex);
				}
			}
		}
		/// <summary>
		/// With ShowProject set, duplicates inside each cluster are further split by project. The
		/// linear view never reaches here, so this applies to grouped views only.
		/// </summary>
		void AddClusterDuplicates(SolutionElement solution, DuplicateCodeClusterTreeListNodeTag clusterTag, TreeListNode clusterTreeNode, IEnumerable<DuplicateCodeItem> duplicates, ClusterDisplayFlags displayFlags) {
			if (IsFlagSet(displayFlags, ClusterDisplayFlags.ShowProject)) {
				AddDuplicatesGroupedByProject(solution, clusterTag, clusterTreeNode, duplicates);
			} else {
				AddClusterDuplicatesGroup(solution, clusterTag, clusterTreeNode, duplicates);
			}
		}
		/// <summary>
		/// For each project a project node is added under the cluster node. Duplicates with an
		/// empty project path go straight under the cluster node instead.
		/// </summary>
		void AddDuplicatesGroupedByProject(SolutionElement solution, DuplicateCodeClusterTreeListNodeTag clusterTag, TreeListNode clusterTreeNode, IEnumerable<DuplicateCodeItem> duplicates) {
			DuplicateCodeItemProjectGroup group = GroupByProjectPath(duplicates);
			foreach (string projectPath in group.Keys) {
				if (IsStopping) {
					return;
				}

				TreeListNode duplicatesIemsGroupNode = null;
				if (!string.IsNullOrEmpty(projectPath)) {
					duplicatesIemsGroupNode = AppendTreeListNode(clusterTreeNode);
					ProjectTreeListNodeTag projectTag = new ProjectTreeListNodeTag(duplicatesIemsGroupNode, projectPath);
					projectTag.Icons = _TreeListImages;
					duplicatesIemsGroupNode.Tag = projectTag;
				}
				else {
					duplicatesIemsGroupNode = clusterTreeNode;
				}

				List<DuplicateCodeItem> groupItems = group[projectPath];
				AddClusterDuplicatesGroup(solution, clusterTag, duplicatesIemsGroupNode, groupItems);
			}
		}
		/// <summary>
		/// Each duplicate becomes a leaf node whose tag is resolved against the solution.
		/// </summary>
		void AddClusterDuplicatesGroup(SolutionElement solution, DuplicateCodeClusterTreeListNodeTag clusterTag, TreeListNode clusterTreeNode, IEnumerable<DuplicateCodeItem> duplicates) {
			foreach (DuplicateCodeItem duplicate in duplicates) {
				if (IsStopping) {
					return;
				}

				TreeListNode duplicateTreeNode = null;
				if (_TreeList != null) {
					duplicateTreeNode = AppendTreeListNode(clusterTreeNode);
				}

				DuplicateCodeItemTreeListNodeTag duplicateTag = CreateDuplicateCodeItemTreeListNodeTag(solution, clusterTag, duplicateTreeNode, duplicate);
				duplicateTreeNode.Tag = duplicateTag;
			}
		}
		/// <summary>
		/// Collects cluster nodes through the tag class's GetClusterNodes into a list, which fixes
		/// the count used for progress, then asks each tag to check consolidation. Each check is
		/// wrapped in RunInTryCatch, and IsStopping is tested both before and after it.
		/// </summary>
		void CheckConsolidationsAvailabilityThreadMethod(TreeListNodes nodes) {
			List<TreeListNode> cs = new List<TreeListNode>(DuplicateCodeClusterTreeListNodeTag.GetClusterNodes(nodes));
			int count = cs.Count;
			StartWork(count);
			for (int i = 0; i < count; i++) {
				TreeListNode node = cs[i];
				DuplicateCodeClusterTreeListNodeTag clusterTag = node.Tag as DuplicateCodeClusterTreeListNodeTag;
				if (IsStopping) {
					break;
				}
				RunInTryCatch(delegate {
					clusterTag.CheckConsolidationAvailability();
				});
				// Progress is reported as the number of clusters checked so far, so the last value
				// sent is count.
				ProgressWork(i + 1);
				if (IsStopping) {
					break;
				}
			}
		}

		/// <summary>
		/// Overload for callers with no tree node; the tag is created with a null node.
		/// </summary>
		public DuplicateCodeItemTreeListNodeTag CreateDuplicateCodeItemTreeListNodeTag(SolutionElement solution, DuplicateCodeClusterTreeListNodeTag clusterTag, DuplicateCodeItem item) {
			return CreateDuplicateCodeItemTreeListNodeTag(solution, clusterTag, null, item);
		}
		/// <summary>
		/// With a solution, the source file is looked up by path in it; without one, a SourceFile
		/// is built from the path alone. The tag always receives the shared image collection.
		/// </summary>
		public DuplicateCodeItemTreeListNodeTag CreateDuplicateCodeItemTreeListNodeTag(SolutionElement solution, DuplicateCodeClusterTreeListNodeTag clusterTag, TreeListNode treeNode, DuplicateCodeItem item) {
			SourceFile sourceFile = null;
			if (solution != null) {
				sourceFile = solution.FindSourceFile(item.FilePath);
			}
			else {
				sourceFile = new SourceFile(item.FilePath);
			}
			return new DuplicateCodeItemTreeListNodeTag(clusterTag, treeNode, sourceFile, item) { Icons = _TreeListImages };
		}

		/// <summary>
		/// Dictionary key that pairs a file path with a project path.
		/// </summary>
		private class SourceFileInfo {
			private int? _Key;

			public SourceFileInfo(string filePath, string projectPath) {
				FilePath = filePath;
				ProjectPath = projectPath;
			}

			public string FilePath { get; set; }
			public string ProjectPath { get; set; }
			/// <summary>
			/// The hash is computed once from the concatenated paths and cached in _Key, so a key's
			/// paths must not change after it is added to a dictionary. Concatenation lets
			/// ("ab","c") and ("a","bc") share a hash, but Equals still tells them apart.
			/// </summary>
			public int GetKey() {
				if (_Key.HasValue) {
					return _Key.Value;
				}
				string filePath = FilePath == null ? string.Empty : FilePath;
				string projectPath = ProjectPath == null ? string.Empty : ProjectPath;
				string key = filePath + projectPath;
				_Key = key.GetHashCode();
				return _Key.Value;
			}
			public override int GetHashCode() {
				return GetKey();
			}
			/// <summary>
			/// Two infos count as equal when both their file paths and their project paths match.
			/// </summary>
			public override bool Equals(object obj) {
				SourceFileInfo info = obj as SourceFileInfo;
				if (info != null) {
					return string.Equals(info.FilePath, FilePath) && string.Equals(info.ProjectPath, ProjectPath);
				}
				// An object that isn't a SourceFileInfo falls back to reference equality.
				return base.Equals(obj);
			}
		}
		/// <summary>
		/// Named dictionary types for the structures built by the grouping methods.
		/// </summary>
		private class DuplicateCodeClusterFileGroup : Dictionary<SourceFileInfo, List<DuplicateCodeCluster>> { }
		private class DuplicateCodeClusterProjectGroup : Dictionary<string, DuplicateCodeClusterFileGroup> { }
		private class DuplicateCodeClusterProjectPathGroup : Dictionary<string, List<DuplicateCodeCluster>> { }
		private class DuplicateCodeItemProjectGroup : Dictionary<string, List<DuplicateCodeItem>> { }
		/// <summary>
		/// Delegate type for the append lambda, so it can be handed to Control.Invoke and its
		/// result read back.
		/// </summary>
		delegate TreeListNode AppendTreeListNodeInvokeDelegate();
		
		#endregion

		#region Static Helper Methods
		/// <summary>
		/// Static counterpart that needs no worker: it clears the sort and then reapplies the sort
		/// that matches the view.
		/// </summary>
		public static void RefreshSorting(TreeList treeList, ImageCollectionBase treeListImages, ClusterDisplayFlags displayFlags) {
			ClearTreeListSorting(treeList);
			UpdateTreeListDisplayOptions(treeList, treeListImages, displayFlags);
		}
		public static void ClearTreeListSorting(TreeList treeList) {
			if (treeList == null) {
				return;
			}
			// Only the first column is ever sorted on.
			treeList.Columns[0].SortOrder = SortOrder.None;
		}
		/// <summary>
		/// Linear view hides root lines and state images and sorts column 0 descending. Grouped
		/// view shows all tree lines and state images and turns sorting off. AutoNodeHeight is off
		/// in both.
		/// </summary>
		public static void UpdateTreeListDisplayOptions(TreeList treeList, ImageCollectionBase treeListImages, ClusterDisplayFlags displayFlags) {
			if (IsFlagSet(displayFlags, ClusterDisplayFlags.LinearView)) {
				treeList.TreeLineStyle = LineStyle.Horizontal;
				treeList.OptionsView.ShowRoot = false;
				treeList.OptionsBehavior.AutoNodeHeight = false;
				treeList.StateImageList = null;
				treeList.Columns[0].SortOrder = SortOrder.Descending;
			}
			else {
				treeList.TreeLineStyle = LineStyle.All;
				treeList.OptionsView.ShowRoot = true;
				treeList.OptionsBehavior.AutoNodeHeight = false;
				treeList.StateImageList = treeListImages;
				treeList.Columns[0].SortOrder = SortOrder.None;
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Queues the rebuild through RunWork. Inside the lock, sorting is cleared before building
		/// and restored afterwards by the display options, which sort column 0 descending again in
		/// linear view.
		/// </summary>
		public void DisplayClusters(SolutionElement solution, IEnumerable<DuplicateCodeCluster> clusters, ClusterDisplayFlags displayFlags) {
			RunWork(delegate {
				LogInfo("Loading clusters...");
				lock (_TreeList) {
					ClearTreeListSorting();
					DisplayClustersThreadMethod(solution, clusters, displayFlags);
					UpdateTreeListDisplayOptions(displayFlags);
				}
				LogInfo("Finished");
			}, new BackgroundThreadWorkState("Merging", "Merging..."));
		}
		/// <summary>
		/// Same lock-and-sort pattern as DisplayClusters, but it works on the nodes already in the
		/// tree instead of rebuilding them.
		/// </summary>
		public void CheckConsolidationAvailability(ClusterDisplayFlags displayFlags) {
			RunWork(delegate {
				
				LogInfo("Checking consolidation availability ...");

				lock (_TreeList) {
					ClearTreeListSorting();
					CheckConsolidationsAvailabilityThreadMethod(_TreeList.Nodes);
					UpdateTreeListDisplayOptions(displayFlags);
				}

				LogInfo("Finished");
			}, new BackgroundThreadWorkState("Checking", "Checking..."));
		}

		/// <summary>
		/// Returns the inherited IsWorking flag.
		/// </summary>
		public bool IsLoadingData() {
			return IsWorking;
		}
		#endregion
	}
}
