/*
 * Builds a tree of code dependencies rooted at a language element, using a Hashtable of visited
 * elements so that each element appears at most once in the tree. For scalar-variable targets, the
 * builder walks backwards from the element through previous siblings and then parents, stopping at
 * a method or a property. At each assignment, assignment expression or initialized variable whose
 * target has the element's name, it scans the subtree for references to locally declared elements.
 * Each reference whose declaration lies outside the current node's element becomes a child
 * dependency, which is built recursively in the same way.
 */
using System.Collections;
using System.Text;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// One node of the dependency tree: an element, its parent node and the child nodes found for
	/// it. The builder creates PreviouslyFoundDependencies empty and never fills it.
	/// </summary>
	public class CodeDependency {
		private CodeDependency _Parent;
		private LanguageElement _Element;
		private ArrayList _DirectDependencies;
		private ArrayList _PreviouslyFoundDependencies;
		public CodeDependency(LanguageElement element)
			: base() {
			_Element = element;
			_DirectDependencies = new ArrayList();
			_PreviouslyFoundDependencies = new ArrayList();
		}
		/// <summary>
		/// Returns the element's name, or an empty string when there is no element.
		/// </summary>
		public override string ToString() {
			StringBuilder dependency = new StringBuilder("");
			if (_Element != null)
				dependency.AppendFormat("{0}", _Element.Name);
			return dependency.ToString();
		}

		/// <summary>
		/// The builder passes the creating node here, or null for the root.
		/// </summary>
		public void SetParent(CodeDependency parent) {
			if (_Parent == parent)
				return;
			_Parent = parent;
		}
		public CodeDependency Parent {
			get { return _Parent; }
		}
		public LanguageElement Element {
			get { return _Element; }
		}
		public ArrayList DirectDependencies {
			get { return _DirectDependencies; }
		}
		public ArrayList PreviouslyFoundDependencies {
			get { return _PreviouslyFoundDependencies; }
		}
	}
	/// <summary>
	/// Holds only static methods; the private constructor prevents instances.
	/// </summary>
	public class CodeDependencyBuilder {
		private CodeDependencyBuilder() : base() {
		}
		/// <summary>
		/// For each node, a reference whose name differs from the element's name and whose local
		/// declaration lies outside parent's element starts a new child dependency. The node's own
		/// children are then scanned as well, so the whole subtree is covered. Entries that are not
		/// LanguageElements become null and are skipped by CollectDependencies.
		/// </summary>
		private static void BuildLocalDependenciesFromNodes(Hashtable table, NodeList nodes, LanguageElement element, CodeDependencyTargets target, CodeDependency parent) {
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement node = nodes[i] as LanguageElement;
				if (node is ElementReferenceExpression)
					if (node.Name != element.Name) {
						LanguageElement declaration = SourceModelUtils.FindLocalDeclaration(node);
						if (declaration != null)
							if (!parent.Element.Contains(declaration.Range))
								Build(table, node, target, parent);
					}
				CollectDependencies(table, node, element, target, parent);
			}
		}

		/// <summary>
		/// Scans detail nodes before the ordinary child nodes.
		/// </summary>
		private static void CollectDependencies(Hashtable table, LanguageElement current, LanguageElement element, CodeDependencyTargets target, CodeDependency parent) {
			if (current == null || element == null)
				return;
			BuildLocalDependenciesFromNodes(table, current.DetailNodes, element, target, parent);
			BuildLocalDependenciesFromNodes(table, current.Nodes, element, target, parent);
		}

		/// <summary>
		/// Only writes to the tracked name lead to a scan. For example, for x = a + b with element
		/// x, the scan finds references a and b, while x itself is skipped because its name
		/// matches.
		/// </summary>
		private static void ProcessElement(Hashtable table, LanguageElement current, LanguageElement element, CodeDependencyTargets target, CodeDependency parent) {
			if (current == null || element == null)
				return;
			if (current is Assignment) {
				Assignment assignment = current as Assignment;
				if (assignment.LeftSide is ElementReferenceExpression)
					if (assignment.LeftSide.Name == element.Name) {
						CollectDependencies(table, current, element, target, parent);
						return;
					}
			}
			else if (current is AssignmentExpression) {
				AssignmentExpression expression = current as AssignmentExpression;
				if (expression.LeftSide is ElementReferenceExpression)
					if (expression.LeftSide.Name == element.Name) {
						CollectDependencies(table, current, element, target, parent);
						return;
					}
			}
			else if (current is InitializedVariable)
				if (current.Name == element.Name) {
					CollectDependencies(table, current, element, target, parent);
				}
		}

		/// <summary>
		/// Walks backwards from current, moving to the previous sibling or to the parent when there
		/// is no sibling, and checks each step with ProcessElement. The walk stops at the variable
		/// or parameter that declares the name, at a method or property boundary, or when no parent
		/// remains. When current is itself a variable or parameter with that name, only current is
		/// processed and the walk does not start.
		/// </summary>
		private static void BuildLocalDependencies(Hashtable table, LanguageElement current, LanguageElement element, CodeDependencyTargets target, CodeDependency parent) {
			if (current == null || element == null)
				return;
			if (current is Variable || current is Param)
				if (current.Name == element.Name) {
					ProcessElement(table, current, element, target, parent);
					return;
				}
			LanguageElement previous = current.PreviousSibling;
			if (previous == null)
				previous = current.Parent;
			if (previous == null)
				return;
			ProcessElement(table, previous, element, target, parent);
			if (previous is Variable || previous is Param)
				if (previous.Name == element.Name)
					return;
			if (previous is Method || previous is Property) {
				return;
			}
			BuildLocalDependencies(table, previous, element, target, parent);
		}
		/// <summary>
		/// Returns null for an element already in the table, which ends recursion on repeated or
		/// circular references. The element is recorded before the scan, so a reference back to it
		/// from within its own scan is ignored. Only the ScalarVariables target triggers the local
		/// scan; any other target yields a single node.
		/// </summary>
		private static CodeDependency Build(Hashtable table, LanguageElement element, CodeDependencyTargets target, CodeDependency parent) {
			if (table != null)
				if (table.ContainsKey(element))
					return null;
			table.Add(element, element);
			CodeDependency dependency = new CodeDependency(element);
			dependency.SetParent(parent);
			if (parent != null)
				parent.DirectDependencies.Add(dependency);
			if (target == CodeDependencyTargets.ScalarVariables) {
				BuildLocalDependencies(table, element, element, target, dependency);
			}
			return dependency;
		}

		/// <summary>
		/// Returns null for a null element. Otherwise it returns the root node built with a fresh
		/// visited table, so separate calls share no state.
		/// </summary>
		public static CodeDependency Build(LanguageElement element, CodeDependencyTargets target) {
			if (element == null)
				return null;
			Hashtable table = new Hashtable();
			return Build(table, element, target, null);
		}
	}

}
