using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform.CallStack;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// A language's reading of the statement the debugger stopped at (a language feature, see
	/// <see cref="LanguageFeatures"/>): the statement's node and the expressions whose values the debug visualizer shows.
	/// </summary>
	public abstract partial class CurrentStatementAnalyzer {
		public abstract ICodeGenerator CodeGenerator { get; }

		/// <summary>The innermost statement of the document that holds the debugger's current statement span, or null.</summary>
		public SyntaxNode GetActiveNode(Document document, TextSpan statementSpan) {
			SyntaxNode root = document?.GetSyntaxRootAsync().Result;
			if(root == null || statementSpan.End > root.FullSpan.End)
				return null;
			SyntaxNode node = root.FindNode(statementSpan, getInnermostNodeForTie: true);
			return GetStatement(node) ?? node;
		}

		/// <summary>A symbol cache over the semantic model of the document being debugged.</summary>
		public ISymbolCache CreateSymbolCache(SemanticModel semanticModel, Solution solution) {
			return new SymbolCache(semanticModel);
		}

		/// <summary>
		/// The top expressions of the statement that lie in the statement's span (a declared variable's initial value, an
		/// assignment's value, a condition, a returned value, a call, ...), each with its sub-expressions; type and
		/// namespace names and method groups have no value of their own, and literals, whose value the code shows, are left
		/// out where asked.
		/// </summary>
		public Task<IEnumerable<ExpressionInfo>> GetExpressionsAsync(SyntaxNode activeNode, ISymbolCache cache, TextSpan statementSpan, bool excludeLiterals) {
			var expressions = new List<ExpressionInfo>();
			if(activeNode != null) {
				foreach(SyntaxNode node in GetTopExpressions(activeNode)) {
					if(node == null || !statementSpan.Contains(node.Span) || !HasValue(node, cache, excludeLiterals))
						continue;
					var expression = new ExpressionInfo(node) { ReferencedVariable = GetReferencedVariable(node, cache) };
					AddSubExpressions(expression, node, cache, excludeLiterals);
					expressions.Add(expression);
				}
			}
			return Task.FromResult<IEnumerable<ExpressionInfo>>(expressions);
		}

		void AddSubExpressions(ExpressionInfo parent, SyntaxNode node, ISymbolCache cache, bool excludeLiterals) {
			foreach(SyntaxNode child in node.ChildNodes()) {
				if(!CanBeEvaluatedHere(node, child))
					continue;
				if(IsExpression(child) && HasValue(child, cache, excludeLiterals)) {
					var subExpression = new ExpressionInfo(child) { ReferencedVariable = GetReferencedVariable(child, cache) };
					parent.AddSubExpression(subExpression);
					AddSubExpressions(subExpression, child, cache, excludeLiterals);
				} else
					AddSubExpressions(parent, child, cache, excludeLiterals);
			}
		}

		/// <summary>
		/// The call of the statement that a step into should enter for the node at the caret (the innermost call in the
		/// statement's span that holds it): the debugger's paths named after the called method or constructor, taken in the
		/// order the statement's calls to that member run (innermost and leftmost first); null when there is none.
		/// </summary>
		public ICodePath SelectMatchingCodePath(SyntaxNode node, IEnumerable<ICodePath> paths, Document document, TextSpan statementSpan) {
			SyntaxNode call = node?.AncestorsAndSelf().FirstOrDefault(n => statementSpan.Contains(n.Span) && IsCall(n));
			SemanticModel model = call == null ? null : document?.GetSemanticModelAsync().Result;
			ISymbol member = model?.GetSymbolInfo(call).Symbol;
			if(member == null || paths == null)
				return null;
			SyntaxNode statement = GetStatement(call) ?? call;
			List<SyntaxNode> calls = statement.DescendantNodesAndSelf(statementSpan)
				.Where(n => statementSpan.Contains(n.Span) && IsCall(n) && SymbolEqualityComparer.Default.Equals(model.GetSymbolInfo(n).Symbol, member))
				.OrderBy(n => n.Span.End).ThenBy(n => n.Span.Length).ToList();
			string name = member is IMethodSymbol method && method.MethodKind == MethodKind.Constructor ? member.ContainingType.Name : member.Name;
			List<ICodePath> named = paths.Where(path => NamesMember(path?.Name, name)).ToList();
			int place = calls.IndexOf(call);
			return place >= 0 && place < named.Count ? named[place] : null;
		}

		/// <summary>Whether the debugger's name of a path (<c>Shop.Checkout.GetPrice&lt;int&gt;(int)</c>) is of the member.</summary>
		static bool NamesMember(string pathName, string memberName) {
			if(string.IsNullOrEmpty(pathName))
				return false;
			int end = pathName.IndexOfAny(new[] { '(', '<' });
			string[] parts = (end < 0 ? pathName : pathName.Substring(0, end)).Split('.');
			return parts[parts.Length - 1] == memberName;
		}

		bool HasValue(SyntaxNode expression, ISymbolCache cache, bool excludeLiterals) {
			if(IsTransparent(expression) || (excludeLiterals && IsLiteral(expression)))
				return false;
			ISymbol symbol = cache?.GetSymbol(expression);
			if(symbol is ITypeSymbol || symbol is INamespaceSymbol)
				return false;
			return !(symbol is IMethodSymbol && IsInvokedMember(expression));
		}

		/// <summary>The statement that holds the node (the node itself when it is one), or null.</summary>
		protected abstract SyntaxNode GetStatement(SyntaxNode node);
		/// <summary>The statement's own expressions, in source order (null for a part it lacks).</summary>
		protected abstract IEnumerable<SyntaxNode> GetTopExpressions(SyntaxNode statement);
		protected abstract bool IsExpression(SyntaxNode node);
		/// <summary>A call that a step into can enter: a method's or a constructor's.</summary>
		protected abstract bool IsCall(SyntaxNode node);
		protected abstract bool IsLiteral(SyntaxNode node);
		/// <summary>An expression whose value is its inner expression's (parentheses).</summary>
		protected abstract bool IsTransparent(SyntaxNode node);
		/// <summary>The called member of a call (a method group, which has no value).</summary>
		protected abstract bool IsInvokedMember(SyntaxNode node);
		/// <summary>
		/// False for a child that can't be evaluated on its own in the statement's frame: a member's name after its
		/// receiver, a lambda's body (which runs later).
		/// </summary>
		protected abstract bool CanBeEvaluatedHere(SyntaxNode parent, SyntaxNode child);
	}
}
