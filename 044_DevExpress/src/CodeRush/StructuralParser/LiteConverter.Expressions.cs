/*
 * Turns full parser expression nodes into lightweight Lite counterparts, with one Convert overload
 * per node kind. Most overloads return null for null input, convert child nodes with
 * ConvertExpression or ConvertExpressions, build the Lite node from those children, and then call
 * ConvertLocation and ConvertFakeFlag on it. Element references go through a dispatcher that sends
 * known subclasses to their own overloads. Type references go through a chain of checks that picks
 * one of several private builders, then gets shared properties set on whatever was built. Argument
 * lists go through small ConvertArguments helpers that skip missing or unconverted lists without
 * error.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
	public partial class LiteConverter {
		/// <summary>
		/// The converted type reference is narrowed with 'as', so a child that does not convert to
		/// a LiteTypeReferenceExpression leaves the lite default-value node with a null type
		/// instead of throwing.
		/// </summary>
		public IDefaultValueExpression Convert(DefaultValueExpression expression) {
			if (expression == null)
				return null;
			var liteType = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			var lite = new LiteDefaultValueExpression(liteType);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		/// <summary>
		/// Both operands are converted before the node exists so they can go through its
		/// constructor; location and fake flag are applied only after construction, the same order
		/// used by every overload here.
		/// </summary>
		public IIsExpression Convert(Is expression) {
			if (expression == null)
				return null;
			LiteExpression leftSideExpression = ConvertExpression(expression.LeftSide);
			LiteExpression rightSideExpression = ConvertExpression(expression.RightSide);
			LiteIsExpression lite = new LiteIsExpression(leftSideExpression, rightSideExpression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		/// <summary>
		/// Same shape as the Is conversion, only the resulting class differs.
		/// </summary>
		public IIsNotExpression Convert(IsNot expression) {
			if (expression == null)
				return null;
			LiteExpression leftSideExpression = ConvertExpression(expression.LeftSide);
			LiteExpression rightSideExpression = ConvertExpression(expression.RightSide);
			LiteIsNotExpression lite = new LiteIsNotExpression(leftSideExpression, rightSideExpression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		/// <summary>
		/// IsPostOperator is handed through so the lite node keeps whether the operator stood
		/// before or after its operand.
		/// </summary>
		public ILogicalInversionExpression Convert(LogicalInversion expression) {
			if (expression == null)
				return null;
			LiteExpression expressionToConvert = ConvertExpression(expression.Expression);
			LiteLogicalInversionExpression lite = new LiteLogicalInversionExpression(expressionToConvert, expression.IsPostOperator);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public ILogicalOperationExpression Convert(LogicalOperation expression) {
			if (expression == null)
				return null;
			LiteExpression leftSideExpression = ConvertExpression(expression.LeftSide);
			LiteExpression rightSideExpression = ConvertExpression(expression.RightSide);
			LogicalOperator logicalOperator = expression.LogicalOperator;
			LiteLogicalOperationExpression lite = new LiteLogicalOperationExpression(leftSideExpression, logicalOperator, rightSideExpression);
			// The first-name range is taken from the node's whole Range, not from a separate
			// operator span, and it is set before location and fake flag are copied.
			lite.SetFirstNameRange(expression.Range);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		/// <summary>
		/// Only the single inner expression is kept; the lite node has no separate record of the
		/// parentheses beyond its own location.
		/// </summary>
		public IParenthesizedExpression Convert(ParenthesizedExpression expression) {
			if (expression == null)
				return null;
			LiteExpression expressionToConvert = ConvertExpression(expression.Expression);
			LiteParenthesizedExpression lite = new LiteParenthesizedExpression(expressionToConvert);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IQueryableCollectionReferenceExpression Convert(QueryableCollectionReferenceExpression expression) {
			if (expression == null)
				return null;
			LiteExpression expressionToConvert = ConvertExpression(expression.Expression);
			LiteQueryableCollectionReferenceExpression lite = new LiteQueryableCollectionReferenceExpression(expressionToConvert);
			// AdditionalExpressions may be null, in which case only the main expression is kept.
			// Children that convert to null are dropped, so three additional expressions of which
			// one converts to null give a lite node with two.
			if (expression.AdditionalExpressions != null) {
				foreach (Expression expr in expression.AdditionalExpressions) {
					LiteExpression l = ConvertExpression(expr);
					if (l != null)
						lite.AddAdditionalExpression(l);
				}
			}
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IRelationalOperationExpression Convert(RelationalOperation expression) {
			if (expression == null)
				return null;
			LiteExpression leftSideExpression = ConvertExpression(expression.LeftSide);
			LiteExpression rightSideExpression = ConvertExpression(expression.RightSide);
			RelationalOperator relOperator = expression.RelationalOperator;
			LiteRelationalOperationExpression lite = new LiteRelationalOperationExpression(leftSideExpression, relOperator, rightSideExpression);
			// Like logical operations, the first-name range here is the node's full Range.
			lite.SetFirstNameRange(expression.Range);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public ISizeOfExpression Convert(SizeOfExpression expression) {
			if (expression == null)
				return null;
			// Unlike default-value and cast conversions, the sizeof operand is not narrowed to a
			// type reference, so whatever ConvertExpression returns is stored.
			LiteExpression exprType = ConvertExpression(expression.TypeReference);
			LiteSizeOfExpression lite = new LiteSizeOfExpression(exprType);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public ITypeOfExpression Convert(TypeOfExpression expression) {
			if (expression == null)
				return null;
			// The typeof operand is likewise stored as a general lite expression without
			// narrowing.
			LiteExpression exprToConvert = ConvertExpression(expression.Expression);
			LiteTypeOfExpression lite = new LiteTypeOfExpression(exprToConvert);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IMemberAccessExpression Convert(MemberAccessExpression expression) {
			if (expression == null)
				return null;
			// Builds an empty lite member access and copies only location and fake flag; no child
			// of the source node is read here.
			LiteMemberAccessExpression lite = new LiteMemberAccessExpression();
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public INullCoalescingExpression Convert(NullCoalescingExpression expression) {
			if (expression == null)
				return null;
			// Left and right sides are converted in source order and passed to the constructor in
			// the same order.
			LiteExpression left = ConvertExpression(expression.LeftSide);
			LiteExpression right = ConvertExpression(expression.RightSide);
			LiteNullCoalescingExpression lite = new LiteNullCoalescingExpression(left, right);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		/// <summary>
		/// Picks the lite literal class from PrimitiveType and fills its value. There is no null
		/// guard, so callers must pass a non-null node, as Convert(PrimitiveExpression) does.
		/// </summary>
		private LitePrimitiveExpressionBase GetLitePrimitiveExpression(PrimitiveExpression expression) {
			PrimitiveType primitiveType = expression.PrimitiveType;
			object val = expression.TestValue;
			switch (primitiveType) {
				case PrimitiveType.Boolean: {
						// Only a boxed true yields the true node; a TestValue of false, null or
						// any non-bool value yields the false node.
						if (val is bool && (bool)val)
							return new LiteTruePrimitiveExpression();
						return new LiteFalsePrimitiveExpression();
					}
				case PrimitiveType.String: {
						// String literals carry the raw value plus the verbatim and interpolated
						// flags, which the other literal kinds do not get.
						LiteStringPrimitiveExpression literStringPE = new LiteStringPrimitiveExpression(primitiveType);
						literStringPE.Value = val;
						literStringPE.IsVerbatimString = expression.IsVerbatimStringLiteral;
						literStringPE.IsInterpolatedString = expression.IsInterpolatedStringLiteral;
						return literStringPE;
					}
				case PrimitiveType.Nothing:
					// Nothing maps to the null literal and stores no value at all.
					return new LiteNullPrimitiveExpression();
				default: {
						// Every remaining kind keeps its PrimitiveType and the TestValue object
						// exactly as read.
						LitePrimitiveExpression literPrimitive = new LitePrimitiveExpression(primitiveType);
						literPrimitive.Value = val;
						return literPrimitive;
					}
			}
		}
		public IPrimitiveExpression Convert(PrimitiveExpression expression) {
			if (expression == null)
				return null;
			LitePrimitiveExpressionBase lite = GetLitePrimitiveExpression(expression);
			// Name is set after the subclass is chosen, so every literal kind gets it regardless
			// of the branch taken.
			lite.Name = expression.Name;
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public ITypeCastExpression Convert(TypeCastExpression expression) {
			if (expression == null)
				return null;
			// The type is narrowed with 'as' while the cast target stays a general expression; a
			// type that does not convert to a type reference becomes null in the lite cast.
			var liteTRef = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			var targetExpr = ConvertExpression(expression.Target);
			var lite = new LiteTypeCastExpression(liteTRef, targetExpr);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public ICastTargetExpression Convert(CastTargetExpression expression) {
			if (expression == null)
				return null;
			// Same shape as the type-cast conversion; only the resulting lite class differs.
			var liteTRef = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			var targetExpr = ConvertExpression(expression.Target);
			var lite = new LiteCastTargetExpression(liteTRef, targetExpr);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public ICTypeExpression Convert(CTypeExpression expression) {
			if (expression == null)
				return null;
			// Same type-plus-target shape, producing a LiteCTypeExpression.
			var liteTRef = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			var targetExpr = ConvertExpression(expression.Target);
			var lite = new LiteCTypeExpression(liteTRef, targetExpr);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IDirectCastExpression Convert(DirectCastExpression expression) {
			if (expression == null)
				return null;
			// Same type-plus-target shape, producing a LiteDirectCastExpression.
			var liteTRef = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			var targetExpr = ConvertExpression(expression.Target);
			var lite = new LiteDirectCastExpression(liteTRef, targetExpr);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public ITypeCheckExpression Convert(TypeCheck expression) {
			if (expression == null)
				return null;
			// Both sides of a type check are kept as general expressions; neither is narrowed to a
			// type reference.
			var leftExpr = ConvertExpression(expression.LeftSide);
			var rightExpr = ConvertExpression(expression.RightSide);
			var lite = new LiteTypeCheckExpression(leftExpr, rightExpr);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public ITypeOfIsExpression Convert(TypeOfIsExpression expression) {
			if (expression == null)
				return null;
			// The tested expression is converted before the type, and only the type is narrowed
			// with 'as'.
			var liteExpr = ConvertExpression(expression.Expression);
			var liteTRef = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			var lite = new LiteTypeOfIsExpression(liteExpr, liteTRef);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IUnaryDecrementExpression Convert(UnaryDecrement expression) {
			if (expression == null)
				return null;
			// IsPostOperator is passed so prefix and postfix decrement stay distinct.
			LiteExpression expressionToConvert = ConvertExpression(expression.Expression);
			LiteUnaryDecrementExpression lite = new LiteUnaryDecrementExpression(expressionToConvert, expression.IsPostOperator);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IUnaryIncrementExpression Convert(UnaryIncrement expression) {
			if (expression == null)
				return null;
			// IsPostOperator is passed so prefix and postfix increment stay distinct.
			LiteExpression expressionToConvert = ConvertExpression(expression.Expression);
			LiteUnaryIncrementExpression lite = new LiteUnaryIncrementExpression(expressionToConvert, expression.IsPostOperator);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IUnaryOperatorExpression Convert(UnaryOperatorExpression expression) {
			if (expression == null)
				return null;
			LiteExpression expressionToConvert = ConvertExpression(expression.Expression);
			// Besides the operand and position, the specific UnaryOperator value is passed to the
			// constructor.
			LiteUnaryOperatorExpression lite = new LiteUnaryOperatorExpression(expressionToConvert, expression.IsPostOperator, expression.UnaryOperator);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IElementReferenceExpression Convert(ElementReferenceExpression expression) {
			if (expression == null)
				return null;
			// Subclasses are tested before the general case, and the first matching check wins, so
			// the order of these checks decides which overload handles a node that is an instance
			// of more than one listed type.
			if (expression is QualifiedElementReference)
				return Convert((QualifiedElementReference)(expression));
			if (expression is QualifiedAliasExpression)
				return Convert((QualifiedAliasExpression)expression);
			if (expression is TypedElementReferenceExpression)
				return Convert((TypedElementReferenceExpression)expression);
			if (expression is XmlAttributeReferenceExpression)
				return Convert((XmlAttributeReferenceExpression)expression);
			if (expression is XmlElementReferenceExpression)
				return Convert((XmlElementReferenceExpression)expression);
			if (expression is AggregateElementReferenceExpression)
				return Convert((AggregateElementReferenceExpression)expression);
			// Reached only when none of the subclass checks matched, giving a plain lite element
			// reference.
			LiteElementReferenceExpression lite = new LiteElementReferenceExpression(expression.Name, expression.IsModified);
			InitializeLiteElementReferenceExpression(lite, expression);
			return lite as IElementReferenceExpression;
		}
		/// <summary>
		/// Shared setup for plain and aggregate element references: IsMulOperator, name qualifier,
		/// location, fake flag and type arguments are copied in that order.
		/// </summary>
		private void InitializeLiteElementReferenceExpression(LiteElementReferenceExpression element, ElementReferenceExpression expression) {
			element.IsMulOperator = expression.IsMulOperator;
			ConvertNameQualifier(element, expression);
			ConvertLocation(element, expression);
			ConvertFakeFlag(element, expression);
			ConvertTypeArguments(element, expression.TypeArguments);
		}
		public IElementReferenceExpression Convert(AggregateElementReferenceExpression expression) {
			// There is no null guard here; the dispatcher reaches this overload only with a
			// non-null node, and a direct call with null fails when Name is read.
			LiteAggregateElementReferenceExpression lite = new LiteAggregateElementReferenceExpression(expression.Name, expression.IsModified);
			InitializeLiteElementReferenceExpression(lite, expression);
			return lite as IElementReferenceExpression;
		}
		public IElementReferenceExpression Convert(XmlAttributeReferenceExpression expression) {
			if (expression == null)
				return null;
			// The qualifier is converted and passed to the constructor. IsMulOperator is not
			// copied for XML attribute references, unlike the shared element-reference setup.
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteXmlAttributeReferenceExpression lite = new LiteXmlAttributeReferenceExpression(qualifier, expression.Name) as LiteXmlAttributeReferenceExpression;
			ConvertNameQualifier(lite, expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);
			return lite;
		}
		public IElementReferenceExpression Convert(XmlElementReferenceExpression expression) {
			if (expression == null)
				return null;
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			// XmlReferenceType is passed through so the lite node keeps which kind of XML
			// reference the source named.
			LiteXmlElementReferenceExpression lite = new LiteXmlElementReferenceExpression(qualifier, expression.Name, expression.XmlReferenceType);
			ConvertNameQualifier(lite, expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);
			return lite;
		}
		public IQualifiedElementReferenceExpression Convert(QualifiedElementReference expression) {
			if (expression == null)
				return null;
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteQualifiedElementReferenceExpression lite = null;
			// ElementType selects among three specialised lite classes; any other element type
			// falls through to the general qualified reference.
			if (expression.ElementType == LanguageElementType.CppQualifiedElementReference)
				lite = new LiteCppQualifiedElementReferenceExpression(qualifier, expression.Name, expression.IsModified);
			else if (expression.ElementType == LanguageElementType.PointerElementReference)
				lite = new LitePointerElementReference(qualifier, expression.Name, expression.IsModified);
			else if (expression.ElementType == LanguageElementType.QualifiedNestedReference)
				lite = new LiteQualifiedNestedReference(qualifier, expression.Name, expression.IsModified);
			else lite = new LiteQualifiedElementReferenceExpression(qualifier, expression.Name, expression.IsModified);
			// IsMulOperator and the remaining properties are set after the branch, so every chosen
			// subclass gets them.
			lite.IsMulOperator = expression.IsMulOperator;
			ConvertNameQualifier(lite, expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);
			return lite;
		}
		public ITypedElementReferenceExpression Convert(TypedElementReferenceExpression expression) {
			if (expression == null)
				return null;
			char typeChar = expression.TypeCharacter;
			string name = expression.Name;
			bool isModif = expression.IsModified;
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			// The TypeCharacter is passed to the constructor together with the name and modified
			// flag.
			LiteTypedElementReferenceExpression lite = new LiteTypedElementReferenceExpression(name, isModif, typeChar);
			ConvertNameQualifier(lite, expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);
			return lite;
		}
		public IQualifiedAliasExpression Convert(QualifiedAliasExpression expression) {
			if (expression == null)
				return null;
			QualifiedAliasExpression qualAliasExpr = expression;
			LiteQualifiedAliasExpression lite = null;
			// A global alias gets its own lite class built without a name; any other alias keeps
			// its Name.
			if (qualAliasExpr.IsGlobal)
				lite = new LiteGlobalQualifiedAliasExpression(qualAliasExpr.IsModified);
			else lite = new LiteQualifiedAliasExpression(qualAliasExpr.Name, qualAliasExpr.IsModified);
			ConvertNameQualifier(lite, expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);
			return lite;
		}
		public IObjectCreationExpression Convert(ObjectCreationExpression expression) {
			if (expression == null)
				return null;
			// The created type is narrowed with 'as', so a type that converts to something else
			// leaves the lite node with a null type.
			LiteTypeReferenceExpression typeExpression = ConvertExpression(expression.ObjectType) as LiteTypeReferenceExpression;
			LiteObjectCreationExpression lite = new LiteObjectCreationExpression(typeExpression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			// ConvertExpressions may return null, in which case no arguments are added; otherwise
			// they are added in source order.
			LiteExpression[] args = ConvertExpressions(expression.Arguments);
			if (args != null) {
				for (int i = 0; i < args.Length; i++)
					lite.AddArgument(args[i]);
			}
			if (expression.ObjectInitializer != null)
				lite.SetObjectInitializer(ConvertExpression(expression.ObjectInitializer) as LiteObjectInitializerExpression);
			return lite as IObjectCreationExpression;
		}
		public IExpression Convert(ObjectInitializerExpression expression) {
			if (expression == null)
				return null;
			LiteObjectInitializerExpression lite = new LiteObjectInitializerExpression();
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			// Initializers are added in source order; a null result from ConvertExpressions adds
			// none.
			LiteExpression[] inits = ConvertExpressions(expression.Initializers);
			if (inits != null) {
				for (int i = 0; i < inits.Length; i++)
					lite.AddInitializer(inits[i]);
			}
			return lite as IExpression;
		}
		public IExpression Convert(MemberInitializerExpression expression) {
			if (expression == null)
				return null;
			LiteExpression value = ConvertExpression(expression.Value);
			// The member name and its converted value go through the constructor; no other
			// property is copied.
			LiteMemberInitializerExpression lite = new LiteMemberInitializerExpression(expression.Name, value);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite as IExpression;
		}
		public IIndexerExpression Convert(IndexerExpression expression) {
			if (expression == null)
				return null;
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteIndexerExpression lite = new LiteIndexerExpression(qualifier);
			// IsExclamationOperator is copied before the arguments are added, and arguments keep
			// source order.
			lite.IsExclamationOperator = expression.IsExclamationOperator;
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			LiteExpression[] args = ConvertExpressions(expression.Arguments);
			if (args != null) {
				for (int i = 0; i < args.Length; i++)
					lite.AddArgument(args[i]);
			}
			return lite;
		}
		public IMethodReferenceExpression Convert(MethodReferenceExpression expression) {
			if (expression == null)
				return null;
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			// Unlike method calls, method references also copy the name qualifier and type
			// arguments.
			LiteMethodReferenceExpression lite = new LiteMethodReferenceExpression(qualifier, expression.Name);
			ConvertNameQualifier(lite, expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);
			return lite as IMethodReferenceExpression;
		}
		public IFunctionPointerTypeReference Convert(FunctionPointerTypeReference expression) {
			if (expression == null)
				return null;
			// Delegates to the builder also used by Convert(TypeReferenceExpression), then adds
			// location and fake flag.
			LiteFunctionPointerTypeReference lite = CreateFunctionPointerTypeReference(expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IMethodCallExpression Convert(GetXmlNamespaceOperator expression) {
			if (expression == null)
				return null;
			LiteGetXmlNamespaceOperator lite = new LiteGetXmlNamespaceOperator();
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			// Arguments are copied last through ConvertArguments, after location and fake flag.
			ConvertArguments(expression, lite);
			return lite;
		}
		private void ConvertArguments(MethodCallExpression methodCallExp, LiteMethodCallExpression liteMethodCall) {
			if (methodCallExp == null || liteMethodCall == null)
				return;
			// Arguments are narrowed to ExpressionCollection with 'as'. A list of another type, a
			// null list, or a null conversion result each end the method silently with no
			// arguments added.
			ExpressionCollection args = methodCallExp.Arguments as ExpressionCollection;
			if (args == null)
				return;
			LiteExpression[] liteArgs = ConvertExpressions(args);
			if (liteArgs == null)
				return;
			for (int i = 0; i < liteArgs.Length; i++)
				liteMethodCall.AddArgument(liteArgs[i]);
		}
		public IMarkupExtensionExpression Convert(MarkupExtensionExpression expression) {
			if (expression == null)
				return null;
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteMarkupExtensionExpression lite = new LiteMarkupExtensionExpression(qualifier);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			// Positional arguments are added first, then initializers, each kept in source order
			// and each skipped entirely when its conversion returns null.
			LiteExpression[] args = ConvertExpressions(expression.Arguments);
			if (args != null) {
				for (int i = 0; i < args.Length; i++)
					lite.AddArgument(args[i]);
			}
			LiteExpression[] inits = ConvertExpressions(expression.Initializers);
			if (inits != null) {
				for (int i = 0; i < inits.Length; i++)
					lite.AddInitializer(inits[i]);
			}
			return lite;
		}
		public IMethodCallExpression Convert(MethodCallExpression expression) {
			if (expression == null)
				return null;
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteMethodCallExpression lite = null;
			// Aggregate method calls get their own lite class, and all other method calls get the
			// general one; both receive the same qualifier and arguments.
			if (expression is AggregateMethodCallExpression)
				lite = new LiteAggregateMethodCallExpression(qualifier);
			else
				lite = new LiteMethodCallExpression(qualifier);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertArguments(expression, lite);
			return lite;
		}
		private void ConvertArguments(ShortInitializeExpression shortInit, LiteShortInitializeExpression liteShortInit) {
			if (shortInit == null || liteShortInit == null)
				return;
			// Same narrowing and silent early returns as the method-call argument helper,
			// targeting a short-initialize node.
			ExpressionCollection args = shortInit.Arguments as ExpressionCollection;
			if (args == null)
				return;
			LiteExpression[] liteArgs = ConvertExpressions(args);
			if (liteArgs == null)
				return;
			for (int i = 0; i < liteArgs.Length; i++)
				liteShortInit.AddArgument(liteArgs[i]);
		}
		public IShortInitializeExpression Convert(ShortInitializeExpression expression) {
			if (expression == null)
				return null;
			// The lite node is built empty and receives its arguments only through
			// ConvertArguments.
			LiteShortInitializeExpression lite = new LiteShortInitializeExpression();
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertArguments(expression, lite);
			return lite;
		}
		public IEmptyArgumentExpression Convert(EmptyArgumentExpression expression) {
			if (expression == null)
				return null;
			// Placeholder for an omitted argument; only location and fake flag are copied.
			LiteEmptyArgumentExpression lite = new LiteEmptyArgumentExpression();
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		private LiteTypeReferenceExpression CreateArrayTypeReference(TypeReferenceExpression expression) {
			LiteTypeReferenceExpression lite = null;
			// The hard cast throws InvalidCastException if the base type converts to a
			// non-type-reference, while a null result passes through. Rank is cast to ushort, so
			// values above 65535 wrap.
			LiteTypeReferenceExpression typeExpression = (LiteTypeReferenceExpression)Convert(expression.BaseType);
			// Bounds are supplied only when the list is non-empty; for example a rank of 2 with an
			// empty ArrayBounds uses the constructor without bounds.
			if (expression.ArrayBounds != null && expression.ArrayBounds.Count > 0) {
				LiteExpression[] bounds = ConvertExpressions(expression.ArrayBounds);
				lite = new LiteArrayTypeReferenceExpression(typeExpression, (ushort)expression.Rank, bounds);
			}
			else
				lite = new LiteArrayTypeReferenceExpression(typeExpression, (ushort)expression.Rank);
			return lite;
		}
		private LiteTypeReferenceExpression CreatePointerTypeReference(TypeReferenceExpression expression) {
			LiteTypeReferenceExpression lite = null;
			// A pointer or reference type with no BaseType falls back to a simple type reference
			// built from its own Name; otherwise the converted base type is wrapped in a pointer
			// node.
			if (expression.BaseType == null)
				lite = new LiteSimpleTypeReferenceExpression(expression.Name);
			else {
				LiteTypeReferenceExpression typeExpression = (LiteTypeReferenceExpression)Convert(expression.BaseType);
				var litePtrType = new LitePointerTypeReferenceExpression(typeExpression);
				lite = litePtrType;
			}
			return lite;
		}
		private LiteTypeReferenceExpression CreateGenericTypeReference(TypeReferenceExpression expression) {
			LiteTypeReferenceExpression lite = null;
			// Without a qualifier, a simple generic reference is built from the name. With one,
			// the base type is converted, and if that gives no type reference, the converted
			// qualifier expression is set as the source instead. Type arguments are copied in both
			// cases.
			if (expression.Qualifier == null) {
				lite = new LiteSimpleGenericTypeReferenceExpression(expression.Name);
				ConvertTypeArguments(lite, expression);
			}
			else {
				LiteTypeReferenceExpression typeExpression = Convert(expression.BaseType) as LiteTypeReferenceExpression;
				var qGenericTypeRef = new LiteQualifiedGenericTypeReferenceExpression(expression.Name, typeExpression);
				if (typeExpression == null)
					qGenericTypeRef.SetSource(ConvertExpression(expression.Qualifier));
				lite = qGenericTypeRef;
				ConvertTypeArguments(lite, expression);
			}
			return lite;
		}
		private LiteTypeReferenceExpression CreateTypeReference(TypeReferenceExpression expression) {
			if (expression == null)
				return null;
			LiteTypeReferenceExpression lite = null;
			// simple type reference
			if (expression.Qualifier == null)
				lite = new LiteSimpleTypeReferenceExpression(expression.Name);
			else {
				// complex type reference
				LiteTypeReferenceExpression typeExpression = Convert(expression.BaseType) as LiteTypeReferenceExpression;
				// If BaseType yields no type reference, the qualifier expression is stored as the
				// source so the qualification is not lost.
				var qTypeRef = new LiteQualifiedTypeReferenceExpression(expression.Name, typeExpression);
				if (typeExpression == null)
					qTypeRef.SetSource(ConvertExpression(expression.Qualifier));
				// In this builder IsNullable is copied only in the qualified branch.
				qTypeRef.IsNullable = expression.IsNullable;
				lite = qTypeRef;
			}
			return lite;
		}
		private bool IsPointerTypeRef(TypeReferenceExpression typeRef) {
			if (typeRef == null)
				return false;
			// Both pointer and reference types are routed to the pointer builder.
			return typeRef.IsPointerType || typeRef.IsReferenceType;
		}
		private LiteFunctionPointerTypeReference CreateFunctionPointerTypeReference(TypeReferenceExpression expression) {
			if (expression == null)
				return null;
			// The 'as' result is used without a check, so this requires a
			// FunctionPointerTypeReference; any other type reference fails when ReturnType is
			// read.
			var functionTypeRef = expression as FunctionPointerTypeReference;
			LiteFunctionPointerTypeReference lite = new LiteFunctionPointerTypeReference();
			lite.SetReturnType(ConvertExpression(functionTypeRef.ReturnType) as LiteTypeReferenceExpression);
			// Parameters are converted only when ParametersCount is above zero; each converted
			// parameter is added as an IElement in order.
			if (functionTypeRef.ParametersCount > 0) {
				var convertedParams = ConvertParameters(functionTypeRef.Parameters);
				for (int i = 0; i < convertedParams.Count; i++)
					lite.AddParameter(convertedParams[i] as IElement);
			}
			return lite;
		}
		public ITypeReferenceExpression Convert(TypeReferenceExpression expression) {
			if (expression == null)
				return null;
			ElaboratedTypeReference elTypeRef = expression as ElaboratedTypeReference;
			// An elaborated reference is replaced by its SourceExpression; if that is not a
			// TypeReferenceExpression, the method returns null.
			if (elTypeRef != null)
				expression = elTypeRef.SourceExpression as TypeReferenceExpression;
			if (expression == null)
				return null;
			LiteTypeReferenceExpression lite = null;
			// The checks run in a fixed order and the first true one picks the builder: dynamic,
			// array, pointer or reference, generic, function pointer, then plain. For example, a
			// node with both IsArrayType and IsGeneric set is built as an array.
			if (expression.IsDynamic)
				lite = new LiteDynamicTypeReferenceExpression(expression.Name);
			else if (expression.IsArrayType)
				lite = CreateArrayTypeReference(expression);
			else if (IsPointerTypeRef(expression))
				lite = CreatePointerTypeReference(expression);
			else if (expression.IsGeneric)
				lite = CreateGenericTypeReference(expression);
			else if (expression.ElementType == LanguageElementType.FunctionPointerTypeReference)
				lite = CreateFunctionPointerTypeReference(expression);
			else
				lite = CreateTypeReference(expression);
			// Whichever builder ran, the name qualifier is converted separately and the shared
			// type properties, location and fake flag are applied to its result.
			lite.NameQualifier = ConvertExpression(expression.NameQualifier);
			lite.SetTypeProperties(expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite as ITypeReferenceExpression;
		}
		public IParenthesizedExpression Convert(ParenthesizedTypeReferenceExpression expression) {
			if (expression == null)
				return null;
			var lite = new LiteParenthesizedTypeReferenceExpression();
			// The inner expression is assigned through a property after construction rather than
			// passed to a constructor.
			lite.Expression = ConvertExpression(expression.Expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
		public IDeleteExpression Convert(DeleteExpression expression) {
			if (expression == null)
				return null;
			LiteExpression expressionToConvert = ConvertExpression(expression.Expression);
			// Unlike the other overloads, a delete whose operand converts to null returns null, so
			// no lite delete node exists without an operand.
			if (expressionToConvert == null)
				return null;
			LiteDeleteExpression lite = new LiteDeleteExpression(expressionToConvert);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}
	}
}
