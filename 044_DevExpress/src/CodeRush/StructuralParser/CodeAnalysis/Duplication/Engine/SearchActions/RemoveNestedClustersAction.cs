/*
 * Search step that removes every cluster whose duplicates all lie inside the duplicates of another
 * cluster. Each cluster not yet marked is compared with every other unmarked cluster, and
 * CheckNestedCluster decides containment. Marked indexes gather in a set during the scan and are
 * removed only afterwards, so the list is never changed while it is indexed.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.SearchActions {
  class RemoveNestedClustersAction : DuplicateCodeSearcherAction {
    #region Nested Clusters
    private void RemoveNestedClusters(List<DuplicateCodeCluster> clusters) {
      if (clusters == null)
        return;
      int clustersCount = clusters.Count;
      if (clustersCount == 0)
        return;
      // we can't delete clusters while iterating, so we preserve clusters to the delete on a temp hash
      // if that hash will not be empty we will remove clusters by preserved indexes
      DictionaryBasedHashSet<int> clustersToRemove = new DictionaryBasedHashSet<int>();
      for (int i = 0; i < clustersCount; i++) {
        // A cluster already marked for removal is skipped as an outer candidate as well, so it
        // cannot mark any further clusters.
        if (clustersToRemove.Contains(i))
          continue;
        DuplicateCodeCluster cluster = clusters[i];
        CollectNestedClusters(clustersToRemove, cluster, clusters);
      }
      List<int> sortedClusters = new List<int>(clustersToRemove);
      int sortedClustersCount = sortedClusters.Count;
      if (sortedClustersCount == 0)
        return;
      // Removal runs from the highest index down so that earlier indexes stay valid. For example,
      // with marks {1, 3}, index 3 is removed first and index 1 still points at the same cluster.
      sortedClusters.Sort();
      for (int i = sortedClustersCount - 1; i >= 0; i--) {
        int idx = sortedClusters[i];
        clusters.RemoveAt(idx);
      }
    }
    private void CollectNestedClusters(DictionaryBasedHashSet<int> clustersToRemove, DuplicateCodeCluster cluster, List<DuplicateCodeCluster> clusters) {
      int count = clusters.Count;
      for(int i = 0; i < count; i++) {
        if(clustersToRemove.Contains(i))
          continue;
        DuplicateCodeCluster checkCluster = clusters[i];
        // Reference equality skips comparing a cluster with itself.
        if (cluster == checkCluster)
          continue;
        if (CheckNestedCluster(cluster, checkCluster)) {
          // can't remove item, delete this cluster later
          clustersToRemove.Add(i);
        }
      }
    }
    void SortByFile(List<DuplicateCodeItem> items) {
      if(items == null)
        return;
      Comparison<DuplicateCodeItem> comparison = new Comparison<DuplicateCodeItem>((first, second) => {
        // A null item sorts as an empty path, which puts it before every named file.
        string firstPath = first == null ? string.Empty : first.FilePath;
        string secondPath = second == null ? string.Empty : second.FilePath;
        // The final true makes the path comparison ignore case.
        return string.Compare(firstPath, secondPath, true);
      });
      items.Sort(comparison);
    }
    private bool CheckNestedCluster(DuplicateCodeCluster cluster, DuplicateCodeCluster checkCluster) {
      if (cluster == null || checkCluster == null)
        return false;
      // Equal counts are required, and they also guarantee that checkDuplicates[i] exists for
      // every i in the loop below.
      if (cluster.DuplicatesCount != checkCluster.DuplicatesCount) {
        return false;
      }
      //sort by file
      List<DuplicateCodeItem> sourceDuplicates = new List<DuplicateCodeItem>(cluster.Duplicates);
      // Both copies are sorted by file so that items at the same index can be paired, and the
      // cluster's own list is left unchanged.
      SortByFile(sourceDuplicates);

      List<DuplicateCodeItem> checkDuplicates = new List<DuplicateCodeItem>(checkCluster.Duplicates);
      SortByFile(checkDuplicates);
      // if all items from the nested cluster falls in the same items in the grand cluster, 
      // mark nested cluster to remove
      for(int i = 0; i < sourceDuplicates.Count; i++) {
        DuplicateCodeItem sourceItem = sourceDuplicates[i];
        DuplicateCodeItem compareItem = checkDuplicates[i];
        // Each outer item's Range.FastContains must accept the paired inner item's range, and the
        // paths must match ignoring case. One failing pair means not nested.
        if(!sourceItem.Range.FastContains(compareItem.Range)) {
          return false;
        }
        if (string.Compare(sourceItem.FilePath, compareItem.FilePath, true) != 0) {
          return false;
        }
      }
      return true;
    }
    #endregion
    protected override string GetStartLogMessage() {
      return "Remove nested clusters ...";
    }
    protected override void PerformStep() {
      // remove nested clusters
      RemoveNestedClusters(Context.Clusters);
    }
  }
}
