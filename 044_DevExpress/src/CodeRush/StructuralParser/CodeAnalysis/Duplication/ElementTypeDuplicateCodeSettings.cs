/*
 * Supplies duplicate-code detection settings in which code is described as a vector counting
 * syntax element types. Each node whose LanguageElementType is in the relevant set adds to a
 * component keyed by that type, with value 1. The relevant types and the vector space both come
 * from RelevantNodeTypes, so it must be assigned before CreateVector or IsRelevantComponent is
 * called. The other members expose thresholds for significance, clustering distance and vector
 * merging.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class ElementTypeDuplicateCodeSettings : IDuplicateCodeSettings {
        private const int DefaultMergeWindowLength = 4;

        private int _SettingsTypeID;

        private DuplicateCodeVectorSpace _Space;

        private double _FirstGroupCodeSize = 10;
        private double _ClusterDistance = 0.1;

        private int _SignificantNodeCount = 10;

        private int _MergeWindowLength = DefaultMergeWindowLength;
        /// <summary>
        /// Defaults to 0, while MergeWindowLength defaults to 4.
        /// </summary>
        private int _MaxMergeWindowLength;
        private bool _SkipIntersectingVectors = true;
        private bool _SkipVectorMerging;

        private IRelevantNodeTypes _RelevantNodeTypes;
        /// <summary>
        /// Lookup of the relevant types, built on first use; the RelevantNodeTypes setter clears it
        /// when the source changes, so it is rebuilt from the new source.
        /// </summary>
        private DictionaryBasedHashSet<LanguageElementType> _RelevantNodes;

        public ElementTypeDuplicateCodeSettings() {
        }

        private DictionaryBasedHashSet<LanguageElementType> GetRelevantNodes() {
            if (_RelevantNodes != null) {
                return _RelevantNodes;
            }

            _RelevantNodes = new DictionaryBasedHashSet<LanguageElementType>(_RelevantNodeTypes.GetRelevantNodeTypes());
            return _RelevantNodes;
        }

        public DuplicateCodeVector CreateVector() {
            return _Space.CreateVector();
        }

        public bool IsRelevantComponent(IElement node) {
            if (node == null) {
                return false;
            }

            DictionaryBasedHashSet<LanguageElementType> relevantNodes = GetRelevantNodes();

            if (relevantNodes.Contains(node.ElementType)) {
                return true;
            }

            return false;
        }

        public object GetComponentKey(IElement node) {
            if (node == null) {
                return null;
            }

            return node.ElementType;
        }

        /// <summary>
        /// Every node weighs the same, so a vector's component sum is the count of its relevant
        /// nodes.
        /// </summary>
        public int GetComponentValue(IElement node) {
            return 1;
        }

        /// <summary>
        /// The comparison is strict: with the default of 10, a vector needs a sum of at least 11 to
        /// be significant.
        /// </summary>
        public bool IsSignificantVector(DuplicateCodeVector vector) {
            double sumOfComponentValue = vector.GetSumOfComponentValues();
            return sumOfComponentValue > _SignificantNodeCount;
        }

        /// <summary>
        /// The allowed distance grows with code size: with the default ClusterDistance of 0.1 and a
        /// code size of 50, distances up to 5.0 count as short.
        /// </summary>
        public bool DistanceIsShort(double codeSize, double distance) {
            return distance <= ClusterDistance * codeSize;
        }

        public double GetVectorDistanceForClustering() {
            return ClusterDistance;
        }

        public double GetFirstGroupCodeSize() {
            return _FirstGroupCodeSize;
        }

        /// <summary>
        /// Lists every LanguageElementType name, not only the relevant ones.
        /// </summary>
        public string[] GetComponentsSpace() {
            return Enum.GetNames(typeof(LanguageElementType));
        }

        public int GetMergeWindowLength() {
            return _MergeWindowLength;
        }

        public int GetMaxMergeWindowLength() {
            return _MaxMergeWindowLength;
        }

        /// <summary>
        /// Keeps attributes, case statements and clauses, and breaks whose parent is a case
        /// statement out of vectors; null is rejected as well.
        /// </summary>
        public bool CanAddNodeVector(IElement node) {
            if (node == null) {
                return false;
            }

            if (node is IAttributeElement || node is IAttributeSectionElement) {
                return false;
            }

            if (node is ICaseStatement || node is ICaseClauseStatement) {
                return false;
            }

            if (node is IBreakStatement) {
                if (node.Parent is ICaseStatement || node is ICaseClauseStatement) {
                    return false;
                }
            }

            return true;
        }


        public IRelevantNodeTypes RelevantNodeTypes {
            get { return _RelevantNodeTypes; }
            // The vector space is rebuilt on every assignment, even of the same value, while the
            // cached set is cleared only when the value changes.
            set {
                if (_RelevantNodeTypes != value) {
                    _RelevantNodeTypes = value;
                    _RelevantNodes = null;
                }

                _Space = _RelevantNodeTypes.CreateVectorSpace();
            }
        }

        public int SignificantNodeCount {
            get { return _SignificantNodeCount; }
            set { _SignificantNodeCount = value; }
        }

        public double FirstGroupCodeSize {
            get { return _FirstGroupCodeSize; }
            set { _FirstGroupCodeSize = value; }
        }

        public double ClusterDistance {
            get { return _ClusterDistance; }
            set { _ClusterDistance = value; }
        }

        public bool SkipVectorMerging {
            get { return _SkipVectorMerging; }
            set { _SkipVectorMerging = value; }
        }

        public int MergeWindowLength {
            get { return _MergeWindowLength; }
            set { _MergeWindowLength = value; }
        }

        public int MaxMergeWindowLength {
            get { return _MaxMergeWindowLength; }
            set { _MaxMergeWindowLength = value; }
        }

        public bool SkipIntersectingVectors {
            get { return _SkipIntersectingVectors; }
            set { _SkipIntersectingVectors = value; }
        }

        public int SettingsTypeID {
            get { return _SettingsTypeID;  }
            set { _SettingsTypeID = value; }
        }
    }
}
