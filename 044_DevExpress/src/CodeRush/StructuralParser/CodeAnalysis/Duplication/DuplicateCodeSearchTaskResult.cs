/*
 * Collects the clusters one duplicate search produced, together with its elapsed Time. The
 * built-in sorts order clusters by descending DuplicatesCount or LineCountComplexity, and
 * BuildClusterIndex numbers them 1 to n in their current order. Indexes are therefore fixed at the
 * time BuildClusterIndex is called; later sorts or removals do not renumber them.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeSearchTaskResult
    {
        private double _Time;
        private List<DuplicateCodeCluster> _Clusters;

        public DuplicateCodeSearchTaskResult()
        {
            _Clusters = new List<DuplicateCodeCluster>();
        }

        public void AddCluster(DuplicateCodeCluster cluster)
        {
            _Clusters.Add(cluster);
        }
        public void AddClusters(IEnumerable<DuplicateCodeCluster> clusters)
        {
            _Clusters.AddRange(clusters);
        }

        /// <summary>
        /// Sorts in descending order of DuplicatesCount: clusters with counts 3 and 5 end up as 5,
        /// then 3. Comparer&lt;object&gt;.Default places null entries ahead of all non-null ones.
        /// </summary>
        public void SortClusters()
        {
            Comparison<DuplicateCodeCluster> comparison =
                (first, second) =>
                {
                    if (first == null || second == null)
                        return Comparer<object>.Default.Compare(first, second);
                    else
                        return second.DuplicatesCount.CompareTo(first.DuplicatesCount);
                };

            SortClusters(comparison);
        }
        /// <summary>
        /// List.Sort is not stable, so clusters that compare equal may change their relative order.
        /// </summary>
        public void SortClusters(Comparison<DuplicateCodeCluster> comparison)
        {
            _Clusters.Sort(comparison);
        }

        /// <summary>
        /// Sorts in descending order of LineCountComplexity, with null entries placed first in the
        /// same way as SortClusters.
        /// </summary>
        public void SortClustersByLineComplexity()
        {
            Comparison<DuplicateCodeCluster> comparison =
                (first, second) =>
                {
                    if (first == null || second == null)
                        return Comparer<object>.Default.Compare(first, second);
                    else
                        return second.LineCountComplexity.CompareTo(first.LineCountComplexity);
                };

            SortClusters(comparison);
        }

        /// <summary>
        /// Assigns a 1-based Index in the current list order; three clusters get 1, 2 and 3.
        /// </summary>
        public void BuildClusterIndex()
        {
            var count = _Clusters.Count;
            for (int i = 0; i < count; i++)
            {
                _Clusters[i].Index = i + 1;
            }
        }

        /// <summary>
        /// Returns false for null or when the cluster is absent; otherwise it removes only the
        /// first matching entry.
        /// </summary>
        public bool Remove(DuplicateCodeCluster cluster)
        {
            if (cluster == null)
                return false;

            return _Clusters.Remove(cluster);
        }

        public double Time
        {
            get { return _Time; }
            set { _Time = value; }
        }
        public IEnumerable<DuplicateCodeCluster> Clusters
        {
            get { return _Clusters; }
        }
        public int ClusterCount
        {
            get { return _Clusters.Count; }
        }
    }
}
