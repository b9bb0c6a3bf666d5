using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// What a refactoring works on: a document of a Roslyn solution, the span of the caret or selection in it, and its
	/// syntax root and semantic model, read once when the context is set up.
	/// </summary>
	public class RefactoringContext {
		protected RefactoringContext(Document document, TextSpan textSpan, SyntaxNode root, SemanticModel semantic, CancellationToken cancellationToken) {
			Document = document;
			TextSpan = textSpan;
			Root = root;
			Semantic = semantic;
			CancellationToken = cancellationToken;
		}

		public static async Task<RefactoringContext> SetupAsync(Document document, TextSpan textSpan, CancellationToken cancellationToken = default(CancellationToken)) {
			if(document == null)
				return null;
			var root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
			var semantic = document.SupportsSemanticModel ? await document.GetSemanticModelAsync(cancellationToken).ConfigureAwait(false) : null;
			return new RefactoringContext(document, textSpan, root, semantic, cancellationToken);
		}
		public static RefactoringContext Setup(Document document, TextSpan textSpan, CancellationToken cancellationToken = default(CancellationToken)) {
			return SetupAsync(document, textSpan, cancellationToken).WaitForResult(cancellationToken);
		}

		public Document Document { get; }
		public Project Project => Document?.Project;
		public Solution Solution => Document?.Project?.Solution;
		public TextSpan TextSpan { get; }
		public bool HasSelection => TextSpan.Length > 0;
		public SyntaxNode Root { get; }
		public SemanticModel Semantic { get; }
		public CancellationToken CancellationToken { get; }

		/// <summary>
		/// The innermost node that holds the span (for a caret, the node of the token it stands on).
		/// </summary>
		public SyntaxNode FindNode() {
			if(Root == null || TextSpan.End > Root.FullSpan.End)
				return null;
			if(TextSpan.IsEmpty)
				return Root.FindToken(TextSpan.Start).Parent;
			return Root.FindNode(TextSpan, getInnermostNodeForTie: true);
		}

		/// <summary>
		/// The symbol a node refers to, or, for a declaration, the symbol it declares.
		/// </summary>
		public ISymbol GetSymbol(SyntaxNode node) {
			if(node == null || Semantic == null)
				return null;
			return Semantic.GetSymbolInfo(node, CancellationToken).Symbol ?? Semantic.GetDeclaredSymbol(node, CancellationToken);
		}
		public ISymbol GetDeclaredSymbolSync(SyntaxNode node) {
			if(node == null || Semantic == null)
				return null;
			return Semantic.GetDeclaredSymbol(node, CancellationToken);
		}
	}
}
