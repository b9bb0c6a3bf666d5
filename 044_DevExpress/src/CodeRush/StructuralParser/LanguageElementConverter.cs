/*
 * Converts a tree of interface-typed elements (IElement and its derived interfaces) into concrete
 * LanguageElement nodes: namespaces, types, members, statements and expressions. ConvertElement is
 * the central dispatcher. It tries each category in a fixed order, and the category converters
 * call back into ConvertElement or ConvertExpression for their children, so a whole subtree is
 * rebuilt depth-first. Most node converters follow one pattern: return null on null input, convert
 * the children, construct the node, then copy source ranges with ConvertLocation and the fake-node
 * flag with ConvertFakeFlag. The class keeps no state between calls; every member is static, and
 * the private constructor prevents instances.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace DevExpress.CodeRush.StructuralParser {
	public sealed class LanguageElementConverter {
		/// <summary>
		/// Placeholder text handed to the Method, Property and Param constructors. The real type is
		/// attached afterwards by SetTypeReference.
		/// </summary>
		const string STR_Void = "void";
		/// <summary>
		/// Parameter name that ExcludeValueParameter strips from property parameter lists. The
		/// comparison is the ordinal, case-sensitive string ==, so "Value" would be kept.
		/// </summary>
		const string STR_Value = "value";
		/// <summary>
		/// Private and empty, so the class can only be used through its static members.
		/// </summary>
		LanguageElementConverter() {
		}
		/// <summary>
		/// Copies the primary ancestor first and then each secondary ancestor in source order,
		/// rebuilding every reference with BuildTypeReference. A null secondary list still leaves
		/// the primary ancestor set, because that check comes after it.
		/// </summary>
		static void SetBaseTypes(TypeDeclaration type, ITypeElement element) {
			if (type == null || element == null)
				return;
			if (element.PrimaryAncestor != null)
				type.PrimaryAncestorType = BuildTypeReference(element.PrimaryAncestor);
			if (element.SecondaryAncestors == null)
				return;
			int count = element.SecondaryAncestors.Count;
			for (int i = 0; i < count; i++) {
				ITypeReferenceExpression reference = element.SecondaryAncestors[i];
				type.AddSecondaryAncestorType(BuildTypeReference(reference));
			}
		}
		/// <summary>
		/// Installs a fresh AccessSpecifiers before copying visibility and each flag. This way
		/// nothing left over from the target's earlier specifier state survives, and the target
		/// ends up mirroring exactly the member's visibility, default-visibility flag and the ten
		/// modifier flags below.
		/// </summary>
		static void SetAccessModifiers(AccessSpecifiedElement access, IMemberElement member) {
			if (access == null || member == null)
				return;
			access.SetAccessSpecifiers(new AccessSpecifiers());
			access.SetVisibility(member.Visibility);
			access.IsDefaultVisibility = member.IsDefaultVisibility;
			access.IsAbstract = member.IsAbstract;
			access.IsNew = member.IsNew;
			access.IsOverride = member.IsOverride;
			access.IsSealed = member.IsSealed;
			access.IsStatic = member.IsStatic;
			access.IsVirtual = member.IsVirtual;
			access.IsExtern = member.IsExtern;
			access.IsIterator = member.IsIterator;
			access.IsReadOnly = member.IsReadOnly;
		}
		/// <summary>
		/// Accessor overload. It copies visibility and seven modifier flags only (abstract, new,
		/// override, sealed, static, virtual). It does not reset specifiers first and leaves
		/// extern, iterator, read-only and default-visibility untouched.
		/// </summary>
		static void SetAccessModifiers(Accessor access, IMemberElement member) {
			if (access == null || member == null)
				return;
			access.Visibility = member.Visibility;
			access.IsAbstract = member.IsAbstract;
			access.IsNew = member.IsNew;
			access.IsOverride = member.IsOverride;
			access.IsSealed = member.IsSealed;
			access.IsStatic = member.IsStatic;
			access.IsVirtual = member.IsVirtual;
		}
		/// <summary>
		/// Builds a new TypeReferenceExpression from the given reference and wires it into the
		/// member in three ways: as MemberTypeReference, as a detail node so it becomes part of the
		/// member's node tree, and as the MemberType string taken from its FullSignature. It does
		/// nothing when either argument is null.
		/// </summary>
		static void SetTypeReference(Member member, ITypeReferenceExpression type) {
			if (type == null || member == null)
				return;
			TypeReferenceExpression typeReference = BuildTypeReference(type);
			if (type == null) return;
			member.MemberTypeReference = typeReference;
			member.AddDetailNode(typeReference);
			member.MemberType = typeReference.FullSignature;
		}
		/// <summary>
		/// Thin guard around SetAttributes. A null member or collection leaves the element's
		/// attributes unchanged rather than clearing them.
		/// </summary>
		static void SetAttributes(AccessSpecifiedElement member, LanguageElementCollection attributes) {
			if (member == null || attributes == null)
				return;
			member.SetAttributes(attributes);
		}
		/// <summary>
		/// Thin guard around SetParameters, with the same rule: null input leaves existing
		/// parameters unchanged.
		/// </summary>
		static void SetParameters(MemberWithParameters member, LanguageElementCollection parameters) {
			if (member == null || parameters == null)
				return;
			member.SetParameters(parameters);
		}
		/// <summary>
		/// Converts each entry of CodeChildren through ConvertElement. Null entries and entries no
		/// converter recognizes are skipped, so the result can be shorter than the source list; for
		/// example, three children with one unrecognized give two nodes. The element and its
		/// CodeChildren must be non-null.
		/// </summary>
		static LanguageElementCollection BuildChildren(IElement element) {
			IElementCollection items = element.CodeChildren;
			int count = items.Count;
			LanguageElementCollection result = new LanguageElementCollection();
			for (int i = 0; i < count; i++) {
				IElement item = items[i];
				if (item != null) {
					LanguageElement le = ConvertElement(item);
					if (le != null)
						result.Add(le);
				}
			}
			return result;
		}
		/// <summary>
		/// Each source attribute becomes its own AttributeSection holding a single Attribute, built
		/// by BuildAttribute. A null collection yields an empty collection, never null.
		/// </summary>
		static LanguageElementCollection GetAttributes(IAttributeElementCollection attributes) {
			LanguageElementCollection result = new LanguageElementCollection();
			if (attributes == null)
				return result;
			int count = attributes.Count;
			for (int i = 0; i < count; i++)
				result.Add(BuildAttribute(attributes[i]));
			return result;
		}
		/// <summary>
		/// Attaches a GenericModifier only when at least one type parameter exists. An empty list
		/// leaves the element without a generic modifier instead of giving it an empty one.
		/// </summary>
		static void SetTypeParameters(AccessSpecifiedElement element, TypeParameterCollection typeParameters) {
			if (element == null || typeParameters == null || typeParameters.Count == 0)
				return;
			GenericModifier modifier = new GenericModifier(typeParameters);
			element.SetGenericModifier(modifier);
		}
		/// <summary>
		/// Picks the constraint kind by interface test, in the order class, new, struct, then
		/// named. If an element implemented several of these, the first match would win. The three
		/// keyword constraints carry only the name and an empty range. A named constraint carries
		/// its rebuilt type reference. Anything else returns null, which
		/// GetTypeParameterConstraints drops.
		/// </summary>
		static TypeParameterConstraint BuildTypeParameterConstraint(ITypeParameterConstraint element) {
			if (element == null)
				return null;
			if (element is IClassTypeParameterConstraint)
				return new ClassTypeParameterConstraint(element.Name, SourceRange.Empty);
			if (element is INewTypeParameterConstraint)
				return new NewTypeParameterConstraint(element.Name, SourceRange.Empty);
			if (element is IStructTypeParameterConstraint)
				return new StructTypeParameterConstraint(element.Name, SourceRange.Empty);
			INamedTypeParameterConstraint namedConstraint = element as INamedTypeParameterConstraint;
			if (namedConstraint == null)
				return null;
			return new NamedTypeParameterConstraint(BuildTypeReference(namedConstraint.TypeReference));
		}
		/// <summary>
		/// Always returns a collection, empty for null or zero-length input. Constraints that
		/// BuildTypeParameterConstraint cannot classify are left out rather than stored as null.
		/// </summary>
		static TypeParameterConstraintCollection GetTypeParameterConstraints(ITypeParameterConstraintCollection constraints) {
			TypeParameterConstraintCollection result = new TypeParameterConstraintCollection();
			if (constraints == null || constraints.Count == 0)
				return result;
			for (int i = 0; i < constraints.Count; i++) {
				TypeParameterConstraint constraint = BuildTypeParameterConstraint(constraints[i]);
				if (constraint != null)
					result.Add(constraint);
			}
			return result;
		}
		/// <summary>
		/// Copies name, Direction and the converted constraint list onto a new TypeParameter. The
		/// constraints collection is always non-null, even when the source has none.
		/// </summary>
		static TypeParameter BuildTypeParameter(ITypeParameter element) {
			if (element == null)
				return null;
			TypeParameter result = new TypeParameter(element.Name);
			result.Direction = element.Direction;
			result.Constraints = GetTypeParameterConstraints(element.Constraints);
			return result;
		}
		/// <summary>
		/// Returns an empty collection for null input. Entries are converted one by one in source
		/// order.
		/// </summary>
		static TypeParameterCollection GetTypeParameters(ITypeParameterCollection typeParameters) {
			TypeParameterCollection result = new TypeParameterCollection();
			if (typeParameters == null)
				return result;
			for (int i = 0; i < typeParameters.Count; i++)
				result.Add(BuildTypeParameter(typeParameters[i]));
			return result;
		}
		/// <summary>
		/// Returns an empty collection for null input. Each parameter goes through BuildParameter,
		/// so order is preserved.
		/// </summary>
		static LanguageElementCollection GetParameters(IParameterElementCollection parameters) {
			LanguageElementCollection result = new LanguageElementCollection();
			if (parameters == null)
				return result;
			for (int i = 0; i < parameters.Count; i++)
				result.Add(BuildParameter(parameters[i]));
			return result;
		}
		/// <summary>
		/// Returns the empty string for null or empty input. It returns the name unchanged when no
		/// language service is registered or the name is not a built-in type. Only built-in type
		/// names are passed to the language service's GetSimpleTypeName.
		/// </summary>
		static string GetSimpleTypeName(string typeName) {
			if (typeName == null || typeName == string.Empty)
				return string.Empty;
			if (!ParserServices.HasLanguageService)
				return typeName;
			ILanguageService languageService = ParserServices.LanguageService;
			if (languageService.IsBuiltInType(typeName))
				return languageService.GetSimpleTypeName(typeName);
			return typeName;
		}
		/// <summary>
		/// Builds a new collection holding only Param entries whose Name is not STR_Value; entries
		/// that are not Param are dropped as well. For example, indexer parameters [index, value]
		/// become [index]. The input collection is not modified.
		/// </summary>
		static LanguageElementCollection ExcludeValueParameter(LanguageElementCollection parameters) {
			LanguageElementCollection result = new LanguageElementCollection();
			for (int i = 0; i < parameters.Count; i++) {
				Param parameter = parameters[i] as Param;
				if (parameter == null) continue;
				if (parameter.Name == STR_Value) continue;
				result.Add(parameter);
			}
			return result;
		}
		/// <summary>
		/// Matches only elements whose ElementType is Namespace, and copies just the name.
		/// Children, ranges and the fake flag are not converted here.
		/// </summary>
		static LanguageElement ConvertNamespace(IElement element) {
			if (element == null || element.ElementType != LanguageElementType.Namespace)
				return null;
			Namespace le = new Namespace(element.Name);
			return le;
		}
		/// <summary>
		/// Public entry point for a whole collection. Unlike most helpers here, it returns null
		/// (not an empty collection) for null input. Elements that ConvertElement cannot handle are
		/// silently skipped.
		/// </summary>
		public static LanguageElementCollection ConvertElements(IElementCollection collection) {
			if (collection == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (IElement element in collection) {
				LanguageElement le = ConvertElement(element);
				if (le != null)
					result.Add(le);
			}
			return result;
		}
		/// <summary>
		/// Tries converters in a fixed order and returns the first non-null result: namespace,
		/// type, statement (only for IStatement), member, statement again, expression. Because
		/// statements are tried before members for IStatement elements, an IStatement whose
		/// ElementType is also a member kind such as Variable is built by ConvertStatement and
		/// never reaches ConvertMember. The second ConvertStatement pass covers elements that match
		/// one of its interfaces without implementing IStatement.
		/// </summary>
		public static LanguageElement ConvertElement(IElement element) {
			if (element == null)
				return null;
			LanguageElement result = null;
			result = ConvertNamespace(element);
			if (result != null) return result;
			result = ConvertType(element);
			if (result != null) return result;
			// This early statement pass must stay ahead of ConvertMember; moving it would let the
			// member switch claim statements whose ElementType coincides with a member kind.
			if (element is IStatement) {
				result = ConvertStatement(element);
				if (result != null) return result;
			}
			result = ConvertMember(element);
			if (result != null) return result;
			result = ConvertStatement(element);
			if (result != null) return result;
			// Expressions come last, so an element that is also a namespace, type, statement or
			// member is never built as a bare expression.
			result = ConvertExpression(element);
			if (result != null) return result;
			return null;
		}
		/// <summary>
		/// Alias for GetParameters, so the result is never null.
		/// </summary>
		static LanguageElementCollection ConvertParameters(IParameterElementCollection parameters) {
			return GetParameters(parameters);
		}
		/// <summary>
		/// Adds nothing when the source has no argument collection, because ConvertExpressions
		/// returns null for a null collection. Arguments that cannot be converted are dropped from
		/// the list.
		/// </summary>
		static void ConvertArguments(IMethodCallExpression methodCallExp, MethodCallExpression methodCall) {
			if (methodCallExp == null || methodCall == null)
				return;
			ExpressionCollection args = ConvertExpressions(methodCallExp.Arguments);
			if (args == null)
				return;
			methodCall.AddArguments(args);
		}
		/// <summary>
		/// Passes whatever ConvertExpressions returns straight to AddArguments. Unlike the
		/// method-call overload, it does not test the collection for null first.
		/// </summary>
		static void ConvertArguments(IShortInitializeExpression shortInit, ShortInitializeExpression leShortInit) {
			if (shortInit == null || leShortInit == null)
				return;
			ExpressionCollection args = ConvertExpressions(shortInit.Arguments);
			leShortInit.AddArguments(args);
		}
		/// <summary>
		/// Only elements implementing IWithSource have a source. Everything else, and a source that
		/// cannot be converted, yields null.
		/// </summary>
		static Expression ConvertSource(IElement element) {
			if (element == null)
				return null;
			IWithSource withSource = element as IWithSource;
			if (withSource != null)
				return ConvertExpression(withSource.Source);
			return null;
		}
		/// <summary>
		/// Dispatches on ElementType and casts with `as` to the interface that the matching Convert
		/// overload expects. Several element types share one overload, and types not listed fall
		/// through to null. When the cast fails, the overload receives null and also returns null.
		/// After a successful conversion, IsStatement is copied so expression statements keep that
		/// marking.
		/// </summary>
		static Expression ConvertExpression(IElement element) {
			IExpression expression = element as IExpression;
			if (expression == null)
				return null;
			Expression result = null;
			switch (expression.ElementType) {
				// The query-syntax kinds from here through GroupBy each map one-to-one onto their
				// own overload.
				case LanguageElementType.AggregateExpression:
					result = Convert(expression as IAggregateExpression);
					break;
				case LanguageElementType.AwaitExpression:
					result = Convert(expression as IAwaitExpression);
					break;
				case LanguageElementType.FromExpression:
					result = Convert(expression as IFromExpression);
					break;
				case LanguageElementType.InExpression:
					result = Convert(expression as IInExpression);
					break;
				case LanguageElementType.JoinExpression:
					result = Convert(expression as IJoinExpression);
					break;
				case LanguageElementType.JoinIntoExpression:
					result = Convert(expression as IJoinIntoExpression);
					break;
				case LanguageElementType.QueryExpression:
					result = Convert(expression as IQueryExpression);
					break;
				case LanguageElementType.LetExpression:
					result = Convert(expression as ILetExpression);
					break;
				case LanguageElementType.WhereExpression:
					result = Convert(expression as IWhereExpression);
					break;
				case LanguageElementType.OrderingExpression:
					result = Convert(expression as IOrderingExpression);
					break;
				case LanguageElementType.OrderByExpression:
					result = Convert(expression as IOrderByExpression);
					break;
				case LanguageElementType.SelectExpression:
					result = Convert(expression as ISelectExpression);
					break;
				case LanguageElementType.IntoExpression:
					result = Convert(expression as IIntoExpression);
					break;
				case LanguageElementType.GroupByExpression:
					result = Convert(expression as IGroupByExpression);
					break;
				case LanguageElementType.LambdaExpression:
					result = Convert(expression as ILambdaExpression);
					break;
				case LanguageElementType.AnonymousMethodExpression:
					result = Convert(expression as IAnonymousMethodExpression);
					break;
				case LanguageElementType.ObjectInitializerExpression:
					result = Convert(expression as IObjectInitializerExpression);
					break;
				case LanguageElementType.MemberInitializerExpression:
					result = Convert(expression as IMemberInitializerExpression);
					break;
				case LanguageElementType.AddressOfExpression:
					result = Convert(expression as IAddressOfExpression);
					break;
				// Method-reference style anonymous methods reuse the anonymous-method overload.
				// That overload tries typed lambda, then lambda, then plain anonymous method.
				case LanguageElementType.AnonymousMethodReferenceExpression:
					result = Convert(expression as IAnonymousMethodExpression);
					break;
				case LanguageElementType.ArgumentDirectionExpression:
					result = Convert(expression as IArgumentDirectionExpression);
					break;
				case LanguageElementType.ArrayCreateExpression:
					result = Convert(expression as IArrayCreateExpression);
					break;
				case LanguageElementType.ArrayInitializerExpression:
					result = Convert(expression as IArrayInitializerExpression);
					break;
				// Collection initializers reuse the object-initializer overload, which checks
				// ElementType itself and builds an ObjectCollectionInitializer for this case.
				case LanguageElementType.CollectionInitializerExpression:
					result = Convert(expression as IObjectInitializerExpression);
					break;
				case LanguageElementType.AssignmentExpression:
					result = Convert(expression as IAssignmentExpression);
					break;
				case LanguageElementType.AttributeVariableInitializer:
					result = Convert(expression as IAttributeVariableInitializer);
					break;
				case LanguageElementType.BaseReferenceExpression:
					result = Convert(expression as IBaseReferenceExpression);
					break;
				case LanguageElementType.EqualsExpression:
					result = Convert(expression as IEqualsExpression);
					break;
				case LanguageElementType.BinaryOperatorExpression:
					result = Convert(expression as IBinaryOperatorExpression);
					break;
				case LanguageElementType.CheckedExpression:
					result = Convert(expression as ICheckedExpression);
					break;
				case LanguageElementType.ThisReferenceExpression:
					result = Convert(expression as IThisReferenceExpression);
					break;
				// Both element types here go through the IUncheckedExpression overload and produce
				// an UncheckedExpression.
				case LanguageElementType.UnCheckedExpression:
				case LanguageElementType.MyBaseReferenceExpression:
					result = Convert(expression as IUncheckedExpression);
					break;
				case LanguageElementType.ConditionalExpression:
					result = Convert(expression as IConditionalExpression);
					break;
				case LanguageElementType.IfOperatorExpression:
					result = Convert(expression as IIfOperatorExpression);
					break;
				case LanguageElementType.ConditionalTypeCast:
					result = Convert(expression as IConditionalTypeCast);
					break;
				case LanguageElementType.DefaultValueExpression:
					result = Convert(expression as IDefaultValueExpression);
					break;
				case LanguageElementType.IsExpression:
					result = Convert(expression as IIsExpression);
					break;
				case LanguageElementType.IsNotExpression:
					result = Convert(expression as IIsNotExpression);
					break;
				case LanguageElementType.LogicalInversionExpression:
					result = Convert(expression as ILogicalInversionExpression);
					break;
				case LanguageElementType.LogicalOperationExpression:
					result = Convert(expression as ILogicalOperationExpression);
					break;
				case LanguageElementType.ParenthesizedExpression:
					result = Convert(expression as IParenthesizedExpression);
					break;
				case LanguageElementType.RelationalOperationExpression:
					result = Convert(expression as IRelationalOperationExpression);
					break;
				case LanguageElementType.ReDimExpression:
					result = Convert(expression as IReDimExpression);
					break;
				case LanguageElementType.SizeOfExpression:
					result = Convert(expression as ISizeOfExpression);
					break;
				case LanguageElementType.TypeOfExpression:
					result = Convert(expression as ITypeOfExpression);
					break;
				case LanguageElementType.MemberAccessExpression:
					result = Convert(expression as IMemberAccessExpression);
					break;
				case LanguageElementType.NullCoalescingExpression:
					result = Convert(expression as INullCoalescingExpression);
					break;
				// Primitive and literal expressions share one overload, which re-quotes string
				// values and keeps the raw value in PrimitiveValue.
				case LanguageElementType.PrimitiveExpression:
				case LanguageElementType.LiteralExpression:
					result = Convert(expression as IPrimitiveExpression);
					break;
				// All seven cast flavours go to the same overload. Each produces a plain
				// TypeCastExpression, so the specific cast kind is not carried into the result's
				// type.
				case LanguageElementType.TypeCastExpression:
				case LanguageElementType.StaticCastExpression:
				case LanguageElementType.DynamicCastExpression:
				case LanguageElementType.ConstCastExpression:
				case LanguageElementType.ReinterpretCastExpression:
				case LanguageElementType.SafeCastExpression:
				case LanguageElementType.TryCastExpression:
					result = Convert(expression as ITypeCastExpression);
					break;
				case LanguageElementType.CastTargetExpression:
					result = Convert(expression as ICastTargetExpression);
					break;
				case LanguageElementType.CTypeExpression:
					result = Convert(expression as ICTypeExpression);
					break;
				case LanguageElementType.DirectCastExpression:
					result = Convert(expression as IDirectCastExpression);
					break;
				case LanguageElementType.TypeCheckExpression:
					result = Convert(expression as ITypeCheckExpression);
					break;
				case LanguageElementType.TypeOfIsExpression:
					result = Convert(expression as ITypeOfIsExpression);
					break;
				case LanguageElementType.UnaryDecrementExpression:
					result = Convert(expression as IUnaryDecrementExpression);
					break;
				case LanguageElementType.UnaryIncrementExpression:
					result = Convert(expression as IUnaryIncrementExpression);
					break;
				case LanguageElementType.UnaryOperatorExpression:
					result = Convert(expression as IUnaryOperatorExpression);
					break;
				// This one node type is handled by a dedicated helper instead of the
				// ParenthesizedExpression overload, so it becomes a
				// ParenthesizedTypeReferenceExpression.
				case LanguageElementType.ParenthesizedTypeReferenceExpression:
					result = ConvertParenthesizedTypeReferenceExpression(expression as IParenthesizedExpression);
					break;
				// These three kinds share the element-reference overload, which re-dispatches on
				// more specific interfaces and on the aggregate ElementType.
				case LanguageElementType.ElementReferenceExpression:
				case LanguageElementType.TypedElementReferenceExpression:
				case LanguageElementType.AggregateReferenceExpression:
					result = Convert(expression as IElementReferenceExpression);
					break;
				case LanguageElementType.XmlElementReferenceExpression:
					result = Convert(expression as IXmlElementReferenceExpression);
					break;
				case LanguageElementType.XmlAttributeReferenceExpression:
					result = Convert(expression as IXmlAttributeReferenceExpression);
					break;
				case LanguageElementType.QualifiedAliasExpression:
					result = Convert(expression as IQualifiedAliasExpression);
					break;
				case LanguageElementType.ObjectCreationExpression:
					result = Convert(expression as IObjectCreationExpression);
					break;
				case LanguageElementType.IndexerExpression:
					result = Convert(expression as IIndexerExpression);
					break;
				case LanguageElementType.MethodReferenceExpression:
					result = Convert(expression as IMethodReferenceExpression);
					break;
				// Call expressions are converted as method references, yielding a
				// MethodReferenceExpression rather than a call node.
				case LanguageElementType.CallExpression:
					result = Convert(expression as IMethodReferenceExpression);
					break;
				// The RC creation kinds reuse the ordinary object-creation and array-creation
				// overloads.
				case LanguageElementType.RCObjectCreationExpression:
					result = Convert(expression as IObjectCreationExpression);
					break;
				case LanguageElementType.RCArrayCreateExpression:
					result = Convert(expression as IArrayCreateExpression);
					break;
				// C++-qualified and pointer references go through the qualified-reference
				// overload, which chooses the concrete subclass by ElementType.
				case LanguageElementType.CppQualifiedElementReference:
					result = Convert(expression as IQualifiedElementReferenceExpression);
					break;
				case LanguageElementType.PointerElementReference:
					result = Convert(expression as IQualifiedElementReferenceExpression);
					break;
				// Plain and aggregate method calls share one overload, which checks ElementType to
				// build an AggregateMethodCallExpression when needed.
				case LanguageElementType.MethodCallExpression:
					result = Convert(expression as IMethodCallExpression);
					break;
				case LanguageElementType.AggregateMethodCallExpression:
					result = Convert(expression as IMethodCallExpression);
					break;
				case LanguageElementType.GetXmlNamespaceOperator:
					result = Convert(expression as IGetXmlNamespaceOperator);
					break;
				// All type-reference flavours below are rebuilt through BuildTypeReference via the
				// ITypeReferenceExpression overload.
				case LanguageElementType.TypeReferenceExpression:
				case LanguageElementType.QualifiedTypeReferenceExpression:
					result = Convert(expression as ITypeReferenceExpression);
					break;
				case LanguageElementType.FunctionPointerTypeReference:
					result = Convert(expression as IFunctionPointerTypeReference);
					break;
				case LanguageElementType.HandleTypeReferenceExpression:
					result = Convert(expression as ITypeReferenceExpression);
					break;
				case LanguageElementType.PointerMethodReferenceExpression:
					result = Convert(expression as IMethodReferenceExpression);
					break;
				case LanguageElementType.QualifiedNestedReference:
					result = Convert(expression as IQualifiedNestedReference);
					break;
				case LanguageElementType.QualifiedElementReference:
					result = Convert(expression as IQualifiedElementReferenceExpression);
					break;
				case LanguageElementType.TrackingReferenceTypeReferenceExpression:
					result = Convert(expression as ITypeReferenceExpression);
					break;
				// New and delete expressions both go through the IDeleteExpression overload.
				case LanguageElementType.NewExpression:
				case LanguageElementType.DeleteExpression:
					result = Convert(expression as IDeleteExpression);
					break;
				case LanguageElementType.ComplexExpression:
					result = Convert(expression as IComplexExpression);
					break;
				case LanguageElementType.XmlExpression:
					result = Convert(expression as IXmlExpression);
					break;
				case LanguageElementType.ShortInitializeExpression:
					result = Convert(expression as IShortInitializeExpression);
					break;
				case LanguageElementType.EmptyArgumentExpression:
					result = Convert(expression as IEmptyArgumentExpression);
					break;
			}
			// Copies IsStatement only when a node was produced, since there is nothing to mark on
			// a null result.
			if (result != null)
				result.IsStatement = expression.IsStatement;
			return result;
		}
		/// <summary>
		/// Rebuilds a type reference recursively, starting from BaseType. With a base and
		/// IsArrayType, the base is wrapped with the array Rank. With a base but no array, the node
		/// is created by name and the base attached afterwards. Without a base, only the name is
		/// used. For example, int[] (base int, rank 1) becomes an array node wrapping a rebuilt int
		/// node.
		/// </summary>
		static TypeReferenceExpression BuildTypeReference(ITypeReferenceExpression type) {
			if (type == null)
				return null;
			TypeReferenceExpression baseType = BuildTypeReference(type.BaseType);
			TypeReferenceExpression result = null;
			if (baseType != null) {
				if (type.IsArrayType) {
					result = new TypeReferenceExpression(baseType, type.Rank);
				} else {
					result = new TypeReferenceExpression(type.Name);
					result.SetBaseTypeAfterCreation(baseType);
				}
			} else
				result = new TypeReferenceExpression(type.Name);
			// Pointer is applied before Reference, so if both flags were set, Reference would be
			// the final TypeReferenceType.
			if (type.IsPointerType)
				result.TypeReferenceType = TypeReferenceType.Pointer;
			if (type.IsReferenceType)
				result.TypeReferenceType = TypeReferenceType.Reference;
			if (type.IsNullable)
				result.IsNullable = true;
			// Non-generic types return here with TypeArguments untouched. Generic ones get each
			// type argument rebuilt recursively, in order.
			if (!type.IsGeneric)
				return result;
			if (result != null)
				result.TypeArguments = BuildTypeReferences(type.TypeArguments);
			return result;
		}
		/// <summary>
		/// Both branches return a new collection, so callers never see null. Each entry goes
		/// through BuildTypeReference, and a null entry is added as null.
		/// </summary>
		static TypeReferenceExpressionCollection BuildTypeReferences(ITypeReferenceExpressionCollection typeRefs) {
			if (typeRefs == null || typeRefs.Count == 0)
				return new TypeReferenceExpressionCollection();
			TypeReferenceExpressionCollection result = new TypeReferenceExpressionCollection();
			for (int i = 0, iCount = typeRefs.Count; i < iCount; i++)
				result.Add(BuildTypeReference(typeRefs[i]));
			return result;
		}
		/// <summary>
		/// Wraps the text in double quotes only when it contains a backslash; otherwise it returns
		/// it unchanged. For example, the text a\b becomes "a\b" with quotes, while abc stays abc
		/// with no quotes. Null passes through as null.
		/// </summary>
		static string FixEscapedString(string escapedString) {
			if (escapedString == null)
				return escapedString;
			if (escapedString.Contains(@"\"))
				return @""""+escapedString + @"""";
			return escapedString;
		}
		/// <summary>
		/// Always produces verbatim literal text: hello becomes @"hello". Null input gives @""
		/// because concatenation treats null as empty.
		/// </summary>
		static string FixVerbatimString(string verbatimString) {
			return @"@""" + verbatimString + @"""";
		}
		/// <summary>
		/// The value's ToString text, or empty for a null value, becomes the node text. For
		/// strings, that text is re-wrapped according to IsVerbatimString. The raw object and
		/// PrimitiveType are kept separately, so consumers can read the value without parsing the
		/// text.
		/// </summary>
		static PrimitiveExpression Convert(IPrimitiveExpression expression) {
			if (expression == null)
				return null;
			object value = expression.Value;
			string val = value == null ? string.Empty : value.ToString();
			if (expression.PrimitiveType == PrimitiveType.String) {
				if (expression.IsVerbatimString)
					val = FixVerbatimString(val);
				else
					val = FixEscapedString(val);
			}
			PrimitiveExpression result = new PrimitiveExpression(val, expression.FirstRange);
			result.IsVerbatimStringLiteral = expression.IsVerbatimString;
			result.IsInterpolatedStringLiteral = expression.IsInterpolatedString;
			// Only string literals keep a Name; for numbers, booleans and other primitives, Name
			// is cleared after construction.
			if (expression.PrimitiveType != PrimitiveType.String)
				result.Name = null;
			result.PrimitiveValue = value;
			result.PrimitiveType = expression.PrimitiveType;
			// ConvertLocation sets the range again from FirstRange, with a fallback to the name
			// range, after the constructor has already received FirstRange.
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static TypeReferenceExpression Convert(ITypeReferenceExpression type) {
			return BuildTypeReference(type);
		}
		/// <summary>
		/// Returns null for a null collection; ConvertArguments and other callers rely on that to
		/// skip adding arguments. Unconvertible entries are dropped, so indexes can shift: three
		/// arguments with an unknown middle one give a two-item collection.
		/// </summary>
		static ExpressionCollection ConvertExpressions(IExpressionCollection expressions) {
			if (expressions == null)
				return null;
			ExpressionCollection result = new ExpressionCollection();
			for (int i = 0; i < expressions.Count; i++) {
				Expression le = ConvertExpression(expressions[i]);
				if (le != null)
					result.Add(le);
			}
			return result;
		}
		/// <summary>
		/// Accepts a non-generic ICollection, and the foreach casts every item to IElement, so each
		/// item must be an IElement or an InvalidCastException is thrown. Null or empty input
		/// returns an empty collection, and unconvertible items are skipped.
		/// </summary>
		static LanguageElementCollection ConvertElementList(ICollection list) {
			LanguageElementCollection result = new LanguageElementCollection();
			if (list == null || list.Count == 0)
				return result;
			foreach (IElement element in list) {
				LanguageElement le = ConvertElement(element);
				if (le != null)
					result.Add(le);
			}
			return result;
		}
		/// <summary>
		/// Converts CodeChildren and appends them as ordinary child nodes of the target. The list
		/// check always passes, because ConvertElementList never returns null.
		/// </summary>
		static void ConvertElementNodes(LanguageElement le, IElement element) {
			if (le == null || element == null)
				return;
			LanguageElementCollection list = ConvertElementList(element.CodeChildren);
			if (list != null)
				le.AddNodes(list);
		}
		/// <summary>
		/// Converts the in-clauses, the query operators and the into elements into three separate
		/// collections, then adds each to the aggregate node. Empty source lists leave the
		/// corresponding part empty.
		/// </summary>
		static AggregateExpression Convert(IAggregateExpression expression) {
			if (expression == null)
				return null;
			AggregateExpression result = new AggregateExpression();
			ExpressionCollection fromClauses = ConvertExpressions(expression.InExpressions);
			result.AddInExpressions(fromClauses);
			ExpressionCollection operators = ConvertExpressions(expression.QueryOperators);
			result.AddQueryOperators(operators);
			LanguageElementCollection intoElements = ConvertElementList(expression.IntoElements);
			result.AddIntoElements(intoElements);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Only the in-clauses are carried over; the from node itself has no other converted parts.
		/// </summary>
		static FromExpression Convert(IFromExpression expression) {
			if (expression == null)
				return null;
			FromExpression result = new FromExpression();
			ExpressionCollection fromClauses = ConvertExpressions(expression.InExpressions);
			result.AddInExpressions(fromClauses);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The range variable is converted through ConvertElement and must come back as a
		/// QueryIdent; any other result becomes null in the constructor.
		/// </summary>
		static InExpression Convert(IInExpression expression) {
			if (expression == null)
				return null;
			QueryIdent queryIdent = ConvertElement(expression.QueryIdent) as QueryIdent;
			Expression source = ConvertExpression(expression.Expression);
			InExpression result = new InExpression(queryIdent, source);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Shared by the join and join-into converters. It fills the in-clause, the join
		/// expressions and the equals expressions, then the location and fake flag. The in-clause
		/// is kept only if it converts to an InExpression.
		/// </summary>
		static void ConvertJoinExpressionBase(IJoinExpression expression, JoinExpressionBase le) {
			if (expression == null || le == null)
				return;
			InExpression inClause = ConvertExpression(expression.InExpression) as InExpression;
			ExpressionCollection joinExpressions = ConvertExpressions(expression.JoinExpressions);
			ExpressionCollection equalsExpressions = ConvertExpressions(expression.EqualsExpressions);
			le.SetInExpression(inClause);
			le.AddJoinExpressions(joinExpressions);
			le.AddEqualsExpressions(equalsExpressions);
			ConvertLocation(le, expression);
			ConvertFakeFlag(le, expression);
		}
		static JoinExpression Convert(IJoinExpression expression) {
			if (expression == null)
				return null;
			JoinExpression result = new JoinExpression();
			ConvertJoinExpressionBase(expression, result);
			return result;
		}
		/// <summary>
		/// The shared base fields are filled first; the into elements are the only extra part of a
		/// join-into.
		/// </summary>
		static JoinIntoExpression Convert(IJoinIntoExpression expression) {
			if (expression == null)
				return null;
			JoinIntoExpression result = new JoinIntoExpression();
			ConvertJoinExpressionBase(expression, result);
			LanguageElementCollection intoElements = ConvertElementList(expression.IntoElements);
			result.AddIntoElements(intoElements);
			return result;
		}
		/// <summary>
		/// A translation, when present, is stored and IsTranslation set. The query's own
		/// CodeChildren are then added as detail nodes rather than ordinary nodes.
		/// </summary>
		static QueryExpression Convert(IQueryExpression expression) {
			if (expression == null)
				return null;
			QueryExpression result = new QueryExpression();
			if (expression.Translation != null) {
				IExpression translation = expression.Translation;
				Expression le = ConvertExpression(translation);
				result.Translation = le;
				result.IsTranslation = true;
			}
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			LanguageElementCollection items = ConvertElementList(expression.CodeChildren);
			result.AddDetailNodes(items);
			return result;
		}
		/// <summary>
		/// Let declarations are converted as general elements, so each may become a variable-like
		/// node or whatever ConvertElement produces.
		/// </summary>
		static LetExpression Convert(ILetExpression expression) {
			if (expression == null)
				return null;
			LanguageElementCollection declarations = ConvertElementList(expression.Declarations);
			LetExpression result = new LetExpression();
			result.AddDeclarations(declarations);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static WhereExpression Convert(IWhereExpression expression) {
			if (expression == null)
				return null;
			Expression whereClause = ConvertExpression(expression.WhereClause);
			WhereExpression result = new WhereExpression(whereClause);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The sort direction (Order) is copied as is, next to the converted ordering expression.
		/// </summary>
		static OrderingExpression Convert(IOrderingExpression expression) {
			if (expression == null)
				return null;
			Expression exp = ConvertExpression(expression.Ordering);
			OrderingExpression result = new OrderingExpression(expression.Order, exp);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static OrderByExpression Convert(IOrderByExpression expression) {
			if (expression == null)
				return null;
			OrderByExpression result = new OrderByExpression();
			// The converted ExpressionCollection is passed as IEnumerable<IElement>. It is null
			// when Orderings is null.
			IEnumerable<IElement> ordering = ConvertExpressions(expression.Orderings);
			result.AddOrderings(ordering);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Returned elements are converted as general elements, so a select list can contain
		/// expressions and declarations alike.
		/// </summary>
		static SelectExpression Convert(ISelectExpression expression) {
			if (expression == null)
				return null;
			LanguageElementCollection returnedElements = ConvertElementList(expression.ReturnedElements);
			SelectExpression result = new SelectExpression();
			result.AddReturnedElements(returnedElements);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The into target must convert to a QueryIdent; otherwise the IntoExpression gets a null
		/// target.
		/// </summary>
		static IntoExpression Convert(IIntoExpression expression) {
			if (expression == null)
				return null;
			QueryIdent target = ConvertElement(expression.IntoTarget) as QueryIdent;
			IntoExpression result = new IntoExpression(target);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The group, by and into lists are converted independently and added in that order; each
		/// can be empty.
		/// </summary>
		static GroupByExpression Convert(IGroupByExpression expression) {
			if (expression == null)
				return null;
			LanguageElementCollection group = ConvertElementList(expression.GroupList);
			LanguageElementCollection byList = ConvertElementList(expression.ByList);
			LanguageElementCollection into = ConvertElementList(expression.IntoElements);
			GroupByExpression result = new GroupByExpression();
			result.AddGroupElements(group);
			result.AddByElements(byList);
			result.AddIntoElements(into);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Produces an untyped LambdaExpression, typed as AnonymousMethodExpression for the caller.
		/// The body comes from CodeChildren via ConvertElementNodes, after parameters and the async
		/// flag are set.
		/// </summary>
		static AnonymousMethodExpression ConvertLambdaExpression(ILambdaExpression expression) {
			if (expression == null)
				return null;
			LambdaExpression result = new LambdaExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			result.AddParameters(ConvertParameters(expression.Parameters));
			result.IsAsynchronous = expression.IsAsynchronous;
			ConvertElementNodes(result, expression);
			return result;
		}
		/// <summary>
		/// Plain anonymous method. Unlike the lambda paths, it also copies ParameterListOmitted.
		/// </summary>
		static AnonymousMethodExpression ConvertAnonymousMethodExpression(IAnonymousMethodExpression expression) {
			if (expression == null)
				return null;
			AnonymousMethodExpression result = new AnonymousMethodExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			result.IsAsynchronous = expression.IsAsynchronous;
			result.ParameterListOmitted = expression.ParameterListOmitted;
			result.AddParameters(ConvertParameters(expression.Parameters));
			ConvertElementNodes(result, expression);
			return result;
		}
		/// <summary>
		/// Handles only anonymous methods that implement IHasType with a non-null Type. Any other
		/// case returns null so that Convert falls through to the next form. The result is a
		/// LambdaFunctionExpression whose declared type is rebuilt with BuildTypeReference.
		/// </summary>
		static AnonymousMethodExpression ConvertLambdaFunction(IAnonymousMethodExpression expression) {
			if (expression == null)
				return null;
			IHasType hasType = expression as IHasType;
			if (hasType == null || hasType.Type == null)
				return null;
			LambdaFunctionExpression result = new LambdaFunctionExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			result.AddParameters(ConvertParameters(expression.Parameters));
			result.IsAsynchronous = expression.IsAsynchronous;
			ConvertElementNodes(result, expression);
			if (hasType.Type != null) {
				TypeReferenceExpression type = Convert(hasType.Type);
				result.SetType(type);
			}
			return result;
		}
		/// <summary>
		/// Tries the typed lambda function first, then the untyped lambda (only when the element is
		/// an ILambdaExpression), then the plain anonymous method. The first non-null result wins,
		/// so a typed lambda never ends up as a bare LambdaExpression.
		/// </summary>
		static AnonymousMethodExpression Convert(IAnonymousMethodExpression expression) {
			if (expression == null)
				return null;
			AnonymousMethodExpression result = ConvertLambdaFunction(expression);
			if (result != null)
				return result;
			ILambdaExpression lambdaExpression = expression as ILambdaExpression;
			if (lambdaExpression != null) {
				result = ConvertLambdaExpression(lambdaExpression);
				if (result != null)
					return result;
			}
			result = ConvertAnonymousMethodExpression(expression);
			if (result != null)
				return result;
			return null;
		}
		/// <summary>
		/// The ObjectInitializerExpression created first is replaced by an
		/// ObjectCollectionInitializer when ElementType says collection initializer, before any
		/// data is copied.
		/// </summary>
		static ObjectInitializerExpression Convert(IObjectInitializerExpression expression) {
			if (expression == null)
				return null;
			ObjectInitializerExpression result = new ObjectInitializerExpression();
			if (expression.ElementType == LanguageElementType.CollectionInitializerExpression)
				result = new ObjectCollectionInitializer();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ExpressionCollection initializers = ConvertExpressions(expression.Initializers);
			result.AddInitializers(initializers);
			return result;
		}
		/// <summary>
		/// Only the member name and the converted value are kept; the value is null if it cannot be
		/// converted.
		/// </summary>
		static MemberInitializerExpression Convert(IMemberInitializerExpression expression) {
			if (expression == null)
				return null;
			Expression value = ConvertExpression(expression.Value);
			MemberInitializerExpression result = new MemberInitializerExpression(expression.Name, value);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static AddressOfExpression Convert(IAddressOfExpression expression) {
			if (expression == null)
				return null;
			Expression inner = ConvertExpression(expression.Expression);
			AddressOfExpression result = new AddressOfExpression(inner);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The argument Direction (such as by-reference) is copied alongside the inner expression.
		/// </summary>
		static ArgumentDirectionExpression Convert(IArgumentDirectionExpression expression) {
			if (expression == null)
				return null;
			Expression inner = ConvertExpression(expression.Expression);
			ArgumentDirectionExpression result = new ArgumentDirectionExpression(expression.Direction, inner);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The base type and the initializer are cast with `as`, so a conversion that yields
		/// another node type passes null to the constructor. Dimension expressions that cannot be
		/// converted are dropped.
		/// </summary>
		static ArrayCreateExpression Convert(IArrayCreateExpression expression) {
			if (expression == null)
				return null;
			TypeReferenceExpression baseType = ConvertExpression(expression.BaseType) as TypeReferenceExpression;
			ArrayInitializerExpression initializer = ConvertExpression(expression.Initializer) as ArrayInitializerExpression;
			ExpressionCollection dimensions = ConvertExpressions(expression.Dimensions);
			ArrayCreateExpression result = new ArrayCreateExpression(baseType, dimensions, initializer);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static ArrayInitializerExpression Convert(IArrayInitializerExpression expression) {
			if (expression == null)
				return null;
			ArrayInitializerExpression result = new ArrayInitializerExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ExpressionCollection initializers = ConvertExpressions(expression.Initializers);
			result.AddInitializers(initializers);
			return result;
		}
		/// <summary>
		/// The operator text is passed as empty; the operator kind is carried by
		/// AssignmentOperator, set right after construction.
		/// </summary>
		static AssignmentExpression Convert(IAssignmentExpression expression) {
			if (expression == null)
				return null;
			Expression leftSide = ConvertExpression(expression.LeftSide);
			AssignmentOperatorType type = expression.AssignmentOperatorType;
			Expression right = ConvertExpression(expression.RightSide);
			AssignmentExpression result = new AssignmentExpression(leftSide, string.Empty, right);
			result.AssignmentOperator = type;
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The left and right sides are assigned through properties on a parameterless instance
		/// rather than through a constructor.
		/// </summary>
		static AttributeVariableInitializer Convert(IAttributeVariableInitializer expression) {
			if (expression == null)
				return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			AttributeVariableInitializer result = new AttributeVariableInitializer();
			result.LeftSide = left;
			result.RightSide = right;
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static BaseReferenceExpression Convert(IBaseReferenceExpression expression) {
			if (expression == null)
				return null;
			BaseReferenceExpression result = new BaseReferenceExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static ThisReferenceExpression Convert(IThisReferenceExpression expression) {
			if (expression == null)
				return null;
			ThisReferenceExpression result = new ThisReferenceExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Builds a bare MyClassExpression that carries only location and fake flag.
		/// </summary>
		static MyClassExpression Convert(IMyClassExpression expression) {
			if (expression == null)
				return null;
			MyClassExpression result = new MyClassExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static EqualsExpression Convert(IEqualsExpression expression) {
			if (expression == null)
				return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			EqualsExpression result = new EqualsExpression(left, right);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Both operands are converted before the node is built; the operator kind is set
		/// afterwards from BinaryOperator.
		/// </summary>
		static BinaryOperatorExpression Convert(IBinaryOperatorExpression expression) {
			if (expression == null)
				return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			BinaryOperatorExpression result = new BinaryOperatorExpression(left, right);
			BinaryOperatorType type = expression.BinaryOperator;
			result.BinaryOperator = type;
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static CheckedExpression Convert(ICheckedExpression expression) {
			if (expression == null)
				return null;
			Expression exp = ConvertExpression(expression.Expression);
			CheckedExpression result = new CheckedExpression(exp);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static UncheckedExpression Convert(IUncheckedExpression expression) {
			if (expression == null)
				return null;
			Expression exp = ConvertExpression(expression.Expression);
			UncheckedExpression result = new UncheckedExpression(exp);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// All three parts are converted independently, so any of them can be null in the result.
		/// </summary>
		static ConditionalExpression Convert(IConditionalExpression expression) {
			if (expression == null)
				return null;
			Expression condition = ConvertExpression(expression.Condition);
			Expression trueStat = ConvertExpression(expression.TrueExpression);
			Expression falseStat = ConvertExpression(expression.FalseExpression);
			ConditionalExpression result = new ConditionalExpression(condition, trueStat, falseStat);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Only the condition and the false branch are read from the source and passed to the
		/// constructor.
		/// </summary>
		static IfOperatorExpression Convert(IIfOperatorExpression expression) {
			if (expression == null)
				return null;
			Expression condition = ConvertExpression(expression.Condition);
			Expression falseStat = ConvertExpression(expression.FalseExpression);
			IfOperatorExpression result = new IfOperatorExpression(condition, falseStat);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// IsIfOperator is copied so the resulting node keeps the distinction between the two
		/// source forms it represents.
		/// </summary>
		static ConditionalTypeCast Convert(IConditionalTypeCast expression) {
			if (expression == null)
				return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			ConditionalTypeCast result = new ConditionalTypeCast(left, right);
			result.IsIfOperator = expression.IsIfOperator;
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The type reference must convert to a TypeReferenceExpression; otherwise the node is
		/// created with null.
		/// </summary>
		static DefaultValueExpression Convert(IDefaultValueExpression expression) {
			if (expression == null)
				return null;
			TypeReferenceExpression typeRef = ConvertExpression(expression.TypeReference) as TypeReferenceExpression;
			DefaultValueExpression result = new DefaultValueExpression(typeRef);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static Is Convert(IIsExpression expression) {
			if (expression == null)
				return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			Is result = new Is(left, right);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static IsNot Convert(IIsNotExpression expression) {
			if (expression == null)
				return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			IsNot result = new IsNot(left, right);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// IsPostOperator records whether the operator stood after its operand.
		/// </summary>
		static LogicalInversion Convert(ILogicalInversionExpression expression) {
			if (expression == null)
				return null;
			Expression inner = ConvertExpression(expression.Expression);
			LogicalInversion result = new LogicalInversion(inner, expression.IsPostOperator);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static LogicalOperation Convert(ILogicalOperationExpression expression) {
			if (expression == null)
				return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			LogicalOperator logical = expression.LogicalOperator;
			LogicalOperation result = new LogicalOperation(left, logical, right);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Wraps the converted awaited expression; an unconvertible source leaves the await node
		/// with null.
		/// </summary>
		static Expression Convert(IAwaitExpression expression) {
			if (expression == null)
				return null;
			Expression expr = ConvertExpression(expression.SourceExpression);
			AwaitExpression result = new AwaitExpression(expr);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static ParenthesizedExpression Convert(IParenthesizedExpression expression) {
			if (expression == null)
				return null;
			Expression le = ConvertExpression(expression.Expression);
			ParenthesizedExpression result = new ParenthesizedExpression(le);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static RelationalOperation Convert(IRelationalOperationExpression expression) {
			if (expression == null) return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			RelationalOperator op = expression.RelationalOperator;
			RelationalOperation result = new RelationalOperation(left, op, right);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// ReDim keeps the target expression and its converted modifiers; modifiers of any
		/// converted type are accepted here.
		/// </summary>
		static ReDimExpression Convert(IReDimExpression expression) {
			if (expression == null) return null;
			Expression le = ConvertExpression(expression.Expression);
			LanguageElementCollection modifiers = ConvertElementList(expression.Modifiers);
			ReDimExpression result = new ReDimExpression();
			result.Expression = le;
			result.AddModifiers(modifiers);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The type reference is converted as a general Expression and is not narrowed to
		/// TypeReferenceExpression, unlike TypeOf.
		/// </summary>
		static SizeOfExpression Convert(ISizeOfExpression expression) {
			if (expression == null) return null;
			Expression le = ConvertExpression(expression.TypeReference);
			SizeOfExpression result = new SizeOfExpression(le);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static TypeOfExpression Convert(ITypeOfExpression expression) {
			if (expression == null) return null;
			TypeReferenceExpression typeRef = ConvertExpression(expression.TypeReference) as TypeReferenceExpression;
			TypeOfExpression result = new TypeOfExpression(typeRef);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Only location and fake flag are copied; no operands or names are converted from the
		/// source.
		/// </summary>
		static MemberAccessExpression Convert(IMemberAccessExpression expression) {
			if (expression == null) return null;
			MemberAccessExpression result = new MemberAccessExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static NullCoalescingExpression Convert(INullCoalescingExpression expression) {
			if (expression == null)
				return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			NullCoalescingExpression result = new NullCoalescingExpression(left, right);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// The type must convert to a TypeReferenceExpression or the cast gets a null type. The
		/// cast target is converted as any expression.
		/// </summary>
		static TypeCastExpression Convert(ITypeCastExpression expression) {
			if (expression == null)
				return null;
			TypeReferenceExpression type = ConvertExpression(expression.TypeReference) as TypeReferenceExpression;
			Expression exp = ConvertExpression(expression.Target);
			TypeCastExpression result = new TypeCastExpression(type, exp);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static CastTargetExpression Convert(ICastTargetExpression expression) {
			if (expression == null)
				return null;
			TypeReferenceExpression type = ConvertExpression(expression.TypeReference) as TypeReferenceExpression;
			Expression exp = ConvertExpression(expression.Target);
			CastTargetExpression result = new CastTargetExpression(type, exp);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static CTypeExpression Convert(ICTypeExpression expression) {
			if (expression == null)
				return null;
			TypeReferenceExpression type = ConvertExpression(expression.TypeReference) as TypeReferenceExpression;
			Expression exp = ConvertExpression(expression.Target);
			CTypeExpression result = new CTypeExpression(type, exp);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static DirectCastExpression Convert(IDirectCastExpression expression) {
			if (expression == null)
				return null;
			TypeReferenceExpression type = ConvertExpression(expression.TypeReference) as TypeReferenceExpression;
			Expression exp = ConvertExpression(expression.Target);
			DirectCastExpression result = new DirectCastExpression(type, exp);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// TypeCheck keeps both sides as general expressions; neither side is narrowed to a type
		/// reference.
		/// </summary>
		static TypeCheck Convert(ITypeCheckExpression expression) {
			if (expression == null)
				return null;
			Expression left = ConvertExpression(expression.LeftSide);
			Expression right = ConvertExpression(expression.RightSide);
			TypeCheck result = new TypeCheck(left, right);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Note the argument order: the expression being tested comes first and the type second,
		/// the reverse of the cast converters.
		/// </summary>
		static TypeOfIsExpression Convert(ITypeOfIsExpression expression) {
			if (expression == null)
				return null;
			Expression exp = ConvertExpression(expression.Expression);
			TypeReferenceExpression type = ConvertExpression(expression.TypeReference) as TypeReferenceExpression;
			TypeOfIsExpression result = new TypeOfIsExpression(exp, type);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static UnaryDecrement Convert(IUnaryDecrementExpression expression) {
			if (expression == null)
				return null;
			Expression inner = ConvertExpression(expression.Expression);
			UnaryDecrement result = new UnaryDecrement(inner, expression.IsPostOperator);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		static UnaryIncrement Convert(IUnaryIncrementExpression expression) {
			if (expression == null)
				return null;
			Expression inner = ConvertExpression(expression.Expression);
			UnaryIncrement result = new UnaryIncrement(inner, expression.IsPostOperator);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Maps the operator kind to its token text. Star and Reference both give "*", Pointer
		/// gives "&amp;", and None or any unlisted kind gives the empty string.
		/// </summary>
		static string GetUnaryOperatorText(UnaryOperatorType unaryOperator) {
			switch (unaryOperator) {
				case UnaryOperatorType.None:
					return string.Empty;
				case UnaryOperatorType.Decrement:
					return "--";
				case UnaryOperatorType.Increment:
					return "++";
				case UnaryOperatorType.Minus:
					return "-";
				case UnaryOperatorType.Plus:
					return "+";
				case UnaryOperatorType.Not:
					return "!";
				case UnaryOperatorType.Pointer:
					return "&";
				case UnaryOperatorType.BitNot:
					return "~";
				case UnaryOperatorType.Star:
					return "*";
				case UnaryOperatorType.Reference:
					return "*";
			}
			return string.Empty;
		}
		/// <summary>
		/// OperatorText is filled from GetUnaryOperatorText, so the node keeps both the operator
		/// kind and its printable token.
		/// </summary>
		static UnaryOperatorExpression Convert(IUnaryOperatorExpression expression) {
			if (expression == null) return null;
			Expression inner = ConvertExpression(expression.Expression);
			UnaryOperatorExpression result = new UnaryOperatorExpression(expression.UnaryOperator, inner, expression.IsPostOperator);
			result.OperatorText = GetUnaryOperatorText(expression.UnaryOperator);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Re-dispatches on more specific interfaces in a fixed order: qualified, qualified alias,
		/// typed, XML attribute, XML element, then the aggregate ElementType. The first match
		/// decides. Only a reference matching none of these becomes a plain
		/// ElementReferenceExpression.
		/// </summary>
		static ElementReferenceExpression Convert(IElementReferenceExpression expression) {
			if (expression == null)
				return null;
			if (expression is IQualifiedElementReferenceExpression)
				return Convert((IQualifiedElementReferenceExpression)expression);
			if (expression is IQualifiedAliasExpression)
				return Convert((IQualifiedAliasExpression)expression);
			if (expression is ITypedElementReferenceExpression)
				return Convert((ITypedElementReferenceExpression)expression);
			if (expression is IXmlAttributeReferenceExpression)
				return Convert((IXmlAttributeReferenceExpression)expression);
			if (expression is IXmlElementReferenceExpression)
				return Convert((IXmlElementReferenceExpression)expression);
			if (expression.ElementType == LanguageElementType.AggregateReferenceExpression)
				return ConvertAggregateElementReferenceExpression(expression);
			ElementReferenceExpression result = new ElementReferenceExpression(expression.Name);
			result.IsModified = expression.IsModified;
			InitializeLanguageElementReferenceExpression(result, expression);
			return result;
		}
		/// <summary>
		/// Converts NameQualifier only when it is not the very same object as the element's Source.
		/// Reference-type sources are already converted and passed to their constructors, so this
		/// check stops the same subtree being converted and attached twice.
		/// </summary>
		static void ConvertNameQualifier(ReferenceExpressionBase element, IReferenceExpression reference) {
			if (element == null || reference == null) return;
			if (reference.NameQualifier == null) return;
			IWithSource withSource = reference as IWithSource;
			if (withSource != null && withSource.Source == reference.NameQualifier) return;
			Expression exp = ConvertExpression(reference.NameQualifier);
			element.NameQualifier = exp;
		}
		/// <summary>
		/// Adds one type argument per source entry. An entry that does not convert to a
		/// TypeReferenceExpression is still added, as null, so the argument count matches the
		/// source.
		/// </summary>
		static void ConvertTypeArguments(ReferenceExpressionBase le, ITypeReferenceExpressionCollection args) {
			if (args == null || args.Count == 0) return;
			for (int i = 0; i < args.Count; i++) {
				TypeReferenceExpression typeArg = ConvertExpression(args[i]) as TypeReferenceExpression;
				le.AddTypeArgument(typeArg);
			}
		}
		/// <summary>
		/// Shared setup for plain and aggregate element references: the mul-operator flag,
		/// qualifier, location, fake flag and type arguments. Name and IsModified are set by the
		/// callers.
		/// </summary>
		static void InitializeLanguageElementReferenceExpression(ElementReferenceExpression element, IElementReferenceExpression expression) {
			element.IsMulOperator = expression.IsMulOperator;
			ConvertNameQualifier(element, expression);
			ConvertLocation(element, expression);
			ConvertFakeFlag(element, expression);
			ConvertTypeArguments(element, expression.TypeArguments);
		}
		/// <summary>
		/// Name is assigned through the property because this node type is built with a
		/// parameterless constructor.
		/// </summary>
		static AggregateElementReferenceExpression ConvertAggregateElementReferenceExpression(IElementReferenceExpression expression) {
			AggregateElementReferenceExpression le = new AggregateElementReferenceExpression();
			le.Name = expression.Name;
			le.IsModified = expression.IsModified;
			InitializeLanguageElementReferenceExpression(le, expression);
			return le;
		}
		/// <summary>
		/// Requires a non-null argument, since it reads Expression without a check. Only the inner
		/// expression is copied; location and fake flag are not set here.
		/// </summary>
		static ParenthesizedTypeReferenceExpression ConvertParenthesizedTypeReferenceExpression(IParenthesizedExpression expression) {
			ParenthesizedTypeReferenceExpression le = new ParenthesizedTypeReferenceExpression();
			Expression inner = ConvertExpression(expression.Expression);
			le.Expression = inner;
			return le;
		}
		/// <summary>
		/// The source is converted first and passed to the constructor. That is why
		/// ConvertNameQualifier afterwards ignores a qualifier identical to that source.
		/// </summary>
		static XmlAttributeReferenceExpression Convert(IXmlAttributeReferenceExpression expression) {
			if (expression == null)
				return null;
			Expression source = null;
			IWithSource source2 = expression;
			if (source2 != null)
				source = ConvertExpression(source2.Source);
			XmlAttributeReferenceExpression result = new XmlAttributeReferenceExpression(source, expression.Name, expression.FirstNameRange);
			ConvertNameQualifier(result, expression);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertTypeArguments(result, expression.TypeArguments);
			return result;
		}
		static XmlElementReferenceExpression Convert(IXmlElementReferenceExpression expression) {
			if (expression == null)
				return null;
			Expression source = null;
			IWithSource source2 = expression;
			if (source2 != null)
				source = ConvertExpression(source2.Source);
			XmlElementReferenceExpression result = new XmlElementReferenceExpression(source, expression.Name, expression.FirstNameRange);
			ConvertNameQualifier(result, expression);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertTypeArguments(result, expression.TypeArguments);
			return result;
		}
		/// <summary>
		/// Chooses the concrete subclass from ElementType: CppQualifiedElementReference,
		/// PointerElementReference or QualifiedNestedReference map to their own classes, and
		/// anything else gives a plain QualifiedElementReference. The source is converted first and
		/// handed to the constructor.
		/// </summary>
		static QualifiedElementReference Convert(IQualifiedElementReferenceExpression expression) {
			if (expression == null)
				return null;
			Expression source = null;
			IWithSource source2 = expression;
			if (source2 != null)
				source = ConvertExpression(source2.Source);
			QualifiedElementReference result = null;
			if (expression.ElementType == LanguageElementType.CppQualifiedElementReference)
				result = new CppQualifiedElementReference(source, expression.Name, expression.FirstNameRange);
			else if (expression.ElementType == LanguageElementType.PointerElementReference)
				result = new PointerElementReference(source, expression.Name, expression.FirstNameRange);
			else if (expression.ElementType == LanguageElementType.QualifiedNestedReference)
				result = new QualifiedNestedReference(source, expression.Name, expression.FirstNameRange);
			else
				result = new QualifiedElementReference(source, expression.Name, expression.FirstNameRange);
			result.IsModified = expression.IsModified;
			ConvertNameQualifier(result, expression);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertTypeArguments(result, expression.TypeArguments);
			return result;
		}
		/// <summary>
		/// The constructor receives an empty range. The real name and full ranges are applied
		/// afterwards by ConvertLocation.
		/// </summary>
		static TypedElementReferenceExpression Convert(ITypedElementReferenceExpression expression) {
			if (expression == null)
				return null;
			char type = expression.TypeCharacter;
			string name = expression.Name;
			bool modify = expression.IsModified;
			TypedElementReferenceExpression result = new TypedElementReferenceExpression(name, type, SourceRange.Empty);
			result.IsModified = modify;
			ConvertNameQualifier(result, expression);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertTypeArguments(result, expression.TypeArguments);
			return result;
		}
		/// <summary>
		/// IsGlobal is copied so a global-qualified alias stays distinguishable from a named alias.
		/// </summary>
		static QualifiedAliasExpression Convert(IQualifiedAliasExpression expression) {
			if (expression == null)
				return null;
			QualifiedAliasExpression result = new QualifiedAliasExpression(expression.Name);
			result.IsGlobal = expression.IsGlobal;
			result.IsModified = expression.IsModified;
			ConvertNameQualifier(result, expression);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertTypeArguments(result, expression.TypeArguments);
			return result;
		}
		/// <summary>
		/// An object initializer is attached only when the source has one and it converts to an
		/// ObjectInitializerExpression. Arguments are added before it.
		/// </summary>
		static ObjectCreationExpression Convert(IObjectCreationExpression expression) {
			if (expression == null) return null;
			TypeReferenceExpression objectType = ConvertExpression(expression.ObjectType) as TypeReferenceExpression;
			ObjectCreationExpression result = new ObjectCreationExpression(objectType);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ExpressionCollection arguments = ConvertExpressions(expression.Arguments);
			result.AddArguments(arguments);
			if (expression.ObjectInitializer != null) {
				result.ObjectInitializer = ConvertExpression(expression.ObjectInitializer) as
					ObjectInitializerExpression;
			}
			return result;
		}
		/// <summary>
		/// The indexed source comes through IWithSource, and the index arguments follow;
		/// unconvertible arguments are dropped.
		/// </summary>
		static IndexerExpression Convert(IIndexerExpression expression) {
			if (expression == null)
				return null;
			Expression source = null;
			IWithSource source2 = expression;
			if (source2 != null)
				source = ConvertExpression(source2.Source);
			IndexerExpression result = new IndexerExpression(source);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ExpressionCollection arguments = ConvertExpressions(expression.Arguments);
			result.AddArguments(arguments);
			return result;
		}
		/// <summary>
		/// The target object is converted from Source and the method name copied. The qualifier is
		/// skipped when it is that same source object.
		/// </summary>
		static MethodReferenceExpression Convert(IMethodReferenceExpression expression) {
			if (expression == null)
				return null;
			Expression source = null;
			IWithSource source2 = expression;
			if (source2 != null)
				source = ConvertExpression(source2.Source);
			MethodReferenceExpression result = new MethodReferenceExpression(source, expression.Name);
			ConvertNameQualifier(result, expression);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertTypeArguments(result, expression.TypeArguments);
			return result;
		}
		static GetXmlNamespaceOperator Convert(IGetXmlNamespaceOperator expression) {
			if (expression == null) return null;
			GetXmlNamespaceOperator result = new GetXmlNamespaceOperator();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertArguments(expression, result);
			return result;
		}
		/// <summary>
		/// The source comes from ConvertSource. For the aggregate kind, it must itself be a
		/// MethodCallExpression; otherwise the aggregate call is built with null.
		/// </summary>
		static MethodCallExpression Convert(IMethodCallExpression expression) {
			if (expression == null)
				return null;
			Expression source = ConvertSource(expression);
			MethodCallExpression result = null;
			if (expression.ElementType == LanguageElementType.AggregateMethodCallExpression)
				result = new AggregateMethodCallExpression(source as MethodCallExpression);
			else
				result = new MethodCallExpression(source);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertArguments(expression, result);
			return result;
		}
		static ShortInitializeExpression Convert(IShortInitializeExpression expression) {
			if (expression == null)
				return null;
			ShortInitializeExpression result = new ShortInitializeExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertArguments(expression, result);
			return result;
		}
		/// <summary>
		/// Placeholder for an omitted argument; it carries only location and fake flag.
		/// </summary>
		static EmptyArgumentExpression Convert(IEmptyArgumentExpression expression) {
			if (expression == null) return null;
			EmptyArgumentExpression result = new EmptyArgumentExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Returns null when the inner expression cannot be converted, so the whole node disappears
		/// from its parent instead of holding an empty operand.
		/// </summary>
		static DeleteExpression Convert(IDeleteExpression expression) {
			if (expression == null) return null;
			Expression le = ConvertExpression(expression.Expression);
			if (le == null) return null;
			DeleteExpression result = new DeleteExpression(le);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// Sub-expressions are converted in order, and unconvertible ones are left out.
		/// </summary>
		static ComplexExpression Convert(IComplexExpression expression) {
			if (expression == null)
				return null;
			ComplexExpression result = new ComplexExpression();
			ExpressionCollection expressions = ConvertExpressions(expression.Expressions);
			result.AddExpressions(expressions);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		/// <summary>
		/// XML content comes from CodeChildren via ConvertElementNodes, so its nodes are whatever
		/// ConvertElement makes of each child.
		/// </summary>
		static XmlExpression Convert(IXmlExpression expression) {
			if (expression == null)
				return null;
			XmlExpression result = new XmlExpression();
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			ConvertElementNodes(result, expression);
			return result;
		}
		/// <summary>
		/// Handles methods, properties, events, the three field kinds and enum members by
		/// ElementType. Every other kind, including nested types, returns null.
		/// </summary>
		static LanguageElement ConvertMember(IElement element) {
			if (element == null) return null;
			switch (element.ElementType) {
				case LanguageElementType.Method: return BuildMethod(element as IMethodElement);
				case LanguageElementType.Property: return BuildProperty(element as IPropertyElement);
				case LanguageElementType.Event: return BuildEvent(element as IEventElement);
				case LanguageElementType.Constant:
				case LanguageElementType.Variable:
				case LanguageElementType.InitializedVariable: return ConvertVariable(element);
				case LanguageElementType.EnumElement: return BuildEnumElement(element as IEnumElement);
			}
			return null;
		}
		/// <summary>
		/// The ElementType test runs before IsConst, so an initialized constant field becomes an
		/// InitializedVariable rather than a Const. For example, a field with ElementType
		/// InitializedVariable and IsConst true takes the first branch. Elements that are not
		/// IFieldElement return null.
		/// </summary>
		static LanguageElement ConvertVariable(IElement element) {
			if (element == null) return null;
			IFieldElement language = element as IFieldElement;
			if (language != null) {
				if (element.ElementType == LanguageElementType.InitializedVariable)
					return BuildInitializedVariable(language);
				if (language.IsConst)
					return BuildConst(language);
				else
					return BuildVariable(language);
			}
			return null;
		}
		/// <summary>
		/// Walks Children (not CodeChildren) and keeps only items implementing IMemberElement.
		/// Because ConvertMember has no type cases, nested type declarations are not produced here.
		/// </summary>
		static LanguageElementCollection BuildMembers(IElement element) {
			IElementCollection items = element.Children;
			int count = items.Count;
			LanguageElementCollection result = new LanguageElementCollection();
			for (int i = 0; i < count; i++) {
				IElement item = items[i];
				if (item != null && item is IMemberElement) {
					LanguageElement le = ConvertMember(item);
					if (le != null)
						result.Add(le);
				}
			}
			return result;
		}
		/// <summary>
		/// Body content of a member comes from CodeChildren through BuildChildren, which sends each
		/// child through the full ConvertElement dispatch.
		/// </summary>
		static void ConvertMemberChildren(LanguageElement node, IMemberElement member) {
			LanguageElementCollection items = BuildChildren(member);
			node.AddNodes(items);
		}
		/// <summary>
		/// Returns the first IConstructorInitializerElement found in AllChildren, converted through
		/// ConvertElement (and so through ConvertStatement). It returns null when there is none.
		/// </summary>
		static LanguageElement GetConstructorInitializer(IMethodElement method) {
			if (method == null) return null;
			foreach (IElement child in method.AllChildren) {
				IConstructorInitializerElement constructorInit = child as IConstructorInitializerElement;
				if (constructorInit != null)
					return ConvertElement(constructorInit);
			}
			return null;
		}
		/// <summary>
		/// MethodType starts as Procedure. It becomes Constructor when the source says so, or
		/// Function when a return type exists. The constructor initializer is added as a node
		/// before ConvertMemberChildren runs, so it precedes the body's nodes.
		/// </summary>
		static LanguageElement BuildMethod(IMethodElement element) {
			if (element == null)
				return null;
			string voidText = STR_Void;
			Method result = new Method(voidText, element.Name);
			// Procedure is the fallback for methods that are not constructors and have no return
			// type.
			result.MethodType = MethodTypeEnum.Procedure;
			if (element.IsConstructor)
				result.MethodType = MethodTypeEnum.Constructor;
			else if (result.IsDestructor)
				result.MethodType = MethodTypeEnum.Destructor;
			else if (element.Type != null)
				result.MethodType = MethodTypeEnum.Function;
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			SetParameters(result, GetParameters(element.Parameters));
			SetTypeParameters(result, GetTypeParameters(element.TypeParameters));
			SetAttributes(result, GetAttributes(element.Attributes));
			result.IsAsynchronous = element.IsAsynchronous;
			LanguageElement ctorInit = GetConstructorInitializer(element);
			if (ctorInit != null)
				result.AddNode(ctorInit);
			ConvertMemberChildren(result, element);
			return result;
		}
		/// <summary>
		/// When a setter exists, the setter's modifiers are copied onto the Set accessor only; the
		/// property keeps its own modifiers.
		/// </summary>
		static LanguageElement BuildProperty(IPropertyElement element) {
			// The property's type, modifiers and attributes are set first; each accessor present
			// in the source then becomes a child node.
			if (element == null)
				return null;
			string voidText = STR_Void;
			Property result = new Property(voidText, element.Name);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			SetAttributes(result, GetAttributes(element.Attributes));
			// The Get accessor takes its modifiers from the getter through the Accessor overload,
			// which copies only visibility and a subset of flags.
			if (element.GetMethod != null) {
				Get get = new Get();
				SetAccessModifiers(get, element.GetMethod);
				result.AddNode(get);
			}
			if (element.SetMethod != null) {
				Set set = new Set();
				SetAccessModifiers(set, element.SetMethod);
				result.AddNode(set);
			}
			// Indexer parameters go through BuildParameters, which skips nulls. The setter's
			// implicit "value" parameter is then removed, so only the declared index parameters
			// remain on the property.
			if (element.Parameters != null) {
				LanguageElementCollection parameters = BuildParameters(element.Parameters);
				SetParameters(result, ExcludeValueParameter(parameters));
			}
			return result;
		}
		/// <summary>
		/// Events carry only name, type, modifiers and attributes; no accessors or body children
		/// are converted.
		/// </summary>
		static LanguageElement BuildEvent(IEventElement element) {
			if (element == null)
				return null;
			Event result = new Event(element.Name);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			SetAttributes(result, GetAttributes(element.Attributes));
			return result;
		}
		/// <summary>
		/// The constant's expression is stored in Expression without being added as a detail node,
		/// unlike BuildInitializedVariable.
		/// </summary>
		static LanguageElement BuildConst(IFieldElement element) {
			if (element == null) return null;
			Const result = new Const(element.Name);
			result.Expression = ConvertExpression(element.Expression);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			SetAttributes(result, GetAttributes(element.Attributes));
			return result;
		}
		/// <summary>
		/// An empty string is passed as type text; SetTypeReference then supplies the real type.
		/// The initializer is stored and also added as a detail node, but only when it converts.
		/// </summary>
		static LanguageElement BuildInitializedVariable(IFieldElement element) {
			if (element == null)
				return null;
			InitializedVariable result = new InitializedVariable(string.Empty, element.Name);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			SetAttributes(result, GetAttributes(element.Attributes));
			Expression exp = ConvertExpression(element.Expression);
			if (exp != null) {
				result.Expression = exp;
				result.AddDetailNode(exp);
			}
			return result;
		}
		static LanguageElement BuildVariable(IFieldElement element) {
			if (element == null)
				return null;
			Variable result = new Variable(element.Name);
			SetTypeReference(result, element.Type);
			SetAccessModifiers(result, element);
			SetAttributes(result, GetAttributes(element.Attributes));
			return result;
		}
		/// <summary>
		/// Only name, modifiers and attributes are carried over to the enum member.
		/// </summary>
		static LanguageElement BuildEnumElement(IEnumElement element) {
			if (element == null)
				return null;
			EnumElement result = new EnumElement(element.Name);
			SetAccessModifiers(result, element);
			SetAttributes(result, GetAttributes(element.Attributes));
			return result;
		}
		/// <summary>
		/// Wraps exactly one Attribute in a new AttributeSection. The qualifier is kept only if it
		/// converts to an Expression. Arguments stay null when the source has no argument
		/// collection, because ConvertExpressions returns null then.
		/// </summary>
		static AttributeSection BuildAttribute(IAttributeElement element) {
			if (element == null)
				return null;
			Attribute attribute = new Attribute();
			attribute.Name = element.Name;
			attribute.Qualifier = ConvertElement(element.Qualifier) as Expression;
			attribute.Arguments = ConvertExpressions(element.Arguments);
			AttributeSection result = new AttributeSection();
			result.AddAttribute(attribute);
			return result;
		}
		/// <summary>
		/// Visibility is always set to Public. The default value is converted when present and is
		/// null otherwise, as is the direction and optional flag the source reports.
		/// </summary>
		static Param BuildParameter(IParameterElement element) {
			if (element == null)
				return null;
			string voidText = STR_Void;
			Param result = new Param(voidText, element.Name);
			SetTypeReference(result, element.Type);
			result.Direction = element.Direction;
			result.IsOptional = element.IsOptional;
			result.SetVisibility(MemberVisibility.Public);
			result.DefaultValueExpression = ConvertExpression(element.DefaultValue);
			return result;
		}
		/// <summary>
		/// Unlike GetParameters, this returns null for null input and skips parameters that
		/// BuildParameter returns as null.
		/// </summary>
		static LanguageElementCollection BuildParameters(IParameterElementCollection parameters) {
			if (parameters == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			for (int i = 0, count = parameters.Count; i < count; i++) {
				Param parameter = BuildParameter(parameters[i]);
				if (parameter != null)
					result.Add(parameter);
			}
			return result;
		}
		/// <summary>
		/// A chain of interface tests where the first match wins. If an element implements more
		/// than one of these interfaces, the earlier test decides; for instance, IElseIfStatement
		/// is tested before IIfStatement, and ICaseClauseStatement before ICaseStatement. An
		/// element matching none returns null, so ConvertElement moves on.
		/// </summary>
		static LanguageElement ConvertStatement(IElement element) {
			if (element is IQueryIdent)
				return ConvertToStatement(element as IQueryIdent);
			if (element is IVariableDeclarationStatement)
				return ConvertToStatement(element as IVariableDeclarationStatement);
			if (element is IArrayNameModifier)
				return ConvertToStatement(element as IArrayNameModifier);
			if (element is IMethodCallStatement)
				return ConvertToStatement(element as IMethodCallStatement);
			if (element is IAddHandlerStatement)
				return ConvertToStatement(element as IAddHandlerStatement);
			if (element is IRemoveHandlerStatement)
				return ConvertToStatement(element as IRemoveHandlerStatement);
			if (element is IUsingStatement)
				return ConvertToStatement(element as IUsingStatement);
			if (element is IFixedStatement)
				return ConvertToStatement(element as IFixedStatement);
			if (element is IWithStatement)
				return ConvertToStatement(element as IWithStatement);
			if (element is ILockStatement)
				return ConvertToStatement(element as ILockStatement);
			if (element is IContinueStatement)
				return ConvertToStatement(element as IContinueStatement);
			if (element is IBreakStatement)
				return ConvertToStatement(element as IBreakStatement);
			if (element is IForEachStatement)
				return ConvertToStatement(element as IForEachStatement);
			if (element is IForStatement)
				return ConvertToStatement(element as IForStatement);
			if (element is IDoStatement)
				return ConvertToStatement(element as IDoStatement);
			if (element is IWhileStatement)
				return ConvertToStatement(element as IWhileStatement);
			if (element is ITryStatement)
				return ConvertToStatement(element as ITryStatement);
			if (element is ICatchStatement)
				return ConvertToStatement(element as ICatchStatement);
			if (element is IFinallyStatement)
				return ConvertToStatement(element as IFinallyStatement);
			if (element is ICaseClauseStatement)
				return ConvertToStatement(element as ICaseClauseStatement);
			if (element is ICaseStatement)
				return ConvertToStatement(element as ICaseStatement);
			if (element is ICaseClausesList)
				return ConvertToStatement(element as ICaseClausesList);
			if (element is ISwitchStatement)
				return ConvertToStatement(element as ISwitchStatement);
			if (element is IElseIfStatement)
				return ConvertToStatement(element as IElseIfStatement);
			if (element is IIfStatement)
				return ConvertToStatement(element as IIfStatement);
			if (element is IElseStatement)
				return ConvertToStatement(element as IElseStatement);
			if (element is IReturnStatement)
				return ConvertToStatement(element as IReturnStatement);
			if (element is IYieldReturnStatement)
				return ConvertToStatement(element as IYieldReturnStatement);
			if (element is IYieldBreakStatement)
				return ConvertToStatement(element as IYieldBreakStatement);
			if (element is IThrowStatement)
				return ConvertToStatement(element as IThrowStatement);
			if (element is IAssignmentStatement)
				return ConvertToStatement(element as IAssignmentStatement);
			if (element is IUncheckedStatement)
				return ConvertToStatement(element as IUncheckedStatement);
			if (element is ICheckedStatement)
				return ConvertToStatement(element as ICheckedStatement);
			if (element is ICallStatement)
				return ConvertToStatement(element as ICallStatement);
			if (element is IConstructorInitializerElement)
				return ConvertToStatement(element as IConstructorInitializerElement);
			if (element is IGotoStatement)
				return ConvertToStatement(element as IGotoStatement);
			if (element is ILabelStatement)
				return ConvertToStatement(element as ILabelStatement);
			return null;
		}
		/// <summary>
		/// Uses the element's FirstNameRange as the name range. Everything else is delegated to the
		/// three-argument overload.
		/// </summary>
		public static void ConvertLocation(LanguageElement languageElement, IElement liteElement) {
			if (languageElement == null || liteElement == null)
				return;
			ConvertLocation(languageElement, liteElement, liteElement.FirstNameRange);
		}
		/// <summary>
		/// NameRange is always set from the given range. The full range falls back to that name
		/// range when FirstRange is empty; for example, an element with empty FirstRange and name
		/// range R ends up with both ranges equal to R.
		/// </summary>
		public static void ConvertLocation(LanguageElement languageElement, IElement liteElement, SourceRange nameRange) {
			if (languageElement == null || liteElement == null)
				return;
			languageElement.NameRange = nameRange;
			TextRange range = liteElement.FirstRange;
			if (range.IsEmpty)
				range = nameRange;
			languageElement.SetRange(range);
		}
		/// <summary>
		/// Copies IsFakeNode so nodes the source marked as synthesized stay marked after
		/// conversion.
		/// </summary>
		static void ConvertFakeFlag(LanguageElement languageElement, IElement liteElement) {
			if (languageElement == null || liteElement == null)
				return;
			languageElement.SetFakeFlag(liteElement.IsFakeNode);
		}
		/// <summary>
		/// Overload for declarations. Unlike the reference overload, there is no Source comparison,
		/// so any non-null qualifier is converted and attached.
		/// </summary>
		static void ConvertNameQualifier(AccessSpecifiedElement element, IVariableDeclarationStatement variable) {
			if (element == null || variable == null)
				return;
			if (variable.NameQualifier == null)
				return;
			Expression converted = ConvertExpression(variable.NameQualifier);
			element.NameQualifier = converted;
		}
		/// <summary>
		/// Modifiers are cast with `as` to IElementCollection, and a non-matching type gives an
		/// empty list. Only results that are ArrayNameModifier are attached; other modifier kinds
		/// are ignored.
		/// </summary>
		static void ConvertModifiers(BaseVariable variable, IVariableDeclarationStatement liteStatement) {
			LanguageElementCollection modifiers = ConvertElementList(liteStatement.Modifiers as IElementCollection);
			if (modifiers == null || modifiers.Count <= 0)
				return;
			foreach (LanguageElement le in modifiers) {
				ArrayNameModifier modifier = le as ArrayNameModifier;
				if (modifier != null)
					variable.AddArrayNameModifier(modifier);
			}
		}
		/// <summary>
		/// Copies the implicit and returned-value flags, then the array-name modifiers, onto an
		/// already-built variable.
		/// </summary>
		static void ConvertLocalDeclarationFlags(BaseVariable variable, IVariableDeclarationStatement liteStatement) {
			variable.IsImplicit = liteStatement.IsImplicit;
			variable.IsReturnedValue = liteStatement.IsReturnedValue;
			ConvertModifiers(variable, liteStatement);
		}
		/// <summary>
		/// Chooses the node type in a fixed order: implicit, then const, then uninitialized, then
		/// initialized. For example, a const declaration with initializer 1 becomes Const, int y
		/// with no initializer becomes Variable, and int z = 2 becomes InitializedVariable.
		/// ImplicitVariable receives no type name.
		/// </summary>
		static Variable GetNewVariable(IVariableDeclarationStatement liteVariable, Expression initializerExpression, TypeReferenceExpression typeReference, string variableName) {
			string typeName = typeReference != null ? typeReference.Name : string.Empty;
			if (liteVariable is IImplicitVariable) return new ImplicitVariable(variableName, initializerExpression);
			if (liteVariable.IsConst) return new Const(typeName,variableName,initializerExpression);
			if (initializerExpression == null) return new Variable(typeName, variableName);
			return new InitializedVariable(typeName, variableName, initializerExpression);
		}
		/// <summary>
		/// Links consecutive Variable entries in declaration order. Entries that are not Variable
		/// are skipped without breaking the chain. For a, b, c: b's previous is a and a's next is
		/// b, then c's previous is b and b's next is c. Zero or one entry leaves nothing to link.
		/// </summary>
		static void SetPreviousNextVariables(LanguageElementCollection initializers) {
			if (initializers.Count <= 1)
				return;
			Variable previousVariable = null;
			foreach (LanguageElement le in initializers) {
				Variable var = le as Variable;
				if (var != null) {
					if (previousVariable != null) {
						var.SetPreviousVariable(previousVariable);
						previousVariable.SetNextVariable(var);
					}
					previousVariable = var;
				}
			}
		}
		/// <summary>
		/// Expression children are converted and wrapped with Statement.FromExpression so a block
		/// holds statement nodes. Other children go through ConvertElement. Null results are not
		/// added.
		/// </summary>
		static void AddElementNodes(LanguageElement languageElement, IEnumerable<IElement> elements) {
			if (languageElement == null || elements == null) return;
			foreach (IElement liteChild in elements) {
				IExpression expression = liteChild as IExpression;
				LanguageElement child = null;
				if (expression != null) {
					Expression le = ConvertExpression(expression);
					Statement result = Statement.FromExpression(le);
					child = result;
				} else
					child = ConvertElement(liteChild);
				if (child != null)
					languageElement.AddNode(child);
			}
		}
		/// <summary>
		/// Looks for an enclosing For, then Do, then While, via GetParent, and stops at the first
		/// kind found. It returns Unknown when none is found.
		/// </summary>
		static DevExpress.CodeRush.StructuralParser.VB.ContinueKind GetContinueKind(IContinueStatement liteContinueStatement) {
			DevExpress.CodeRush.StructuralParser.VB.ContinueKind result = DevExpress.CodeRush.StructuralParser.VB.ContinueKind.Unknown;
			IElement language = liteContinueStatement.GetParent(LanguageElementType.ForStatement);
			if (language != null)
				result = DevExpress.CodeRush.StructuralParser.VB.ContinueKind.For;
			else {
				language = liteContinueStatement.GetParent(LanguageElementType.DoStatement);
				if (language != null)
					result = DevExpress.CodeRush.StructuralParser.VB.ContinueKind.Do;
				else {
					language = liteContinueStatement.GetParent(LanguageElementType.WhileStatement);
					if (language != null)
						result = DevExpress.CodeRush.StructuralParser.VB.ContinueKind.While;
				}
			}
			return result;
		}
		/// <summary>
		/// The type, when present, is converted with a hard cast, so it must come back as a
		/// TypeReferenceExpression. Only its Name string reaches the constructor; the initializer
		/// is converted when present.
		/// </summary>
		static QueryIdent ConvertToStatement(IQueryIdent liteIdent) {
			if (liteIdent == null) return null;
			TypeReferenceExpression typeRef = null;
			if (liteIdent.Type != null)
				typeRef = (TypeReferenceExpression)ConvertElement(liteIdent.Type);
			Expression initializer = null;
			if (liteIdent.Expression != null) initializer = ConvertExpression(liteIdent.Expression);
			string typeName = typeRef != null ? typeRef.Name : string.Empty;
			QueryIdent result = new QueryIdent(typeName, liteIdent.Name, initializer);
			ConvertLocation(result, liteIdent);
			ConvertFakeFlag(result, liteIdent);
			ConvertNameQualifier(result, liteIdent);
			ConvertLocalDeclarationFlags(result, liteIdent);
			return result;
		}
		/// <summary>
		/// The declared type is hard-cast to TypeReferenceExpression, so a non-type result would
		/// throw. GetNewVariable picks the node class. SetTypeReference then builds a fresh
		/// reference from the converted one and attaches it as the member type and detail node.
		/// </summary>
		static Variable ConvertToStatement(IVariableDeclarationStatement liteVariable) {
			if (liteVariable == null) return null;
			TypeReferenceExpression typeRef = (TypeReferenceExpression)ConvertExpression(liteVariable.Type);
			Expression initializer = ConvertExpression(liteVariable.Expression);
			Variable result = GetNewVariable(liteVariable, initializer, typeRef, liteVariable.Name);
			SetTypeReference(result, typeRef);
			result.IsTypeDef = liteVariable.IsTypeDef;
			result.IsObjectCreationInit = liteVariable.IsObjectCreationInit;
			ConvertLocation(result, liteVariable);
			ConvertFakeFlag(result, liteVariable);
			ConvertNameQualifier(result, liteVariable);
			ConvertLocalDeclarationFlags(result, liteVariable);
			return result;
		}
		/// <summary>
		/// The called expression is taken from Source, and arguments are then added one at a time;
		/// none are added when the source has no argument collection.
		/// </summary>
		static MethodCall ConvertToStatement(IMethodCallStatement liteMethodCallStatement) {
			if (liteMethodCallStatement == null) return null;
			Expression methodCall = ConvertExpression(liteMethodCallStatement.Source);
			MethodCall result = new MethodCall(methodCall);
			ConvertLocation(result, liteMethodCallStatement);
			ConvertFakeFlag(result, liteMethodCallStatement);
			ExpressionCollection args = ConvertExpressions(liteMethodCallStatement.Arguments);
			if (args != null) {
				for (int i = 0; i < args.Count; i++) result.AddArgument(args[i]);
			}
			return result;
		}
		/// <summary>
		/// Keeps the event expression and the handler address expression; AddHandler and
		/// RemoveHandler are built the same way.
		/// </summary>
		static AddHandler ConvertToStatement(IAddHandlerStatement liteAddHandler) {
			if (liteAddHandler == null) return null;
			Expression exp = ConvertExpression(liteAddHandler.Expression);
			Expression address = ConvertExpression(liteAddHandler.AddressExpression);
			AddHandler result = new AddHandler(exp, address);
			ConvertLocation(result, liteAddHandler);
			ConvertFakeFlag(result, liteAddHandler);
			return result;
		}
		static RemoveHandler ConvertToStatement(IRemoveHandlerStatement liteRemoveHandler) {
			if (liteRemoveHandler == null) return null;
			Expression exp = ConvertExpression(liteRemoveHandler.Expression);
			Expression address = ConvertExpression(liteRemoveHandler.AddressExpression);
			RemoveHandler result = new RemoveHandler(exp, address);
			ConvertLocation(result, liteRemoveHandler);
			ConvertFakeFlag(result, liteRemoveHandler);
			return result;
		}
		/// <summary>
		/// Initializers are added first and then chained with SetPreviousNextVariables. The body
		/// comes from GetBlockChildren, so resource declarations and body statements stay separate.
		/// </summary>
		static UsingStatement ConvertToStatement(IUsingStatement liteUsingStatement) {
			if (liteUsingStatement == null) return null;
			UsingStatement result = new UsingStatement();
			LanguageElementCollection initializers = ConvertElementList(liteUsingStatement.Initializers);
			result.AddInitializers(initializers);
			SetPreviousNextVariables(initializers);
			ConvertLocation(result, liteUsingStatement);
			ConvertFakeFlag(result, liteUsingStatement);
			AddElementNodes(result, liteUsingStatement.GetBlockChildren());
			return result;
		}
		/// <summary>
		/// Same layout as the using statement: the declared pointers are linked in order and the
		/// body is added as nodes.
		/// </summary>
		static Fixed ConvertToStatement(IFixedStatement liteFixedStatement) {
			if (liteFixedStatement == null) return null;
			LanguageElementCollection initializers = ConvertElementList(liteFixedStatement.Initializers);
			Fixed result = new Fixed(initializers);
			SetPreviousNextVariables(initializers);
			ConvertLocation(result, liteFixedStatement);
			ConvertFakeFlag(result, liteFixedStatement);
			AddElementNodes(result, liteFixedStatement.GetBlockChildren());
			return result;
		}
		static With ConvertToStatement(IWithStatement liteWithStatement) {
			if (liteWithStatement == null) return null;
			Expression exp = ConvertExpression(liteWithStatement.Expression);
			With result = new With();
			result.Expression = exp;
			ConvertLocation(result, liteWithStatement);
			ConvertFakeFlag(result, liteWithStatement);
			AddElementNodes(result, liteWithStatement.GetBlockChildren());
			return result;
		}
		static Lock ConvertToStatement(ILockStatement liteLockStatenent) {
			if (liteLockStatenent == null) return null;
			Expression exp = ConvertExpression(liteLockStatenent.Expression);
			Lock result = new Lock(exp);
			ConvertLocation(result, liteLockStatenent);
			ConvertFakeFlag(result, liteLockStatenent);
			AddElementNodes(result, liteLockStatenent.GetBlockChildren());
			return result;
		}
		/// <summary>
		/// The continue kind is derived from enclosing loops, and the node is always built as the
		/// VB namespace's VBContinue.
		/// </summary>
		static Continue ConvertToStatement(IContinueStatement liteContinueStatement) {
			if (liteContinueStatement == null) return null;
			DevExpress.CodeRush.StructuralParser.VB.ContinueKind continueKind = GetContinueKind(liteContinueStatement);
			DevExpress.CodeRush.StructuralParser.VB.VBContinue result = new DevExpress.CodeRush.StructuralParser.VB.VBContinue(continueKind);
			ConvertLocation(result, liteContinueStatement);
			ConvertFakeFlag(result, liteContinueStatement);
			return result;
		}
		/// <summary>
		/// Rank is the number of size initializers, or 1 when the source has no initializer
		/// collection. For example, a(3, 4) gives rank 2, while an existing but empty collection
		/// gives rank 0. The initializers are copied into a new collection that the modifier
		/// receives.
		/// </summary>
		static ArrayNameModifier ConvertToStatement(IArrayNameModifier liteArrayNameModifier) {
			if (liteArrayNameModifier == null) return null;
			ExpressionCollection sizeInitializers = ConvertExpressions(liteArrayNameModifier.SizeInitializers);
			int nRank = sizeInitializers == null ? 1 : sizeInitializers.Count;
			ExpressionCollection copyOfInitializer = new ExpressionCollection();
			if (sizeInitializers != null)
				copyOfInitializer.AddRange(sizeInitializers);
			ArrayNameModifier result = new ArrayNameModifier(nRank, copyOfInitializer);
			ConvertLocation(result, liteArrayNameModifier);
			ConvertFakeFlag(result, liteArrayNameModifier);
			return result;
		}
		static Break ConvertToStatement(IBreakStatement liteBreakStatement) {
			if (liteBreakStatement == null) return null;
			Break result = new Break();
			ConvertLocation(result, liteBreakStatement);
			ConvertFakeFlag(result, liteBreakStatement);
			return result;
		}
		/// <summary>
		/// The loop variable is hard-cast to BaseVariable after ConvertElement, so it must convert
		/// to a variable node. The collection and next expressions may be null.
		/// </summary>
		static ForEach ConvertToStatement(IForEachStatement liteForeachStatement) {
			if (liteForeachStatement == null) return null;
			BaseVariable loopVariable = (BaseVariable)ConvertElement(liteForeachStatement.LoopVariable);
			Expression collection = ConvertExpression(liteForeachStatement.Expression);
			Expression nextElement = ConvertExpression(liteForeachStatement.NextExpression);
			ForEach result = new ForEach(loopVariable, collection, nextElement);
			ConvertLocation(result, liteForeachStatement);
			ConvertFakeFlag(result, liteForeachStatement);
			AddElementNodes(result, liteForeachStatement.GetBlockChildren());
			return result;
		}
		/// <summary>
		/// A VBFor is created when a To expression exists, and a plain For otherwise. Both receive
		/// every part (initializers, condition, to, step, next expressions, incrementors), and
		/// missing parts stay null or empty.
		/// </summary>
		static For ConvertToStatement(IForStatement liteForStatement) {
			if (liteForStatement == null) return null;
			For result = liteForStatement.ToExpression == null ? new For() : new DevExpress.CodeRush.StructuralParser.VB.VBFor();
			LanguageElementCollection initializers = ConvertElementList(liteForStatement.Initializers);
			result.AddInitializers(initializers);
			Expression condition = ConvertExpression(liteForStatement.Condition);
			result.Condition = condition;
			Expression toExpression = ConvertExpression(liteForStatement.ToExpression);
			result.ToExpression = toExpression;
			Expression stepExpression = ConvertExpression(liteForStatement.StepExpression);
			result.StepExpression = stepExpression;
			LanguageElementCollection nextExpressions = ConvertElementList(liteForStatement.NextExpressions);
			result.AddNextExpressions(nextExpressions);
			LanguageElementCollection incrementors = ConvertElementList(liteForStatement.Incrementors);
			result.AddIncrementors(incrementors);
			ConvertLocation(result, liteForStatement);
			ConvertFakeFlag(result, liteForStatement);
			AddElementNodes(result, liteForStatement.GetBlockChildren());
			return result;
		}
		static Do ConvertToStatement(IDoStatement liteDoStatement) {
			if (liteDoStatement == null) return null;
			Expression condition = ConvertExpression(liteDoStatement.Condition);
			Do result = new Do(condition);
			ConvertLocation(result, liteDoStatement);
			ConvertFakeFlag(result, liteDoStatement);
			AddElementNodes(result, liteDoStatement.GetBlockChildren());
			return result;
		}
		static While ConvertToStatement(IWhileStatement liteWhileStatement) {
			if (liteWhileStatement == null) return null;
			Expression condition = ConvertExpression(liteWhileStatement.Condition);
			While result = new While();
			result.Condition = condition;
			ConvertLocation(result, liteWhileStatement);
			ConvertFakeFlag(result, liteWhileStatement);
			AddElementNodes(result, liteWhileStatement.GetBlockChildren());
			return result;
		}
		static Try ConvertToStatement(ITryStatement liteTryStatement) {
			if (liteTryStatement == null) return null;
			Try result = new Try();
			ConvertLocation(result, liteTryStatement);
			ConvertFakeFlag(result, liteTryStatement);
			AddElementNodes(result, liteTryStatement.GetBlockChildren());
			return result;
		}
		/// <summary>
		/// The exception variable goes to the constructor and is also added as a detail node. The
		/// filter condition is converted as a general element.
		/// </summary>
		static Catch ConvertToStatement(ICatchStatement liteCatchStatement) {
			if (liteCatchStatement == null) return null;
			LanguageElement exceptionVariable = ConvertElement(liteCatchStatement.ExceptionVariable);
			LanguageElement filter = ConvertElement(liteCatchStatement.Condition);
			Catch result = new Catch(exceptionVariable, filter);
			result.AddDetailNode(exceptionVariable);
			ConvertLocation(result, liteCatchStatement);
			ConvertFakeFlag(result, liteCatchStatement);
			AddElementNodes(result, liteCatchStatement.GetBlockChildren());
			return result;
		}
		static Finally ConvertToStatement(IFinallyStatement liteFinallyStatement) {
			if (liteFinallyStatement == null) return null;
			Finally result = new Finally();
			ConvertLocation(result, liteFinallyStatement);
			ConvertFakeFlag(result, liteFinallyStatement);
			AddElementNodes(result, liteFinallyStatement.GetBlockChildren());
			return result;
		}
		/// <summary>
		/// Each clause is converted as a general element and collected in order.
		/// </summary>
		static CaseClausesList ConvertToStatement(ICaseClausesList liteCaseClausesList) {
			if (liteCaseClausesList == null) return null;
			LanguageElementCollection caseClauses = ConvertElementList(liteCaseClausesList.Clauses);
			CaseClausesList result = new CaseClausesList(caseClauses);
			ConvertLocation(result, liteCaseClausesList);
			ConvertFakeFlag(result, liteCaseClausesList);
			return result;
		}
		static CaseClause ConvertToStatement(ICaseClauseStatement liteCaseClauseStatement) {
			if (liteCaseClauseStatement == null) return null;
			Expression start = ConvertExpression(liteCaseClauseStatement.StartExpression);
			Expression end = ConvertExpression(liteCaseClauseStatement.EndExpression);
			CaseClause result = new CaseClause(start, end);
			ConvertLocation(result, liteCaseClauseStatement);
			ConvertFakeFlag(result, liteCaseClauseStatement);
			return result;
		}
		/// <summary>
		/// The clause list is hard-cast to CaseClausesList, so the source clauses must convert to
		/// that type. IsDefault marks the default branch.
		/// </summary>
		static Case ConvertToStatement(ICaseStatement liteCaseStatement) {
			if (liteCaseStatement == null) return null;
			Expression expression = ConvertExpression(liteCaseStatement.Expression);
			CaseClausesList clauses = (CaseClausesList)ConvertElement(liteCaseStatement.CaseClauses);
			Case result = new Case();
			result.Expression = expression;
			result.AddCaseClauses(clauses);
			result.IsDefault = liteCaseStatement.IsDefault;
			ConvertLocation(result, liteCaseStatement);
			ConvertFakeFlag(result, liteCaseStatement);
			AddElementNodes(result, liteCaseStatement.GetBlockChildren());
			return result;
		}
		/// <summary>
		/// Case branches come from CaseStatements; the switch gets no block children of its own.
		/// </summary>
		static Switch ConvertToStatement(ISwitchStatement liteSwitchStatement) {
			if (liteSwitchStatement == null) return null;
			Expression test = ConvertExpression(liteSwitchStatement.Expression);
			Switch result = new Switch();
			result.Expression = test;
			LanguageElementCollection caseItems = ConvertElementList(liteSwitchStatement.CaseStatements);
			result.AddCaseStatements(caseItems);
			ConvertLocation(result, liteSwitchStatement);
			ConvertFakeFlag(result, liteSwitchStatement);
			return result;
		}
		static ElseIf ConvertToStatement(IElseIfStatement liteElseIfStatement) {
			if (liteElseIfStatement == null) return null;
			Expression test = ConvertExpression(liteElseIfStatement.Condition);
			ElseIf result = new ElseIf();
			result.Expression = test;
			ConvertLocation(result, liteElseIfStatement);
			ConvertFakeFlag(result, liteElseIfStatement);
			AddElementNodes(result, liteElseIfStatement.GetBlockChildren());
			return result;
		}
		static If ConvertToStatement(IIfStatement liteIfStatement) {
			if (liteIfStatement == null) return null;
			Expression test = ConvertExpression(liteIfStatement.Condition);
			If result = new If();
			result.Expression = test;
			ConvertLocation(result, liteIfStatement);
			ConvertFakeFlag(result, liteIfStatement);
			AddElementNodes(result, liteIfStatement.GetBlockChildren());
			return result;
		}
		static Else ConvertToStatement(IElseStatement liteElseStatement) {
			if (liteElseStatement == null) return null;
			Else result = new Else();
			ConvertLocation(result, liteElseStatement);
			ConvertFakeFlag(result, liteElseStatement);
			AddElementNodes(result, liteElseStatement.GetBlockChildren());
			return result;
		}
		static Return ConvertToStatement(IReturnStatement liteReturnStatement) {
			if (liteReturnStatement == null) return null;
			Expression returnValue = ConvertExpression(liteReturnStatement.Expression);
			Return result = new Return(returnValue);
			ConvertLocation(result, liteReturnStatement);
			ConvertFakeFlag(result, liteReturnStatement);
			return result;
		}
		static YieldReturn ConvertToStatement(IYieldReturnStatement liteYieldStatement) {
			if (liteYieldStatement == null) return null;
			Expression returnValue = ConvertExpression(liteYieldStatement.Expression);
			YieldReturn result = new YieldReturn();
			result.Expression = returnValue;
			ConvertLocation(result, liteYieldStatement);
			ConvertFakeFlag(result, liteYieldStatement);
			return result;
		}
		static YieldBreak ConvertToStatement(IYieldBreakStatement liteYieldStatement) {
			if (liteYieldStatement == null) return null;
			YieldBreak result = new YieldBreak();
			ConvertLocation(result, liteYieldStatement);
			ConvertFakeFlag(result, liteYieldStatement);
			return result;
		}
		static Throw ConvertToStatement(IThrowStatement liteThrowStatement) {
			if (liteThrowStatement == null) return null;
			Expression returnValue = ConvertExpression(liteThrowStatement.Expression);
			Throw result = new Throw();
			result.Expression = returnValue;
			ConvertLocation(result, liteThrowStatement);
			ConvertFakeFlag(result, liteThrowStatement);
			return result;
		}
		static Assignment ConvertToStatement(IAssignmentStatement liteAssignmentStatement) {
			if (liteAssignmentStatement == null) return null;
			Expression leftSide = ConvertExpression(liteAssignmentStatement.LeftSide);
			Expression rightSide = ConvertExpression(liteAssignmentStatement.Expression);
			Assignment result = new Assignment();
			result.SetLeftSide(leftSide);
			result.SetExpression(rightSide);
			result.AssignmentOperator = liteAssignmentStatement.AssignmentOperator;
			ConvertLocation(result, liteAssignmentStatement);
			ConvertFakeFlag(result, liteAssignmentStatement);
			return result;
		}
		/// <summary>
		/// The body is taken from the AllChildren of the first child rather than directly from this
		/// statement. When there are no children at all, null is returned and the statement does
		/// not appear in its parent.
		/// </summary>
		static Checked ConvertToStatement(ICheckedStatement liteCheckedStatement) {
			if (liteCheckedStatement == null) return null;
			Checked result = new Checked();
			ConvertLocation(result, liteCheckedStatement);
			ConvertFakeFlag(result, liteCheckedStatement);
			List<IElement> children = new List<IElement>(liteCheckedStatement.AllChildren);
			if (children.Count <= 0)
				return null;
			AddElementNodes(result, children[0].AllChildren);
			return result;
		}
		static CallStatement ConvertToStatement(ICallStatement liteCallStatement) {
			if (liteCallStatement == null) return null;
			CallStatement result = new CallStatement();
			ConvertLocation(result, liteCallStatement);
			ConvertFakeFlag(result, liteCallStatement);
			result.CalledExpression = ConvertExpression(liteCallStatement.CalledExpression);
			return result;
		}
		/// <summary>
		/// Unlike the checked statement, body nodes come directly from this statement's
		/// AllChildren.
		/// </summary>
		static Unchecked ConvertToStatement(IUncheckedStatement liteUncheckedStatement) {
			if (liteUncheckedStatement == null) return null;
			Unchecked result = new Unchecked();
			ConvertLocation(result, liteUncheckedStatement);
			ConvertFakeFlag(result, liteUncheckedStatement);
			AddElementNodes(result, liteUncheckedStatement.AllChildren);
			return result;
		}
		/// <summary>
		/// The Target is copied as is. The initializer's Expression is converted and added as a
		/// node, and its arguments are then added one by one when present.
		/// </summary>
		static ConstructorInitializer ConvertToStatement(IConstructorInitializerElement liteConstructorInitializer) {
			if (liteConstructorInitializer == null) return null;
			ConstructorInitializer result = new ConstructorInitializer();
			result.Target = liteConstructorInitializer.Target;
			ConvertLocation(result, liteConstructorInitializer);
			ConvertFakeFlag(result, liteConstructorInitializer);
			result.AddNode(ConvertElement(liteConstructorInitializer.Expression));
			ExpressionCollection args = ConvertExpressions(liteConstructorInitializer.Arguments);
			if (args != null) {
				foreach (Expression element in args) result.AddArgument(element);
			}
			return result;
		}
		static Goto ConvertToStatement(IGotoStatement liteGotoStatement) {
			if (liteGotoStatement == null) return null;
			Goto result = new Goto();
			result.Label = liteGotoStatement.Label;
			ConvertLocation(result, liteGotoStatement);
			ConvertFakeFlag(result, liteGotoStatement);
			return result;
		}
		static Label ConvertToStatement(ILabelStatement liteLabelStatement) {
			if (liteLabelStatement == null) return null;
			Label result = new Label();
			result.Name = liteLabelStatement.Name;
			ConvertLocation(result, liteLabelStatement);
			ConvertFakeFlag(result, liteLabelStatement);
			return result;
		}
		/// <summary>
		/// Handles class, module, interface, enumeration, struct and delegate by ElementType, and
		/// returns null for anything else.
		/// </summary>
		static LanguageElement ConvertType(IElement element) {
			if (element == null)
				return null;
			switch (element.ElementType) {
				case LanguageElementType.Class:
					return BuildClass(element as IClassElement);
				case LanguageElementType.Module:
					return BuildModule(element as IModuleElement);
				case LanguageElementType.Interface:
					return BuildInterface(element as IInterfaceElement);
				case LanguageElementType.Enumeration:
					return BuildEnumeration(element as IEnumerationElement);
				case LanguageElementType.Struct:
					return BuildStruct(element as IStructElement);
				case LanguageElementType.Delegate:
					return BuildDelegate(element as IDelegateElement);
			}
			return null;
		}
		static void ConvertTypeElements(TypeDeclaration typeDecl, ITypeElement element) {
			ConvertTypeElements(typeDecl, element, true);
		}
		/// <summary>
		/// Applies base types (when requested), modifiers and location, then adds the converted
		/// members as nodes. Base types come first so ancestors are in place before members are
		/// attached.
		/// </summary>
		static void ConvertTypeElements(TypeDeclaration typeDecl, ITypeElement element, bool setBaseTypes) {
			if (setBaseTypes)
				SetBaseTypes(typeDecl, element);
			SetAccessModifiers(typeDecl, element);
			ConvertLocation(typeDecl, element);
			ConvertTypeMembers(typeDecl, element);
		}
		static void ConvertTypeMembers(TypeDeclaration typeDeclaration, ITypeElement typeElement) {
			LanguageElementCollection items = BuildMembers(typeElement);
			if (typeDeclaration != null && items != null)
				typeDeclaration.AddNodes(items);
		}
		static LanguageElement BuildClass(IClassElement element) {
			if (element == null)
				return null;
			Class result = new Class(element.Name);
			ConvertTypeElements(result, element);
			return result;
		}
		/// <summary>
		/// Modules skip base types: false is passed for setBaseTypes, so ancestors on the source
		/// are ignored.
		/// </summary>
		static LanguageElement BuildModule(IModuleElement element) {
			if (element == null) return null;
			Module result = new Module(element.Name);
			ConvertTypeElements(result, element, false);
			return result;
		}
		static LanguageElement BuildInterface(IInterfaceElement element) {
			if (element == null)
				return null;
			Interface result = new Interface(element.Name);
			ConvertTypeElements(result, element);
			return result;
		}
		static LanguageElement BuildEnumeration(IEnumerationElement element) {
			if (element == null)
				return null;
			Enumeration result = new Enumeration(element.Name);
			ConvertTypeElements(result, element);
			return result;
		}
		static LanguageElement BuildStruct(IStructElement element) {
			if (element == null)
				return null;
			Struct result = new Struct(element.Name);
			ConvertTypeElements(result, element);
			return result;
		}
		/// <summary>
		/// A delegate gets modifiers, location, attributes and parameters; parameters are always
		/// added because ConvertParameters never returns null.
		/// </summary>
		static LanguageElement BuildDelegate(IDelegateElement element) {
			if (element == null)
				return null;
			DelegateDefinition result = new DelegateDefinition(element.Name);
			SetAccessModifiers(result, element);
			ConvertLocation(result, element);
			SetAttributes(result, GetAttributes(element.Attributes));
			LanguageElementCollection parameters = ConvertParameters(element.Parameters);
			if (parameters != null)
				result.AddParameters(parameters);
			return result;
		}
	}
}
