using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	public abstract partial class CurrentStatementAnalyzer {
		/// <summary>The member (method, accessor, constructor, ...) that holds the active node, with its lines.</summary>
		public SyntaxNode GetActiveScopeNode(SyntaxNode activeNode, out LinePosition scopeStart, out LinePosition scopeEnd) {
			return GetScope(activeNode?.AncestorsAndSelf().FirstOrDefault(IsMemberScope), out scopeStart, out scopeEnd);
		}

		/// <summary>The innermost lambda, anonymous method or local function inside the member that holds the active node, or null.</summary>
		public SyntaxNode GetActiveNestedScopeNode(SyntaxNode activeNode, out LinePosition scopeStart, out LinePosition scopeEnd) {
			SyntaxNode nested = activeNode?.AncestorsAndSelf().TakeWhile(node => !IsMemberScope(node)).FirstOrDefault(IsNestedScope);
			return GetScope(nested, out scopeStart, out scopeEnd);
		}

		static SyntaxNode GetScope(SyntaxNode scope, out LinePosition scopeStart, out LinePosition scopeEnd) {
			scopeStart = scopeEnd = default(LinePosition);
			if(scope == null)
				return null;
			FileLinePositionSpan lines = scope.SyntaxTree.GetLineSpan(scope.Span);
			scopeStart = lines.StartLinePosition;
			scopeEnd = lines.EndLinePosition;
			return scope;
		}

		/// <summary>The debugger stopped at a statement (not at a member's braces or declaration): the stop before it in the scope can be compared.</summary>
		public bool CanProcessPreviousStatement(SyntaxNode activeNode) => activeNode != null && GetStatement(activeNode) != null;

		/// <summary>The parameter list of the lambda, local function or member that holds the active node, where the arguments' values show.</summary>
		public TextSpan GetArgumentsSpan(SyntaxNode activeNode) {
			SyntaxNode scope = activeNode?.AncestorsAndSelf().FirstOrDefault(node => IsNestedScope(node) || IsMemberScope(node));
			return scope == null ? default(TextSpan) : GetParameterListSpan(scope);
		}

		/// <summary>A stop inside a query's clause is in the clause's compiler-made method: the frames of its member are unwound to.</summary>
		public bool ShouldUnwindStackTrace(SyntaxNode activeNode) => activeNode?.AncestorsAndSelf().Any(IsQuery) == true;

		internal bool IsPrimitiveLiteral(SyntaxNode node) => IsLiteral(node);

		internal ISymbol GetReferencedVariable(SyntaxNode node, ISymbolCache cache) {
			ISymbol symbol = cache?.GetSymbol(node);
			return symbol is ILocalSymbol || symbol is IParameterSymbol || symbol is IRangeVariableSymbol || symbol is IFieldSymbol ? symbol : null;
		}

		/// <summary>The calls inside the node, those in lambdas and other code that runs later left out.</summary>
		internal IEnumerable<SyntaxNode> GetCalls(SyntaxNode node) {
			return node.DescendantNodesAndSelf(descendant => descendant == node || !IsDeferred(descendant)).Where(IsCall);
		}

		protected abstract bool IsMemberScope(SyntaxNode node);
		protected abstract bool IsNestedScope(SyntaxNode node);
		protected abstract TextSpan GetParameterListSpan(SyntaxNode scope);
		protected abstract bool IsQuery(SyntaxNode node);
		/// <summary>Code that runs later than the expression around it (a lambda, an anonymous method).</summary>
		protected abstract bool IsDeferred(SyntaxNode node);
		internal abstract bool DependsOnParent(SyntaxNode node);
		/// <summary>A variable's declaration whose initial value is a literal.</summary>
		internal abstract bool IsInitializedWithLiteral(SyntaxNode declaration);
		internal abstract TextSpan GetAssignedToSpan(SyntaxNode node);
		internal abstract bool CanChangeValue(SyntaxNode node);
		internal abstract bool IsCondition(SyntaxNode node);
		/// <summary>The operands of a logical and/or chain (parentheses looked through), or null for another node.</summary>
		internal abstract IEnumerable<SyntaxNode> GetLogicalOperands(SyntaxNode node, out bool isAnd);
		/// <summary>The part of the node the evaluation skipped, given the boolean values of its parts (null: unknown).</summary>
		internal abstract SyntaxNode GetUnevaluatedNode(SyntaxNode node, Func<SyntaxNode, bool?> booleanValue);

		/// <summary>The node (parentheses looked through) is the target an assignment writes to.</summary>
		internal abstract bool IsLeftSideOfAssignment(SyntaxNode node);
	}
}
