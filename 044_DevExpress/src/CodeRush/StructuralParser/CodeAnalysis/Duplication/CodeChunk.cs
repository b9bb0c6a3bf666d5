/*
 * Keeps an ordered list of elements forming one chunk; null elements are silently dropped, so
 * NodeCount counts only the elements actually stored.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class CodeChunk {
		private List<IElement> _Nodes;
		public CodeChunk() {
			_Nodes = new List<IElement>();
		}
		public void AddNode(IElement node) {
			if (node == null)
				return;
			_Nodes.Add(node);
		}
		public IElement GetNodeAt(int index) {
			return _Nodes[index];
		}
		public IEnumerable<IElement> Nodes {
			get {
				return _Nodes;
			}
		}
		public int NodeCount {
			get {
				return _Nodes.Count;
			}
		}
	}
}
