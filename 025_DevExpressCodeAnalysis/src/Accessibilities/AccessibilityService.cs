using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.Foundation.Accessibilities;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis.FindSymbols;
using CS = Microsoft.CodeAnalysis.CSharp.Syntax;
using VB = Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.Accessibilities {
	/// <summary>The accessibilities a symbol may take where it is declared.</summary>
	public sealed class SupportedAccessibilityInfo {
		public SupportedAccessibilityInfo(IReadOnlyList<Accessibility> supportedAccessibilities) {
			SupportedAccessibilities = supportedAccessibilities;
		}
		public IReadOnlyList<Accessibility> SupportedAccessibilities { get; }
	}

	/// <summary>
	/// A virtual or abstract member declared in source with the members overriding it: an override keeps its base's
	/// accessibility, so they all change together.
	/// </summary>
	public sealed class VirtualSymbol {
		public VirtualSymbol(ISymbol root, IReadOnlyList<ISymbol> overrides) {
			Root = root;
			Overrides = overrides;
		}
		public ISymbol Root { get; }
		public IReadOnlyList<ISymbol> Overrides { get; }
		public IEnumerable<ISymbol> AllSymbols => new[] { Root }.Concat(Overrides);
	}

	sealed class ChangeAccessibilityContext : IChangeAccessibilityContext {
		public Solution Solution { get; set; }
		public SyntaxNode DeclarationNode { get; set; }
		public ISymbol Symbol { get; set; }
		public VirtualSymbol VirtualSymbol { get; set; }
		public SupportedAccessibilityInfo AccessibilityInfo { get; set; }
	}

	[Export(typeof(IAccessibilityService))]
	public class AccessibilityService : IAccessibilityService {
		static readonly Accessibility[] TopLevel = { Accessibility.Public, Accessibility.Internal };
		static readonly Accessibility[] InStruct = { Accessibility.Public, Accessibility.Internal, Accessibility.Private };
		static readonly Accessibility[] InClass = { Accessibility.Public, Accessibility.Internal, Accessibility.ProtectedOrInternal, Accessibility.Protected, Accessibility.ProtectedAndInternal, Accessibility.Private };

		public async Task<IChangeAccessibilityContext> CanChangeAccessibility(Document document, SyntaxNode node, ISymbol symbol, CancellationToken cancellationToken) {
			if (document == null || symbol == null || !symbol.Locations.Any(l => l.IsInSource))
				return null;
			Accessibility[] supported = GetSupportedAccessibilities(symbol);
			if (supported == null)
				return null;
			VirtualSymbol virtualSymbol = null;
			if (symbol.IsOverride || symbol.IsVirtual || symbol.IsAbstract && symbol.ContainingType?.TypeKind == TypeKind.Class) {
				ISymbol root = symbol;
				for (ISymbol overridden = GetOverridden(root); overridden != null; overridden = GetOverridden(root))
					root = overridden;
				// A member overriding one from metadata can't take another accessibility.
				if (!root.Locations.All(l => l.IsInSource))
					return null;
				var overrides = (await SymbolFinder.FindOverridesAsync(root, document.Project.Solution, cancellationToken: cancellationToken).ConfigureAwait(false)).ToList();
				virtualSymbol = new VirtualSymbol(root, overrides);
			}
			SyntaxNode declaration = symbol.DeclaringSyntaxReferences.Select(r => r.GetSyntax(cancellationToken)).FirstOrDefault(s => s.SyntaxTree == node?.SyntaxTree)
				?? symbol.DeclaringSyntaxReferences.First().GetSyntax(cancellationToken);
			return new ChangeAccessibilityContext {
				Solution = document.Project.Solution,
				DeclarationNode = declaration,
				Symbol = symbol,
				VirtualSymbol = virtualSymbol,
				AccessibilityInfo = new SupportedAccessibilityInfo(supported)
			};
		}

		static ISymbol GetOverridden(ISymbol symbol) {
			switch (symbol) {
				case IMethodSymbol method: return method.OverriddenMethod;
				case IPropertySymbol property: return property.OverriddenProperty;
				case IEventSymbol e: return e.OverriddenEvent;
				default: return null;
			}
		}

		/// <summary>Null where a declared accessibility can't change (interface and enum members, explicit implementations, operators, static constructors, a field among others in one declaration).</summary>
		static Accessibility[] GetSupportedAccessibilities(ISymbol symbol) {
			INamedTypeSymbol container = symbol.ContainingType;
			switch (symbol) {
				case INamedTypeSymbol type:
					if (container == null)
						return TopLevel;
					break;
				case IMethodSymbol method:
					if (method.MethodKind != MethodKind.Ordinary && method.MethodKind != MethodKind.Constructor || method.IsStatic && method.MethodKind == MethodKind.Constructor || method.ExplicitInterfaceImplementations.Length > 0)
						return null;
					break;
				case IPropertySymbol property:
					if (property.ExplicitInterfaceImplementations.Length > 0)
						return null;
					break;
				case IEventSymbol e:
					if (e.ExplicitInterfaceImplementations.Length > 0 || SharesDeclaration(e))
						return null;
					break;
				case IFieldSymbol field:
					if (container?.TypeKind == TypeKind.Enum || SharesDeclaration(field))
						return null;
					break;
				default:
					return null;
			}
			if (container == null || container.TypeKind == TypeKind.Interface || container.TypeKind == TypeKind.Enum)
				return null;
			if (container.TypeKind == TypeKind.Struct || container.TypeKind == TypeKind.Module || container.IsStatic)
				return InStruct;
			return InClass;
		}

		/// <summary>A field or event declared beside others in one declaration: its modifiers are theirs too.</summary>
		static bool SharesDeclaration(ISymbol symbol) {
			SyntaxNode syntax = symbol.DeclaringSyntaxReferences.FirstOrDefault()?.GetSyntax();
			switch (GetModifiersOwner(syntax)) {
				case CS.BaseFieldDeclarationSyntax field: return field.Declaration.Variables.Count > 1;
				case VB.FieldDeclarationSyntax field: return field.Declarators.Sum(d => d.Names.Count) > 1;
				default: return false;
			}
		}

		/// <summary>The declaration that holds the modifiers of a declared symbol's syntax (a field's whole declaration for its variable).</summary>
		static SyntaxNode GetModifiersOwner(SyntaxNode syntax) {
			for (SyntaxNode node = syntax; node != null; node = node.Parent)
				if (node is CS.MemberDeclarationSyntax || node is VB.DeclarationStatementSyntax)
					return node;
			return syntax;
		}

		/// <summary>The generator's new modifiers stand without spaces ("protectedvirtual"): a space goes between two such words.</summary>
		static SyntaxNode SeparateWords(SyntaxNode declaration, SyntaxTrivia space) {
			List<SyntaxToken> tokens = declaration.DescendantTokens().ToList();
			var joined = new HashSet<SyntaxToken>();
			for (int i = 0; i + 1 < tokens.Count; i++) {
				SyntaxToken token = tokens[i], next = tokens[i + 1];
				if (token.TrailingTrivia.FullSpan.Length == 0 && next.LeadingTrivia.FullSpan.Length == 0 && token.Text.Length > 0 && next.Text.Length > 0
					&& IsWordCharacter(token.Text[token.Text.Length - 1]) && IsWordCharacter(next.Text[0]))
					joined.Add(token);
			}
			return declaration.ReplaceTokens(joined, (original, rewritten) => rewritten.WithTrailingTrivia(space));
		}
		static bool IsWordCharacter(char c) => char.IsLetterOrDigit(c) || c == '_';

		public async Task<Solution> ChangeAccessibility(IChangeAccessibilityContext context, Accessibility accessibility) {
			if (context?.Symbol == null || context.Solution == null)
				return null;
			Solution solution = context.Solution;
			IEnumerable<ISymbol> symbols = context.VirtualSymbol?.AllSymbols ?? new[] { context.Symbol };
			var declarationsByTree = symbols.SelectMany(s => s.DeclaringSyntaxReferences).GroupBy(r => r.SyntaxTree);
			foreach (var declarations in declarationsByTree) {
				Document document = solution.GetDocument(declarations.Key);
				if (document == null)
					continue;
				SyntaxNode root = await declarations.Key.GetRootAsync().ConfigureAwait(false);
				SyntaxGenerator generator = SyntaxGenerator.GetGenerator(document);
				var owners = declarations.Select(r => GetModifiersOwner(r.GetSyntax())).Distinct();
				SyntaxTrivia space = document.Project.Language == LanguageNames.VisualBasic ? Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.Space : Microsoft.CodeAnalysis.CSharp.SyntaxFactory.Space;
				root = root.ReplaceNodes(owners, (original, rewritten) => SeparateWords(generator.WithAccessibility(rewritten, accessibility), space));
				solution = solution.WithDocumentSyntaxRoot(document.Id, root);
			}
			return solution;
		}
	}
}
