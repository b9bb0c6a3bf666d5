using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The declarations visible from a point of the code: walking out from the start node through
	/// its parents, every type, member, variable, parameter and namespace declared in each scope.
	/// Locals of a code block count only once they are declared before the point. Nearer scopes
	/// come first, so a name that hides another is met before it.
	/// </summary>
	public class IdentifierList : IEnumerable {
		readonly List<LanguageElement> _Elements = new List<LanguageElement>();

		/// <summary>
		/// The declarations visible at the caret in the active file.
		/// </summary>
		public IdentifierList()
			: this(CodeRush.Source.Active, CodeRush.Caret.Line, CodeRush.Caret.Offset) {
		}
		public IdentifierList(LanguageElement startNode, int startLine, int startOffset) {
			SourcePoint point = new SourcePoint(startLine, startOffset);
			for (LanguageElement scope = startNode; scope != null; scope = scope.Parent) {
				AddDeclarations(scope.DetailNodes, point, false);
				AddDeclarations(scope.Nodes, point, !(scope is TypeDeclaration || scope is Namespace || scope is SourceFile));
			}
		}
		void AddDeclarations(NodeList nodes, SourcePoint point, bool declaredBeforePointOnly) {
			foreach (object node in nodes) {
				LanguageElement element = node as LanguageElement;
				if (element == null || !IsDeclaration(element) || _Elements.Contains(element))
					continue;
				if (declaredBeforePointOnly && element is BaseVariable && !(element is Param) && element.Range.Start > point)
					continue;
				_Elements.Add(element);
			}
		}
		static bool IsDeclaration(LanguageElement element) {
			if (string.IsNullOrEmpty(element.Name))
				return false;
			return element is TypeDeclaration || element is Member || element is Namespace;
		}
		public int Count {
			get { return _Elements.Count; }
		}
		public LanguageElement this[int index] {
			get { return _Elements[index]; }
		}
		public IEnumerator GetEnumerator() {
			return _Elements.GetEnumerator();
		}
	}
}
