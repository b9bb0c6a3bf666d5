using System;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// The expressions and type references. An expression the model has no element for is kept
	/// as a snippet of its text, so no part of a statement is lost.
	/// </summary>
	internal partial class CSharpTreeBuilder
	{
		internal Expression BuildExpression(ExpressionSyntax syntax)
		{
			if (syntax == null)
				return null;
			if (_Text == null)
				_Text = syntax.SyntaxTree.GetText();
			Expression result = BuildExpressionCore(syntax);
			if (result.Range.IsEmpty)
				result.SetRange(GetRange(syntax));
			return result;
		}

		Expression BuildExpressionCore(ExpressionSyntax syntax)
		{
			switch (syntax.Kind())
			{
				case SyntaxKind.IdentifierName:
					IdentifierNameSyntax identifier = (IdentifierNameSyntax)syntax;
					ElementReferenceExpression reference = new ElementReferenceExpression(identifier.Identifier.ValueText, GetRange(syntax));
					reference.NameRange = GetRange(identifier.Identifier);
					return reference;
				case SyntaxKind.GenericName:
				case SyntaxKind.PredefinedType:
				case SyntaxKind.QualifiedName:
				case SyntaxKind.AliasQualifiedName:
				case SyntaxKind.ArrayType:
				case SyntaxKind.NullableType:
				case SyntaxKind.PointerType:
					return BuildType((TypeSyntax)syntax);
				case SyntaxKind.SimpleMemberAccessExpression:
				case SyntaxKind.PointerMemberAccessExpression:
					MemberAccessExpressionSyntax access = (MemberAccessExpressionSyntax)syntax;
					QualifiedElementReference member = new QualifiedElementReference(BuildExpression(access.Expression), access.Name.Identifier.ValueText, GetRange(syntax));
					member.NameRange = GetRange(access.Name.Identifier);
					AddTypeArguments(member, access.Name);
					return member;
				case SyntaxKind.InvocationExpression:
					InvocationExpressionSyntax invocation = (InvocationExpressionSyntax)syntax;
					MethodCallExpression call = new MethodCallExpression(BuildCalledReference(invocation.Expression));
					foreach (ArgumentSyntax argument in invocation.ArgumentList.Arguments)
						call.AddArgument(BuildArgument(argument));
					call.ParensRange = GetRange(invocation.ArgumentList);
					return call;
				case SyntaxKind.ThisExpression:
					return new ThisReferenceExpression("this", GetRange(syntax));
				case SyntaxKind.BaseExpression:
					return new BaseReferenceExpression("base", GetRange(syntax));
				case SyntaxKind.NumericLiteralExpression:
				case SyntaxKind.StringLiteralExpression:
				case SyntaxKind.CharacterLiteralExpression:
				case SyntaxKind.TrueLiteralExpression:
				case SyntaxKind.FalseLiteralExpression:
				case SyntaxKind.NullLiteralExpression:
					return BuildLiteral((LiteralExpressionSyntax)syntax);
				case SyntaxKind.ParenthesizedExpression:
					return new ParenthesizedExpression(BuildExpression(((ParenthesizedExpressionSyntax)syntax).Expression));
				case SyntaxKind.CastExpression:
					CastExpressionSyntax cast = (CastExpressionSyntax)syntax;
					return new TypeCastExpression(BuildType(cast.Type), BuildExpression(cast.Expression));
				case SyntaxKind.TypeOfExpression:
					return new TypeOfExpression(BuildType(((TypeOfExpressionSyntax)syntax).Type));
				case SyntaxKind.SizeOfExpression:
					return new SizeOfExpression(BuildType(((SizeOfExpressionSyntax)syntax).Type));
				case SyntaxKind.DefaultExpression:
					return new DefaultValueExpression(BuildType(((DefaultExpressionSyntax)syntax).Type));
				case SyntaxKind.CheckedExpression:
					return new CheckedExpression(BuildExpression(((CheckedExpressionSyntax)syntax).Expression));
				case SyntaxKind.UncheckedExpression:
					return new UncheckedExpression(BuildExpression(((CheckedExpressionSyntax)syntax).Expression));
				case SyntaxKind.AwaitExpression:
					return new AwaitExpression(BuildExpression(((AwaitExpressionSyntax)syntax).Expression));
				case SyntaxKind.ConditionalExpression:
					ConditionalExpressionSyntax conditional = (ConditionalExpressionSyntax)syntax;
					return new ConditionalExpression(BuildExpression(conditional.Condition), BuildExpression(conditional.WhenTrue), BuildExpression(conditional.WhenFalse));
				case SyntaxKind.ElementAccessExpression:
					ElementAccessExpressionSyntax elementAccess = (ElementAccessExpressionSyntax)syntax;
					IndexerExpression indexer = new IndexerExpression(BuildExpression(elementAccess.Expression));
					foreach (ArgumentSyntax argument in elementAccess.ArgumentList.Arguments)
						indexer.AddArgument(BuildArgument(argument));
					return indexer;
				case SyntaxKind.ObjectCreationExpression:
					return BuildObjectCreation((ObjectCreationExpressionSyntax)syntax);
				case SyntaxKind.AnonymousObjectCreationExpression:
					// new { A = 1, b }: a creation with no type name, its members an object initializer (name anonymous type)
					AnonymousObjectCreationExpressionSyntax anonymousCreation = (AnonymousObjectCreationExpressionSyntax)syntax;
					ObjectInitializerExpression anonymousMembers = new ObjectInitializerExpression();
					anonymousMembers.SetRange(GetRange(anonymousCreation.OpenBraceToken, anonymousCreation.CloseBraceToken));
					foreach (AnonymousObjectMemberDeclaratorSyntax declarator in anonymousCreation.Initializers)
						if (declarator.NameEquals != null)
						{
							MemberInitializerExpression memberInitializer = Ranged(new MemberInitializerExpression(declarator.NameEquals.Name.Identifier.ValueText, BuildExpression(declarator.Expression)), declarator);
							memberInitializer.NameRange = GetRange(declarator.NameEquals.Name);
							anonymousMembers.AddInitializer(memberInitializer);
						}
						else
							anonymousMembers.AddInitializer(BuildExpression(declarator.Expression));
					return new ObjectCreationExpression { ObjectInitializer = anonymousMembers };
				case SyntaxKind.ArrayCreationExpression:
					ArrayCreationExpressionSyntax arrayCreation = (ArrayCreationExpressionSyntax)syntax;
					ArrayCreateExpression array = new ArrayCreateExpression(BuildType(arrayCreation.Type.ElementType));
					array.NameRange = GetRange(arrayCreation.Type.ElementType);
					foreach (ArrayRankSpecifierSyntax rank in arrayCreation.Type.RankSpecifiers)
						foreach (ExpressionSyntax size in rank.Sizes)
							if (!size.IsKind(SyntaxKind.OmittedArraySizeExpression))
								array.Dimensions.Add(BuildExpression(size));
					if (arrayCreation.Initializer != null)
						array.Initializer = (ArrayInitializerExpression)BuildExpression(arrayCreation.Initializer);
					return array;
				case SyntaxKind.ArrayInitializerExpression:
				case SyntaxKind.CollectionInitializerExpression:
					ArrayInitializerExpression initializer = new ArrayInitializerExpression();
					foreach (ExpressionSyntax item in ((InitializerExpressionSyntax)syntax).Expressions)
						initializer.AddInitializer(BuildExpression(item));
					return initializer;
				case SyntaxKind.ObjectInitializerExpression:
					ObjectInitializerExpression objectInitializer = new ObjectInitializerExpression();
					foreach (ExpressionSyntax item in ((InitializerExpressionSyntax)syntax).Expressions)
					{
						AssignmentExpressionSyntax set = item as AssignmentExpressionSyntax;
						IdentifierNameSyntax name = set == null ? null : set.Left as IdentifierNameSyntax;
						if (name != null)
						{
							MemberInitializerExpression memberInitializer = Ranged(new MemberInitializerExpression(name.Identifier.ValueText, BuildExpression(set.Right)), item);
							memberInitializer.NameRange = GetRange(name);
							objectInitializer.AddInitializer(memberInitializer);
						}
						else
							objectInitializer.AddInitializer(BuildExpression(item));
					}
					return objectInitializer;
				case SyntaxKind.SimpleLambdaExpression:
				case SyntaxKind.ParenthesizedLambdaExpression:
					return BuildLambda((LambdaExpressionSyntax)syntax);
				case SyntaxKind.AnonymousMethodExpression:
					AnonymousMethodExpressionSyntax anonymous = (AnonymousMethodExpressionSyntax)syntax;
					AnonymousMethodExpression method = new AnonymousMethodExpression();
					method.SetRange(GetRange(syntax));
					method.NameRange = GetRange(anonymous.DelegateKeyword);
					if (anonymous.ParameterList != null)
					{
						method.ParamOpenRange = GetRange(anonymous.ParameterList.OpenParenToken);
						method.ParamCloseRange = GetRange(anonymous.ParameterList.CloseParenToken);
						foreach (ParameterSyntax parameter in anonymous.ParameterList.Parameters)
							method.AddParameter(BuildParameter(parameter));
					}
					method.BlockStart = GetRange(anonymous.Block.OpenBraceToken);
					method.BlockEnd = GetRange(anonymous.Block.CloseBraceToken);
					AddEmbedded(method, anonymous.Block);
					return method;
				case SyntaxKind.PreIncrementExpression:
				case SyntaxKind.PreDecrementExpression:
				case SyntaxKind.UnaryPlusExpression:
				case SyntaxKind.UnaryMinusExpression:
				case SyntaxKind.LogicalNotExpression:
				case SyntaxKind.BitwiseNotExpression:
				case SyntaxKind.AddressOfExpression:
				case SyntaxKind.PointerIndirectionExpression:
					PrefixUnaryExpressionSyntax prefix = (PrefixUnaryExpressionSyntax)syntax;
					return BuildUnary(syntax.Kind(), BuildExpression(prefix.Operand), prefix.OperatorToken, false);
				case SyntaxKind.PostIncrementExpression:
				case SyntaxKind.PostDecrementExpression:
					PostfixUnaryExpressionSyntax postfix = (PostfixUnaryExpressionSyntax)syntax;
					return BuildUnary(syntax.Kind(), BuildExpression(postfix.Operand), postfix.OperatorToken, true);
			}
			AssignmentExpressionSyntax assignment = syntax as AssignmentExpressionSyntax;
			if (assignment != null)
				return new AssignmentExpression(BuildAssigned(assignment.Left), assignment.OperatorToken.Text, BuildExpression(assignment.Right));
			BinaryExpressionSyntax binary = syntax as BinaryExpressionSyntax;
			if (binary != null)
				return BuildBinary(binary);
			return BuildSnippet(syntax);
		}

		/// <summary>The target of an assignment: a reference there is written to.</summary>
		Expression BuildAssigned(ExpressionSyntax syntax)
		{
			Expression result = BuildExpression(syntax);
			ElementReferenceExpression reference = result as ElementReferenceExpression;
			if (reference != null)
				reference.IsModified = true;
			return result;
		}

		Expression BuildSnippet(SyntaxNode syntax)
		{
			return Ranged(new SnippetExpression(syntax.ToString()), syntax);
		}

		/// <summary>What a call calls: a reference to the method by name, qualified where it is written so.</summary>
		Expression BuildCalledReference(ExpressionSyntax syntax)
		{
			MemberAccessExpressionSyntax access = syntax as MemberAccessExpressionSyntax;
			SimpleNameSyntax name = access != null ? access.Name : syntax as SimpleNameSyntax;
			if (name == null)
				return BuildExpression(syntax);
			MethodReferenceExpression result = new MethodReferenceExpression(access != null ? BuildExpression(access.Expression) : null, name.Identifier.ValueText, GetRange(syntax));
			result.NameRange = GetRange(name.Identifier);
			AddTypeArguments(result, name);
			return result;
		}

		void AddTypeArguments(ReferenceExpressionBase reference, SimpleNameSyntax name)
		{
			GenericNameSyntax generic = name as GenericNameSyntax;
			if (generic != null)
				foreach (TypeSyntax argument in generic.TypeArgumentList.Arguments)
					reference.AddTypeArgument(BuildType(argument));
		}

		/// <summary>An argument; one passed by ref or out is wrapped in its direction.</summary>
		Expression BuildArgument(ArgumentSyntax syntax)
		{
			Expression value = BuildExpression(syntax.Expression);
			if (syntax.RefKindKeyword.IsKind(SyntaxKind.RefKeyword) || syntax.RefKindKeyword.IsKind(SyntaxKind.OutKeyword))
			{
				ElementReferenceExpression reference = value as ElementReferenceExpression;
				if (reference != null)
					reference.IsModified = true;
				ArgumentDirection direction = syntax.RefKindKeyword.IsKind(SyntaxKind.RefKeyword) ? ArgumentDirection.Ref : ArgumentDirection.Out;
				return Ranged(new ArgumentDirectionExpression(direction, value), syntax);
			}
			return value;
		}

		Expression BuildLiteral(LiteralExpressionSyntax syntax)
		{
			PrimitiveExpression result = new PrimitiveExpression(syntax.Token.Text, GetRange(syntax));
			result.NameRange = result.Range;
			if (syntax.IsKind(SyntaxKind.StringLiteralExpression))
			{
				result.PrimitiveType = PrimitiveType.String;
				result.PrimitiveValue = syntax.Token.ValueText;
				result.IsVerbatimString = syntax.Token.Text.StartsWith("@", StringComparison.Ordinal);
				if (_TextStrings != null)
					_TextStrings.Add(result);
			}
			else if (syntax.IsKind(SyntaxKind.CharacterLiteralExpression))
			{
				result.PrimitiveType = PrimitiveType.Char;
				result.PrimitiveValue = syntax.Token.Value;
			}
			return result;
		}

		Expression BuildObjectCreation(ObjectCreationExpressionSyntax syntax)
		{
			ObjectCreationExpression result = new ObjectCreationExpression(BuildType(syntax.Type));
			if (syntax.ArgumentList != null)
				foreach (ArgumentSyntax argument in syntax.ArgumentList.Arguments)
					result.AddArgument(BuildArgument(argument));
			if (syntax.ArgumentList != null)
				result.ParensRange = GetRange(syntax.ArgumentList);
			if (syntax.Initializer != null)
			{
				ObjectInitializerExpression initializer = BuildExpression(syntax.Initializer) as ObjectInitializerExpression;
				if (initializer == null)
				{
					// A collection initializer's items become the object initializer's items.
					initializer = Ranged(new ObjectInitializerExpression(), syntax.Initializer);
					foreach (ExpressionSyntax item in syntax.Initializer.Expressions)
						initializer.AddInitializer(BuildExpression(item));
				}
				result.ObjectInitializer = initializer;
			}
			return result;
		}

		Expression BuildLambda(LambdaExpressionSyntax syntax)
		{
			LambdaExpression result = new LambdaExpression();
			result.SetRange(GetRange(syntax));
			result.IsAsynchronous = syntax.AsyncKeyword.IsKind(SyntaxKind.AsyncKeyword);
			result.OperatorRange = GetRange(syntax.ArrowToken);
			SimpleLambdaExpressionSyntax simple = syntax as SimpleLambdaExpressionSyntax;
			if (simple != null)
				result.AddParameter(BuildParameter(simple.Parameter));
			else
			{
				ParameterListSyntax list = ((ParenthesizedLambdaExpressionSyntax)syntax).ParameterList;
				result.ParamOpenRange = GetRange(list.OpenParenToken);
				result.ParamCloseRange = GetRange(list.CloseParenToken);
				foreach (ParameterSyntax parameter in list.Parameters)
					result.AddParameter(BuildParameter(parameter));
			}
			if (syntax.Block != null)
			{
				result.BlockStart = GetRange(syntax.Block.OpenBraceToken);
				result.BlockEnd = GetRange(syntax.Block.CloseBraceToken);
				AddEmbedded(result, syntax.Block);
			}
			else
				// An expression body is the lambda's one node.
				result.AddNode(BuildExpression(syntax.ExpressionBody));
			return result;
		}

		Expression BuildUnary(SyntaxKind kind, Expression operand, SyntaxToken operatorToken, bool isPost)
		{
			UnaryOperatorExpression result;
			switch (kind)
			{
				case SyntaxKind.PreIncrementExpression:
				case SyntaxKind.PostIncrementExpression:
					result = new UnaryIncrement(operand, isPost);
					break;
				case SyntaxKind.PreDecrementExpression:
				case SyntaxKind.PostDecrementExpression:
					result = new UnaryDecrement(operand, isPost);
					break;
				case SyntaxKind.LogicalNotExpression:
					result = new LogicalInversion(operand);
					break;
				case SyntaxKind.UnaryMinusExpression:
					result = new UnaryOperatorExpression(UnaryOperatorType.UnaryNegation, operand, false);
					break;
				case SyntaxKind.BitwiseNotExpression:
					result = new UnaryOperatorExpression(UnaryOperatorType.BitwiseNot, operand, false);
					break;
				case SyntaxKind.AddressOfExpression:
					result = new UnaryOperatorExpression(UnaryOperatorType.AddressOf, operand, false);
					break;
				case SyntaxKind.PointerIndirectionExpression:
					result = new UnaryOperatorExpression(UnaryOperatorType.Dereference, operand, false);
					break;
				default:
					result = new UnaryOperatorExpression(UnaryOperatorType.UnaryPlus, operand, false);
					break;
			}
			if (kind == SyntaxKind.PreIncrementExpression || kind == SyntaxKind.PostIncrementExpression
				|| kind == SyntaxKind.PreDecrementExpression || kind == SyntaxKind.PostDecrementExpression)
			{
				ElementReferenceExpression reference = operand as ElementReferenceExpression;
				if (reference != null)
					reference.IsModified = true;
			}
			result.OperatorRange = GetRange(operatorToken);
			return result;
		}

		Expression BuildBinary(BinaryExpressionSyntax syntax)
		{
			SyntaxKind kind = syntax.Kind();
			if (kind == SyntaxKind.AsExpression)
				return new ConditionalTypeCast(BuildExpression(syntax.Left), BuildExpression(syntax.Right));
			if (kind == SyntaxKind.IsExpression)
				return new TypeCheck(BuildExpression(syntax.Left), BuildExpression(syntax.Right));
			Expression left = BuildExpression(syntax.Left);
			Expression right = BuildExpression(syntax.Right);
			BinaryOperatorExpression result;
			switch (kind)
			{
				case SyntaxKind.LogicalAndExpression:
					result = new LogicalOperation(left, LogicalOperator.ShortCircuitAnd, right);
					break;
				case SyntaxKind.LogicalOrExpression:
					result = new LogicalOperation(left, LogicalOperator.ShortCircuitOr, right);
					break;
				case SyntaxKind.EqualsExpression:
					result = new RelationalOperation(left, RelationalOperator.Equality, right);
					break;
				case SyntaxKind.NotEqualsExpression:
					result = new RelationalOperation(left, RelationalOperator.Inequality, right);
					break;
				case SyntaxKind.LessThanExpression:
					result = new RelationalOperation(left, RelationalOperator.LessThan, right);
					break;
				case SyntaxKind.LessThanOrEqualExpression:
					result = new RelationalOperation(left, RelationalOperator.LessOrEqual, right);
					break;
				case SyntaxKind.GreaterThanExpression:
					result = new RelationalOperation(left, RelationalOperator.GreaterThan, right);
					break;
				case SyntaxKind.GreaterThanOrEqualExpression:
					result = new RelationalOperation(left, RelationalOperator.GreaterOrEqual, right);
					break;
				case SyntaxKind.CoalesceExpression:
					result = new NullCoalescingExpression(left, right);
					break;
				default:
					result = new BinaryOperatorExpression(left, GetBinaryOperator(kind), right);
					break;
			}
			result.OperatorRange = GetRange(syntax.OperatorToken);
			return result;
		}

		static BinaryOperatorType GetBinaryOperator(SyntaxKind kind)
		{
			switch (kind)
			{
				case SyntaxKind.AddExpression: return BinaryOperatorType.Add;
				case SyntaxKind.SubtractExpression: return BinaryOperatorType.Subtract;
				case SyntaxKind.MultiplyExpression: return BinaryOperatorType.Multiply;
				case SyntaxKind.DivideExpression: return BinaryOperatorType.Divide;
				case SyntaxKind.ModuloExpression: return BinaryOperatorType.Modulus;
				case SyntaxKind.LeftShiftExpression: return BinaryOperatorType.ShiftLeft;
				case SyntaxKind.RightShiftExpression: return BinaryOperatorType.ShiftRight;
				case SyntaxKind.UnsignedRightShiftExpression: return BinaryOperatorType.UnsignedShiftRight;
				case SyntaxKind.BitwiseAndExpression: return BinaryOperatorType.BitwiseAnd;
				case SyntaxKind.BitwiseOrExpression: return BinaryOperatorType.BitwiseOr;
				case SyntaxKind.ExclusiveOrExpression: return BinaryOperatorType.ExclusiveOr;
			}
			return BinaryOperatorType.Unknown;
		}

		#region Type references
		internal TypeReferenceExpression BuildType(TypeSyntax syntax)
		{
			if (syntax == null)
				return null;
			if (_Text == null)
				_Text = syntax.SyntaxTree.GetText();
			TypeReferenceExpression result;
			switch (syntax.Kind())
			{
				case SyntaxKind.IdentifierName:
					result = new TypeReferenceExpression(((IdentifierNameSyntax)syntax).Identifier.ValueText, GetRange(syntax));
					break;
				case SyntaxKind.GenericName:
					GenericNameSyntax generic = (GenericNameSyntax)syntax;
					System.Collections.ArrayList arguments = new System.Collections.ArrayList();
					foreach (TypeSyntax argument in generic.TypeArgumentList.Arguments)
						if (!argument.IsKind(SyntaxKind.OmittedTypeArgument))
							arguments.Add(BuildType(argument));
					result = new TypeReferenceExpression(generic.Identifier.ValueText, arguments, GetRange(syntax));
					result.NameRange = GetRange(generic.Identifier);
					return result;
				case SyntaxKind.QualifiedName:
					QualifiedNameSyntax qualified = (QualifiedNameSyntax)syntax;
					result = BuildType(qualified.Right);
					result.Qualifier = BuildType(qualified.Left);
					result.SetRange(GetRange(syntax));
					return result;
				case SyntaxKind.AliasQualifiedName:
					AliasQualifiedNameSyntax alias = (AliasQualifiedNameSyntax)syntax;
					result = BuildType(alias.Name);
					result.SetRange(GetRange(syntax));
					return result;
				case SyntaxKind.ArrayType:
					ArrayTypeSyntax arrayType = (ArrayTypeSyntax)syntax;
					result = BuildType(arrayType.ElementType);
					// T[][,] is an array (rank 1) of T[,]; each array covers T and the ranks written up to its own.
					int count = arrayType.RankSpecifiers.Count;
					for (int i = count - 1; i >= 0; i--)
					{
						result = new TypeReferenceExpression(result, arrayType.RankSpecifiers[i].Rank);
						result.SetRange(GetRange(arrayType.ElementType, arrayType.RankSpecifiers[count - 1 - i]));
					}
					return result;
				case SyntaxKind.NullableType:
					result = new TypeReferenceExpression(BuildType(((NullableTypeSyntax)syntax).ElementType), true);
					result.SetRange(GetRange(syntax));
					return result;
				case SyntaxKind.PointerType:
					result = new TypeReferenceExpression(BuildType(((PointerTypeSyntax)syntax).ElementType), TypeReferenceType.Pointer);
					result.SetRange(GetRange(syntax));
					return result;
				default:
					// Keywords (int, void, var) and the forms the model has no element for (tuples).
					result = new TypeReferenceExpression(syntax.ToString(), GetRange(syntax));
					break;
			}
			result.NameRange = result.Range;
			return result;
		}
		#endregion
	}
}
