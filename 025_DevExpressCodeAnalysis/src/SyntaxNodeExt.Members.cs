using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static partial class SyntaxNodeExt {
		/// <summary>Whether the parent is one of the node's ancestors (the node itself not counted).</summary>
		public static bool IsParentedBy(this SyntaxNode node, SyntaxNode parent) {
			if(node == null || parent == null)
				return false;
			for(SyntaxNode current = node.Parent; current != null; current = current.Parent)
				if(current == parent)
					return true;
			return false;
		}

		/// <summary>The symbol the node declares, null where it declares none.</summary>
		public static ISymbol GetDeclaredSymbol(this SyntaxNode node, SemanticModel model) {
			if(node == null || model == null)
				return null;
			return model.GetDeclaredSymbol(node);
		}
		/// <summary>
		/// The method or property a parameter belongs to, or that the call holding an argument binds to (an argument's
		/// list is the child of its call, invocation, creation, element access, constructor initializer or attribute).
		/// </summary>
		public static ISymbol GetDeclarationForArgumentOrParameter(this SyntaxNode node, SemanticModel model) {
			if(node == null || model == null)
				return null;
			if(model.GetDeclaredSymbol(node) is IParameterSymbol parameter)
				return parameter.ContainingSymbol;
			return ParameterSymbolExt.GetCalledSymbol(model, node.Parent?.Parent);
		}
	}
}
