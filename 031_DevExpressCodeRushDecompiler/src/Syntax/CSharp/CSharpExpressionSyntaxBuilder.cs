using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp {
	/// <summary>The C# forms of the types the decompiler writes (Visual Basic's: VisualBasicTypeExpressionSyntaxBuilder).</summary>
	public class CSharpTypeExpressionSyntaxBuilder : TypeExpressionSyntaxBuilder {
		public CSharpTypeExpressionSyntaxBuilder(SyntaxBuilder builder) : base(builder) {
		}
		public override SyntaxNode PointerTypeExpression(SyntaxNode type) => SyntaxFactory.PointerType((TypeSyntax)type);
		public override SyntaxNode DynamicTypeExpression() => SyntaxFactory.IdentifierName("dynamic");
		public override SyntaxNode TypeExpression(SpecialType specialType) => CodeGenerator.TypeExpression(specialType);
		/// <summary>The generic names of the type get the arguments given (List&lt;T&gt; and [int]: List&lt;int&gt;); a nullable's element type the single one (T? and [int]: int?).</summary>
		protected override SyntaxNode ReplaceTypeParamsByGenericArguments(SyntaxNode typeSyntax, IList<SyntaxNode> typeArguments) {
			return new GenericNameRewriter { TypeArguments = typeArguments }.Visit(typeSyntax);
		}
		class GenericNameRewriter : CSharpSyntaxRewriter {
			public IList<SyntaxNode> TypeArguments { get; set; }
			public override SyntaxNode VisitGenericName(GenericNameSyntax node) {
				var arguments = node.TypeArgumentList.Arguments.Select((argument, i) => (TypeSyntax)TypeArguments[i]);
				return node.WithTypeArgumentList(SyntaxFactory.TypeArgumentList(SyntaxFactory.SeparatedList(arguments)));
			}
			public override SyntaxNode VisitNullableType(NullableTypeSyntax node) {
				return node.WithElementType((TypeSyntax)TypeArguments.Single());
			}
		}
	}

	/// <summary>The C# forms of the expressions the decompiler reads back and writes (Visual Basic's: VisualBasicExpressionSyntaxBuilder).</summary>
	public class CSharpExpressionSyntaxBuilder : ExpressionSyntaxBuilder {
		public CSharpExpressionSyntaxBuilder(SyntaxBuilder builder) : base(builder) {
		}
		public override bool IsLiteralExpression(SyntaxNode node) => node is LiteralExpressionSyntax;
		public override bool IsBitwiseAndExpression(SyntaxNode node) => node.IsKind(SyntaxKind.BitwiseAndExpression);
		public override bool IsNullLiteralExpression(SyntaxNode node) => node.IsKind(SyntaxKind.NullLiteralExpression);
		public override bool IsFalseLiteralExpression(SyntaxNode node) => node.IsKind(SyntaxKind.FalseLiteralExpression);
		public override bool IsInvocationExpression(SyntaxNode node) => node.IsKind(SyntaxKind.InvocationExpression);
		public override bool IsObjectCreationExpression(SyntaxNode node) => node.IsKind(SyntaxKind.ObjectCreationExpression);
		public override bool IsMemberAccessExpression(SyntaxNode node) => node.IsKind(SyntaxKind.SimpleMemberAccessExpression);
		public override bool IsThisExpression(SyntaxNode node) => node.IsKind(SyntaxKind.ThisExpression);
		public override SyntaxNode GetBinaryExpressionLeft(SyntaxNode binaryExpression) => ((BinaryExpressionSyntax)binaryExpression).Left;
		public override SyntaxNode GetBinaryExpressionRight(SyntaxNode binaryExpression) => ((BinaryExpressionSyntax)binaryExpression).Right;
		public override object GetLiteralExpressionValue(SyntaxNode literalExpression) => ((LiteralExpressionSyntax)literalExpression).Token.Value;
		public override SyntaxNode RemoveParenthesizedExpressions(SyntaxNode node) {
			while (node is ParenthesizedExpressionSyntax)
				node = ((ParenthesizedExpressionSyntax)node).Expression;
			return node;
		}
		/// <summary>x as T; both out values are null when the node is none.</summary>
		public override bool IsTryCastExpression(SyntaxNode node, out SyntaxNode expression, out SyntaxNode type) {
			expression = type = null;
			var binary = node as BinaryExpressionSyntax;
			if (binary == null || !binary.IsKind(SyntaxKind.AsExpression))
				return false;
			expression = binary.Left;
			type = binary.Right;
			return true;
		}
		public override bool IsConditionalExpression(SyntaxNode node, out SyntaxNode condition, out SyntaxNode whenTrue, out SyntaxNode whenFalse) {
			condition = whenTrue = whenFalse = null;
			var conditional = node as ConditionalExpressionSyntax;
			if (conditional == null)
				return false;
			condition = conditional.Condition;
			whenTrue = conditional.WhenTrue;
			whenFalse = conditional.WhenFalse;
			return true;
		}
		/// <summary>x = y, as an expression or as its statement.</summary>
		public override bool IsAssignment(SyntaxNode node, out SyntaxNode left, out SyntaxNode right) {
			left = right = null;
			var assignment = ((node as ExpressionStatementSyntax)?.Expression ?? node) as AssignmentExpressionSyntax;
			if (assignment == null || !assignment.IsKind(SyntaxKind.SimpleAssignmentExpression))
				return false;
			left = assignment.Left;
			right = assignment.Right;
			return true;
		}
		public override bool IsParenthesizedExpression(SyntaxNode node, out SyntaxNode expression) {
			expression = (node as ParenthesizedExpressionSyntax)?.Expression;
			return expression != null;
		}
		/// <summary>x is T</summary>
		public override bool IsIsExpression(SyntaxNode node, out SyntaxNode expression, out SyntaxNode type) {
			expression = type = null;
			var binary = node as BinaryExpressionSyntax;
			if (binary == null || !binary.IsKind(SyntaxKind.IsExpression))
				return false;
			expression = binary.Left;
			type = binary.Right;
			return true;
		}
		public override bool IsArrayCreationExpression(SyntaxNode node) => node is ArrayCreationExpressionSyntax;
		/// <summary>new T[size] (one dimension, its size given); an argument's expression is looked at.</summary>
		public override bool IsArrayCreationExpression(SyntaxNode node, out SyntaxNode type, out SyntaxNode size) {
			type = size = null;
			var creation = ((node as ArgumentSyntax)?.Expression ?? node) as ArrayCreationExpressionSyntax;
			if (creation == null || creation.Type.RankSpecifiers.Count != 1 || creation.Type.RankSpecifiers[0].Sizes.Count != 1)
				return false;
			ExpressionSyntax sizeExpression = creation.Type.RankSpecifiers[0].Sizes[0];
			if (sizeExpression is OmittedArraySizeExpressionSyntax)
				return false;
			type = creation.Type.ElementType;
			size = sizeExpression;
			return true;
		}
		public override bool IsIdentifierName(SyntaxNode node, string name) => (node as IdentifierNameSyntax)?.Identifier.ValueText == name;
		public override bool IsAddressOfExpression(SyntaxNode node) => node != null && node.IsKind(SyntaxKind.AddressOfExpression);
		public override bool IsAddressOfExpression(SyntaxNode node, out SyntaxNode operand) {
			operand = null;
			var unary = node as PrefixUnaryExpressionSyntax;
			if (unary == null || !unary.IsKind(SyntaxKind.AddressOfExpression))
				return false;
			operand = unary.Operand;
			return true;
		}
		public override string GetIdentifierName(SyntaxNode node) => node.GetIdentifierName();
		public override SyntaxNode Simplify(SyntaxNode expression) => ((ExpressionSyntax)expression).Simplify();
		/// <summary>A method reference stands as the method's name (a method group).</summary>
		public override SyntaxNode MethodReferenceExpression(SyntaxNode node) => node;
	}
}
