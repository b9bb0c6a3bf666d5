/*
 * Decides, for one token of a Roslyn C# syntax tree and a TokenKind case, whether the token plays
 * that role in its enclosing construct, and which node that role belongs to. satisfyTokenContext
 * switches on the case's Tag, checks that token.Parent (and for some cases that node's own parent)
 * has the expected syntax type, and passes it through a chain of small FSharpFunc classes joined
 * by Utils.nullable.Bind. DefaultArg then turns the chain's option into a (flag, node) pair, or
 * defaultResult when the chain yields none. The parameter, argument, bracket and initializer cases
 * also require the list to hold at least a tolerance number of elements, taken from the TokenKind
 * case. toSyntaxKind gives the token kind that goes with each tag, and the annotation helpers read
 * an integer indent level stored as annotation data.
 */
namespace DevExpress.CodeRush.Formatting.Core
{
	using System;
	using Microsoft.FSharp.Core;
	using static Microsoft.FSharp.Core.Operators;
	using System.Linq;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using App.Formatting2;
	using SimpleSyntaxAnnotation = Microsoft.CodeAnalysis.SyntaxAnnotation;

	public static partial class DomainHelpers
	{
		/// <summary>
		/// Annotation kind that getTokenIndentLevel looks up on a token, whose Data is read as an
		/// integer indent level. As a public const its value is copied into callers at compile
		/// time, so changing it means rebuilding every assembly that uses it.
		/// </summary>
		public const string indentLevelAnnotationKind = "FormattingIndentLevel";

		/// <summary>
		/// Annotation kind string for multiline formatting. Being a const, it is copied into
		/// callers at compile time, like indentLevelAnnotationKind.
		/// </summary>
		public const string multilineAnnotationKind = "FormattingMultiline";

