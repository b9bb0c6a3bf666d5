/*
 * Gathers the element nodes that make up one fingerprinted block, in the order they were added,
 * and exposes the first one.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    internal class DuplicateCodeBlockFingerPrintNodes {
        private List<IElement> _Nodes;
        public DuplicateCodeBlockFingerPrintNodes() {
            _Nodes = new List<IElement>();
        }
        public void AddNodes(IEnumerable<IElement> nodes) {
            // A null sequence is ignored, not treated as an error.
            if (nodes == null)
                return;
            _Nodes.AddRange(nodes);
        }
        public IElement GetFirstNode() {
            // Returns null when no nodes have been added.
            if (_Nodes == null || _Nodes.Count == 0)
                return null;
            return _Nodes[0];
        }
        public IEnumerable<IElement> Nodes { get { return _Nodes; } }
    }
}
