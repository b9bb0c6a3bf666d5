/*
 * Typed list of PGNode items built on CollectionBase. Detect wraps the nodes, in order, in a new
 * root sequence node and asks that node for its assignment result for a named reference. The
 * analysis tree is built again on each call, so it reflects the collection's current contents.
 */
#region Using

using System.Collections;

#endregion

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
    public class PGNodeCollection : CollectionBase {
        public int Add(PGNode aPGNode) {
            return List.Add(aPGNode);
        }

        /// <summary>
        /// Compares by reference, because PGNode declares no == operator. Returns -1 when the node
        /// is absent.
        /// </summary>
        public int IndexOf(PGNode aPGNode) {
            for (int i = 0; i < List.Count; i++)
                if (this[i] == aPGNode) return i;
            return -1;
        }

        public void Insert(int index, PGNode aPGNode) {
            List.Insert(index, aPGNode);
        }

        public void Remove(PGNode aPGNode) {
            List.Remove(aPGNode);
        }

        /// <summary>
        /// Returns the very instance passed in when it is present, so the only use of the result is
        /// the null test in Contains.
        /// </summary>
        public PGNode Find(PGNode aPGNode) {
            foreach (PGNode item in this) {
                if (item == aPGNode) return item;
            }
            return null;
        }

        public bool Contains(PGNode aPGNode) {
            return Find(aPGNode) != null;
        }

        public PGNode this[int index] {
            get { return (PGNode)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// The sequence node has a null parent and receives the items in index order. An empty
        /// collection gives an empty sequence node.
        /// </summary>
        public PGSequenceNode GetAnalysisNode() {
            PGSequenceNode ResultSequenceNode = new PGSequenceNode(null);
            for (int i = 0; i < Count; i++) {
                ResultSequenceNode.AddNode(this[i]);
            }
            return ResultSequenceNode;
        }
        public AssignmentAnalysisResult Detect(string refName) {
            return Detect(refName, true, null);
        }

        /// <summary>
        /// The return state from the analysis is discarded, and only the assignment result is
        /// passed back.
        /// </summary>
        public AssignmentAnalysisResult Detect(string refName, bool considerFlowBreaks, ISourceTreeResolver resolver) {
            PGSequenceNode AnalysisTree = GetAnalysisNode();
            ReturnState returnState;
            return AnalysisTree.GetDetectionResult(refName, considerFlowBreaks, resolver, out returnState);
        }
    }
}