		/// <summary>
		/// Turns one annotation into an indent level by parsing its Data as a decimal integer. A
		/// missing annotation or unparsable data both give 0, so callers cannot tell "no level"
		/// from "level 0". For example, Data "3" gives 3, "-1" gives -1, and "abc" or a null Data
		/// gives 0.
		/// </summary>
		public static int getIndentLevelFromAnno(SimpleSyntaxAnnotation annotation)
		{
			// The null check has to come first, because reading Data from a missing annotation
			// would throw.
			if ((annotation) == null)
			{
				return 0;
			}
			else
			{
				int level = 0;
				string data = annotation.Data;
				// int.TryParse returns false for null or non-numeric text and for values outside
				// the Int32 range, so none of these throw; each falls through to the 0 branch.
				bool parsed = int.TryParse(data, out level);
				int result = level;
				if (parsed)
				{
					return result;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Reads the indent level for a token. If the token has several annotations of this kind,
		/// only the first is used. If it has none, FirstOrDefault gives null and
		/// getIndentLevelFromAnno returns 0.
		/// </summary>
		public static int getTokenIndentLevel(SyntaxToken token)
		{
			return getIndentLevelFromAnno(token.GetAnnotations(indentLevelAnnotationKind).FirstOrDefault());
		}

		/// <summary>
		/// Shared whitespace trivia value, read from TokenKindHelpers on every access instead of
		/// being stored here.
		/// </summary>
		public static UserTrivia WS
		{
			get
			{
				return TokenKindHelpers.WhitespaceTrivia;
			}
		}

		/// <summary>
		/// Maps each TokenKind tag to the Roslyn token kind that satisfyTokenContext expects for
		/// the same tag. The two switches must stay aligned: adding a tag means adding a case in
		/// both places.
		/// </summary>
		public static SyntaxKind toSyntaxKind(TokenKind _arg1)
		{
			switch (_arg1.Tag)
			{
				// Tags 0 to 3 are the close braces that satisfyTokenContext checks against a
				// namespace, a class, a method body block and an if-statement block.
				case 0:
				case 1:
				case 2:
				case 3:
					{
						return SyntaxKind.CloseBraceToken;
					}
				// Tags 4 to 6 are the open paren, close paren and comma of a parameter list.
				case 4:
					{
						return SyntaxKind.OpenParenToken;
					}
				case 5:
					{
						return SyntaxKind.CloseParenToken;
					}
				case 6:
					{
						return SyntaxKind.CommaToken;
					}
				case 7:
					{
						return SyntaxKind.QuestionToken;
					}
				case 8:
					{
						return SyntaxKind.ColonToken;
					}
				// Tags 9 to 11 are the keywords of where, orderby and select query clauses.
				case 9:
					{
						return SyntaxKind.WhereKeyword;
					}
				case 10:
					{
						return SyntaxKind.OrderByKeyword;
					}
				case 11:
					{
						return SyntaxKind.SelectKeyword;
					}
				case 12:
					{
						// Tags 12 to 23 are the binary operator tokens. Each pairs with the
						// expression kind passed to isBinaryOp; for example tag 19 gives
						// BarBarToken and satisfyTokenContext tests it against
						// LogicalOrExpression.
						return SyntaxKind.PlusToken;
					}
				case 13:
					{
						return SyntaxKind.MinusToken;
					}
				case 14:
					{
						return SyntaxKind.AsteriskToken;
					}
				case 15:
					{
						return SyntaxKind.SlashToken;
					}
				case 16:
					{
						return SyntaxKind.PercentToken;
					}
				case 17:
					{
						return SyntaxKind.LessThanLessThanToken;
					}
				case 18:
					{
						return SyntaxKind.GreaterThanGreaterThanToken;
					}
				case 19:
					{
						return SyntaxKind.BarBarToken;
					}
				case 20:
					{
						return SyntaxKind.AmpersandAmpersandToken;
					}
				case 21:
					{
						return SyntaxKind.AmpersandToken;
					}
				case 22:
					{
						return SyntaxKind.BarToken;
					}
				case 23:
					{
						return SyntaxKind.CaretToken;
					}
				case 24:
					{
						// Tags 24 to 34 are the assignment operator tokens, checked by isAssignOp
						// against the matching assignment expression kinds, such as tag 25,
						// PlusEqualsToken, with AddAssignmentExpression.
						return SyntaxKind.EqualsToken;
					}
				case 25:
					{
						return SyntaxKind.PlusEqualsToken;
					}
				case 26:
					{
						return SyntaxKind.MinusEqualsToken;
					}
				case 27:
					{
						return SyntaxKind.AsteriskEqualsToken;
					}
				case 28:
					{
						return SyntaxKind.SlashEqualsToken;
					}
				case 29:
					{
						return SyntaxKind.PercentEqualsToken;
					}
				case 30:
					{
						return SyntaxKind.LessThanLessThanEqualsToken;
					}
				case 31:
					{
						return SyntaxKind.GreaterThanGreaterThanEqualsToken;
					}
				case 32:
					{
						return SyntaxKind.AmpersandEqualsToken;
					}
				case 33:
					{
						return SyntaxKind.BarEqualsToken;
					}
				case 34:
					{
						return SyntaxKind.CaretEqualsToken;
					}
				case 35:
					{
						// Tags 35 and 36 are the brackets of a bracketed parameter list, such as
						// an indexer's parameters.
						return SyntaxKind.OpenBracketToken;
					}
				case 36:
					{
						return SyntaxKind.CloseBracketToken;
					}
				case 37:
					{
						// Tags 37 to 39 repeat the paren and comma kinds of tags 4 to 6, this time
						// for argument lists, so the reverse mapping from token kind to tag is not
						// unique.
						return SyntaxKind.OpenParenToken;
					}
				case 38:
					{
						return SyntaxKind.CloseParenToken;
					}
				case 39:
					{
						return SyntaxKind.CommaToken;
					}
				case 40:
					{
						// Tags 40 to 48 are braces and commas of array, collection and object
						// initializers. All three initializer forms share these token kinds, so
						// only the tag tells them apart.
						return SyntaxKind.OpenBraceToken;
					}
				case 41:
					{
						return SyntaxKind.CloseBraceToken;
					}
				case 42:
					{
						return SyntaxKind.CommaToken;
					}
				case 43:
					{
						return SyntaxKind.OpenBraceToken;
					}
				case 44:
					{
						return SyntaxKind.CloseBraceToken;
					}
				case 45:
					{
						return SyntaxKind.CommaToken;
					}
				case 46:
					{
						return SyntaxKind.OpenBraceToken;
					}
				case 47:
					{
						return SyntaxKind.CloseBraceToken;
					}
				case 48:
					{
						return SyntaxKind.CommaToken;
					}
				case 49:
					{
						// Tag 49 is the dot of a simple member access, which satisfyTokenContext
						// accepts only when the accessed expression is itself an invocation.
						return SyntaxKind.DotToken;
					}
				case 50:
					{
						// Tags 50, 51 and 56 all map to the => token: a simple lambda, a
						// parenthesized lambda, and an expression-bodied member or local
						// statement.
						return SyntaxKind.EqualsGreaterThanToken;
					}
				case 51:
					{
						return SyntaxKind.EqualsGreaterThanToken;
					}
				case 52:
					{
						// Tags 52 to 55 are the open and close braces of a block body of a simple
						// or parenthesized lambda.
						return SyntaxKind.OpenBraceToken;
					}
				case 53:
					{
						return SyntaxKind.OpenBraceToken;
					}
				case 54:
					{
						return SyntaxKind.CloseBraceToken;
					}
				case 55:
					{
						return SyntaxKind.CloseBraceToken;
					}
				case 56:
					{
						return SyntaxKind.EqualsGreaterThanToken;
					}
				case 57:
					{
						// Tag 57 is the ! of a logical-not prefix expression.
						return SyntaxKind.ExclamationToken;
					}
				default:
					{
						// Unknown tags map to CloseBraceToken, as tags 0 to 3 do. This agrees with
						// satisfyTokenContext, whose default branch runs the namespace close-brace
						// check.
						return SyntaxKind.CloseBraceToken;
					}
			}
		}

		/// <summary>
		/// Checks whether token is the operator of a binary expression of the given kind.
		/// castIfKind filters token.Parent by kind, then BinaryExpressionTopMatcher fetches
		/// SyntaxUtils.getTopExpression of that expression. The node returned is that top
		/// expression, not the binary expression that directly holds the token.
		/// </summary>
		public static FSharpOption<Tuple<bool, SyntaxNode>> isBinaryOp(SyntaxKind kind, SyntaxToken token)
		{
			return Utils.nullable.Bind(SyntaxUtils.castIfKind<BinaryExpressionSyntax>(kind, token.Parent), new BinaryExpressionTopMatcher(token));
		}

		/// <summary>
		/// Same chain as isBinaryOp for assignment expressions. AssignmentOpTokenMatcher also makes
		/// the flag false whenever SyntaxUtils.isAssignmentExprStmt holds for the assignment.
		/// </summary>
		public static FSharpOption<Tuple<bool, SyntaxNode>> isAssignOp(SyntaxKind kind, SyntaxToken token)
		{
			return Utils.nullable.Bind(SyntaxUtils.castIfKind<AssignmentExpressionSyntax>(kind, token.Parent), new AssignmentTopMatcher(token));
		}

		/// <summary>
		/// Walks from token to a parenthesized lambda in two steps: token.Parent must be a
		/// ParameterListSyntax, and that list's parent must be a
		/// ParenthesizedLambdaExpressionSyntax. For the ( of "(x, y) =&gt; x + y" both steps hold
		/// and the lambda is returned. If either step fails, DefaultArg gives null.
		/// </summary>
		public static ParenthesizedLambdaExpressionSyntax checkParenthesizedLambdaExpr(SyntaxToken token)
		{
			return DefaultArg(Utils.nullable.Bind(token.Parent as ParameterListSyntax, new ParenLambdaFromParameters()), (ParenthesizedLambdaExpressionSyntax)null);
		}

		/// <summary>
		/// Same two-step walk as checkParenthesizedLambdaExpr, but the parameter list's parent must
		/// be an anonymous method, as in "delegate (int x) { }". Returns null when either step
		/// fails.
		/// </summary>
		public static AnonymousMethodExpressionSyntax checkAnonymousMethodExpr(SyntaxToken token)
		{
			return DefaultArg(Utils.nullable.Bind(token.Parent as ParameterListSyntax, new AnonymousMethodFromParameters()), (AnonymousMethodExpressionSyntax)null);
		}

		/// <summary>
		/// A plain type test; a null node gives false.
		/// </summary>
		public static bool isEqualsValueClause(SyntaxNode node)
		{
			return node is EqualsValueClauseSyntax;
		}

		/// <summary>
		/// A plain type test; a null node gives false.
		/// </summary>
		public static bool isAssignmentExpr(SyntaxNode node)
		{
			return node is AssignmentExpressionSyntax;
		}

		/// <summary>
		/// True when token's parameter list belongs to a parenthesized lambda that is assigned or
		/// used as an initializer, or when the token just before is a comma. For example, the ( in
		/// "var f = (x) =&gt; x;" gives true (parent is EqualsValueClause), and in "M(a, (x) =&gt;
		/// x)" it gives true (previous token is a comma). In "M((x) =&gt; x)" it gives false, and
		/// so does any token that is not in a lambda parameter list.
		/// </summary>
		public static bool parenthesizedLambdaExprNeedsSpace(SyntaxToken token)
		{
			return DefaultArg(Utils.nullable.Bind(checkParenthesizedLambdaExpr(token), new ParenLambdaSpaceCheck(token)), false);
		}

		/// <summary>
		/// Like parenthesizedLambdaExprNeedsSpace, but without the comma test: true only when the
		/// anonymous method's parent is an equals-value clause or an assignment. Any other case
		/// gives false, including a token that is not in an anonymous method's parameter list.
		/// </summary>
		public static bool anonymousMethodExprNeedsSpace(SyntaxToken token)
		{
			return DefaultArg(Utils.nullable.Bind(checkAnonymousMethodExpr(token), new AnonymousMethodSpaceCheck()), false);
		}

		/// <summary>
		/// The pair satisfyTokenContext returns when no check produces a value. The collection
		/// matchers also return it when a list token does not match or the list is shorter than the
		/// tolerance.
		/// </summary>
		public static Tuple<bool, SyntaxNode> defaultResult
		{
			get
			{
				return TokenKindHelpers.NoNodeResult;
			}
		}

		/// <summary>
		/// These three properties hand out node transforms from TokenKindHelpers.
		/// satisfyTokenContext passes them as castCollectionIfKind, and the transform is applied to
		/// token.Parent before the result is cast with "as" to the initializer type.
		/// </summary>
		public static FSharpFunc<SyntaxNode, SyntaxNode> castOfArrayInitializer
		{
			get
			{
				return TokenKindHelpers.LeadingNodeTransform;
			}
		}

		/// <summary>
		/// Used for object initializer tags 46 to 48.
		/// </summary>
		public static FSharpFunc<SyntaxNode, SyntaxNode> castOfObjectInitializer
		{
			get
			{
				return TokenKindHelpers.TrailingNodeTransform;
			}
		}

		/// <summary>
		/// Used for collection initializer tags 43 to 45.
		/// </summary>
		public static FSharpFunc<SyntaxNode, SyntaxNode> castOfCollectionInitializer
		{
			get
			{
				return TokenKindHelpers.WrappedNodeTransform;
			}
		}

		/// <summary>
		/// Applies castCollectionIfKind to token.Parent and narrows the result with "as T1"; a node
		/// of another type becomes null before the Bind. getCollectionInfo must return the list's
		/// boundary token together with its elements. CollectionTokenMatcher compares that token
		/// with token and the element count with tolerance.
		/// </summary>
		public static FSharpOption<Tuple<bool, SyntaxNode>> satisfyCollectionTokenAndKind<T1, T2>(FSharpFunc<SyntaxNode, SyntaxNode> castCollectionIfKind, int tolerance, SyntaxToken token, FSharpFunc<T1, Tuple<SyntaxToken, SeparatedSyntaxList<T2>>> getCollectionInfo) where T1 : SyntaxNode where T2 : SyntaxNode
		{
			return Utils.nullable.Bind(castCollectionIfKind.Invoke(token.Parent) as T1, new CollectionTokenMatcher<T1, T2>(tolerance, token, getCollectionInfo));
		}

		/// <summary>
		/// Counterpart of satisfyCollectionTokenAndKind for separators. getCollectionInfo returns
		/// only the element list, and the match asks whether token is one of that list's separator
		/// tokens.
		/// </summary>
		public static FSharpOption<Tuple<bool, SyntaxNode>> satisfyCollectionSeparatorAndKind<T1, T2>(FSharpFunc<SyntaxNode, SyntaxNode> castCollectionIfKind, int tolerance, SyntaxToken token, FSharpFunc<T1, SeparatedSyntaxList<T2>> getCollectionInfo) where T1 : SyntaxNode where T2 : SyntaxNode
		{
			return Utils.nullable.Bind(castCollectionIfKind.Invoke(token.Parent) as T1, new CollectionSeparatorMatcher<T1, T2>(tolerance, token, getCollectionInfo));
		}

		/// <summary>
		/// Main entry point. Picks the check for tokenKind's Tag and returns a (flag, node) pair.
		/// In most branches the flag says whether token is exactly the expected token of the
		/// construct, and the node is the construct's node, the block, or the top expression.
		/// isLocalStatement is consulted only for tag 56. Whenever a type or kind test fails along
		/// the chain, the result is defaultResult.
		/// </summary>
		public static Tuple<bool, SyntaxNode> satisfyTokenContext(SyntaxToken token, TokenKind tokenKind, FSharpFunc<SyntaxNode, bool> isLocalStatement, FSharpFunc<SyntaxNode, SyntaxToken> x)
		{
			FSharpOption<Tuple<bool, SyntaxNode>> result;
			// Each branch only assigns result, an option, and breaks. The single DefaultArg at the
			// end supplies defaultResult for every branch.
			switch (tokenKind.Tag)
			{
				// Tag 1: the parent must be a class declaration; the node is the class, and the
				// flag is true when token is its close brace.
				case 1:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<ClassDeclarationSyntax>(SyntaxKind.ClassDeclaration, token.Parent), new ClassCloseBraceMatcher(token));
					break;

				// Tag 2: the parent must be a block whose own parent is a method declaration; the
				// node is the block, and the flag is true for its close brace.
				case 2:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<BlockSyntax>(SyntaxKind.Block, token.Parent), new MethodBlockBinder(token));
					break;

				// Tag 3: like tag 2, but the block's parent must be an if statement.
				case 3:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<BlockSyntax>(SyntaxKind.Block, token.Parent), new IfBlockBinder(token));
					break;

				// Tags 4 and 5 carry a tolerance in item.Item1, the minimum parameter count.
				// InvokeFast passes tolerance, token and the selector to the curried function from
				// satisfyCollectionToken in one call.
				case 4:
					{
						TokenKind.OpenParenOfParameterList kindCase = (TokenKind.OpenParenOfParameterList)tokenKind;
						int tolerance = kindCase.item.Item1;
						result = FSharpFunc<int, SyntaxToken>.InvokeFast(satisfyCollectionToken<ParameterListSyntax, ParameterSyntax>(), tolerance, token, new ParameterListOpenParenSelector());
						break;
					}

				case 5:
					{
						TokenKind.CloseParenOfParameterList kindCase = (TokenKind.CloseParenOfParameterList)tokenKind;
						int tolerance = kindCase.item.Item1;
						result = FSharpFunc<int, SyntaxToken>.InvokeFast(satisfyCollectionToken<ParameterListSyntax, ParameterSyntax>(), tolerance, token, new ParameterListCloseParenSelector());
						break;
					}

				// Uses BaseParameterListSyntax, the common base of ParameterListSyntax and
				// BracketedParameterListSyntax, while tags 4 and 5 name ParameterListSyntax.
				case 6:
					{
						TokenKind.CommaOfParameterList kindCase = (TokenKind.CommaOfParameterList)tokenKind;
						int tolerance = kindCase.item.Item1;
						result = FSharpFunc<int, SyntaxToken>.InvokeFast(satisfyCollectionSeparator<BaseParameterListSyntax, ParameterSyntax>(), tolerance, token, new ParameterListParametersSelector());
						break;
					}

				// Tags 7 and 8 check the ? and : of a conditional expression; the node is the
				// conditional itself.
				case 7:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<ConditionalExpressionSyntax>(SyntaxKind.ConditionalExpression, token.Parent), new ConditionalQuestionMatcher(token));
					break;

				case 8:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<ConditionalExpressionSyntax>(SyntaxKind.ConditionalExpression, token.Parent), new ConditionalColonMatcher(token));
					break;

