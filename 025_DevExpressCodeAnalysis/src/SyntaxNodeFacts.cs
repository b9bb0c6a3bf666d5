using System.Threading;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// What the engine asks of a language's syntax, whatever the language (see <see cref="LanguageFeatures"/>).
	/// </summary>
	public abstract class SyntaxNodeFacts {
		/// <summary>The type of an argument's value (its converted type when the value has no own type).</summary>
		public virtual ITypeSymbol GetArgumentType(SyntaxNode argument, SemanticModel semanticModel, CancellationToken cancellationToken = default(CancellationToken)) {
			var expression = GetArgumentExpression(argument);
			if(expression == null || semanticModel == null)
				return null;
			var info = semanticModel.GetTypeInfo(expression, cancellationToken);
			return info.Type ?? info.ConvertedType;
		}
		/// <summary>Whether the node names or declares something, and the identifier that does.</summary>
		public abstract bool HasIdentifier(SyntaxNode node, out SyntaxToken identifier);
		/// <summary>Where the node's name stands (its identifier), else where the node starts.</summary>
		public int GetPosition(SyntaxNode node) {
			if(node == null)
				return -1;
			return HasIdentifier(node, out SyntaxToken identifier) ? identifier.SpanStart : node.SpanStart;
		}
		/// <summary>Whether the node is (or names) one of the language's predefined types, such as int or String.</summary>
		public abstract bool IsPrimitive(SyntaxNode node);
		protected abstract SyntaxNode GetArgumentExpression(SyntaxNode argument);
	}
}
