using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger.CSharp {
	public partial class CSharpCurrentStatementAnalyzer {
		protected override bool IsMemberScope(SyntaxNode node) => node is BaseMethodDeclarationSyntax || node is AccessorDeclarationSyntax
			|| (node is PropertyDeclarationSyntax property && property.ExpressionBody != null) || (node is IndexerDeclarationSyntax indexer && indexer.ExpressionBody != null);
		protected override bool IsNestedScope(SyntaxNode node) => node is AnonymousFunctionExpressionSyntax || node is LocalFunctionStatementSyntax;
		protected override bool IsQuery(SyntaxNode node) => node is QueryExpressionSyntax;
		protected override bool IsDeferred(SyntaxNode node) => node is AnonymousFunctionExpressionSyntax || node is LocalFunctionStatementSyntax;

		protected override TextSpan GetParameterListSpan(SyntaxNode scope) {
			switch(scope) {
				case BaseMethodDeclarationSyntax method: return method.ParameterList.Span;
				case LocalFunctionStatementSyntax localFunction: return localFunction.ParameterList.Span;
				case ParenthesizedLambdaExpressionSyntax lambda: return lambda.ParameterList.Span;
				case SimpleLambdaExpressionSyntax lambda: return lambda.Parameter.Span;
				case AnonymousMethodExpressionSyntax anonymous: return anonymous.ParameterList?.Span ?? default(TextSpan);
				case IndexerDeclarationSyntax indexer: return indexer.ParameterList.Span;
				case AccessorDeclarationSyntax accessor when accessor.Parent?.Parent is IndexerDeclarationSyntax indexer: return indexer.ParameterList.Span;
				default: return default(TextSpan);
			}
		}

		internal override bool DependsOnParent(SyntaxNode node) => node.Parent is ConditionalAccessExpressionSyntax access && access.WhenNotNull == node;

		internal override bool IsInitializedWithLiteral(SyntaxNode declaration) => (declaration as VariableDeclaratorSyntax)?.Initializer?.Value is LiteralExpressionSyntax;

		internal override TextSpan GetAssignedToSpan(SyntaxNode node) {
			SyntaxNode value = node;
			while(value.Parent is ParenthesizedExpressionSyntax)
				value = value.Parent;
			if(value.Parent is AssignmentExpressionSyntax assignment && assignment.Right == value)
				return assignment.Left.Span;
			if(value.Parent is EqualsValueClauseSyntax equals && equals.Parent is VariableDeclaratorSyntax declarator)
				return declarator.Identifier.Span;
			return default(TextSpan);
		}

		internal override bool CanChangeValue(SyntaxNode node) {
			switch(node) {
				case AssignmentExpressionSyntax _: return true;
				case PrefixUnaryExpressionSyntax prefix: return prefix.IsKind(SyntaxKind.PreIncrementExpression) || prefix.IsKind(SyntaxKind.PreDecrementExpression);
				case PostfixUnaryExpressionSyntax postfix: return postfix.IsKind(SyntaxKind.PostIncrementExpression) || postfix.IsKind(SyntaxKind.PostDecrementExpression);
				case InvocationExpressionSyntax invocation: return invocation.ArgumentList.Arguments.Any(argument => !argument.RefKindKeyword.IsKind(SyntaxKind.None) && !argument.RefKindKeyword.IsKind(SyntaxKind.InKeyword));
				default: return false;
			}
		}

		internal override bool IsCondition(SyntaxNode node) {
			switch(node.Parent) {
				case IfStatementSyntax @if: return @if.Condition == node;
				case WhileStatementSyntax @while: return @while.Condition == node;
				case DoStatementSyntax @do: return @do.Condition == node;
				case ForStatementSyntax @for: return @for.Condition == node;
				case ConditionalExpressionSyntax conditional: return conditional.Condition == node;
				default: return false;
			}
		}

		internal override IEnumerable<SyntaxNode> GetLogicalOperands(SyntaxNode node, out bool isAnd) {
			isAnd = node.IsKind(SyntaxKind.LogicalAndExpression);
			if(!isAnd && !node.IsKind(SyntaxKind.LogicalOrExpression))
				return null;
			var operands = new List<SyntaxNode>();
			AddOperands(node, node.Kind(), operands);
			return operands;
		}

		static void AddOperands(SyntaxNode node, SyntaxKind kind, List<SyntaxNode> operands) {
			SyntaxNode inner = node;
			while(inner is ParenthesizedExpressionSyntax parenthesized)
				inner = parenthesized.Expression;
			if(inner.IsKind(kind) && inner is BinaryExpressionSyntax binary) {
				AddOperands(binary.Left, kind, operands);
				AddOperands(binary.Right, kind, operands);
			} else
				operands.Add(inner);
		}

		internal override SyntaxNode GetUnevaluatedNode(SyntaxNode node, Func<SyntaxNode, bool?> booleanValue) {
			switch(node) {
				case BinaryExpressionSyntax binary when binary.IsKind(SyntaxKind.LogicalAndExpression):
					return booleanValue(Unwrap(binary.Left)) == false ? binary.Right : null;
				case BinaryExpressionSyntax binary when binary.IsKind(SyntaxKind.LogicalOrExpression):
					return booleanValue(Unwrap(binary.Left)) == true ? binary.Right : null;
				case ConditionalExpressionSyntax conditional:
					bool? condition = booleanValue(Unwrap(conditional.Condition));
					return condition == true ? conditional.WhenFalse : condition == false ? conditional.WhenTrue : null;
				default: return null;
			}
		}

		static SyntaxNode Unwrap(SyntaxNode node) {
			while(node is ParenthesizedExpressionSyntax parenthesized)
				node = parenthesized.Expression;
			return node;
		}

		internal override bool IsLeftSideOfAssignment(SyntaxNode node) {
			SyntaxNode target = node;
			while(target.Parent is ParenthesizedExpressionSyntax)
				target = target.Parent;
			return target.Parent is AssignmentExpressionSyntax assignment && assignment.Left == target;
		}
	}
}
