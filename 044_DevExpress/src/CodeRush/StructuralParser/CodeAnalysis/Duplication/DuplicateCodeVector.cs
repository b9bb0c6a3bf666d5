/*
 * Turns a syntax tree into numeric vectors for duplicate-code detection, and groups lists of
 * vectors into clusters. GenerateVectors walks the tree depth-first. Each element gets a vector
 * with at most one component set for itself, and its children's vectors are summed into it, so a
 * node's vector counts its whole subtree. Runs of consecutive sibling vectors are also merged into
 * window vectors. The settings object supplies new vectors, component keys and values, and the
 * significance tests that decide which vectors are kept. DuplicateCodeVectorClusters stores lists
 * of vectors and can skip single-vector and repeated clusters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    #region DuplicateCodeVector
    /// <summary>
    /// Pairs a component-value store from its space with the list of elements the values were
    /// counted from. Merging adds both the values and the elements, while summing adds the values
    /// only.
    /// </summary>
    public class DuplicateCodeVector
    {
        private DuplicateCodeVectorSpace _Space;
        private IDuplicateCodeVectorData _Data;
        private List<IElement> _Nodes;
        /// <summary>
        /// Stays null until Range is first read, then holds the combined range of the nodes present
        /// at that moment.
        /// </summary>
        private SourceRange? _Range;

        public DuplicateCodeVector(DuplicateCodeVectorSpace space)
        {
            _Space = space;
            // The data comes from the space, and SumWith, GetDistance and Multiply pair the
            // components of two vectors by index.
            _Data = space.CreateData();
            _Nodes = new List<IElement>();
        }

        #region Private

        private SourceRange GetRange()
        {
            DuplicateCodeVectorRangeCalculator calculator = new DuplicateCodeVectorRangeCalculator();
            return calculator.CalcCombinedRange(Nodes);
        }
        /// <summary>
        /// Adds the other vector's values and appends its elements, unlike SumWith, which leaves
        /// the element list as it is.
        /// </summary>
        private void MergeWith(DuplicateCodeVector second)
        {
            SumWith(second);
            AddNodes(second._Nodes);
        }

        /// <summary>
        /// Builds a vector for one element alone. The element's key component is set to its value
        /// only when the settings deem the element relevant and return a non-null key. The element
        /// is added to the node list, and MergeVectors reads it back through GetFirstNode.
        /// </summary>
        private static DuplicateCodeVector GenerateNodeVector(IDuplicateCodeSettings settings, IElement node)
        {
            DuplicateCodeVector vector = settings.CreateVector();

            if (settings.IsRelevantComponent(node))
            {
                object componentKey = settings.GetComponentKey(node);
                if (componentKey != null)
                {
                    int componentValue = settings.GetComponentValue(node);
                    vector.SetValueByKey(componentKey, componentValue);
                }
            }

            vector.AddNode(node);

            return vector;
        }
        /// <summary>
        /// Decides whether an element may sit in a merged window. Null, expressions, parameters,
        /// meta keys, switch cases and block statements can't.
        /// </summary>
        private static bool IsMergeable(IElement element)
        {
            if (element == null)
                return false;

            if (element is IExpression || element is IParameterElement)
                return false;

            LanguageElementType type = element.ElementType;

            if (type == LanguageElementType.MetaKey)
                return false;

            if (type == LanguageElementType.SwitchCase)
                return false;

            if (type == LanguageElementType.BlockStatement)
                return false;

            return true;
        }

        /// <summary>
        /// Merges length child vectors, starting at startIndex, into one vector, or returns null
        /// when the window is rejected. Each item, and the one right after the window, must be an
        /// unmerged vector whose first node is mergeable. The first item may not be an incorrect
        /// start node, the last merged one may not be an incorrect last node, and the following one
        /// may not be an incorrect after-last node. For 5 children, start 1 and length 2, items 1
        /// and 2 are merged and item 3 is only checked.
        /// </summary>
        private static DuplicateCodeVector MergeVectors(List<DuplicateCodeVector> childVectors, int startIndex, int length)
        {
            // Serves only as the factory for the result, so the merged vector comes from the first
            // vector's space.
            DuplicateCodeVector firstVector = childVectors[0];
            DuplicateCodeVector mergedVector = null;

            int topIndex = startIndex;
            // The loop runs one step past the window so the node just after it can be checked; a
            // window reaching the list end has no such node and comes out null.
            int bottomIndex = childVectors.Count;
            if (startIndex + length >= bottomIndex)
                return null;

            IElement lastProcessedNode = null;
            IElement lastMergedNode = null;
            while (topIndex < bottomIndex)
            {
                DuplicateCodeVector childVector = childVectors[topIndex];

                if (childVector.IsMergedVector)
                    return null;

                lastProcessedNode = childVector.GetFirstNode();

                if (lastProcessedNode == null || !IsMergeable(lastProcessedNode))
                    return null;

                // lastMergedNode is still null only for the first item, so this check applies to
                // the window's start.
                if (lastMergedNode == null && IsIncorrectStartNode(lastProcessedNode))
                    return null;

                // Reaching this index means the window is full. The node just read is the one
                // after the window; it has passed the checks above but is not merged.
                if (topIndex == length + startIndex)
                {
                    break;
                }

                // Created on the first merged item, so a zero-length window leaves it null, and
                // IsIncorrectLastNode(null) then rejects the window.
                if (mergedVector == null)
                    mergedVector = firstVector.CreateVector();

                mergedVector.MergeWith(childVector);

                topIndex++;
                lastMergedNode = lastProcessedNode;
            }

            if (IsIncorrectLastNode(lastMergedNode))
                return null;

            // The two differ when the loop stopped at the node after the window, and that node
            // then gets its own check.
            if (lastMergedNode != lastProcessedNode)
            {
                if (IsIncorrectAfterLastNode(lastProcessedNode))
                    return null;
            }

            return mergedVector;
        }

        /// <summary>
        /// Null counts as incorrect in all three position checks, so a missing node rejects the
        /// window.
        /// </summary>
        private static bool IsIncorrectStartNode(IElement element)
        {
            if (element == null)
                return true;

            return IsIncorrectStartNode(element.ElementType);
        }
        private static bool IsIncorrectLastNode(IElement element)
        {
            if (element == null)
                return true;

            return IsIncorrectLastNode(element.ElementType);
        }
        private static bool IsIncorrectAfterLastNode(IElement element)
        {
            if (element == null)
                return true;

            return IsIncorrectAfterLastNode(element.ElementType);
        }

        /// <summary>
        /// A window can't end on a binary operator expression or an identifier.
        /// </summary>
        private static bool IsIncorrectLastNode(LanguageElementType type)
        {
            if (type == LanguageElementType.BinaryOperatorExpression)
                return true;

            if (type == LanguageElementType.Identifier)
                return true;

            return false;
        }
        /// <summary>
        /// Lists the types that can't directly follow a window. The list is the same as the one in
        /// IsIncorrectStartNode.
        /// </summary>
        private static bool IsIncorrectAfterLastNode(LanguageElementType type)
        {
            if (type == LanguageElementType.BinaryOperatorExpression)
                return true;

            if (type == LanguageElementType.MethodBlock)
                return true;

            if (type == LanguageElementType.EndOfLine)
                return true;

            if (type == LanguageElementType.AccessorGetBlock)
                return true;

            return false;
        }
        /// <summary>
        /// A window can't open with a binary operator expression, a method block, an end-of-line
        /// element or a get accessor block.
        /// </summary>
        private static bool IsIncorrectStartNode(LanguageElementType type)
        {
            if (type == LanguageElementType.BinaryOperatorExpression)
                return true;

            if (type == LanguageElementType.MethodBlock)
                return true;

            if (type == LanguageElementType.EndOfLine)
                return true;

            if (type == LanguageElementType.AccessorGetBlock)
                return true;

            return false;
        }

        /// <summary>
        /// Tries every start index for one window length and adds the significant merged vectors to
        /// the list. It returns true once the window is longer than the child count, which tells
        /// the caller to stop growing it. For 5 children and length 2, i runs from 0 to 3; start 3
        /// has no node after its window, so MergeVectors gives null and windows 0-1, 1-2 and 2-3
        /// remain.
        /// </summary>
        private static bool MergeVectorsInWindow(IDuplicateCodeSettings settings, IDuplicateCodeVectorList vectors, List<DuplicateCodeVector> childVectors, int windowLength)
        {
            bool maxLevelReached = false;

            int lastIndex = (childVectors.Count - windowLength);
            // No window fits here, so every call in the loop returns null and only the stop flag
            // matters.
            if (windowLength > childVectors.Count)
            {
                lastIndex = childVectors.Count - 1;
                maxLevelReached = true;
            }

            for (int i = 0; i <= lastIndex; i++)
            {
                DuplicateCodeVector mergedVector = MergeVectors(childVectors, i, windowLength);
                if (mergedVector != null && settings.IsSignificantVector(mergedVector))
                    vectors.AddVectorWindow(mergedVector);
            }

            return maxLevelReached;
        }

        /// <summary>
        /// A non-positive setting means no limit, so the child count becomes the cap.
        /// </summary>
        private static int GetMaxMergeWindowLength(IDuplicateCodeSettings settings, List<DuplicateCodeVector> childVectors)
        {
            int maxLength = settings.GetMaxMergeWindowLength();
            if (maxLength <= 0)
            {
                return childVectors.Count;
            }

            return maxLength;
        }
        /// <summary>
        /// Tries window lengths from the settings' minimum upward. It stops at the cap, or once
        /// MergeVectorsInWindow reports that a length exceeds the number of children.
        /// </summary>
        private static void MergeChildVectors(IDuplicateCodeSettings settings, IDuplicateCodeVectorList vectors, List<DuplicateCodeVector> childVectors)
        {
            int maxLength = GetMaxMergeWindowLength(settings, childVectors);
            int minLength = settings.GetMergeWindowLength();

            // The upper bound is inclusive, so a window exactly maxLength long is also tried.
            for (int length = minLength; length <= maxLength; length++)
            {
                bool levelIsMax = MergeVectorsInWindow(settings, vectors, childVectors, length);
                if (levelIsMax)
                    break;
            }
        }

        #endregion

        #region Public

        public static IElementCollection GetChildren(IElement element)
        {
            return GetChildren(element, true);
        }
        /// <summary>
        /// A null element gives null. With allChildren true the element's AllChildren are read,
        /// otherwise its Children; either way, fake statements are replaced by their own children.
        /// </summary>
        public static IElementCollection GetChildren(IElement element, bool allChildren)
        {
            if (element == null)
                return null;

            IEnumerable<IElement> childs = (allChildren) ? element.AllChildren : element.Children;
            return GetChildren(childs, allChildren);
        }
        /// <summary>
        /// Each fake statement is replaced, recursively, by its children, so a fake statement
        /// nested inside another yields its grandchildren. Other elements are kept in their order.
        /// </summary>
        public static IElementCollection GetChildren(IEnumerable<IElement> children, bool allChildren)
        {
            if (children == null)
                return null;

            IElementCollection result = new IElementCollection();
            foreach (IElement child in children)
            {
                if (GetOnlyChildren(child))
                {
                    IElementCollection subChildren = GetChildren(child, allChildren);
                    if (subChildren != null)
                        result.AddRange(subChildren);
                }
                else
                {
                    result.Add(child);
                }
            }

            return result;
        }
        private static bool GetOnlyChildren(IElement element)
        {
            return element is IFakeStatement;
        }

        /// <summary>
        /// Returns the vector for the node's subtree and collects context vectors and merged
        /// sibling windows into vectors. Each child is processed into a fresh list from
        /// vectors.CreateInstance, and that list is then added to vectors. CloseVectorContext runs
        /// last, after all child lists and windows have been added.
        /// </summary>
        public static DuplicateCodeVector GenerateVectors(IDuplicateCodeSettings settings, IDuplicateCodeVectorList vectors, IElement node)
        {
            IEnumerable<IElement> childs = GetChildren(node);

            DuplicateCodeVector nodeVector = GenerateNodeVector(settings, node);
            // Only node vectors that the settings accept are recorded here; for children, the same
            // test decides which vectors are offered to window merging.
            if (settings.CanAddNodeVector(node))
            {
                vectors.AddContextVector(nodeVector);
            }

            List<DuplicateCodeVector> childVectors = new List<DuplicateCodeVector>();

            foreach (IElement child in childs)
            {
                IDuplicateCodeVectorList childList = vectors.CreateInstance();
                DuplicateCodeVector childVector = GenerateVectors(settings, childList, child);
                vectors.AddVectors(childList);
                if (childVector != null)
                {
                    if (settings.CanAddNodeVector(child))
                    {
                        childVectors.Add(childVector);
                    }

                    // The child's vector is summed in whether or not it takes part in merging.
                    // Summing adds values only, not nodes, so nodeVector keeps its single node and
                    // never counts as a merged vector.
                    nodeVector.SumWith(childVector);
                }
            }

            if (!settings.SkipVectorMerging)
                MergeChildVectors(settings, vectors, childVectors);

            vectors.CloseVectorContext();

            return nodeVector;
        }

        /// <summary>
        /// Copies into a new list only the vectors the settings call significant, keeping their
        /// original order.
        /// </summary>
        private static DuplicateCodeVectorList FilterSignificantVectors(IDuplicateCodeSettings settings, DuplicateCodeVectorList vectors)
        {
            DuplicateCodeVectorList result = new DuplicateCodeVectorList();

            for (int i = 0, upperBound = vectors.Count; i < upperBound; i++)
            {
                DuplicateCodeVector vector = vectors[i];
                if (settings.IsSignificantVector(vector))
                {
                    result.AddVector(vector);
                }
            }

            return result;
        }

        public DuplicateCodeVector CreateVector()
        {
            return _Space.CreateVector();
        }

        /// <summary>
        /// Adds all component values; when there is no data, Length is 0 and the result is 0.
        /// </summary>
        public double GetSumOfComponentValues()
        {
            int length = Length;
            double value = 0;
            for (int i = 0; i < length; i++)
            {
                value += _Data.GetValue(i);
            }

            return value;
        }
        /// <summary>
        /// For vectors from GenerateNodeVector, this is the element the vector was built for.
        /// </summary>
        public IElement GetFirstNode()
        {
            if (_Nodes == null)
                return null;

            return _Nodes[0];
        }
        /// <summary>
        /// Yields the elements lazily in insertion order; nothing is yielded when there is no list.
        /// </summary>
        public IEnumerable<IElement> Nodes
        {
            get
            {
                if (_Nodes != null)
                {
                    foreach (IElement element in _Nodes)
                        yield return element;
                }
            }
        }
        /// <summary>
        /// Computes the Euclidean distance over the argument's components, and a null argument
        /// gives -1. For values (1, 2) and (4, 6), the sum is 9 + 16 = 25, so the result is 5.
        /// </summary>
        public double GetDistance(DuplicateCodeVector vector)
        {
            if (vector == null)
                return -1.0;

            int length = vector.Length;
            double sum = 0;
            for (int i = 0; i < length; i++)
            {
                double first = this._Data.GetValue(i);
                double second = vector._Data.GetValue(i);
                sum += Math.Pow(second - first, 2);
            }

            return Math.Sqrt(sum);
        }

        public double GetValueByKey(object componentKey)
        {
            return _Data.GetValueByKey(componentKey);
        }
        public void SetValueByKey(object componentKey, double value)
        {
            _Data.SetValueByKey(componentKey, value);
        }

        public void AddNode(IElement element)
        {
            if (element == null)
                return;

            _Nodes.Add(element);
        }
        public void AddNodes(IEnumerable<IElement> nodes)
        {
            if (nodes == null)
                return;

            _Nodes.AddRange(nodes);
        }

        /// <summary>
        /// Returns a new vector that holds this vector's elements and the component-wise sum of
        /// both. The argument's elements aren't copied, and a null argument gives null.
        /// </summary>
        public DuplicateCodeVector Sum(DuplicateCodeVector vector)
        {
            if (vector == null)
                return null;

            DuplicateCodeVector result = CreateVector();

            result.AddNodes(_Nodes);
            result.SumWith(this);
            result.SumWith(vector);

            return result;
        }
        /// <summary>
        /// Adds the other vector's values to this one, index by index, for as many components as
        /// the other vector has. The node list is left unchanged.
        /// </summary>
        public void SumWith(DuplicateCodeVector vector)
        {
            if (vector == null)
                return;

            int length = vector.Length;
            for (int i = 0; i < length; i++)
            {
                double secValue = vector._Data.GetValue(i);
                double firstValue = this._Data.GetValue(i);
                this._Data.SetValue(i, secValue + firstValue);
            }
        }

        /// <summary>
        /// Compares the source ranges of both vectors, each computed on first read and then cached.
        /// </summary>
        public bool HasCommonLocation(DuplicateCodeVector vector)
        {
            if (vector == null)
                return false;

            return vector.Range.IntersectsWith(Range);
        }

        /// <summary>
        /// Computes the dot product over the argument's components: (1, 2) with (3, 4) gives 3 + 8
        /// = 11.
        /// </summary>
        public double Multiply(DuplicateCodeVector vector)
        {
            double multipliedVector = 0.0;
            int length = vector.Length;
            for (int i = 0; i < length; i++)
            {
                double first = this._Data.GetValue(i);
                double second = vector._Data.GetValue(i);
                multipliedVector += first * second;
            }

            return multipliedVector;
        }

        /// <summary>
        /// Builds one vector for a set of nodes. For each node a full vector list is generated, the
        /// node's own vector is looked up in it, and every vector found is merged, elements
        /// included, into a vector from the settings. It returns null when no node's vector is
        /// found.
        /// </summary>
        public static DuplicateCodeVector GenerateVector(IDuplicateCodeSettings settings, IElementCollection nodes)
        {
            DuplicateCodeVector result = null;

            foreach (IElement node in nodes)
            {
                DuplicateCodeVectorList vectors = new DuplicateCodeVectorList();
                GenerateVectors(settings, vectors, node);
                if (vectors != null)
                {
                    DuplicateCodeVector nodeVector = vectors.FindVector(node);
                    if (nodeVector != null)
                    {
                        if (result == null)
                        {
                            result = settings.CreateVector();
                        }

                        result.MergeWith(nodeVector);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Generates every vector for the tree under node and returns only the significant ones.
        /// </summary>
        public static DuplicateCodeVectorList GenerateVectors(IDuplicateCodeSettings settings, IElement node)
        {
            DuplicateCodeVectorList vectors = new DuplicateCodeVectorList();
            GenerateVectors(settings, vectors, node);
            return FilterSignificantVectors(settings, vectors);
        }

        /// <summary>
        /// Returns true when at least one node is an expression.
        /// </summary>
        public bool ContainsExpressions()
        {
            if (NodeCount == 0)
                return false;

            foreach (IElement node in Nodes)
            {
                if (node is IExpression)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Prints only non-zero components, as key: value pairs, so components X=2, Y=0, Z=1 print
        /// as [X: 2, Z: 1].
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            bool first = true;
            for (int i = 0, upperBound = Length; i < upperBound; i++)
            {
                string key = _Data.GetComponentKey(i).ToString();
                double value = _Data.GetValue(i);
                if (value != 0)
                {
                    if (!first)
                        sb.Append(", ");

                    sb.AppendFormat("{0}: {1}", key, value);
                    first = false;
                }
            }
            sb.Append("]");

            return sb.ToString();
        }
        #endregion

        #region Properties
        public int Length
        {
            get { return (_Data != null) ? _Data.ComponentCount : 0; }
        }
        public SourceRange Range
        {
            get
            {
                // Computed once, so nodes added after the first read don't change the cached
                // range.
                if (!_Range.HasValue)
                    _Range = GetRange();

                return _Range.Value;
            }
        }
        public int NodeCount
        {
            get { return (_Nodes != null) ? _Nodes.Count : 0; }
        }
        public bool IsMergedVector
        {
            // A vector built for a single element holds one node. Merged results hold several, and
            // MergeVectors refuses to merge them again.
            get { return NodeCount > 1; }
        }

        public IDuplicateCodeVectorData VectorData
        {
            get { return _Data; }
        }

        #endregion
    }
    #endregion

    #region DuplicateCodeVectorClusters
    /// <summary>
    /// Keeps a list of vector lists, each one a cluster. Enumeration and GetClusters expose the
    /// underlying list directly.
    /// </summary>
    public class DuplicateCodeVectorClusters : IEnumerable<DuplicateCodeVectorList>
    {
        private List<DuplicateCodeVectorList> _Data;

        public DuplicateCodeVectorClusters()
        {
            _Data = new List<DuplicateCodeVectorList>();
        }

        #region Private

        /// <summary>
        /// Two clusters are equal when both are non-null, have the same count, and every vector of
        /// the second is found in a hash set built from the first's vectors, so order doesn't
        /// matter.
        /// </summary>
        private bool ClustersAreEqual(DuplicateCodeVectorList first, DuplicateCodeVectorList second)
        {
            if (first == null || second == null)
                return false;

            if (first.Count != second.Count)
                return false;

            DictionaryBasedHashSet<DuplicateCodeVector> hashSet = new DictionaryBasedHashSet<DuplicateCodeVector>(first.Vectors);
            foreach (DuplicateCodeVector secondVector in second.Vectors)
            {
                bool found = hashSet.Contains(secondVector);
                if (!found)
                    return false;
            }

            return true;
        }

        #endregion

        #region Public

        public void AddClusters(DuplicateCodeVectorClusters clusters)
        {
            if (clusters == null)
                return;

            foreach (DuplicateCodeVectorList cluster in clusters._Data)
            {
                AddCluster(cluster);
            }
        }
        public void AddClusters(IEnumerable<DuplicateCodeVectorList> clusters)
        {
            if (clusters == null)
                return;

            foreach (DuplicateCodeVectorList cluster in clusters)
            {
                AddCluster(cluster);
            }
        }

        /// <summary>
        /// Adds any non-null cluster, even one that is already present.
        /// </summary>
        public void AddCluster(DuplicateCodeVectorList cluster)
        {
            if (cluster == null)
                return;

            _Data.Add(cluster);
        }

        public void AddUniqueClusters(DuplicateCodeVectorClusters clusters)
        {
            if (clusters == null)
                return;

            foreach (DuplicateCodeVectorList cluster in clusters._Data)
            {
                AddUniqueCluster(cluster);
            }
        }
        public void AddUniqueClusters(IEnumerable<DuplicateCodeVectorList> clusters)
        {
            if (clusters == null)
                return;

            foreach (DuplicateCodeVectorList cluster in clusters)
            {
                AddUniqueCluster(cluster);
            }
        }
        /// <summary>
        /// Skips clusters with fewer than two vectors and clusters equal to one already kept. The
        /// comparison scans every kept cluster.
        /// </summary>
        public void AddUniqueCluster(DuplicateCodeVectorList cluster)
        {
            if (cluster.Count <= 1)
                return;

            foreach (DuplicateCodeVectorList vector in _Data)
            {
                if (ClustersAreEqual(vector, cluster))
                    return;
            }

            _Data.Add(cluster);
        }

        public void Remove(DuplicateCodeVectorList clusterToRemove)
        {
            _Data.Remove(clusterToRemove);
        }
        public void RemoveAt(int index)
        {
            _Data.RemoveAt(index);
        }

        public IEnumerable<DuplicateCodeVectorList> GetClusters()
        {
            return _Data;
        }
        public DuplicateCodeVectorList GetCluster(int index)
        {
            return _Data[index];
        }
        #endregion

        public int Count
        {
            get { return _Data.Count; }
        }

        public DuplicateCodeVectorList this[int index]
        {
            get
            {
                return GetCluster(index);
            }
        }

        #region IEnumerable<DuplicateCodeVectorList> Members

        public IEnumerator<DuplicateCodeVectorList> GetEnumerator()
        {
            return _Data.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Data.GetEnumerator();
        }

        #endregion
    }
    #endregion
}
