/*
 * Collects the duplicate-code items and whole clusters that were dropped, then reports which files
 * they touched. Callers register each removal through the two Register methods. GetAffectedFiles
 * later walks both lists and passes every file path through the AddFilePath overloads into one
 * set. Paths are lower-cased first, so paths that differ only in letter case count once.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode
{
    /// <summary>
    /// Pairs a removed item with the cluster it belonged to; only Item is read when computing
    /// affected files.
    /// </summary>
    public class RemovedDuplicateCodeItem
    {
        public DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeCluster Cluster { get; set; }
        public DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeItem Item { get; set; }
    }

    public class DuplicateCodeItemsRemovedEventArgs
    {
        List<RemovedDuplicateCodeItem> _RemovedItems;
        List<DuplicateCodeCluster> _RemovedClusters;

        public DuplicateCodeItemsRemovedEventArgs()
        {
            _RemovedItems = new List<RemovedDuplicateCodeItem>();
            _RemovedClusters = new List<DuplicateCodeCluster>();
        }

        /// <summary>
        /// A null sequence adds nothing; each item goes through the single-item overload.
        /// </summary>
        void AddFilePaths(DictionaryBasedHashSet<string> affectedFiles, IEnumerable<DuplicateCodeItem> items)
        {
            if (items == null)
                return;
            foreach (DuplicateCodeItem item in items)
                AddFilePath(affectedFiles, item);
        }

        void AddFilePath(DictionaryBasedHashSet<string> affectedFiles, DuplicateCodeItem item)
        {
            if (item == null)
                return;
            AddFilePath(affectedFiles, item.FilePath);
        }

        /// <summary>
        /// Lower-casing before the lookup keeps "A.cs" and "a.cs" from both landing in the set; the
        /// Contains check then stores each path once.
        /// </summary>
        void AddFilePath(DictionaryBasedHashSet<string> affectedFiles, string filePath)
        {
            if (affectedFiles == null)
                return;
            if (filePath != null)
                filePath = filePath.ToLower();
            if (!affectedFiles.Contains(filePath))
                affectedFiles.Add(filePath);
        }

        public void RegisterRemovedItem(RemovedDuplicateCodeItem item)
        {
            _RemovedItems.Add(item);
        }

        public void RegisterRemovedCluster(DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeCluster cluster)
        {
            _RemovedClusters.Add(cluster);
        }

        /// <summary>
        /// Built fresh on each call. Example: a removed item in "Src\A.cs" plus a removed cluster
        /// whose duplicates sit in "src\a.cs" and "B.cs" yields two entries, "src\a.cs" and "b.cs".
        /// </summary>
        public IEnumerable<string> GetAffectedFiles()
        {
            DictionaryBasedHashSet<string> result = new DictionaryBasedHashSet<string>();
            if (_RemovedItems != null)
            {
                foreach (RemovedDuplicateCodeItem duplicateCodeItemWithCluster in _RemovedItems)
                    AddFilePath(result, duplicateCodeItemWithCluster.Item);
            }
            if(RemovedClusters != null)
            {
                foreach (DuplicateCodeCluster removedCluster in RemovedClusters)

                    AddFilePaths(result, removedCluster.Duplicates);
            }
            return result;
        }
        /// <summary>
        /// Both properties hand out the internal lists themselves, not copies.
        /// </summary>
        public IEnumerable<RemovedDuplicateCodeItem> RemovedItems { get { return _RemovedItems; } }
        public IEnumerable<DuplicateCodeCluster> RemovedClusters { get { return _RemovedClusters; } }
    }
}