				// Tags 9 to 11 narrow with "as" and no kind check, then require the clause's
				// parent to be a query body; the node returned is that query body.
				case 9:
					result = Utils.nullable.Bind(token.Parent as WhereClauseSyntax, new WhereClauseQueryBinder(token));
					break;

				case 10:
					result = Utils.nullable.Bind(token.Parent as OrderByClauseSyntax, new OrderByClauseQueryBinder(token));
					break;

				case 11:
					result = Utils.nullable.Bind(token.Parent as SelectClauseSyntax, new SelectClauseQueryBinder(token));
					break;

				// Tags 12 to 23 share isBinaryOp; only the expected expression kind differs.
				case 12:
					result = isBinaryOp(SyntaxKind.AddExpression, token);
					break;

				case 13:
					result = isBinaryOp(SyntaxKind.SubtractExpression, token);
					break;

				case 14:
					result = isBinaryOp(SyntaxKind.MultiplyExpression, token);
					break;

				case 15:
					result = isBinaryOp(SyntaxKind.DivideExpression, token);
					break;

				case 16:
					result = isBinaryOp(SyntaxKind.ModuloExpression, token);
					break;

				case 17:
					result = isBinaryOp(SyntaxKind.LeftShiftExpression, token);
					break;

				case 18:
					result = isBinaryOp(SyntaxKind.RightShiftExpression, token);
					break;

				case 19:
					result = isBinaryOp(SyntaxKind.LogicalOrExpression, token);
					break;

				case 20:
					result = isBinaryOp(SyntaxKind.LogicalAndExpression, token);
					break;

				case 21:
					result = isBinaryOp(SyntaxKind.BitwiseAndExpression, token);
					break;

				case 22:
					result = isBinaryOp(SyntaxKind.BitwiseOrExpression, token);
					break;

				case 23:
					result = isBinaryOp(SyntaxKind.ExclusiveOrExpression, token);
					break;

				// Tags 24 to 34 share isAssignOp; only the expected assignment kind differs.
				case 24:
					result = isAssignOp(SyntaxKind.SimpleAssignmentExpression, token);
					break;

				case 25:
					result = isAssignOp(SyntaxKind.AddAssignmentExpression, token);
					break;

				case 26:
					result = isAssignOp(SyntaxKind.SubtractAssignmentExpression, token);
					break;

				case 27:
					result = isAssignOp(SyntaxKind.MultiplyAssignmentExpression, token);
					break;

				case 28:
					result = isAssignOp(SyntaxKind.DivideAssignmentExpression, token);
					break;

				case 29:
					result = isAssignOp(SyntaxKind.ModuloAssignmentExpression, token);
					break;

				case 30:
					result = isAssignOp(SyntaxKind.LeftShiftAssignmentExpression, token);
					break;

				case 31:
					result = isAssignOp(SyntaxKind.RightShiftAssignmentExpression, token);
					break;

				case 32:
					result = isAssignOp(SyntaxKind.AndAssignmentExpression, token);
					break;

				case 33:
					result = isAssignOp(SyntaxKind.OrAssignmentExpression, token);
					break;

				case 34:
					result = isAssignOp(SyntaxKind.ExclusiveOrAssignmentExpression, token);
					break;

				// Tags 35 and 36 work like tags 4 and 5, for the brackets of a bracketed parameter
				// list, e.g. "this[int i, int j]" with tolerance 2 matches its brackets.
				case 35:
					{
						TokenKind.OpenBracketOfParameterList kindCase = (TokenKind.OpenBracketOfParameterList)tokenKind;
						int tolerance = kindCase.item.Item1;
						result = FSharpFunc<int, SyntaxToken>.InvokeFast(satisfyCollectionToken<BracketedParameterListSyntax, ParameterSyntax>(), tolerance, token, new BracketOpenSelector());
						break;
					}

				case 36:
					{
						TokenKind.CloseBracketOfParameterList kindCase = (TokenKind.CloseBracketOfParameterList)tokenKind;
						int tolerance = kindCase.item.Item1;
						result = FSharpFunc<int, SyntaxToken>.InvokeFast(satisfyCollectionToken<BracketedParameterListSyntax, ParameterSyntax>(), tolerance, token, new BracketCloseSelector());
						break;
					}

				// Tags 37 to 39 work like tags 4 to 6, for argument lists; tag 39 uses the base
				// argument list type.
				case 37:
					{
						TokenKind.OpenParenOfArgumentList kindCase = (TokenKind.OpenParenOfArgumentList)tokenKind;
						int tolerance = kindCase.item.Item1;
						result = FSharpFunc<int, SyntaxToken>.InvokeFast(satisfyCollectionToken<ArgumentListSyntax, ArgumentSyntax>(), tolerance, token, new ArgumentListOpenParenSelector());
						break;
					}

				case 38:
					{
						TokenKind.CloseParenOfArgumentList kindCase = (TokenKind.CloseParenOfArgumentList)tokenKind;
						int tolerance = kindCase.item.Item1;
						result = FSharpFunc<int, SyntaxToken>.InvokeFast(satisfyCollectionToken<ArgumentListSyntax, ArgumentSyntax>(), tolerance, token, new ArgumentListCloseParenSelector());
						break;
					}

				case 39:
					{
						TokenKind.CommaOfArgumentList kindCase = (TokenKind.CommaOfArgumentList)tokenKind;
						int tolerance = kindCase.item.Item1;
						result = FSharpFunc<int, SyntaxToken>.InvokeFast(satisfyCollectionSeparator<BaseArgumentListSyntax, ArgumentSyntax>(), tolerance, token, new ArgumentListArgumentsSelector());
						break;
					}

				// Tags 40 to 42 go through the AndKind helpers with castOfArrayInitializer, and
				// the tolerance is read inline from item.Item1.
				case 40:
					{
						TokenKind.OpenBraceOfArrayInitializer kindCase = (TokenKind.OpenBraceOfArrayInitializer)tokenKind;
						result = satisfyCollectionTokenAndKind<InitializerExpressionSyntax, ExpressionSyntax>(castOfArrayInitializer, kindCase.item.Item1, token, new ArrayInitializerOpenBraceSelector());
						break;
					}

