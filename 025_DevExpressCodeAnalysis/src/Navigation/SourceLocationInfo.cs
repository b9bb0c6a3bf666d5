using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Navigation {
	/// <summary>
	/// A place in a source document of the solution, with the namespace, type and member that enclose it (as the
	/// semantic model tells them) and the project folder of its document.
	/// </summary>
	public class SourceLocationInfo : LocationInfoBase, ISourceLocationInfo {
		public DocumentId DocumentId { get; private set; }
		public TextSpan Span { get; private set; }
		public Location Location { get; private set; }

		/// <summary>The place of a location in source; null when it is in no document of the solution.</summary>
		public static async Task<SourceLocationInfo> CreateFromLocationAsync(Solution solution, Location location, CancellationToken cancellationToken) {
			if (solution == null || location == null || !location.IsInSource)
				return null;
			Document document = solution.GetDocument(location.SourceTree);
			if (document == null)
				return null;
			SourceText text = await document.GetTextAsync(cancellationToken).ConfigureAwait(false);
			SemanticModel model = await document.GetSemanticModelAsync(cancellationToken).ConfigureAwait(false);
			var info = new SourceLocationInfo {
				DocumentId = document.Id,
				Span = location.SourceSpan,
				Location = location,
				ProjectName = document.Project.Name,
				FolderPath = string.Join("\\", document.Folders),
				FilePath = document.FilePath ?? document.Name
			};
			info.SetLine(text, location.SourceSpan);
			ISymbol enclosing = model?.GetEnclosingSymbol(location.SourceSpan.Start, cancellationToken);
			// A declaration's name lies outside its own body: its symbol is the one declared there.
			SyntaxNode root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
			ISymbol declared = model?.GetDeclaredSymbol(root.FindToken(location.SourceSpan.Start).Parent, cancellationToken);
			if (declared != null && declared.Locations.Any(l => l.SourceSpan == location.SourceSpan))
				enclosing = declared;
			info.SetScope(enclosing);
			return info;
		}

		void SetScope(ISymbol symbol) {
			if (symbol == null)
				return;
			if (symbol is INamespaceSymbol namespaceSymbol) {
				NamespaceName = namespaceSymbol.IsGlobalNamespace ? null : namespaceSymbol.ToDisplayString();
				return;
			}
			ISymbol member = symbol;
			while (member.ContainingSymbol is IMethodSymbol || (member is IMethodSymbol method && method.MethodKind == MethodKind.LambdaMethod))
				member = member.ContainingSymbol;
			INamedTypeSymbol type = member as INamedTypeSymbol ?? member.ContainingType;
			if (!(member is INamedTypeSymbol))
				MemberName = member.Name;
			if (type != null) {
				TypeName = type.ToDisplayString(SymbolDisplayFormat.MinimallyQualifiedFormat);
				INamespaceSymbol containing = type.ContainingNamespace;
				NamespaceName = containing == null || containing.IsGlobalNamespace ? null : containing.ToDisplayString();
			}
		}
	}
}
