using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Walks backwards through the elements of one member: for an element it gives the sibling
	/// before it, or, for a first child, its parent. The children of each parent are indexed once,
	/// so repeated walks through the same member do not scan the child lists again.
	/// </summary>
	public class SiblingHelper {
		readonly Dictionary<IElement, IElement> _Previous = new Dictionary<IElement, IElement>();
		readonly HashSet<IElement> _IndexedParents = new HashSet<IElement>();

		/// <summary>
		/// The root is the member whose elements the helper walks; children are indexed as the walk
		/// reaches their parents.
		/// </summary>
		public SiblingHelper(IElement root) {
		}

		/// <summary>
		/// The nearest member (method, property, event ...) that holds the element, or null.
		/// </summary>
		public static IElement GetParentMember(IElement element) {
			if (element == null)
				return null;
			for (IElement current = element.Parent; current != null; current = current.Parent) {
				if (current is IMemberElement)
					return current;
				if (current == current.Parent)
					break;
			}
			return null;
		}

		void IndexChildren(IElement parent) {
			if (!_IndexedParents.Add(parent))
				return;
			// All children: a member's parameters come before its first statement, so the walk back
			// from a statement reaches them.
			IEnumerable<IElement> children = parent.AllChildren;
			if (children == null)
				return;
			IElement previous = null;
			foreach (IElement child in children) {
				if (child == null)
					continue;
				_Previous[child] = previous;
				previous = child;
			}
		}

		/// <summary>
		/// The sibling before the element; for a first child, its parent with isFirstChild set; null
		/// for an element without a parent.
		/// </summary>
		public IElement GetPreviousElement(IElement element, out bool isFirstChild) {
			isFirstChild = false;
			if (element == null)
				return null;
			IElement parent = element.Parent;
			if (parent == null || parent == element)
				return null;
			IElement previous;
			lock (_Previous) {
				IndexChildren(parent);
				if (!_Previous.TryGetValue(element, out previous))
					previous = element.PreviousSibling;
			}
			if (previous != null)
				return previous;
			isFirstChild = true;
			return parent;
		}
	}
}
