/*
 * Finds brace-delimited C# constructs for structural highlighting. It reports namespaces, types,
 * blocks, accessor lists, anonymous objects, initializers and switch statements, each with a
 * label. GetInfos gets the document's syntax root synchronously. For each requested span it feeds
 * every descendant node in that span to one shared Visitor. Each Visit override builds a
 * StructuralHighlightingInfo from the open-brace start to the close-brace start. Add keeps an info
 * only when it intersects the span being processed and its span has not been seen before.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.CSharp {
	/// <summary>
	/// Exported through MEF as an IStructuralHighlightingSearcher.
	/// </summary>
	[Export(typeof(IStructuralHighlightingSearcher))]
	class CSharpStructuralHighlightingSearcher : StructuralHighlightingSearcher {
		public override IReadOnlyList<StructuralHighlightingInfo> GetInfos(ITextDocument textDocument, IReadOnlyList<TextSpan> spans) {
			// Blocks the calling thread until the syntax root is available. A missing document or
			// root yields EmptyResult.
			var syntaxRoot = textDocument?.GetCodeAnalysisDocument()?.GetSyntaxRootAsync()?.ConfigureAwait(false)
				.GetAwaiter()
				.GetResult();
			if(syntaxRoot == null)
				return EmptyResult;
			// One visitor serves all spans, so its span set removes duplicates across overlapping
			// requested spans as well as within one span.
			var visitor = new Visitor();
			foreach (TextSpan span in spans) {
				var nodes = syntaxRoot.DescendantNodes(span);
				// Span must be set before visiting, because Add filters against it.
				visitor.Span = span;
				foreach (SyntaxNode node in nodes) {
					// Visit does not recurse here. DescendantNodes already provides every nested
					// node, and kinds without an override are ignored.
					visitor.Visit(node);
				}
			}
			return visitor.Infos.AsReadOnly();
		}
		/// <summary>
		/// Collects infos in the order nodes are visited, keyed by span, so the first info seen for
		/// a span wins.
		/// </summary>
		sealed class Visitor : CSharpSyntaxVisitor {
			HashSet<TextSpan> allSpans;
			internal Visitor() {
				Infos = new List<StructuralHighlightingInfo>();
				allSpans = new HashSet<TextSpan>();
			}
			internal List<StructuralHighlightingInfo> Infos { get; }
			internal TextSpan Span { get; set; }
			void Add(StructuralHighlightingInfo info) {
				var span = info.Span;
				if (!span.IntersectsWith(Span))
					return;
				// HashSet.Add returns false for a span already recorded, which drops the
				// duplicate.
				if (allSpans.Add(span))
					Infos.Add(info);
			}
			public override void VisitNamespaceDeclaration(NamespaceDeclarationSyntax node) {
				var openBrace = node.OpenBraceToken;
				var closeBrace = node.CloseBraceToken;
				// Braces the parser only inferred are skipped, so incomplete code produces no
				// connection.
				if(openBrace.IsMissing || closeBrace.IsMissing)
					return;
				// The span runs from the start of the open brace to the start of the close brace.
				// Example: a namespace body with an open brace at 10 and a close brace at 42 gives
				// the span [10, 42).
				var info = new StructuralHighlightingInfo(ConnectionStyle.Inside, TextSpan.FromBounds(openBrace.Span.Start, closeBrace.Span.Start), "Namespace", false);
				Add(info);
			}
			public override void VisitClassDeclaration(ClassDeclarationSyntax node) {
				VisitTypeDeclaration(node, "Class");
			}
			public override void VisitStructDeclaration(StructDeclarationSyntax node) {
				VisitTypeDeclaration(node, "Struct");
			}
			public override void VisitInterfaceDeclaration(InterfaceDeclarationSyntax node) {
				VisitTypeDeclaration(node, "Interface");
			}
			public override void VisitEnumDeclaration(EnumDeclarationSyntax node) {
				VisitTypeDeclaration(node, "Enum");
			}
			/// <summary>
			/// Shared by class, struct, interface and enum declarations; only the label differs.
			/// </summary>
			void VisitTypeDeclaration(BaseTypeDeclarationSyntax node, string name) {
				var openBrace = node.OpenBraceToken;
				var closeBrace = node.CloseBraceToken;
				if(openBrace.IsMissing || closeBrace.IsMissing)
					return;
				var info = new StructuralHighlightingInfo(ConnectionStyle.Inside, TextSpan.FromBounds(openBrace.Span.Start, closeBrace.Span.Start), name, false);
				Add(info);
			}
			public override void VisitBlock(BlockSyntax node) {
				var openBrace = node.OpenBraceToken;
				var closeBrace = node.CloseBraceToken;
				if(openBrace.IsMissing || closeBrace.IsMissing)
					return;
				// The block is labelled by its parent's syntax kind, so a method body reads
				// "Method" and an if body reads "If".
				var parentKind = node.Parent.Kind();
				string name = GetName(parentKind);
				var info = new StructuralHighlightingInfo(ConnectionStyle.Inside, TextSpan.FromBounds(node.OpenBraceToken.Span.Start, node.CloseBraceToken.Span.Start), name, false);
				Add(info);
			}
			/// <summary>
			/// Constructors, destructors and operators are all labelled "Method". Any parent not
			/// listed, such as a block nested directly in another block, gets "Block".
			/// </summary>
			string GetName(SyntaxKind parentKind) {
				switch (parentKind) {
					case SyntaxKind.ConstructorDeclaration:
					case SyntaxKind.DestructorDeclaration:
					case SyntaxKind.MethodDeclaration:
					case SyntaxKind.OperatorDeclaration:
						return "Method";
					case SyntaxKind.GetAccessorDeclaration:
						return "Property Getter";
					case SyntaxKind.SetAccessorDeclaration:
						return "Property Setter";
					case SyntaxKind.AddAccessorDeclaration:
						return "Event Add";
					case SyntaxKind.RemoveAccessorDeclaration:
						return "Event Remove";
					case SyntaxKind.WhileStatement:
						return "While";
					case SyntaxKind.DoStatement:
						return "Do";
					case SyntaxKind.ForStatement:
						return "For";
					case SyntaxKind.ForEachStatement:
						return "ForEach";
					case SyntaxKind.TryStatement:
						return "Try";
					case SyntaxKind.FinallyClause:
						return "Finally";
					case SyntaxKind.CatchClause:
						return "Catch";
					case SyntaxKind.IfStatement:
						return "If";
					case SyntaxKind.ElseClause:
						return "Else";
					case SyntaxKind.FixedStatement:
						return "Fixed";
					case SyntaxKind.UnsafeStatement:
						return "Unsafe";
					case SyntaxKind.UsingStatement:
						return "Using";
					case SyntaxKind.LockStatement:
						return "Lock";
					case SyntaxKind.AnonymousMethodExpression:
						return "Anonymous method";
					case SyntaxKind.SimpleLambdaExpression:
					case SyntaxKind.ParenthesizedLambdaExpression:
						return "Lambda expression";
					default:
						return "Block";
				}
			}
			public override void VisitAccessorList(AccessorListSyntax node) {
				var openBrace = node.OpenBraceToken;
				var closeBrace = node.CloseBraceToken;
				if(openBrace.IsMissing || closeBrace.IsMissing)
					return;
				var parentKind = node.Parent.Kind();
				string name = string.Empty;
				// Properties and indexers are both labelled "Property". Any other parent of an
				// accessor list is labelled "Event".
				if (parentKind == SyntaxKind.PropertyDeclaration || parentKind== SyntaxKind.IndexerDeclaration)
					name = "Property";
				else
					name = "Event";
				var info = new StructuralHighlightingInfo(ConnectionStyle.Inside, TextSpan.FromBounds(openBrace.Span.Start, closeBrace.Span.Start), name, false);
				Add(info);
			}
			public override void VisitAnonymousObjectCreationExpression(AnonymousObjectCreationExpressionSyntax node) {
				var openBrace = node.OpenBraceToken;
				var closeBrace = node.CloseBraceToken;
				if(openBrace.IsMissing || closeBrace.IsMissing)
					return;
				var info = new StructuralHighlightingInfo(ConnectionStyle.Inside, TextSpan.FromBounds(openBrace.Span.Start, closeBrace.Span.Start), "Object initializer", false);
				Add(info);
			}
			public override void VisitInitializerExpression(InitializerExpressionSyntax node) {
				var openBrace = node.OpenBraceToken;
				var closeBrace = node.CloseBraceToken;
				if(openBrace.IsMissing || closeBrace.IsMissing)
					return;
				string name = string.Empty;
				// Collection and array initializers share one label. Every other initializer kind
				// is labelled "Object initializer".
				switch (node.Kind()) {
					case SyntaxKind.CollectionInitializerExpression:
					case SyntaxKind.ArrayInitializerExpression:
						name = "Array initializer";
						break;
					default:
						name = "Object initializer";
						break;
				}
				var info = new StructuralHighlightingInfo(ConnectionStyle.Inside, TextSpan.FromBounds(openBrace.Span.Start, closeBrace.Span.Start), name, false);
				Add(info);
			}
			public override void VisitSwitchStatement(SwitchStatementSyntax node) {
				var openBrace = node.OpenBraceToken;
				var closeBrace = node.CloseBraceToken;
				if(openBrace.IsMissing || closeBrace.IsMissing)
					return;
				var info = new StructuralHighlightingInfo(ConnectionStyle.Inside, TextSpan.FromBounds(openBrace.Span.Start, closeBrace.Span.Start), "Switch", false);
				Add(info);
			}
		}
		/// <summary>
		/// Identifies which language's documents this searcher handles.
		/// </summary>
		public override string Language => "C#";
	}
}