				case 41:
					{
						TokenKind.CloseBraceOfArrayInitializer kindCase = (TokenKind.CloseBraceOfArrayInitializer)tokenKind;
						result = satisfyCollectionTokenAndKind<InitializerExpressionSyntax, ExpressionSyntax>(castOfArrayInitializer, kindCase.item.Item1, token, new ArrayInitializerCloseBraceSelector());
						break;
					}

				case 42:
					{
						TokenKind.CommaOfArrayInitializer kindCase = (TokenKind.CommaOfArrayInitializer)tokenKind;
						result = satisfyCollectionSeparatorAndKind<InitializerExpressionSyntax, ExpressionSyntax>(castOfArrayInitializer, kindCase.item.Item1, token, new ArrayInitializerSeparatorsSelector());
						break;
					}

				// Tags 43 to 45: same helpers, with castOfCollectionInitializer.
				case 43:
					{
						TokenKind.OpenBraceOfCollectionInitializer kindCase = (TokenKind.OpenBraceOfCollectionInitializer)tokenKind;
						result = satisfyCollectionTokenAndKind<InitializerExpressionSyntax, ExpressionSyntax>(castOfCollectionInitializer, kindCase.item.Item1, token, new CollectionInitializerOpenBraceSelector());
						break;
					}

				case 44:
					{
						TokenKind.CloseBraceOfCollectionInitializer kindCase = (TokenKind.CloseBraceOfCollectionInitializer)tokenKind;
						result = satisfyCollectionTokenAndKind<InitializerExpressionSyntax, ExpressionSyntax>(castOfCollectionInitializer, kindCase.item.Item1, token, new CollectionInitializerCloseBraceSelector());
						break;
					}

				case 45:
					{
						TokenKind.CommaOfCollectionInitializer kindCase = (TokenKind.CommaOfCollectionInitializer)tokenKind;
						result = satisfyCollectionSeparatorAndKind<InitializerExpressionSyntax, ExpressionSyntax>(castOfCollectionInitializer, kindCase.item.Item1, token, new CollectionInitializerSeparatorsSelector());
						break;
					}

				// Tags 46 to 48: same helpers, with castOfObjectInitializer.
				case 46:
					{
						TokenKind.OpenBraceOfObjectInitializer kindCase = (TokenKind.OpenBraceOfObjectInitializer)tokenKind;
						result = satisfyCollectionTokenAndKind<InitializerExpressionSyntax, ExpressionSyntax>(castOfObjectInitializer, kindCase.item.Item1, token, new ObjectInitializerOpenBraceSelector());
						break;
					}

				case 47:
					{
						TokenKind.CloseBraceOfObjectInitializer kindCase = (TokenKind.CloseBraceOfObjectInitializer)tokenKind;
						result = satisfyCollectionTokenAndKind<InitializerExpressionSyntax, ExpressionSyntax>(castOfObjectInitializer, kindCase.item.Item1, token, new ObjectInitializerCloseBraceSelector());
						break;
					}

				case 48:
					{
						TokenKind.CommaOfObjectInitializer kindCase = (TokenKind.CommaOfObjectInitializer)tokenKind;
						result = satisfyCollectionSeparatorAndKind<InitializerExpressionSyntax, ExpressionSyntax>(castOfObjectInitializer, kindCase.item.Item1, token, new ObjectInitializerSeparatorsSelector());
						break;
					}

				// Tag 49: the parent must be a simple member access whose Expression is an
				// invocation, so only a dot that follows a call is considered.
				case 49:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<MemberAccessExpressionSyntax>(SyntaxKind.SimpleMemberAccessExpression, token.Parent), new MemberAccessInvocationBinder(token));
					break;

