/*
 * Holds code vectors together with a map from each non-merged vector's first node to that vector,
 * and finds groups of similar vectors. GroupAndClusterize splits the list into overlapping size
 * ranges, clusters each group by vector distance, and drops clusters that shrink to one vector
 * once entries sharing a location with the cluster's first vector are removed. GetDuplicateVectors
 * does the same for one query vector inside the first range that holds it. The add, insert and
 * replace methods update the node map so FindVector stays in step with the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeVectorList : IDuplicateCodeVectorList
    {
        /// <summary>
        /// Lookup from a vector's first node to the vector; merged vectors and vectors with no
        /// first node are left out.
        /// </summary>
        List<DuplicateCodeVector> _Vectors;
        Dictionary<IElement, DuplicateCodeVector> _NodeVectorMap;

        public DuplicateCodeVectorList()
        {
            _Vectors = new List<DuplicateCodeVector>();
            _NodeVectorMap = new Dictionary<IElement, DuplicateCodeVector>();
        }

        /// <summary>
        /// A negative distance is always rejected; otherwise the settings decide whether the
        /// distance counts as short for this code size.
        /// </summary>
        private bool FilterByDistance(double distance, IDuplicateCodeSettings settings, double codeSize)
        {
            if (distance >= 0 &&
                settings.DistanceIsShort(codeSize, distance))
                return true;

            return false;
        }

        /// <summary>
        /// Keeps the cluster's first vector and drops every other vector that shares a location
        /// with it, so one piece of code is not reported as its own duplicate. Other vectors are
        /// only compared with the first, not with each other. Lists of zero or one vector are left
        /// unchanged.
        /// </summary>
        void PostProcess(DuplicateCodeVectorList cluster)
        {
            List<DuplicateCodeVector> postProcessedVectors = new List<DuplicateCodeVector>();

            List<DuplicateCodeVector> vectors = cluster._Vectors;
            if (vectors.Count <= 1)
                return;

            DuplicateCodeVector queryVector = cluster[0];

            postProcessedVectors.Add(queryVector);
            foreach (DuplicateCodeVector indexedVector in vectors)
            {
                if (queryVector != indexedVector &&
                    queryVector.HasCommonLocation(indexedVector) == false)
                    postProcessedVectors.Add(indexedVector);
            }

            cluster._Vectors.Clear();
            cluster._Vectors.AddRange(postProcessedVectors);
        }

        void PostProcess(DuplicateCodeVectorClusters clusters)
        {
            // Walking backwards lets RemoveAt drop clusters without shifting the indices still to
            // be visited; clusters left with one vector or none are removed.
            for (int i = clusters.Count - 1; i >= 0; i--)
            {
                DuplicateCodeVectorList cluster = clusters[i];
                PostProcess(cluster);
                if (cluster.Count <= 1)
                    clusters.RemoveAt(i);
            }
        }

        /// <summary>
        /// Code size is the sum of a vector's component values; an empty list gives 0.
        /// </summary>
        double CalculateMaxCodeSize()
        {
            double maxCodeSize = 0;

            foreach (DuplicateCodeVector vector in _Vectors)
            {
                double codeSize = vector.GetSumOfComponentValues();
                if (codeSize > maxCodeSize)
                    maxCodeSize = codeSize;
            }

            return maxCodeSize;
        }

        /// <summary>
        /// Builds size ranges that overlap and follow each other without gaps, growing wider as
        /// sizes grow, until a range reaches maxCodeSize. Each new range is derived from the last
        /// one added.
        /// </summary>
        IEnumerable<CodeSizeRange> DetermineSizeRanges(double size, double maxCodeSize, double distance)
        {
            List<CodeSizeRange> ranges = new List<CodeSizeRange>();

            CodeSizeRange firstRange = new CodeSizeRange(0, size + distance);
            CodeSizeRange secondRange;
            // With zero distance, each range is one unit wide and starts where the last one ended:
            // size 10 gives [0,10), [10,11), [11,12), [12,13) and so on.
            if (distance == 0)
                secondRange = new CodeSizeRange(size, size + 1);
            else
                secondRange = new CodeSizeRange(size, size + 3 * distance + 1);

            ranges.Add(firstRange);
            ranges.Add(secondRange);

            double lowerBound = 0;
            double upperBound = 0;

            // The do-while always adds at least one range after the first two, so at least three
            // ranges come back even when maxCodeSize is 0.
            int rangeIndex = 1;
            do
            {
                CodeSizeRange range = ranges[rangeIndex];

                // With size 10 and distance 5, the first two ranges are [0,15) and [10,26). The
                // loop then makes [21,48) from 26 - 10/10*5 and 20/10*26 - 2*25/100*10 + 1, then
                // [37.5,86.5), and so on.
                lowerBound = distance == 0 ? range.UpperBound : range.UpperBound - range.LowerBound / size * distance;

                upperBound = distance == 0 ?
                             range.UpperBound + 1 :
                             (size + 2 * distance) / size * range.UpperBound - 2 * Math.Pow(distance, 2.0) / Math.Pow(size, 2.0) * range.LowerBound + 1;

                CodeSizeRange newRange = new CodeSizeRange(lowerBound, upperBound);
                ranges.Add(newRange);

                rangeIndex++;
            }
            while (upperBound < maxCodeSize);

            return ranges;
        }

        IEnumerable<CodeSizeRange> DetermineSizeRanges(IDuplicateCodeSettings settings)
        {
            double distance = settings.GetVectorDistanceForClustering();

            double size = settings.GetFirstGroupCodeSize();
            double maxCodeSize = CalculateMaxCodeSize();

            // The clustering distance from the settings is scaled by 100 before ranges are built,
            // both here and in GetCodeSizeRange.
            return DetermineSizeRanges(size, maxCodeSize, distance * 100);
        }

        private bool IsVectorInRange(DuplicateCodeVector vector, CodeSizeRange range)
        {
            // Ranges are half-open: a vector whose size equals the upper bound falls in the next
            // range.
            double size = vector.GetSumOfComponentValues();

            if (size >= range.LowerBound &&
                size < range.UpperBound)
                return true;

            return false;
        }

        /// <summary>
        /// Because ranges overlap, the same vector can be placed in more than one group.
        /// </summary>
        DuplicateCodeVectorList GroupVectorsBySizeRange(CodeSizeRange range)
        {
            DuplicateCodeVectorList vectors = new DuplicateCodeVectorList();
            foreach (DuplicateCodeVector vector in _Vectors)
            {
                if (IsVectorInRange(vector, range))
                    vectors.AddVector(vector);
            }

            return vectors;
        }

        IEnumerable<CodeVectorGroup> GroupVectorsBySizeRanges(IDuplicateCodeSettings settings)
        {
            List<CodeVectorGroup> groups = new List<CodeVectorGroup>();

            IEnumerable<CodeSizeRange> ranges = DetermineSizeRanges(settings);
            foreach (CodeSizeRange range in ranges)
            {
                DuplicateCodeVectorList vectors = GroupVectorsBySizeRange(range);
                groups.Add(new CodeVectorGroup(range, vectors));
            }

            return groups;
        }

        /// <summary>
        /// Returns the first range in order that holds the vector, which for overlapping ranges is
        /// the lower one, or null if none does.
        /// </summary>
        private CodeSizeRange FindCodeSizeRange(IEnumerable<CodeSizeRange> ranges, DuplicateCodeVector queryVector)
        {
            if (ranges == null || queryVector == null)
                return null;

            foreach (CodeSizeRange range in ranges)
            {
                if (IsVectorInRange(queryVector, range))
                    return range;
            }

            return null;
        }

        private CodeSizeRange GetCodeSizeRange(DuplicateCodeVector queryVector, IDuplicateCodeSettings settings)
        {
            double sumOfComponentValues = queryVector.GetSumOfComponentValues();
            double size                 = settings.GetFirstGroupCodeSize();
            // Range generation stops only once a range reaches twice the query's size, so the
            // ranges extend past the query vector itself.
            double maxCodeSize          = sumOfComponentValues * 2;

            double distance = settings.GetVectorDistanceForClustering();

            IEnumerable<CodeSizeRange> ranges = DetermineSizeRanges(size, maxCodeSize, distance * 100);

            return FindCodeSizeRange(ranges, queryVector);
        }

        private CodeVectorGroup GetGroupForVector(DuplicateCodeVector queryVector, IDuplicateCodeSettings settings)
        {
            CodeSizeRange range = GetCodeSizeRange(queryVector, settings);
            if (range == null)
                return null;

            DuplicateCodeVectorList vectors = GroupVectorsBySizeRange(range);

            CodeVectorGroup vectorGroup = new CodeVectorGroup(range, vectors);
            return vectorGroup;
        }

        /// <summary>
        /// A later vector with the same first node overwrites the earlier entry in the map.
        /// </summary>
        private void AddToNodeMapIfNeeded(DuplicateCodeVector vector)
        {
            if (vector.IsMergedVector)
                return;

            IElement firstNode = vector.GetFirstNode();
            if (firstNode != null)
                _NodeVectorMap[firstNode] = vector;
        }

        private void RemoveFromNodeMapIfNeeded(DuplicateCodeVector vector)
        {
            if (vector.IsMergedVector)
                return;

            IElement firstNode = vector.GetFirstNode();
            if (firstNode != null)
                _NodeVectorMap.Remove(firstNode);
        }

        public void Insert(int index, DuplicateCodeVector vector)
        {
            _Vectors.Insert(index, vector);
            AddToNodeMapIfNeeded(vector);
        }

        public void AddVectors(DuplicateCodeVectorList vectors)
        {
            if (vectors == null)
                return;

            int count = vectors.Count;
            for (int i = 0; i < count; i++)
                AddVector(vectors[i]);
        }

        /// <summary>
        /// An argument of another implementation casts to null and adds nothing.
        /// </summary>
        public void AddVectors(IDuplicateCodeVectorList vectors)
        {
            AddVectors(vectors as DuplicateCodeVectorList);
        }

        public void AddVectors(IEnumerable<DuplicateCodeVector> vectors)
        {
            foreach (DuplicateCodeVector vector in vectors)
                AddVector(vector);
        }

        public void AddVector(DuplicateCodeVector vector)
        {
            _Vectors.Add(vector);
            AddToNodeMapIfNeeded(vector);
        }

        /// <summary>
        /// Only non-merged vectors that have a first node can be found; anything else returns null.
        /// </summary>
        public DuplicateCodeVector FindVector(IElement node)
        {
            DuplicateCodeVector vector;
            if (_NodeVectorMap.TryGetValue(node, out vector))
                return vector;

            return null;
        }

        private DuplicateCodeVector FindVectorWithCommonLocation(DuplicateCodeVectorList list, DuplicateCodeVector queryVector)
        {
            if (list == null || queryVector == null)
                return null;

            IEnumerable<DuplicateCodeVector> vectors = list.Vectors;
            foreach (DuplicateCodeVector vector in vectors)
            {
                if (vector.HasCommonLocation(queryVector))
                    return vector;
            }

            return null;
        }

        private void AddNearestVector(DuplicateCodeVectorList list, 
                                      Dictionary<DuplicateCodeVector, double> distanceMap, 
                                      DuplicateCodeVector item, 
                                      double distance,
                                      IDuplicateCodeSettings settings)
        {
            if (list == null || distanceMap == null || item == null)
                return;

            // Without SkipIntersectingVectors every near vector is kept. With it, only the nearest
            // of the vectors sharing a location is kept.
            if (!settings.SkipIntersectingVectors)
            {
                list.AddVector(item);
                distanceMap[item] = distance;
                return;
            }

            DuplicateCodeVector vectorWithCommonLocation = FindVectorWithCommonLocation(list, item);
            if (vectorWithCommonLocation == null)
            {
                list.AddVector(item);
                distanceMap.Add(item, distance);
                return;
            }

            /// if vectors have equal distance to queryVector - do nothing
            /// leave original vector in the list
            if (distanceMap[vectorWithCommonLocation] <= distance)
                return;

            // The closer vector takes the old one's place in the list, and its distance replaces
            // the old entry in the map.
            list.ReplaceVector(vectorWithCommonLocation, item);

            distanceMap.Remove(vectorWithCommonLocation);
            distanceMap.Add(item, distance);
        }

        private DuplicateCodeVectorList GetNearestVectors(DuplicateCodeVector queryVector, IDuplicateCodeSettings settings, double codeSize)
        {
            if (queryVector == null)
                return null;

            DuplicateCodeVectorList vectors = new DuplicateCodeVectorList();

            // The set is seeded with the query, so the query is never its own neighbour, and a
            // vector listed twice is measured only once.
            DictionaryBasedHashSet<DuplicateCodeVector> uniqueVectorsMap = new DictionaryBasedHashSet<DuplicateCodeVector>();
            Dictionary<DuplicateCodeVector, double> distanceMap = new Dictionary<DuplicateCodeVector, double>();

            uniqueVectorsMap.Add(queryVector);
            foreach (DuplicateCodeVector indexedVector in _Vectors)
            {
                if (uniqueVectorsMap.Contains(indexedVector))
                    continue;

                uniqueVectorsMap.Add(indexedVector);
                double distance = queryVector.GetDistance(indexedVector);
                if (FilterByDistance(distance, settings, codeSize))
                    AddNearestVector(vectors, distanceMap, indexedVector, distance, settings);
            }

            return vectors;
        }

        /// <summary>
        /// Gives one cluster for each vector that has at least one near neighbour, with that vector
        /// first. If A is near B, both A's and B's clusters hold the pair, so clusters can repeat
        /// the same vectors.
        /// </summary>
        public DuplicateCodeVectorClusters Clusterize(IDuplicateCodeSettings settings, double codeSize)
        {
            DuplicateCodeVectorClusters clusters = new DuplicateCodeVectorClusters();

            // The count is read once before the loop, and the loop only reads the list.
            int count = _Vectors.Count;

            for (int i = 0; i < count; i++)
            {
                DuplicateCodeVector queryVector = _Vectors[i];

                DuplicateCodeVectorList nearestVectors = GetNearestVectors(queryVector, settings, codeSize);
                if (nearestVectors != null && nearestVectors.Count > 0)
                {
                    // Putting the query at index 0 is what PostProcess relies on when it treats
                    // the first vector as the reference.
                    nearestVectors.Insert(0, queryVector);
                    clusters.AddCluster(nearestVectors);
                }
            }

            return clusters;
        }

        /// <summary>
        /// Returns null when the query is null or has no near vectors; otherwise the query comes
        /// first, followed by its neighbours.
        /// </summary>
        public DuplicateCodeVectorList Clusterize(DuplicateCodeVector queryVector, IDuplicateCodeSettings settings, double codeSize)
        {
            if (queryVector == null)
                return null;

            DuplicateCodeVectorList nearestVectors = GetNearestVectors(queryVector, settings, codeSize);
            if (nearestVectors == null || nearestVectors.Count <= 0)
                return null;

            nearestVectors.Insert(0, queryVector);

            return nearestVectors;
        }

        /// <summary>
        /// Each size group is clustered and post-processed on its own before its clusters join the
        /// result; since groups overlap, a vector can show up in clusters from more than one group.
        /// </summary>
        public DuplicateCodeVectorClusters GroupAndClusterize(IDuplicateCodeSettings settings)
        {
            DuplicateCodeVectorClusters clusters = new DuplicateCodeVectorClusters();

            IEnumerable<CodeVectorGroup> groups = GroupVectorsBySizeRanges(settings);
            foreach (CodeVectorGroup group in groups)
            {
                DuplicateCodeVectorClusters subClusters = group.Clusterize(settings);
                PostProcess(subClusters);
                clusters.AddClusters(subClusters);
            }

            return clusters;
        }

        public DuplicateCodeVectorList GetDuplicateVectors(DuplicateCodeVector queryVector, IDuplicateCodeSettings settings)
        {
            CodeVectorGroup vectorGroup = GetGroupForVector(queryVector, settings);

            // GetGroupForVector returns null when no range holds the query vector, and no
            // duplicates are returned then.
            if (vectorGroup == null)
                return null;

            DuplicateCodeVectorList duplicates = vectorGroup.Clusterize(queryVector, settings);
            if (duplicates == null)
                return null;

            // Post-processing can remove every match that shares a location with the query, which
            // the count check below catches.
            PostProcess(duplicates);

            if (duplicates.Count <= 1)
                return null;

            return duplicates;
        }

        /// <summary>
        /// Replacing keeps the old vector's position; if the old vector is absent, the new one is
        /// appended instead.
        /// </summary>
        public void ReplaceVector(DuplicateCodeVector oldVector, DuplicateCodeVector newVector)
        {
            int oldVectorIndex = _Vectors.IndexOf(oldVector);
            if (oldVectorIndex < 0)
            {
                AddVector(newVector);
                return;
            }

            _Vectors[oldVectorIndex] = newVector;
            RemoveFromNodeMapIfNeeded(oldVector);
            AddToNodeMapIfNeeded(newVector);
        }

        public IDuplicateCodeVectorList CreateInstance()
        {
            return new DuplicateCodeVectorList();
        }

        #region Properties

        /// <summary>
        /// Builds a new list on every read, and that list's node map is filled by AddVectors.
        /// </summary>
        public DuplicateCodeVectorList MergedVectors
        {
            get
            {
                DuplicateCodeVectorList mergedVectors = new DuplicateCodeVectorList();
                mergedVectors.AddVectors(_Vectors.FindAll(delegate(DuplicateCodeVector vector)
                                                            {
                                                                return vector.IsMergedVector;
                                                            }));

                return mergedVectors;
            }
        }

        public DuplicateCodeVectorList NonmergedVectors
        {
            get
            {
                DuplicateCodeVectorList nonmergedVectors = new DuplicateCodeVectorList();
                nonmergedVectors.AddVectors(_Vectors.FindAll(delegate(DuplicateCodeVector vector)
                {
                    return !vector.IsMergedVector;
                }));

                return nonmergedVectors;
            }
        }

        public int Count
        {
            get { return _Vectors.Count; }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public IEnumerable<DuplicateCodeVector> Vectors
        {
            get 
            { 
                return _Vectors; 
            }
        }

        public DuplicateCodeVector this[int index]
        {
            get
            {
                return _Vectors[index];
            }
        }

        #endregion

        #region IDuplicateCodeVectorList Members

        /// <summary>
        /// Context vectors and vector windows are both just appended, and closing a context does
        /// nothing in this list.
        /// </summary>
        public void AddContextVector(DuplicateCodeVector nodeVector)
        {
            AddVector(nodeVector);
        }

        public void CloseVectorContext()
        {
        }

        public void AddVectorWindow(DuplicateCodeVector mergedVector)
        {
            AddVector(mergedVector);
        }

        #endregion
    }
}
