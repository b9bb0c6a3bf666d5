using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Accessibilities;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Foundation.Accessibilities {
	/// <summary>Changes the declared accessibility of a type or member, with its partial parts and its override chain.</summary>
	public interface IAccessibilityService {
		/// <summary>What changing the symbol's accessibility would take; null when it can't change (no source, an interface member, ...).</summary>
		Task<IChangeAccessibilityContext> CanChangeAccessibility(Document document, SyntaxNode node, ISymbol symbol, CancellationToken cancellationToken);
		/// <summary>The solution with the symbol's declarations given that accessibility.</summary>
		Task<Solution> ChangeAccessibility(IChangeAccessibilityContext context, Accessibility accessibility);
	}

	/// <summary>A symbol whose accessibility may change: its solution, declaration, override chain and the accessibilities it can take.</summary>
	public interface IChangeAccessibilityContext {
		Solution Solution { get; }
		SyntaxNode DeclarationNode { get; }
		ISymbol Symbol { get; }
		VirtualSymbol VirtualSymbol { get; }
		SupportedAccessibilityInfo AccessibilityInfo { get; set; }
	}
}
