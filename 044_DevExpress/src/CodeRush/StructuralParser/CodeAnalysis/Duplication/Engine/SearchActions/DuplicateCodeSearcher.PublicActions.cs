/*
 * Runs the steps of a duplicate-code search, each action reading and writing a shared Context in
 * PerformStep. One step gathers every cached file's fingerprints into AllVectors, the next buckets
 * them by HashCode into AllVectorsHash, and the next turns each bucket of two or more into a
 * cluster. Close matching splits clusters into groups whose items fully match. Pruning steps drop
 * repeated file-and-range items, overlapping items in one file, and clusters of one item or none.
 * Each step needs the Context value that an earlier step produced.
 */
using System;
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.SearchActions {
	/// <summary>
	/// The set of file-and-range pairs already seen is shared by all clusters, so an item at a
	/// given file and range stays only in the first cluster, in list order, that holds it.
	/// </summary>
	class FilterClustersByFileAndRangeAction : DuplicateCodeSearcherAction {
		void FilterByFileAndRange(List<DuplicateCodeCluster> clusters) {
			DictionaryBasedHashSet<Tuple<string, SourceRange>> fileRangeHash = new DictionaryBasedHashSet<Tuple<string, SourceRange>>();
			foreach(DuplicateCodeCluster cluster in clusters) {
				FilterByFileAndRange(fileRangeHash, cluster);
			}
		}
		/// <summary>
		/// For each dropped item this records the count of items kept so far, not the item's own
		/// position, so removing in forward order hits exactly the dropped items. Example: A kept,
		/// B dropped and C dropped give positions 1, 1. Removing at 1 takes B and leaves A, C, then
		/// removing at 1 again takes C.
		/// </summary>
		void FilterByFileAndRange(DictionaryBasedHashSet<Tuple<string, SourceRange>> fileRangeHash, DuplicateCodeCluster cluster) {
			int addedCount = 0;
			List<int> invalidIndexes = new List<int>();
			for(int i = 0; i < cluster.DuplicatesCount; i++) {
				DuplicateCodeItem item = cluster.GetDuplicateItem(i);
				if(item == null || item.Nodes == null) {
					invalidIndexes.Add(addedCount);
					continue;
				}
				// The first node supplies the file, so an item with no nodes, or whose first node
				// has no file, is dropped.
				IElement firstElement = (IElement)LinqHelper.FirstOrDefault(item.Nodes);
				if(firstElement == null || firstElement.FirstFile == null) {
					invalidIndexes.Add(addedCount);
					continue;
				}
				SourceRange range = item.Range;
				string fileName = ((IElement)firstElement.FirstFile).Name;
				Tuple<string, SourceRange> hashTuple = new Tuple<string, SourceRange>(fileName, range);
				if(fileRangeHash.Contains(hashTuple)) {
					invalidIndexes.Add(addedCount);
					continue;
				}
				fileRangeHash.Add(hashTuple);
				addedCount++;
			}
			for(int i = 0; i < invalidIndexes.Count; i++) {
				cluster.RemoveAt(invalidIndexes[i]);
			}
		}
		protected override string GetStartLogMessage() {
			return "Filter by file and range ...";
		}
		protected override void PerformStep() {
			FilterByFileAndRange(Context.Clusters);
		}
	}
	class GenerateCharacteristicVectorsAction : DuplicateCodeSearcherAction {
		List<SourceFile> GetAllFiles(SolutionElement solution) {
			List<SourceFile> result = new List<SourceFile>();
			foreach(ProjectElement project in solution.AllProjects) {
				result.AddRange(GetAllFiles(project));
			}
			return result;
		}
		IEnumerable<SourceFile> GetAllFiles(ProjectElement project) {
			List<SourceFile> result = new List<SourceFile>();
			foreach(SourceFile file in project.AllFiles) {
				if(file != null) {
					result.Add(file);
				}
			}
			return result;
		}
		/// <summary>
		/// Concatenates the fingerprints file by file in project order; a file for which the
		/// solution cache returns no entry adds nothing.
		/// </summary>
		List<DuplicateCodeBlockFingerPrint> GenerateCharacteristicVectors(SolutionElement solution, SolutionDuplicateCodeCache solutionDataStore) {
			List<DuplicateCodeBlockFingerPrint> result = new List<DuplicateCodeBlockFingerPrint>();
			List<SourceFile> allFiles = GetAllFiles(solution);
			int fileCount = allFiles.Count;
			foreach(SourceFile file in allFiles) {
				FileDuplicateCodeCache fileInfo = solutionDataStore.GetFileInfo(file);
				if(fileInfo != null) {
					IEnumerable<DuplicateCodeBlockFingerPrint> allFileFingerPrints = fileInfo.GetFingerPrints();
					List<DuplicateCodeBlockFingerPrint> fileFingerPrints = new List<DuplicateCodeBlockFingerPrint>(allFileFingerPrints);
					result.AddRange(allFileFingerPrints);
				}
			}
			return result;
		}
		protected override string GetStartLogMessage() {
			return "Generating characteristic vectors...";
		}
		protected override string GetStopLogMessage(double actionTime) {
			return string.Format("Generated {0} vectors in {1} sec", Context.AllVectors.Count, actionTime);
		}
		protected override void PerformStep() {
			Context.AllVectors = GenerateCharacteristicVectors(Context.Solution, Context.SolutionCache);
		}
	}
	class GenerateCharacteristicVectorsHashesAction : DuplicateCodeSearcherAction {
		SourceRange GetRange(DuplicateCodeBlockFingerPrint vector) {
			if(vector == null) {
				return SourceRange.Empty;
			}
			return vector.Range;
		}
		/// <summary>
		/// Walks AllVectors from the end and drops vectors with no parent, no file or an empty
		/// range. For each file name and range it keeps only the first vector met, which is the
		/// last one in list order, and appends it under its HashCode. Example: v0 and v1 share a
		/// file and range, v2 lies elsewhere, and all have HashCode 5. The result is {5: [v2, v1]},
		/// with v0 skipped.
		/// </summary>
		Dictionary<int, List<DuplicateCodeBlockFingerPrint>> GenerateCharacteristicVectorsHashes(List<DuplicateCodeBlockFingerPrint> allVectors) {
			DictionaryBasedHashSet<Tuple<string, SourceRange>> fileRangeHash = new DictionaryBasedHashSet<Tuple<string, SourceRange>>();
			Dictionary<int, List<DuplicateCodeBlockFingerPrint>> result = new Dictionary<int, List<DuplicateCodeBlockFingerPrint>>();
			int count = allVectors.Count;
			for(int i = count - 1; i >= 0; i--) {
				DuplicateCodeBlockFingerPrint vector = allVectors[i];
				if(vector.Parent == null) {
					continue;
				}
				SourceFile file = vector.Parent.File;
				if(file == null) {
					continue;
				}
				SourceRange vectorRange = GetRange(vector);
				if(vectorRange.IsEmpty) {
					continue;
				}
				string fileName = ((BaseElement)file).Name;
				Tuple<string, SourceRange> hashTuple = new Tuple<string, SourceRange>(fileName, vectorRange);
				if(fileRangeHash.Contains(hashTuple)) {
					continue;
				}
				fileRangeHash.Add(hashTuple);
				int key = vector.HashCode;
				if(!result.TryGetValue(key, out var vectorList)) {
					vectorList = new List<DuplicateCodeBlockFingerPrint>();
					result.Add(key, vectorList);
				}
				vectorList.Add(vector);
			}
			return result;
		}
		protected override string GetStartLogMessage() {
			return "Generating hashes for characteristic vectors...";
		}
		protected override void PerformStep() {
			Context.AllVectorsHash = GenerateCharacteristicVectorsHashes(Context.AllVectors);
		}
	}
	class GroupDuplicateCodeClustersAction : DuplicateCodeSearcherAction {
		/// <summary>
		/// Removes buckets of fewer than two vectors from the dictionary passed in, which is the
		/// same object as Context.AllVectorsHash, then builds one cluster per remaining bucket.
		/// </summary>
		List<DuplicateCodeCluster> GroupDuplicateCodeClusters(Dictionary<int, List<DuplicateCodeBlockFingerPrint>> vectorHash) {
			// The keys are copied first because removing entries while enumerating Keys would
			// throw InvalidOperationException.
			int[] keyIndexes = new int[vectorHash.Keys.Count];
			vectorHash.Keys.CopyTo(keyIndexes, 0);
			foreach(int currentKey in keyIndexes) {
				List<DuplicateCodeBlockFingerPrint> vectorList = vectorHash[currentKey];
				if(vectorList.Count < 2) {
					vectorHash.Remove(currentKey);
				}
			}
			List<DuplicateCodeCluster> result = new List<DuplicateCodeCluster>();
			// A vector whose loaded nodes have no first element with a file adds no item, so a
			// cluster built here can end up with fewer than two items.
			foreach(int key in vectorHash.Keys) {
				DuplicateCodeCluster cluster = new DuplicateCodeCluster();
				CreateDuplicateCodeItems(cluster, vectorHash[key]);
				result.Add(cluster);
			}
			return result;
		}
		void CreateDuplicateCodeItems(DuplicateCodeCluster cluster, List<DuplicateCodeBlockFingerPrint> vectorList) {
			foreach(DuplicateCodeBlockFingerPrint vector in vectorList) {
				AddDuplicateCodeItem(cluster, vector);
			}
		}
		void AddDuplicateCodeItem(DuplicateCodeCluster cluster, DuplicateCodeBlockFingerPrint vector) {
			IEnumerable<IElement> nodes = vector.LoadNodes();
			DuplicateCodeItem item = CreateDuplicateCodeItem(vector, nodes);
			if(item != null) {
				cluster.AddDuplicate(item);
			}
		}
		/// <summary>
		/// Returns null when there are no nodes or the first node has no file. Otherwise the item
		/// takes its file name from that node, its project path when the node has a project, and
		/// its range from the fingerprint.
		/// </summary>
		DuplicateCodeItem CreateDuplicateCodeItem(DuplicateCodeBlockFingerPrint vector, IEnumerable<IElement> nodes) {
			IElement firstElement = (IElement)LinqHelper.FirstOrDefault(nodes);
			if(firstElement == null || firstElement.FirstFile == null) {
				return null;
			}
			DuplicateCodeItem item = new DuplicateCodeItem();
			item.AddNodes(nodes); 
			item.FirstNode = firstElement;
			item.FilePath = ((IElement)firstElement.FirstFile).Name;
			if(firstElement.Project != null) {
				item.ProjectPath = firstElement.Project.FilePath;
			}
			item.Range = vector.Range;
			return item;
		}
		protected override string GetStartLogMessage() {
			return "Creating duplicate code clusters ...";
		}
		protected override void PerformStep() {
			Context.Clusters = GroupDuplicateCodeClusters(Context.AllVectorsHash);
		}
	}
	static class LinqHelper {
		/// <summary>
		/// Stops at the first element without enumerating further, and returns default(T) for a
		/// null or empty sequence.
		/// </summary>
		public static T FirstOrDefault<T>(IEnumerable<T> elements) {
			if(elements == null) {
				return default(T);
			}
			foreach(T element in elements) {
				return element;
			}
			return default(T);
		}
		/// <summary>
		/// Copies the whole sequence into a list to reach its last element.
		/// </summary>
		public static T LastOrDefault<T>(IEnumerable<T> elements) {
			if(elements == null) {
				return default(T);
			}
			List<T> elementList = new List<T>(elements);
			int count = elementList.Count;
			if(count == 0) {
				return default(T);
			}
			return elementList[count - 1];
		}
	}
	class PerformClustersCloseMatchingAction : DuplicateCodeSearcherAction {
		/// <summary>
		/// Works on clusters from last to first, taking matching groups out of each one until at
		/// most one item remains, and returns only the new groups. Example: in A, B, C, D only A
		/// and D fully match. The first step pivots on D and yields [A, D], leaving B, C. The next
		/// step pivots on C, finds no match and yields null, so B is left behind and is not
		/// returned.
		/// </summary>
		List<DuplicateCodeCluster> PerformCloseMatching(List<DuplicateCodeCluster> result) {
			ISourceTreeResolver resolver = null; 
			if(result == null) {
				return new List<DuplicateCodeCluster>();
			}
			List<DuplicateCodeCluster> newClusters = new List<DuplicateCodeCluster>();
			int logicalClustersCount = result.Count;
			for(int i = logicalClustersCount - 1; i >= 0; i--) {
				DuplicateCodeCluster cluster = result[i];
				DuplicateCodeCluster newCluster = PerformCloseMatchingStep(resolver, cluster);
				// The first step has already run before the loop, so each pass stores the previous
				// group and then runs the next step; the last group is stored after the loop.
				while(cluster != null && cluster.DuplicatesCount > 1) {
					if(newCluster != null) {
						newClusters.Add(newCluster);
					}
					newCluster = PerformCloseMatchingStep(resolver, cluster);
				}
				if(newCluster != null) {
					newClusters.Add(newCluster);
				}
			}
			return newClusters;
		}
		/// <summary>
		/// Takes the last item as a pivot and moves every remaining item that fully matches it into
		/// a new cluster, with the pivot added last. The scan runs from the end so RemoveAt does
		/// not shift positions not yet scanned. A pivot with no match is discarded and null is
		/// returned.
		/// </summary>
		DuplicateCodeCluster PerformCloseMatchingStep(ISourceTreeResolver resolver, DuplicateCodeCluster cluster) {
			if(cluster == null || cluster.DuplicatesCount <= 1) {
				return null;
			}
			DuplicateCodeCluster result = new DuplicateCodeCluster();
			int duplicatesCount = cluster.DuplicatesCount;
			int indexToRemove = duplicatesCount - 1;
			DuplicateCodeItem itemToRemove = cluster.GetDuplicateItem(indexToRemove);
			cluster.RemoveAt(indexToRemove);
			duplicatesCount = cluster.DuplicatesCount;
			for(int i = duplicatesCount - 1; i >= 0; i--) {
				DuplicateCodeItem clusterItem = cluster.GetDuplicateItem(i);
				bool matchSuccessful = MatchBlocks(resolver, itemToRemove, clusterItem);
				if(matchSuccessful) {
					result.AddDuplicate(clusterItem);
					cluster.RemoveAt(i);
				}
			}
			if(result.DuplicatesCount > 0) {
				result.AddDuplicate(itemToRemove);
				return result;
			}
			return null;
		}
		/// <summary>
		/// Only a full match counts, so a partial match, or either item being null, gives false.
		/// </summary>
		bool MatchBlocks(ISourceTreeResolver resolver, DuplicateCodeItem first, DuplicateCodeItem second) {
			if(first == null || second == null)
				return false; 
			IDuplicateCodeBlockMatchingStrategy matchStrategy = new StrictDuplicateCodeBlockMatching(resolver);
			IElementCollection firstElements = GetNodesToMatch(first);
			IElementCollection secondElements = GetNodesToMatch(second);
			DuplicateCodeBlockMatchingResult matchResult = matchStrategy.Match(firstElements, secondElements);
			return matchResult.FullMatch;
		}
		/// <summary>
		/// A lone method node is compared through its CodeChildren, not as the method element; any
		/// other node list is compared as it is.
		/// </summary>
		IElementCollection GetNodesToMatch(DuplicateCodeItem item) {
			List<IElement> nodes = new List<IElement>(item.Nodes);
			if(nodes.Count == 1 && nodes[0] is IMethodElement) {
				return ToIElementCollection(nodes[0].CodeChildren);
			}
			return ToIElementCollection(item.Nodes);
		}
		IElementCollection ToIElementCollection(IEnumerable<IElement> elements) {
			IElementCollection result = new IElementCollection();
			foreach(IElement element in elements) {
				result.Add(element);
			}
			return result;
		}
		protected override string GetStartLogMessage() {
			return "Close matching for clusters ...";
		}
		protected override void PerformStep() {
			Context.Clusters = PerformCloseMatching(Context.Clusters);
		}
	}
	class RemoveClustersIntersectingItemsAction : DuplicateCodeSearcherAction {
		/// <summary>
		/// Keeps each item's original position in the cluster, so removal by index still works
		/// after grouping and sorting.
		/// </summary>
		class DuplicateCodeItemWrapper {
			int index;
			DuplicateCodeItem item;
			public DuplicateCodeItemWrapper(int index, DuplicateCodeItem item) {
				Index = index;
				Item = item;
			}
			/// <summary>
			/// Orders by original position, with nulls first.
			/// </summary>
			public static Comparison<DuplicateCodeItemWrapper> GetComparison() {
				Comparison<DuplicateCodeItemWrapper> result = new Comparison<DuplicateCodeItemWrapper>(delegate (DuplicateCodeItemWrapper first, DuplicateCodeItemWrapper second) {
					if(first == null && second == null) {
						return 0;
					}
					if(first == null) {
						return -1;
					}
					if(second == null) {
						return 1;
					}
					return first.Index.CompareTo(second.Index);
				});
				return result;
			}
			public int Index {
				get { return index; }
				set { index = value; }
			}
			public DuplicateCodeItem Item {
				get { return item; }
				set { item = value; }
			}
		}
		void RemoveIntersectingItems(List<DuplicateCodeCluster> clusters) {
			if(clusters == null) {
				return;
			}
			foreach(DuplicateCodeCluster cluster in clusters) {
				RemoveIntersectingItems(cluster);
			}
		}
		/// <summary>
		/// Marks overlapping items within each file, then removes the marked positions from the
		/// highest down so that each RemoveAt leaves the lower positions valid.
		/// </summary>
		void RemoveIntersectingItems(DuplicateCodeCluster cluster) {
			if(cluster == null || cluster.DuplicatesCount == 0) {
				return;
			}
			List<DuplicateCodeItemWrapper> duplicateWrappers = new List<DuplicateCodeItemWrapper>();
			int count = cluster.DuplicatesCount;
			for(int i = 0; i < count; i++) {
				duplicateWrappers.Add(new DuplicateCodeItemWrapper(i, cluster.GetDuplicateItem(i)));
			}
			List<DuplicateCodeItemWrapper> indexesToRemove = new List<DuplicateCodeItemWrapper>();
			Comparison<DuplicateCodeItemWrapper> duplicateWrapperComparison = DuplicateCodeItemWrapper.GetComparison();
			Dictionary<string, List<DuplicateCodeItemWrapper>> groupedDuplicateWrappers = GroupByFile(duplicateWrappers);
			foreach(List<DuplicateCodeItemWrapper> wrappersForFile in groupedDuplicateWrappers.Values) {
				List<DuplicateCodeItemWrapper> wrappersToRemove = GetIntersectingItemsToRemove(wrappersForFile);
				if(wrappersToRemove != null) {
					indexesToRemove.AddRange(wrappersToRemove);
				}
			}
			indexesToRemove.Sort(duplicateWrapperComparison);
			count = indexesToRemove.Count;
			for(int i = count - 1; i >= 0; i--) {
				cluster.RemoveAt(indexesToRemove[i].Index);
			}
		}
		Dictionary<string, List<DuplicateCodeItemWrapper>> GroupByFile(List<DuplicateCodeItemWrapper> duplicateWrappers) {
			// Paths are compared ignoring case under the current culture, so paths that differ
			// only in letter case fall into one group.
			Dictionary<string, List<DuplicateCodeItemWrapper>> result = new Dictionary<string, List<DuplicateCodeItemWrapper>>(StringComparer.CurrentCultureIgnoreCase);
			foreach(DuplicateCodeItemWrapper wrapper in duplicateWrappers) {
				string key = wrapper.Item.FilePath;
				if(!result.TryGetValue(key, out var wrappers)) {
					wrappers = new List<DuplicateCodeItemWrapper>();
					result.Add(key, wrappers);
				}
				wrappers.Add(wrapper);
			}
			return result;
		}
		/// <summary>
		/// Sorts one file's items by range start, then by end. Each item whose range intersects
		/// that of the item just before it is marked, even if that item is itself marked, so the
		/// first item in sorted order is never marked. Example: ranges 10-20, 15-30 and 40-50 mark
		/// only 15-30.
		/// </summary>
		List<DuplicateCodeItemWrapper> GetIntersectingItemsToRemove(List<DuplicateCodeItemWrapper> items) {
			if(items == null) {
				return null;
			}
			Comparison<DuplicateCodeItemWrapper> comparisonInstance = new Comparison<DuplicateCodeItemWrapper>(delegate (DuplicateCodeItemWrapper first, DuplicateCodeItemWrapper second) {
				if(first == null && second == null) {
					return 0;
				}
				if(first == null) {
					return -1;
				}
				if(second == null) {
					return 1;
				}
				int comparisonResult = first.Item.Range.Start.CompareTo(second.Item.Range.Start);
				if(comparisonResult == 0) {
					comparisonResult = first.Item.Range.End.CompareTo(second.Item.Range.End);
				}
				return comparisonResult;
			});
			items.Sort(comparisonInstance);
			List<DuplicateCodeItemWrapper> result = new List<DuplicateCodeItemWrapper>();
			int count = items.Count;
			for(int i = count - 1; i > 0; i--) {
				DuplicateCodeItemWrapper previous = items[i - 1];
				DuplicateCodeItemWrapper current = items[i];
				if(HasCommonLocation(previous.Item, current.Item)) {
					result.Add(current);
				}
			}
			return result;
		}
		bool HasCommonLocation(DuplicateCodeItem first, DuplicateCodeItem second) {
			return second.Range.IntersectsWith(first.Range); 
		}
		protected override string GetStartLogMessage() {
			return "Removing intersecting items ...";
		}
		protected override void PerformStep() {
			RemoveIntersectingItems(Context.Clusters);
		}
	}
	class RemoveEmptyClustersAction : DuplicateCodeSearcherAction {
		/// <summary>
		/// Drops clusters of one item as well as empty ones, walking backwards so RemoveAt does not
		/// shift clusters that have not been checked yet.
		/// </summary>
		void RemoveEmptyClusters(List<DuplicateCodeCluster> clusters) {
			if(clusters == null) {
				return;
			}
			int initialClustersCount = clusters.Count;
			for(int i = initialClustersCount - 1; i >= 0; i--) {
				DuplicateCodeCluster cluster = clusters[i];
				if(cluster.DuplicatesCount <= 1) {
					clusters.RemoveAt(i);
				}
			}
		}
		protected override string GetStartLogMessage() {
			return "Removing empty clusters ...";
		}
		protected override void PerformStep() {
			RemoveEmptyClusters(Context.Clusters);
		}
	}
}