				// Tag 50: the flag is true when token is the => of a simple lambda; the node is
				// the lambda.
				case 50:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<SimpleLambdaExpressionSyntax>(SyntaxKind.SimpleLambdaExpression, token.Parent), new SimpleLambdaArrowMatcher(token));
					break;

				// Tag 51: same test as tag 50, for a parenthesized lambda.
				case 51:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<ParenthesizedLambdaExpressionSyntax>(SyntaxKind.ParenthesizedLambdaExpression, token.Parent), new ParenLambdaArrowMatcher(token));
					break;

				// Tags 52 to 55: the parent must be a block whose own parent is a lambda of the
				// given form; the node is the block and the flag checks its open or close brace.
				case 52:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<BlockSyntax>(SyntaxKind.Block, token.Parent), new SimpleLambdaOpenBraceBinder(token));
					break;

				case 53:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<BlockSyntax>(SyntaxKind.Block, token.Parent), new ParenLambdaOpenBraceBinder(token));
					break;

				case 54:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<BlockSyntax>(SyntaxKind.Block, token.Parent), new SimpleLambdaCloseBraceBinder(token));
					break;

				case 55:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<BlockSyntax>(SyntaxKind.Block, token.Parent), new ParenLambdaCloseBraceBinder(token));
					break;

				// Tag 56: the node is the member declaration that owns the => clause, or the
				// parent statement when isLocalStatement accepts it.
				case 56:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<ArrowExpressionClauseSyntax>(SyntaxKind.ArrowExpressionClause, token.Parent), new ArrowClauseMemberBinder(token, isLocalStatement));
					break;

				// Tag 57: the parent must have kind LogicalNotExpression, so other prefix
				// operators such as unary minus never match here.
				case 57:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<PrefixUnaryExpressionSyntax>(SyntaxKind.LogicalNotExpression, token.Parent), new PrefixUnaryOperatorMatcher(token));
					break;

				// Tag 0 and any unknown tag run the namespace close-brace check; toSyntaxKind's
				// default also gives CloseBraceToken.
				case 0:
				default:
					result = Utils.nullable.Bind(SyntaxUtils.castIfKind<NamespaceDeclarationSyntax>(SyntaxKind.NamespaceDeclaration, token.Parent), new NamespaceCloseBraceMatcher(token));
					break;
			}
			// DefaultArg returns the pair inside result, or defaultResult when result is None.
			return DefaultArg(result, defaultResult);
		}

		// Nested types
		[Serializable]
		internal class BinaryOpTokenMatcher : FSharpFunc<SyntaxNode, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			/// <summary>
			/// Final stage of isBinaryOp. It is built with the token and the binary expression that
			/// directly holds it, and receives the top expression from the previous stage.
			/// </summary>
			public SyntaxToken token;
			public BinaryExpressionSyntax binaryExpr;

			internal BinaryOpTokenMatcher(SyntaxToken token, BinaryExpressionSyntax binaryExpr)
			{
				this.token = token;
				this.binaryExpr = binaryExpr;
			}

			/// <summary>
			/// The flag compares the binary expression's operator token with token, but the node
			/// returned is topExpr. So several operators of one chain can report the same node.
			/// </summary>
			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(SyntaxNode topExpr)
			{
				bool isOperator = binaryExpr.OperatorToken == token;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isOperator, topExpr));
			}
		}

		/// <summary>
		/// Second stage of isBinaryOp. It asks SyntaxUtils.getTopExpression for the top of the
		/// expression and forwards both expressions to BinaryOpTokenMatcher.
		/// </summary>
		[Serializable]
		internal class BinaryExpressionTopMatcher : FSharpFunc<BinaryExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal BinaryExpressionTopMatcher(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(BinaryExpressionSyntax binaryExpr)
			{
				return Utils.nullable.Bind(SyntaxUtils.getTopExpression(binaryExpr), new BinaryOpTokenMatcher(token, binaryExpr));
			}
		}

		/// <summary>
		/// Final stage of isAssignOp. It holds the token and the assignment, and returns the top
		/// expression it is given.
		/// </summary>
		[Serializable]
		internal class AssignmentOpTokenMatcher : FSharpFunc<SyntaxNode, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public AssignmentExpressionSyntax assignment;

			internal AssignmentOpTokenMatcher(SyntaxToken token, AssignmentExpressionSyntax assignment)
			{
				this.token = token;
				this.assignment = assignment;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(SyntaxNode topExpr)
			{
				// Both conditions must hold: token is the assignment's operator, and
				// isAssignmentExprStmt does not hold for the assignment. Otherwise the flag is
				// false, but the top expression is still returned.
				bool isOperator = assignment.OperatorToken == token && !SyntaxUtils.isAssignmentExprStmt(assignment);
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isOperator, topExpr));
			}
		}

		/// <summary>
		/// Second stage of isAssignOp: gets the top expression of the assignment and passes it,
		/// with the assignment, to AssignmentOpTokenMatcher.
		/// </summary>
		[Serializable]
		internal class AssignmentTopMatcher : FSharpFunc<AssignmentExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal AssignmentTopMatcher(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(AssignmentExpressionSyntax assignment)
			{
				return Utils.nullable.Bind(SyntaxUtils.getTopExpression(assignment), new AssignmentOpTokenMatcher(token, assignment));
			}
		}

		/// <summary>
		/// Wraps a lambda in Some, so the Bind in ParenLambdaFromParameters ends in an option
		/// without changing the lambda.
		/// </summary>
		[Serializable]
		internal class ParenLambdaIdentity : FSharpFunc<ParenthesizedLambdaExpressionSyntax, FSharpOption<ParenthesizedLambdaExpressionSyntax>>
		{
			internal ParenLambdaIdentity()
			{
			}

			public override FSharpOption<ParenthesizedLambdaExpressionSyntax> Invoke(ParenthesizedLambdaExpressionSyntax lambda)
			{
				return FSharpOption<ParenthesizedLambdaExpressionSyntax>.Some(lambda);
			}
		}

		/// <summary>
		/// Step two of checkParenthesizedLambdaExpr: narrows the parameter list's parent to a
		/// parenthesized lambda with "as".
		/// </summary>
		[Serializable]
		internal class ParenLambdaFromParameters : FSharpFunc<ParameterListSyntax, FSharpOption<ParenthesizedLambdaExpressionSyntax>>
		{
			internal ParenLambdaFromParameters()
			{
			}

			public override FSharpOption<ParenthesizedLambdaExpressionSyntax> Invoke(ParameterListSyntax parameterList)
			{
				return Utils.nullable.Bind(parameterList.Parent as ParenthesizedLambdaExpressionSyntax, new ParenLambdaIdentity());
			}
		}

		/// <summary>
		/// Wraps an anonymous method in Some, for the Bind in AnonymousMethodFromParameters.
		/// </summary>
		[Serializable]
		internal class AnonymousMethodIdentity : FSharpFunc<AnonymousMethodExpressionSyntax, FSharpOption<AnonymousMethodExpressionSyntax>>
		{
			internal AnonymousMethodIdentity()
			{
			}

			public override FSharpOption<AnonymousMethodExpressionSyntax> Invoke(AnonymousMethodExpressionSyntax anonymousMethod)
			{
				return FSharpOption<AnonymousMethodExpressionSyntax>.Some(anonymousMethod);
			}
		}

		/// <summary>
		/// Step two of checkAnonymousMethodExpr: narrows the parameter list's parent to an
		/// anonymous method with "as".
		/// </summary>
		[Serializable]
		internal class AnonymousMethodFromParameters : FSharpFunc<ParameterListSyntax, FSharpOption<AnonymousMethodExpressionSyntax>>
		{
			internal AnonymousMethodFromParameters()
			{
			}

			public override FSharpOption<AnonymousMethodExpressionSyntax> Invoke(ParameterListSyntax parameterList)
			{
				return Utils.nullable.Bind(parameterList.Parent as AnonymousMethodExpressionSyntax, new AnonymousMethodIdentity());
			}
		}

		/// <summary>
		/// Computes the answer of parenthesizedLambdaExprNeedsSpace for a lambda already found; it
		/// holds the original token for the comma test.
		/// </summary>
		[Serializable]
		internal class ParenLambdaSpaceCheck : FSharpFunc<ParenthesizedLambdaExpressionSyntax, FSharpOption<bool>>
		{
			public SyntaxToken token;

			internal ParenLambdaSpaceCheck(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<bool> Invoke(ParenthesizedLambdaExpressionSyntax lambda)
			{
				bool isAssigned = lambda.Parent is EqualsValueClauseSyntax || lambda.Parent is AssignmentExpressionSyntax;
				// GetPreviousToken is called on the stored token, not on a token of the lambda, so
				// the comma test concerns whatever precedes that token in the source.
				bool needsSpace = isAssigned || Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(token.GetPreviousToken()) == SyntaxKind.CommaToken;
				return FSharpOption<bool>.Some(needsSpace);
			}
		}

		/// <summary>
		/// Answer of anonymousMethodExprNeedsSpace for an anonymous method already found: true only
		/// when its parent is an equals-value clause or an assignment.
		/// </summary>
		[Serializable]
		internal class AnonymousMethodSpaceCheck : FSharpFunc<AnonymousMethodExpressionSyntax, FSharpOption<bool>>
		{
			internal AnonymousMethodSpaceCheck()
			{
			}

			public override FSharpOption<bool> Invoke(AnonymousMethodExpressionSyntax anonymousMethod)
			{
				bool isAssigned = anonymousMethod.Parent is EqualsValueClauseSyntax || anonymousMethod.Parent is AssignmentExpressionSyntax;
				return FSharpOption<bool>.Some(isAssigned);
			}
		}

		/// <summary>
		/// Node filter that returns the result of castIfKind with kind ArrayInitializerExpression.
		/// </summary>
		[Serializable]
		internal class CastToObjectInitializer : FSharpFunc<SyntaxNode, SyntaxNode>
		{
			internal CastToObjectInitializer()
			{
			}

			public override SyntaxNode Invoke(SyntaxNode node)
			{
				return SyntaxUtils.castIfKind<InitializerExpressionSyntax>(SyntaxKind.ArrayInitializerExpression, node);
			}
		}

		/// <summary>
		/// Node filter that returns the result of castIfKind with kind ObjectInitializerExpression.
		/// </summary>
		[Serializable]
		internal class CastToArrayInitializer : FSharpFunc<SyntaxNode, SyntaxNode>
		{
			internal CastToArrayInitializer()
			{
			}

			public override SyntaxNode Invoke(SyntaxNode node)
			{
				return SyntaxUtils.castIfKind<InitializerExpressionSyntax>(SyntaxKind.ObjectInitializerExpression, node);
			}
		}

		/// <summary>
		/// Node filter that returns the result of castIfKind with kind
		/// CollectionInitializerExpression.
		/// </summary>
		[Serializable]
		internal class CastToCollectionInitializer : FSharpFunc<SyntaxNode, SyntaxNode>
		{
			internal CastToCollectionInitializer()
			{
			}

			public override SyntaxNode Invoke(SyntaxNode node)
			{
				return SyntaxUtils.castIfKind<InitializerExpressionSyntax>(SyntaxKind.CollectionInitializerExpression, node);
			}
		}

		/// <summary>
		/// Last step for list open and close tokens. It fetches the boundary token and the elements
		/// through getCollectionInfo, then tests both identity and length. It always returns Some,
		/// so a miss gives defaultResult here, unlike the other matchers, which return false with a
		/// node.
		/// </summary>
		[Serializable]
		internal class CollectionTokenMatcher<T1, T2> : FSharpFunc<T1, FSharpOption<Tuple<bool, SyntaxNode>>> where T1 : SyntaxNode where T2 : SyntaxNode
		{
			public int tolerance;
			public SyntaxToken token;
			public FSharpFunc<T1, Tuple<SyntaxToken, SeparatedSyntaxList<T2>>> getCollectionInfo;

			internal CollectionTokenMatcher(int tolerance, SyntaxToken token, FSharpFunc<T1, Tuple<SyntaxToken, SeparatedSyntaxList<T2>>> getCollectionInfo)
			{
				this.tolerance = tolerance;
				this.token = token;
				this.getCollectionInfo = getCollectionInfo;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(T1 collection)
			{
				Tuple<SyntaxToken, SeparatedSyntaxList<T2>> info = getCollectionInfo.Invoke(collection);
				SeparatedSyntaxList<T2> items = info.Item2;
				SyntaxToken collectionToken = info.Item1;
				int count = items.Count;
				// Both tests must pass. For "M(a, b)" with the ( as token, tolerance 2 gives a
				// match (count 2), and tolerance 3 fails. An empty list "M()" has count 0, so only
				// a tolerance of 0 or below can match it.
				bool matches = collectionToken == token && count >= tolerance;
				SyntaxNode item = collection;
				// On a match the node is the list itself, upcast to SyntaxNode.
				Tuple<bool, SyntaxNode> result = matches ? Tuple.Create(true, item) : DomainHelpers.defaultResult;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(result);
			}
		}

		[Serializable]
		internal partial class NodeIdentityFunc : FSharpFunc<SyntaxNode, SyntaxNode>
		{
			internal NodeIdentityFunc()
			{
			}
		}

		[Serializable]
		internal partial class CollectionTokenKindClosure<T1, T2> : OptimizedClosures.FSharpFunc<int, SyntaxToken, FSharpFunc<T1, Tuple<SyntaxToken, SeparatedSyntaxList<T2>>>, FSharpOption<Tuple<bool, SyntaxNode>>> where T1 : SyntaxNode where T2 : SyntaxNode
		{
			/// <summary>
			/// Cast function captured when the closure is built; it turns token.Parent into the
			/// list node before the "as T1" narrowing.
			/// </summary>
			public FSharpFunc<SyntaxNode, SyntaxNode> castCollectionIfKind;

			internal CollectionTokenKindClosure(FSharpFunc<SyntaxNode, SyntaxNode> castCollectionIfKind)
			{
				this.castCollectionIfKind = castCollectionIfKind;
			}
		}

		/// <summary>
		/// Last step for list commas. It matches when token is among GetSeparators() of the list
		/// and the list holds at least tolerance elements. Like CollectionTokenMatcher, it always
		/// returns Some, with defaultResult on a miss.
		/// </summary>
		[Serializable]
		internal class CollectionSeparatorMatcher<T1, T2> : FSharpFunc<T1, FSharpOption<Tuple<bool, SyntaxNode>>> where T1 : SyntaxNode where T2 : SyntaxNode
		{
			public int tolerance;
			public SyntaxToken token;
			public FSharpFunc<T1, SeparatedSyntaxList<T2>> getCollectionInfo;

			internal CollectionSeparatorMatcher(int tolerance, SyntaxToken token, FSharpFunc<T1, SeparatedSyntaxList<T2>> getCollectionInfo)
			{
				this.tolerance = tolerance;
				this.token = token;
				this.getCollectionInfo = getCollectionInfo;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(T1 collection)
			{
				SeparatedSyntaxList<T2> items = getCollectionInfo.Invoke(collection);
				int count = items.Count;
				SyntaxNode item = collection;
				// For "new[] { 1, 2, 3 }" with either comma as token: tolerance 3 gives (true,
				// initializer); tolerance 4 fails on count and gives defaultResult. A trailing
				// comma, as in "{ 1, 2, }", is also in GetSeparators, so it matches too.
				Tuple<bool, SyntaxNode> result = items.GetSeparators().Contains(token) && count >= tolerance ? Tuple.Create(true, item) : DomainHelpers.defaultResult;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(result);
			}
		}

		[Serializable]
		internal partial class NodeIdentity : FSharpFunc<SyntaxNode, SyntaxNode>
		{
			internal NodeIdentity()
			{
			}
		}

		[Serializable]
		internal partial class CollectionSeparatorKindClosure<T1, T2> : OptimizedClosures.FSharpFunc<int, SyntaxToken, FSharpFunc<T1, SeparatedSyntaxList<T2>>, FSharpOption<Tuple<bool, SyntaxNode>>> where T1 : SyntaxNode where T2 : SyntaxNode
		{
			/// <summary>
			/// Cast function captured for the separator variant, applied to token.Parent before "as
			/// T1".
			/// </summary>
			public FSharpFunc<SyntaxNode, SyntaxNode> castCollectionIfKind;

			internal CollectionSeparatorKindClosure(FSharpFunc<SyntaxNode, SyntaxNode> castCollectionIfKind)
			{
				this.castCollectionIfKind = castCollectionIfKind;
			}
		}

		/// <summary>
		/// Tag 0 and default: the flag is true when token is the namespace's close brace; the node
		/// is the namespace declaration.
		/// </summary>
		[Serializable]
		internal class NamespaceCloseBraceMatcher : FSharpFunc<NamespaceDeclarationSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal NamespaceCloseBraceMatcher(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(NamespaceDeclarationSyntax namespaceDecl)
			{
				bool isToken = namespaceDecl.CloseBraceToken == token;
				SyntaxNode item = namespaceDecl;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// Tag 1: the flag is true when token is the class's close brace; the node is the class
		/// declaration.
		/// </summary>
		[Serializable]
		internal class ClassCloseBraceMatcher : FSharpFunc<ClassDeclarationSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal ClassCloseBraceMatcher(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(ClassDeclarationSyntax classDecl)
			{
				bool isToken = classDecl.CloseBraceToken == token;
				SyntaxNode item = classDecl;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// Last step of tag 2. The method argument only proves the block's parent is a method; the
		/// flag tests the block's close brace, and the block is returned.
		/// </summary>
		[Serializable]
		internal class MethodCloseBraceMatcher : FSharpFunc<MethodDeclarationSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public BlockSyntax block;

			internal MethodCloseBraceMatcher(SyntaxToken token, BlockSyntax block)
			{
				this.token = token;
				this.block = block;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(MethodDeclarationSyntax method)
			{
				bool isToken = block.CloseBraceToken == token;
				SyntaxNode item = block;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// Tag 2's first step: the block's parent must have kind MethodDeclaration. Blocks of
		/// constructors, accessors or local functions have other parents and fail here.
		/// </summary>
		[Serializable]
		internal class MethodBlockBinder : FSharpFunc<BlockSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal MethodBlockBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(BlockSyntax block)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<MethodDeclarationSyntax>(SyntaxKind.MethodDeclaration, block.Parent), new MethodCloseBraceMatcher(token, block));
			}
		}

		/// <summary>
		/// Last step of tag 3. The if statement is not read; the flag tests the block's close
		/// brace, and the block is returned.
		/// </summary>
		[Serializable]
		internal class IfCloseBraceMatcher : FSharpFunc<IfStatementSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public BlockSyntax block;

			internal IfCloseBraceMatcher(SyntaxToken token, BlockSyntax block)
			{
				this.token = token;
				this.block = block;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(IfStatementSyntax ifStatement)
			{
				bool isToken = block.CloseBraceToken == token;
				SyntaxNode item = block;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// Tag 3's first step: the block's parent must be an if statement. A block after else has
		/// an else clause as its parent, so it does not reach the matcher.
		/// </summary>
		[Serializable]
		internal class IfBlockBinder : FSharpFunc<BlockSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal IfBlockBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(BlockSyntax block)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<IfStatementSyntax>(SyntaxKind.IfStatement, block.Parent), new IfCloseBraceMatcher(token, block));
			}
		}

		/// <summary>
		/// Selector for tag 4: pairs the ( of a parameter list with its parameters, as
		/// CollectionTokenMatcher expects.
		/// </summary>
		[Serializable]
		internal class ParameterListOpenParenSelector : FSharpFunc<ParameterListSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ParameterSyntax>>>
		{
			internal ParameterListOpenParenSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ParameterSyntax>> Invoke(ParameterListSyntax paramList)
			{
				return Tuple.Create(paramList.OpenParenToken, paramList.Parameters);
			}
		}

		/// <summary>
		/// Selector for tag 5: pairs the ) of a parameter list with its parameters.
		/// </summary>
		[Serializable]
		internal class ParameterListCloseParenSelector : FSharpFunc<ParameterListSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ParameterSyntax>>>
		{
			internal ParameterListCloseParenSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ParameterSyntax>> Invoke(ParameterListSyntax paramList)
			{
				return Tuple.Create(paramList.CloseParenToken, paramList.Parameters);
			}
		}

		/// <summary>
		/// Selector for tag 6: hands the parameters of any base parameter list to
		/// CollectionSeparatorMatcher, which reads their separators.
		/// </summary>
		[Serializable]
		internal class ParameterListParametersSelector : FSharpFunc<BaseParameterListSyntax, SeparatedSyntaxList<ParameterSyntax>>
		{
			internal ParameterListParametersSelector()
			{
			}

			public override SeparatedSyntaxList<ParameterSyntax> Invoke(BaseParameterListSyntax paramList)
			{
				return paramList.Parameters;
			}
		}

		/// <summary>
		/// Selector for tag 37: the ( of an argument list with its arguments.
		/// </summary>
		[Serializable]
		internal class ArgumentListOpenParenSelector : FSharpFunc<ArgumentListSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ArgumentSyntax>>>
		{
			internal ArgumentListOpenParenSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ArgumentSyntax>> Invoke(ArgumentListSyntax argList)
			{
				return Tuple.Create(argList.OpenParenToken, argList.Arguments);
			}
		}

		/// <summary>
		/// Selector for tag 38: the ) of an argument list with its arguments.
		/// </summary>
		[Serializable]
		internal class ArgumentListCloseParenSelector : FSharpFunc<ArgumentListSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ArgumentSyntax>>>
		{
			internal ArgumentListCloseParenSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ArgumentSyntax>> Invoke(ArgumentListSyntax argList)
			{
				return Tuple.Create(argList.CloseParenToken, argList.Arguments);
			}
		}

		/// <summary>
		/// Selector for tag 39: the arguments of any base argument list, for the separator test.
		/// </summary>
		[Serializable]
		internal class ArgumentListArgumentsSelector : FSharpFunc<BaseArgumentListSyntax, SeparatedSyntaxList<ArgumentSyntax>>
		{
			internal ArgumentListArgumentsSelector()
			{
			}

			public override SeparatedSyntaxList<ArgumentSyntax> Invoke(BaseArgumentListSyntax argList)
			{
				return argList.Arguments;
			}
		}

		/// <summary>
		/// Selector for tag 35: the [ of a bracketed parameter list with its parameters.
		/// </summary>
		[Serializable]
		internal class BracketOpenSelector : FSharpFunc<BracketedParameterListSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ParameterSyntax>>>
		{
			internal BracketOpenSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ParameterSyntax>> Invoke(BracketedParameterListSyntax paramList)
			{
				return Tuple.Create(paramList.OpenBracketToken, paramList.Parameters);
			}
		}

		/// <summary>
		/// Selector for tag 36: the ] of a bracketed parameter list with its parameters.
		/// </summary>
		[Serializable]
		internal class BracketCloseSelector : FSharpFunc<BracketedParameterListSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ParameterSyntax>>>
		{
			internal BracketCloseSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ParameterSyntax>> Invoke(BracketedParameterListSyntax paramList)
			{
				return Tuple.Create(paramList.CloseBracketToken, paramList.Parameters);
			}
		}

		/// <summary>
		/// Tag 7: the flag is true when token is the conditional's ? token.
		/// </summary>
		[Serializable]
		internal class ConditionalQuestionMatcher : FSharpFunc<ConditionalExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal ConditionalQuestionMatcher(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(ConditionalExpressionSyntax conditional)
			{
				bool isToken = conditional.QuestionToken == token;
				SyntaxNode item = conditional;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// Tag 8: the flag is true when token is the conditional's : token.
		/// </summary>
		[Serializable]
		internal class ConditionalColonMatcher : FSharpFunc<ConditionalExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal ConditionalColonMatcher(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(ConditionalExpressionSyntax conditional)
			{
				bool isToken = conditional.ColonToken == token;
				SyntaxNode item = conditional;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// Last step of tag 9: tests the where keyword and returns the query body, so every where
		/// clause in one body reports the same node.
		/// </summary>
		[Serializable]
		internal class WhereQueryBodyMatcher : FSharpFunc<QueryBodySyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public WhereClauseSyntax whereClause;

			internal WhereQueryBodyMatcher(SyntaxToken token, WhereClauseSyntax whereClause)
			{
				this.token = token;
				this.whereClause = whereClause;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(QueryBodySyntax queryBody)
			{
				bool isToken = whereClause.WhereKeyword == token;
				SyntaxNode item = queryBody;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// First step of tag 9: the where clause's parent must have kind QueryBody.
		/// </summary>
		[Serializable]
		internal class WhereClauseQueryBinder : FSharpFunc<WhereClauseSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal WhereClauseQueryBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(WhereClauseSyntax whereClause)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<QueryBodySyntax>(SyntaxKind.QueryBody, whereClause.Parent), new WhereQueryBodyMatcher(token, whereClause));
			}
		}

		/// <summary>
		/// Last step of tag 10: tests the orderby keyword and returns the query body.
		/// </summary>
		[Serializable]
		internal class OrderByQueryBodyMatcher : FSharpFunc<QueryBodySyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public OrderByClauseSyntax orderByClause;

			internal OrderByQueryBodyMatcher(SyntaxToken token, OrderByClauseSyntax orderByClause)
			{
				this.token = token;
				this.orderByClause = orderByClause;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(QueryBodySyntax queryBody)
			{
				bool isToken = orderByClause.OrderByKeyword == token;
				SyntaxNode item = queryBody;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// First step of tag 10: the orderby clause's parent must have kind QueryBody.
		/// </summary>
		[Serializable]
		internal class OrderByClauseQueryBinder : FSharpFunc<OrderByClauseSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal OrderByClauseQueryBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(OrderByClauseSyntax orderByClause)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<QueryBodySyntax>(SyntaxKind.QueryBody, orderByClause.Parent), new OrderByQueryBodyMatcher(token, orderByClause));
			}
		}

		/// <summary>
		/// Last step of tag 11: tests the select keyword and returns the query body.
		/// </summary>
		[Serializable]
		internal class SelectQueryBodyMatcher : FSharpFunc<QueryBodySyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public SelectClauseSyntax selectClause;

			internal SelectQueryBodyMatcher(SyntaxToken token, SelectClauseSyntax selectClause)
			{
				this.token = token;
				this.selectClause = selectClause;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(QueryBodySyntax queryBody)
			{
				bool isToken = selectClause.SelectKeyword == token;
				SyntaxNode item = queryBody;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// First step of tag 11: the select clause's parent must have kind QueryBody.
		/// </summary>
		[Serializable]
		internal class SelectClauseQueryBinder : FSharpFunc<SelectClauseSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal SelectClauseQueryBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(SelectClauseSyntax selectClause)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<QueryBodySyntax>(SyntaxKind.QueryBody, selectClause.Parent), new SelectQueryBodyMatcher(token, selectClause));
			}
		}

		/// <summary>
		/// Open-brace selector for tag 40. Its body is the same as the collection and object
		/// versions; which initializer kinds it applies to is decided by the cast function passed
		/// alongside it.
		/// </summary>
		[Serializable]
		internal class ArrayInitializerOpenBraceSelector : FSharpFunc<InitializerExpressionSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>>>
		{
			internal ArrayInitializerOpenBraceSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>> Invoke(InitializerExpressionSyntax initializer)
			{
				return Tuple.Create(initializer.OpenBraceToken, initializer.Expressions);
			}
		}

		/// <summary>
		/// Open-brace selector for tag 43, the same body as the array version.
		/// </summary>
		[Serializable]
		internal class CollectionInitializerOpenBraceSelector : FSharpFunc<InitializerExpressionSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>>>
		{
			internal CollectionInitializerOpenBraceSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>> Invoke(InitializerExpressionSyntax initializer)
			{
				return Tuple.Create(initializer.OpenBraceToken, initializer.Expressions);
			}
		}

		/// <summary>
		/// Open-brace selector for tag 46, the same body as the array version.
		/// </summary>
		[Serializable]
		internal class ObjectInitializerOpenBraceSelector : FSharpFunc<InitializerExpressionSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>>>
		{
			internal ObjectInitializerOpenBraceSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>> Invoke(InitializerExpressionSyntax initializer)
			{
				return Tuple.Create(initializer.OpenBraceToken, initializer.Expressions);
			}
		}

		/// <summary>
		/// Close-brace selector for tag 41; pairs the } with the initializer's expressions.
		/// </summary>
		[Serializable]
		internal class ArrayInitializerCloseBraceSelector : FSharpFunc<InitializerExpressionSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>>>
		{
			internal ArrayInitializerCloseBraceSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>> Invoke(InitializerExpressionSyntax initializer)
			{
				return Tuple.Create(initializer.CloseBraceToken, initializer.Expressions);
			}
		}

		/// <summary>
		/// Close-brace selector for tag 44, the same body as the array version.
		/// </summary>
		[Serializable]
		internal class CollectionInitializerCloseBraceSelector : FSharpFunc<InitializerExpressionSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>>>
		{
			internal CollectionInitializerCloseBraceSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>> Invoke(InitializerExpressionSyntax initializer)
			{
				return Tuple.Create(initializer.CloseBraceToken, initializer.Expressions);
			}
		}

		/// <summary>
		/// Close-brace selector for tag 47, the same body as the array version.
		/// </summary>
		[Serializable]
		internal class ObjectInitializerCloseBraceSelector : FSharpFunc<InitializerExpressionSyntax, Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>>>
		{
			internal ObjectInitializerCloseBraceSelector()
			{
			}

			public override Tuple<SyntaxToken, SeparatedSyntaxList<ExpressionSyntax>> Invoke(InitializerExpressionSyntax initializer)
			{
				return Tuple.Create(initializer.CloseBraceToken, initializer.Expressions);
			}
		}

		/// <summary>
		/// Separator selector for tag 42: gives the expressions whose separators are the
		/// initializer's commas.
		/// </summary>
		[Serializable]
		internal class ArrayInitializerSeparatorsSelector : FSharpFunc<InitializerExpressionSyntax, SeparatedSyntaxList<ExpressionSyntax>>
		{
			internal ArrayInitializerSeparatorsSelector()
			{
			}

			public override SeparatedSyntaxList<ExpressionSyntax> Invoke(InitializerExpressionSyntax initializer)
			{
				return initializer.Expressions;
			}
		}

		/// <summary>
		/// Separator selector for tag 45, the same body as the array version.
		/// </summary>
		[Serializable]
		internal class CollectionInitializerSeparatorsSelector : FSharpFunc<InitializerExpressionSyntax, SeparatedSyntaxList<ExpressionSyntax>>
		{
			internal CollectionInitializerSeparatorsSelector()
			{
			}

			public override SeparatedSyntaxList<ExpressionSyntax> Invoke(InitializerExpressionSyntax initializer)
			{
				return initializer.Expressions;
			}
		}

		/// <summary>
		/// Separator selector for tag 48, the same body as the array version.
		/// </summary>
		[Serializable]
		internal class ObjectInitializerSeparatorsSelector : FSharpFunc<InitializerExpressionSyntax, SeparatedSyntaxList<ExpressionSyntax>>
		{
			internal ObjectInitializerSeparatorsSelector()
			{
			}

			public override SeparatedSyntaxList<ExpressionSyntax> Invoke(InitializerExpressionSyntax initializer)
			{
				return initializer.Expressions;
			}
		}

		/// <summary>
		/// Last step of tag 49. The invocation argument only proves the member access follows a
		/// call; the flag tests the dot, and the node comes from SyntaxUtils.getTopInvocationExpr
		/// of the member access.
		/// </summary>
		[Serializable]
		internal class InvocationTopMatcher : FSharpFunc<InvocationExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public MemberAccessExpressionSyntax memberAccess;

			internal InvocationTopMatcher(SyntaxToken token, MemberAccessExpressionSyntax memberAccess)
			{
				this.token = token;
				this.memberAccess = memberAccess;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(InvocationExpressionSyntax invocation)
			{
				bool isToken = memberAccess.OperatorToken == token;
				// The node is computed from the member access, not from the invocation passed in.
				SyntaxNode item = SyntaxUtils.getTopInvocationExpr(memberAccess);
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// First step of tag 49. In "list.Where(f).Select(g)", the second dot belongs to a member
		/// access whose Expression "list.Where(f)" is an invocation, so it continues. The first
		/// dot's Expression is "list", which fails the kind check.
		/// </summary>
		[Serializable]
		internal class MemberAccessInvocationBinder : FSharpFunc<MemberAccessExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal MemberAccessInvocationBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(MemberAccessExpressionSyntax memberAccess)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<InvocationExpressionSyntax>(SyntaxKind.InvocationExpression, memberAccess.Expression), new InvocationTopMatcher(token, memberAccess));
			}
		}

		/// <summary>
		/// Tag 50: the flag is true when token is the simple lambda's =&gt;; the node is the
		/// lambda.
		/// </summary>
		[Serializable]
		internal class SimpleLambdaArrowMatcher : FSharpFunc<SimpleLambdaExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal SimpleLambdaArrowMatcher(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(SimpleLambdaExpressionSyntax lambda)
			{
				bool isToken = lambda.ArrowToken == token;
				SyntaxNode item = lambda;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// Tag 51: the flag is true when token is the parenthesized lambda's =&gt;; the node is the
		/// lambda.
		/// </summary>
		[Serializable]
		internal class ParenLambdaArrowMatcher : FSharpFunc<ParenthesizedLambdaExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal ParenLambdaArrowMatcher(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(ParenthesizedLambdaExpressionSyntax lambda)
			{
				bool isToken = lambda.ArrowToken == token;
				SyntaxNode item = lambda;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// Last step of tag 52: tests the block's open brace and returns the block, not the lambda.
		/// </summary>
		[Serializable]
		internal class SimpleLambdaOpenBraceMatcher : FSharpFunc<SimpleLambdaExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public BlockSyntax block;

			internal SimpleLambdaOpenBraceMatcher(SyntaxToken token, BlockSyntax block)
			{
				this.token = token;
				this.block = block;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(SimpleLambdaExpressionSyntax lambda)
			{
				bool isToken = block.OpenBraceToken == token;
				SyntaxNode item = block;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// First step of tag 52: the block's parent must be a simple lambda, as in "x =&gt; { ...
		/// }".
		/// </summary>
		[Serializable]
		internal class SimpleLambdaOpenBraceBinder : FSharpFunc<BlockSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal SimpleLambdaOpenBraceBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(BlockSyntax block)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<SimpleLambdaExpressionSyntax>(SyntaxKind.SimpleLambdaExpression, block.Parent), new SimpleLambdaOpenBraceMatcher(token, block));
			}
		}

		/// <summary>
		/// Last step of tag 53: tests the block's open brace and returns the block.
		/// </summary>
		[Serializable]
		internal class ParenLambdaOpenBraceMatcher : FSharpFunc<ParenthesizedLambdaExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public BlockSyntax block;

			internal ParenLambdaOpenBraceMatcher(SyntaxToken token, BlockSyntax block)
			{
				this.token = token;
				this.block = block;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(ParenthesizedLambdaExpressionSyntax lambda)
			{
				bool isToken = block.OpenBraceToken == token;
				SyntaxNode item = block;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// First step of tag 53: the block's parent must be a parenthesized lambda, as in "(x, y)
		/// =&gt; { ... }".
		/// </summary>
		[Serializable]
		internal class ParenLambdaOpenBraceBinder : FSharpFunc<BlockSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal ParenLambdaOpenBraceBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(BlockSyntax block)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<ParenthesizedLambdaExpressionSyntax>(SyntaxKind.ParenthesizedLambdaExpression, block.Parent), new ParenLambdaOpenBraceMatcher(token, block));
			}
		}

		/// <summary>
		/// Last step of tag 54: tests the block's close brace and returns the block.
		/// </summary>
		[Serializable]
		internal class SimpleLambdaCloseBraceMatcher : FSharpFunc<SimpleLambdaExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public BlockSyntax block;

			internal SimpleLambdaCloseBraceMatcher(SyntaxToken token, BlockSyntax block)
			{
				this.token = token;
				this.block = block;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(SimpleLambdaExpressionSyntax lambda)
			{
				bool isToken = block.CloseBraceToken == token;
				SyntaxNode item = block;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// First step of tag 54: the block's parent must be a simple lambda.
		/// </summary>
		[Serializable]
		internal class SimpleLambdaCloseBraceBinder : FSharpFunc<BlockSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal SimpleLambdaCloseBraceBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(BlockSyntax block)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<SimpleLambdaExpressionSyntax>(SyntaxKind.SimpleLambdaExpression, block.Parent), new SimpleLambdaCloseBraceMatcher(token, block));
			}
		}

		/// <summary>
		/// Last step of tag 55: tests the block's close brace and returns the block.
		/// </summary>
		[Serializable]
		internal class ParenLambdaCloseBraceMatcher : FSharpFunc<ParenthesizedLambdaExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public BlockSyntax block;

			internal ParenLambdaCloseBraceMatcher(SyntaxToken token, BlockSyntax block)
			{
				this.token = token;
				this.block = block;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(ParenthesizedLambdaExpressionSyntax lambda)
			{
				bool isToken = block.CloseBraceToken == token;
				SyntaxNode item = block;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, item));
			}
		}

		/// <summary>
		/// First step of tag 55: the block's parent must be a parenthesized lambda.
		/// </summary>
		[Serializable]
		internal class ParenLambdaCloseBraceBinder : FSharpFunc<BlockSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal ParenLambdaCloseBraceBinder(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(BlockSyntax block)
			{
				return Utils.nullable.Bind(SyntaxUtils.castIfKind<ParenthesizedLambdaExpressionSyntax>(SyntaxKind.ParenthesizedLambdaExpression, block.Parent), new ParenLambdaCloseBraceMatcher(token, block));
			}
		}

		/// <summary>
		/// Last step of tag 56: tests the clause's =&gt; and returns the owner that
		/// ArrowClauseMemberBinder chose.
		/// </summary>
		[Serializable]
		internal class ArrowClauseMatcher : FSharpFunc<SyntaxNode, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public ArrowExpressionClauseSyntax arrowClause;

			internal ArrowClauseMatcher(SyntaxToken token, ArrowExpressionClauseSyntax arrowClause)
			{
				this.token = token;
				this.arrowClause = arrowClause;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(SyntaxNode owner)
			{
				bool isToken = arrowClause.ArrowToken == token;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isToken, owner));
			}
		}

		/// <summary>
		/// First step of tag 56: picks which node owns an =&gt; clause before ArrowClauseMatcher
		/// tests the token.
		/// </summary>
		[Serializable]
		internal class ArrowClauseMemberBinder : FSharpFunc<ArrowExpressionClauseSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;
			public FSharpFunc<SyntaxNode, bool> isLocalStatement;

			internal ArrowClauseMemberBinder(SyntaxToken token, FSharpFunc<SyntaxNode, bool> isLocalStatement)
			{
				this.token = token;
				this.isLocalStatement = isLocalStatement;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(ArrowExpressionClauseSyntax arrowClause)
			{
				SyntaxNode parent = arrowClause.Parent;
				MemberDeclarationSyntax memberDeclaration = parent as MemberDeclarationSyntax;
				SyntaxNode owner;
				// Any MemberDeclarationSyntax counts here; for "int P => 1;" the property
				// declaration becomes the owner.
				if (memberDeclaration != null)
				{
					owner = memberDeclaration;
				}
				else
				{
					// Nodes that are not member declarations, such as a local function statement,
					// are owners only if the caller's isLocalStatement accepts them.
					if (isLocalStatement.Invoke(parent))
					{
						owner = parent;
					}
					else
					{
						// With no owner, null goes to Bind, so the clause gives no (flag, node)
						// pair from this chain.
						owner = null;
					}
				}
				return Utils.nullable.Bind(owner, new ArrowClauseMatcher(token, arrowClause));
			}
		}

		/// <summary>
		/// Tag 57: the flag is true when token is the operator of the logical-not expression; the
		/// node is that expression.
		/// </summary>
		[Serializable]
		internal class PrefixUnaryOperatorMatcher : FSharpFunc<PrefixUnaryExpressionSyntax, FSharpOption<Tuple<bool, SyntaxNode>>>
		{
			public SyntaxToken token;

			internal PrefixUnaryOperatorMatcher(SyntaxToken token)
			{
				this.token = token;
			}

			public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(PrefixUnaryExpressionSyntax prefixUnary)
			{
				bool isOperator = prefixUnary.OperatorToken == token;
				SyntaxNode item = prefixUnary;
				return FSharpOption<Tuple<bool, SyntaxNode>>.Some(Tuple.Create(isOperator, item));
			}
		}
	}
}
