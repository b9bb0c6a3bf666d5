/*
 * Keeps a two-way link between each lite syntax-node class and a LiteElementType code, held in
 * static state so it is shared by the whole program. Writing goes one way: GetElementType looks up
 * a node's exact runtime class in a dictionary that the static constructor fills through
 * RegisterLiteElements and Register. Reading goes the other way: CreateInstance turns a stored
 * code into a new empty node through a fixed switch, without using that dictionary. The dictionary
 * is built before any member can be reached, so no setup call is needed. Register can still add
 * pairs later, but the switch never learns them.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Maps each lite node class to its kind code, and back from a code to a new empty node, so a
	/// stored tree can be written as codes and rebuilt. The two directions are kept separately: the
	/// dictionary filled by RegisterLiteElements, and the switch in CreateInstance. A node kind
	/// round-trips only when it appears in both.
	/// </summary>
	class LiteElementRegistry {
		/// <summary>
		/// Keyed by the exact runtime class, so the key must be unique per class. The value side is
		/// not checked, so two classes registered under one code would both report it.
		/// </summary>
		static Dictionary<Type, LiteElementType> _TypeToEnum;
		#region Class Constructor
		/// <summary>
		/// The runtime runs this once, before any static member of the class is first used. So
		/// GetElementType and Register always see a dictionary that is already filled.
		/// </summary>
		static LiteElementRegistry() {
			// The dictionary must exist before RegisterLiteElements runs, because every Register
			// call adds to it.
			_TypeToEnum = new Dictionary<Type, LiteElementType>();
			// If a Register call throws here, for example on a class registered twice, the runtime
			// wraps it in a TypeInitializationException. After that, every later use of this class
			// fails the same way.
			RegisterLiteElements();
		}
		#endregion
		#region Construct/Destruct
		/// <summary>
		/// Each node class appears exactly once. Dictionary.Add throws on a repeated class. Order
		/// does not matter for lookups, since only the class-to-code pairs are kept. A class added
		/// here also needs a matching case in CreateInstance, or its code will rebuild as null.
		/// </summary>
		static void RegisterLiteElements() {
			// Worked round trip: GetElementType on a LiteNamespaceElement finds the
			// NamespaceElement entry added here. CreateInstance(NamespaceElement) then returns a
			// new LiteNamespaceElement. A second GetElementType call on that new node returns
			// NamespaceElement again, so the code is stable across a write and a read. Breaking
			// either half of that chain, here or in the switch, breaks the round trip for that
			// kind alone.
			Register<LiteNamespaceElement>(LiteElementType.NamespaceElement);
			Register<LiteNamespaceReference>(LiteElementType.NamespaceReference);
			Register<LiteXmlNamespaceReference>(LiteElementType.XmlNamespaceReference);
			Register<LiteAliasReference>(LiteElementType.AliasReference);
			Register<LiteExternAlias>(LiteElementType.ExternAlias);

			// The expression kinds start here. The blank lines and the marker comments further
			// down only group the list for readers. The dictionary keeps no order, and a code does
			// not depend on where its line sits.
			Register<LiteAddressOfExpression>(LiteElementType.AddressOfExpression);
			Register<LiteAggregateElementReferenceExpression>(LiteElementType.AggregateElementReferenceExpression);
			Register<LiteAggregateMethodCallExpression>(LiteElementType.AggregateMethodCallExpression);
			// EmptyArgumentExpression is placed here but has its case much lower in
			// CreateInstance. The two lists do not need to line up by position, only by pair. So
			// reordering lines in either list is harmless, provided each class keeps the same code
			// in both.
			Register<LiteEmptyArgumentExpression>(LiteElementType.EmptyArgumentExpression);
			Register<LiteAnonymousMethodExpression>(LiteElementType.AnonymousMethodExpression);
			Register<LiteAnonymousConstructorExpression>(LiteElementType.AnonymousConstructorExpression);
			Register<LiteArgumentDirectionExpression>(LiteElementType.ArgumentDirectionExpression);
			Register<LiteArrayCreateExpression>(LiteElementType.ArrayCreateExpression);
			Register<LiteArrayInitializerExpression>(LiteElementType.ArrayInitializerExpression);
			// Most pairs here follow one naming pattern: the code is the class name without its
			// Lite prefix. ObjectCollectionInitializer follows that pattern even without an
			// Expression suffix. The CSS block and the final LiteEmptyStatement line are where the
			// pattern breaks, and those lines already carry notes.
			Register<LiteObjectCollectionInitializer>(LiteElementType.ObjectCollectionInitializer);
			Register<LiteArrayTypeReferenceExpression>(LiteElementType.ArrayTypeReferenceExpression);
			Register<LiteAssignmentExpression>(LiteElementType.AssignmentExpression);
			Register<LiteAttributeVariableInitializer>(LiteElementType.AttributeVariableInitializer);
			// If this line were missing, GetElementType would throw KeyNotFoundException for an
			// await node. CreateInstance(AwaitExpression) would still build one, because its case
			// is separate. Adding or removing a kind therefore means editing both places.
			Register<LiteAwaitExpression>(LiteElementType.AwaitExpression);
			Register<LiteBaseReferenceExpression>(LiteElementType.BaseReferenceExpression);
			Register<LiteBinaryOperatorExpression>(LiteElementType.BinaryOperatorExpression);
			Register<LiteCastTargetExpression>(LiteElementType.CastTargetExpression);
			Register<LiteCheckedExpression>(LiteElementType.CheckedExpression);
			Register<LiteComplexExpression>(LiteElementType.ComplexExpression);
			Register<LiteConditionalExpression>(LiteElementType.ConditionalExpression);
			Register<LiteConditionalTypeCast>(LiteElementType.ConditionalTypeCast);
			Register<LiteCppQualifiedElementReferenceExpression>(LiteElementType.CppQualifiedElementReferenceExpression);
			Register<LiteCTypeExpression>(LiteElementType.CTypeExpression);
			Register<LiteDefaultValueExpression>(LiteElementType.DefaultValueExpression);
			Register<LiteDeleteExpression>(LiteElementType.DeleteExpression);
			Register<LiteDirectCastExpression>(LiteElementType.DirectCastExpression);
			Register<LiteDynamicTypeReferenceExpression>(LiteElementType.DynamicTypeReferenceExpression);
			// ElementReferenceExpression, QualifiedElementReferenceExpression,
			// TypedElementReferenceExpression and CppQualifiedElementReferenceExpression each get
			// their own line. Lookup uses GetType and exact dictionary keys, so a node reports the
			// code of its own class whatever classes it inherits from. Removing one of these lines
			// makes that class unknown; it does not fall back to a related entry.
			Register<LiteElementReferenceExpression>(LiteElementType.ElementReferenceExpression);
			Register<LiteFalsePrimitiveExpression>(LiteElementType.FalsePrimitiveExpression);
			Register<LiteFunctionPointerTypeReference>(LiteElementType.FunctionPointerTypeReference);
			Register<LiteGlobalQualifiedAliasExpression>(LiteElementType.GlobalQualifiedAliasExpression);
			Register<LiteGetXmlNamespaceOperator>(LiteElementType.GetXmlNamespaceOperator);
			Register<LiteIfOperatorExpression>(LiteElementType.IfOperatorExpression);
			Register<LiteIndexerExpression>(LiteElementType.IndexerExpression);
			Register<LiteIsExpression>(LiteElementType.IsExpression);
			Register<LiteIsNotExpression>(LiteElementType.IsNotExpression);
			Register<LiteLogicalInversionExpression>(LiteElementType.LogicalInversionExpression);
			Register<LiteLogicalOperationExpression>(LiteElementType.LogicalOperationExpression);
			Register<LiteMemberAccessExpression>(LiteElementType.MemberAccessExpression);
			// The expression node here and the MethodCallStatement lower down are different
			// classes with different codes. A stored call keeps its statement-or-expression form
			// when it is rebuilt, because the code alone chooses which class CreateInstance
			// builds.
			Register<LiteMethodCallExpression>(LiteElementType.MethodCallExpression);
			Register<LiteMethodReferenceExpression>(LiteElementType.MethodReferenceExpression);
			Register<LiteNullCoalescingExpression>(LiteElementType.NullCoalescingExpression);
			Register<LiteNullPrimitiveExpression>(LiteElementType.NullPrimitiveExpression);
			Register<LiteObjectCreationExpression>(LiteElementType.ObjectCreationExpression);
			Register<LiteParenthesizedExpression>(LiteElementType.ParenthesizedExpression);
			Register<LitePointerElementReference>(LiteElementType.PointerElementReference);
			Register<LitePointerTypeReferenceExpression>(LiteElementType.PointerTypeReferenceExpression);
			Register<LitePrimitiveExpression>(LiteElementType.PrimitiveExpression);
			// LiteStringPrimitiveExpression has its own code apart from PrimitiveExpression, and
			// the same goes for the true, false and null primitives. Because lookup uses the exact
			// class, each of these reports its own code even if it shares a base with
			// LitePrimitiveExpression.
			Register<LiteStringPrimitiveExpression>(LiteElementType.StringPrimitiveExpression);
			Register<LiteQualifiedAliasExpression>(LiteElementType.QualifiedAliasExpression);
			Register<LiteQualifiedElementReferenceExpression>(LiteElementType.QualifiedElementReferenceExpression);
			Register<LiteQualifiedGenericTypeReferenceExpression>(LiteElementType.QualifiedGenericTypeReferenceExpression);
			Register<LiteQualifiedNestedReference>(LiteElementType.QualifiedNestedReference);
			Register<LiteQualifiedTypeReferenceExpression>(LiteElementType.QualifiedTypeReferenceExpression);
			// ReDimExpression here and ReDimStatement under the later marker are separate pairs. A
			// node stored under one code never comes back as the other class.
			Register<LiteReDimExpression>(LiteElementType.ReDimExpression);
			Register<LiteRelationalOperationExpression>(LiteElementType.RelationalOperationExpression);
			Register<LiteShortInitializeExpression>(LiteElementType.ShortInitializeExpression);
			Register<LiteSimpleGenericTypeReferenceExpression>(LiteElementType.SimpleGenericTypeReferenceExpression);
			Register<LiteSimpleTypeReferenceExpression>(LiteElementType.SimpleTypeReferenceExpression);
			Register<LiteSizeOfExpression>(LiteElementType.SizeOfExpression);
			Register<LiteThisReferenceExpression>(LiteElementType.ThisReferenceExpression);
			// MyClassExpression sits beside ThisReferenceExpression and BaseReferenceExpression
			// but is keyed separately. Each of the three reference kinds keeps its own code across
			// a round trip.
			Register<LiteMyClassExpression>(LiteElementType.MyClassExpression);
			Register<LiteTruePrimitiveExpression>(LiteElementType.TruePrimitiveExpression);
			Register<LiteTypeCastExpression>(LiteElementType.TypeCastExpression);
			Register<LiteTypeCheckExpression>(LiteElementType.TypeCheckExpression);
			Register<LiteTypedElementReferenceExpression>(LiteElementType.TypedElementReferenceExpression);
			Register<LiteTypeOfExpression>(LiteElementType.TypeOfExpression);
			Register<LiteTypeOfIsExpression>(LiteElementType.TypeOfIsExpression);
			// The wrapper and the parenthesized type reference are distinct keys. A node of either
			// class reports only its own code, even though both concern type references.
			Register<LiteTypeReferenceExpressionWrapper>(LiteElementType.TypeReferenceExpressionWrapper);
			Register<LiteParenthesizedTypeReferenceExpression>(LiteElementType.ParenthesizedTypeReferenceExpression);
			Register<LiteUnaryDecrementExpression>(LiteElementType.UnaryDecrementExpression);
			Register<LiteUnaryIncrementExpression>(LiteElementType.UnaryIncrementExpression);
			Register<LiteUnaryOperatorExpression>(LiteElementType.UnaryOperatorExpression);
			Register<LiteUncheckedExpression>(LiteElementType.UncheckedExpression);

			// The statement kinds start here. The dictionary treats these entries exactly like the
			// expression entries above; only the key class and the stored code differ.
			Register<LiteAbortStatement>(LiteElementType.AbortStatement);
			Register<LiteAddHandlerStatement>(LiteElementType.AddHandlerStatement);
			Register<LiteAssignmentStatement>(LiteElementType.AssignmentStatement);
			Register<LiteBreakStatement>(LiteElementType.BreakStatement);
			Register<LiteBlockStatement>(LiteElementType.BlockStatement);
			Register<LiteCallStatement>(LiteElementType.CallStatement);
			// CaseClausesList is not named as a statement, but it is registered in this group.
			// Group placement has no effect on lookup or rebuilding.
			Register<LiteCaseClausesList>(LiteElementType.CaseClausesList);
			Register<LiteCaseClauseStatement>(LiteElementType.CaseClauseStatement);
			Register<LiteCaseStatement>(LiteElementType.CaseStatement);
			Register<LiteCatchStatement>(LiteElementType.CatchStatement);
			Register<LiteConstDeclarationStatement>(LiteElementType.ConstDeclarationStatement);
			Register<LiteContinueStatement>(LiteElementType.ContinueStatement);
			Register<LiteDoStatement>(LiteElementType.DoStatement);
			Register<LiteElseIfStatement>(LiteElementType.ElseIfStatement);
			Register<LiteElseStatement>(LiteElementType.ElseStatement);
			Register<LiteEmptyReturnStatement>(LiteElementType.EmptyReturnStatement);
			Register<LiteFinallyStatement>(LiteElementType.FinallyStatement);
			Register<LiteFixedStatement>(LiteElementType.FixedStatement);
			Register<LiteForEachStatement>(LiteElementType.ForEachStatement);
			Register<LiteForStatement>(LiteElementType.ForStatement);
			Register<LiteGotoStatement>(LiteElementType.GotoStatement);
			Register<LiteIfStatement>(LiteElementType.IfStatement);
			Register<LiteInitializedVariableStatement>(LiteElementType.InitializedVariableStatement);
			Register<LiteInitializedVolatileStatement>(LiteElementType.InitializedVolatileStatement);
			Register<LiteLabelStatement>(LiteElementType.LabelStatement);
			Register<LiteLockStatement>(LiteElementType.LockStatement);
			// MethodCallStatement and CallStatement (registered a few lines up) are separate
			// codes. Each rebuilds only its own class.
			Register<LiteMethodCallStatement>(LiteElementType.MethodCallStatement);
			Register<LiteOptionStatement>(LiteElementType.OptionStatement);
			Register<LiteRemoveHandlerStatement>(LiteElementType.RemoveHandlerStatement);
			Register<LiteReturnStatement>(LiteElementType.ReturnStatement);
			// FakeStatement is paired like any other kind. GetElementType reports FakeStatement
			// for it, and CreateInstance builds it back from that code.
			Register<LiteFakeStatement>(LiteElementType.FakeStatement);
			Register<LiteSwitchStatement>(LiteElementType.SwitchStatement);
			Register<LiteThrowStatement>(LiteElementType.ThrowStatement);
			Register<LiteTryStatement>(LiteElementType.TryStatement);
			Register<LiteUsingDeclarationStatement>(LiteElementType.UsingDeclarationStatement);
			Register<LiteUsingStatement>(LiteElementType.UsingStatement);
			Register<LiteVariableDeclarationStatement>(LiteElementType.VariableDeclarationStatement);
			Register<LiteVolatileStatement>(LiteElementType.VolatileStatement);
			Register<LiteWhileStatement>(LiteElementType.WhileStatement);
			Register<LiteWithStatement>(LiteElementType.WithStatement);
			Register<LiteYieldBreakStatement>(LiteElementType.YieldBreakStatement);
			Register<LiteYieldReturnStatement>(LiteElementType.YieldReturnStatement);

			// Type-declaration kinds start here: classes, structs, interfaces, enumerations,
			// delegates and related forms. Each variant, such as RefClassElement or
			// ValueStructElement, keeps its own code instead of sharing ClassElement or
			// StructElement.
			Register<LiteAnonymousTypeElement>(LiteElementType.AnonymousTypeElement);
			Register<LiteArrayNameModifier>(LiteElementType.ArrayNameModifier);
			Register<LiteArrayTypeElement>(LiteElementType.ArrayTypeElement);
			Register<LiteAttributeElement>(LiteElementType.AttributeElement);
			Register<LiteAttributeSectionElement>(LiteElementType.AttributeSectionElement);
			Register<LiteClassElement>(LiteElementType.ClassElement);
			Register<LiteExternDeclaration>(LiteElementType.ExternDeclaration);
			Register<LiteDelegateElement>(LiteElementType.DelegateElement);
			Register<LiteElaboratedTypeElement>(LiteElementType.ElaboratedTypeElement);
			Register<LiteEnumerationElement>(LiteElementType.EnumerationElement);
			// InterfaceClassElement, InterfaceElement and InterfaceStructElement are three
			// separate pairs. A stored node rebuilds as exactly the variant it was written as.
			Register<LiteInterfaceClassElement>(LiteElementType.InterfaceClassElement);
			Register<LiteInterfaceElement>(LiteElementType.InterfaceElement);
			Register<LiteInterfaceStructElement>(LiteElementType.InterfaceStructElement);
			Register<LiteModuleElement>(LiteElementType.ModuleElement);
			Register<LiteRefClassElement>(LiteElementType.RefClassElement);
			Register<LiteRefStructElement>(LiteElementType.RefStructElement);
			Register<LiteStructElement>(LiteElementType.StructElement);
			Register<LiteUnionElement>(LiteElementType.UnionElement);
			Register<LiteValueClassElement>(LiteElementType.ValueClassElement);
			Register<LiteValueStructElement>(LiteElementType.ValueStructElement);

			// Template and type-parameter kinds, with their constraint elements, start here. As
			// elsewhere, each constraint class has its own code and its own case in
			// CreateInstance.
			Register<LiteClassTemplateParameterElement>(LiteElementType.ClassTemplateParameterElement);
			Register<LiteNamedTemplateParameterElement>(LiteElementType.NamedTemplateParameterElement);
			Register<LiteNestedTemplateParameterElement>(LiteElementType.NestedTemplateParameterElement);
			Register<LiteActivatedTypeParameterElement>(LiteElementType.ActivatedTypeParameterElement);
			Register<LiteClassTypeParameterConstraintElement>(LiteElementType.ClassTypeParameterConstraintElement);
			Register<LiteNamedTypeParameterConstraintElement>(LiteElementType.NamedTypeParameterConstraintElement);
			Register<LiteNewTypeParameterConstraintElement>(LiteElementType.NewTypeParameterConstraintElement);
			Register<LiteStructTypeParameterConstraintElement>(LiteElementType.StructTypeParameterConstraintElement);
			Register<LiteTypeParameterElement>(LiteElementType.TypeParameterElement);

			//New Statements
			Register<LiteUncheckedStatement>(LiteElementType.UncheckedStatement);
			// Lines under the marker above are registered the same way as the earlier lines. In
			// the switch, their cases are mixed among the older ones, which does not matter
			// because only the pairs count.
			Register<LiteCheckedStatement>(LiteElementType.CheckedStatement);
			Register<LiteUnsafeStatement>(LiteElementType.UnsafeStatement);
			Register<LiteExitStatement>(LiteElementType.ExitStatement);
			// ReDimStatement and StopStatement have cases higher up in CreateInstance, among the
			// older statements, not near the other newer statement kinds. Position there, as here,
			// has no effect.
			Register<LiteReDimStatement>(LiteElementType.ReDimStatement);
			Register<LiteStopStatement>(LiteElementType.StopStatement);
			//New Expressions
			Register<LiteAnonymousTypeReferenceExpression>(LiteElementType.AnonymousTypeReferenceExpression);
			// The expression kinds under the marker above are handled like all the others: each is
			// one dictionary key and one switch case.
			Register<LiteEqualsExpression>(LiteElementType.EqualsExpression);
			Register<LiteLambdaExpression>(LiteElementType.LambdaExpression);
			Register<LiteLambdaFunctionExpression>(LiteElementType.LambdaFunctionExpression);
			Register<LiteMemberInitializerExpression>(LiteElementType.MemberInitializerExpression);
			Register<LiteObjectInitializerExpression>(LiteElementType.ObjectInitializerExpression);
			Register<LiteXmlAttributeReferenceExpression>(LiteElementType.XmlAttributeReferenceExpression);
			Register<LiteXmlElementReferenceExpression>(LiteElementType.XmlElementReferenceExpression);
			Register<LiteXmlExpression>(LiteElementType.XmlExpression);
			//LINQ
			Register<LiteAggregateExpression>(LiteElementType.AggregateExpression);
			// The query kinds in this block each need a matching case in CreateInstance to
			// rebuild. Their cases sit together in the switch in the same order as here.
			Register<LiteFromExpression>(LiteElementType.FromExpression);
			Register<LiteGroupByExpression>(LiteElementType.GroupByExpression);
			Register<LiteInExpression>(LiteElementType.InExpression);
			Register<LiteIntoExpression>(LiteElementType.IntoExpression);
			Register<LiteJoinExpression>(LiteElementType.JoinExpression);
			Register<LiteJoinIntoExpression>(LiteElementType.JoinIntoExpression);
			Register<LiteLetExpression>(LiteElementType.LetExpression);
			Register<LiteOrderByExpression>(LiteElementType.OrderByExpression);
			Register<LiteOrderingExpression>(LiteElementType.OrderingExpression);
			Register<LiteQueryExpression>(LiteElementType.QueryExpression);
			Register<LiteSelectExpression>(LiteElementType.SelectExpression);
			Register<LiteWhereExpression>(LiteElementType.WhereExpression);
			//New Declaration Statements
			Register<LiteExtensionMethodParam>(LiteElementType.ExtensionMethodParam);
			// ImplicitVariableStatement is a statement listed under the declaration marker.
			// Grouping is cosmetic, and the pair works the same as the statement pairs above.
			Register<LiteImplicitVariableStatement>(LiteElementType.ImplicitVariableStatement);
			Register<LiteLambdaImplicitlyTypedParam>(LiteElementType.LambdaImplicitlyTypedParam);
			Register<LiteQueryIdent>(LiteElementType.QueryIdent);
			Register<LiteQueryableCollectionReferenceExpression>(LiteElementType.QueryableCollectionReferenceExpression);

			// Member-level kinds start here: fields, methods, properties, events, parameters and
			// prototypes. The bit-field variants each get a code separate from FieldElement and
			// ConstFieldElement.
			Register<LiteBitFieldConst>(LiteElementType.BitFieldConst);
			Register<LiteBitFieldVariable>(LiteElementType.BitFieldVariable);
			Register<LiteBitFieldVolatile>(LiteElementType.BitFieldVolatile);
			Register<LiteConstFieldElement>(LiteElementType.ConstFieldElement);
			Register<LiteConstructorElement>(LiteElementType.ConstructorElement);
			Register<LiteConstructorInitializerElement>(LiteElementType.ConstructorInitializerElement);
			Register<LiteDestructorElement>(LiteElementType.DestructorElement);
			Register<LiteEnumElement>(LiteElementType.EnumElement);
			Register<LiteEventElement>(LiteElementType.EventElement);
			Register<LiteFieldElement>(LiteElementType.FieldElement);
			// AspxFieldElement is a separate key from FieldElement. A node of that class reports
			// AspxFieldElement, not FieldElement, because lookup matches the exact class.
			Register<LiteAspxFieldElement>(LiteElementType.AspxFieldElement);
			Register<LiteFunctionElement>(LiteElementType.FunctionElement);
			Register<LiteFunctionPrototype>(LiteElementType.FunctionPrototype);
			Register<LiteIndexerPropertyElement>(LiteElementType.IndexerPropertyElement);
			Register<LiteInitializedFieldElement>(LiteElementType.InitializedFieldElement);
			Register<LiteMethodGroupElement>(LiteElementType.MethodGroupElement);
			Register<LiteParameterElement>(LiteElementType.ParameterElement);
			// OptionalParameterElement is keyed apart from ParameterElement. A stored optional
			// parameter rebuilds as LiteOptionalParameterElement, so its kind is kept across the
			// round trip.
			Register<LiteOptionalParameterElement>(LiteElementType.OptionalParameterElement);
			Register<LiteProcedureElement>(LiteElementType.ProcedureElement);
			Register<LiteProcedurePrototype>(LiteElementType.ProcedurePrototype);
			Register<LitePropertyElement>(LiteElementType.PropertyElement);
			Register<LiteTypeInitializerElement>(LiteElementType.TypeInitializerElement);
			// Constructor, destructor and finalizer prototypes are separate from their element
			// counterparts. Prototype and element forms never share a code.
			Register<LiteConstructorPrototype>(LiteElementType.ConstructorPrototype);
			Register<LiteDestructorPrototype>(LiteElementType.DestructorPrototype);
			Register<LiteFinalizerElement>(LiteElementType.FinalizerElement);
			Register<LiteFinalizerPrototype>(LiteElementType.FinalizerPrototype);
			//CSS
			Register<LiteCssAngleLiteral>(LiteElementType.CssAngleLiteral);
			// The class name and the code name differ here and in some CSS lines below. The
			// pairing is what counts, and it must match the case for CssAttribute in
			// CreateInstance.
			Register<LiteCssAttributeSelector>(LiteElementType.CssAttribute);
			// Unlike the few CSS lines with notes, this line and most of the CSS lines that follow
			// pair a class with the code named after it.
			Register<LiteCssCharsetDeclaration>(LiteElementType.CssCharsetDeclaration);
			Register<LiteCssColorReference>(LiteElementType.CssColorReference);
			Register<LiteCssCommentTag>(LiteElementType.CssCommentTag);
			Register<LiteCssExpression>(LiteElementType.CssExpression);
			Register<LiteCssFrequencyLiteral>(LiteElementType.CssFrequencyLiteral);
			Register<LiteCssFunctionReference>(LiteElementType.CssFunctionReference);
			Register<LiteCssIdentifierReference>(LiteElementType.CssIdentifierReference);
			Register<LiteCssImportDirective>(LiteElementType.CssImportDirective);
			Register<LiteCssLengthLiteral>(LiteElementType.CssLengthLiteral);
			Register<LiteCssMediaDirective>(LiteElementType.CssMediaDirective);
            Register<LiteCssNumberLiteral>(LiteElementType.CssNumberLiteral);
			// LiteCssPageStyle is stored under CssPageStyleDefinition, and CreateInstance builds
			// the same class back for that code.
			Register<LiteCssPageStyle>(LiteElementType.CssPageStyleDefinition);
			Register<LiteCssPercentLiteral>(LiteElementType.CssPercentLiteral);
			Register<LiteCssPropertyDeclaration>(LiteElementType.CssPropertyDeclaration);
			// The pseudo selector classes pair with the CssPseudoFunction and CssPseudoId codes.
			// The switch below uses the same pairs.
			Register<LiteCssPseudoFunctionSelector>(LiteElementType.CssPseudoFunction);
			Register<LiteCssPseudoSelector>(LiteElementType.CssPseudoId);
			Register<LiteCssSelector>(LiteElementType.CssSelector);
			Register<LiteCssStringLiteral>(LiteElementType.CssStringLiteral);
			Register<LiteCssStyleRule>(LiteElementType.CssStyleRule);
			Register<LiteCssStyleSheet>(LiteElementType.CssStyleSheet);
			Register<LiteCssTimeLiteral>(LiteElementType.CssTimeLiteral);
			// LiteCssURIReference round-trips through the CssURI code.
			Register<LiteCssURIReference>(LiteElementType.CssURI);
			// The markup kinds for ASP code, HTML and XML start here. They work like every other
			// pair: one key here and one matching case in the switch.
			Register<LiteAspCodeEmbedding>(LiteElementType.AspCodeEmbedding);
			Register<LiteHtmlElement>(LiteElementType.HtmlElement);
			Register<LiteHtmlAttribute>(LiteElementType.HtmlAttribute);
			// XmlAttribute here and HtmlAttribute above are different pairs. Each rebuilds as its
			// own class.
			Register<LiteXmlAttribute>(LiteElementType.XmlAttribute);
			Register<LiteAspDirective>(LiteElementType.AspDirective);
			Register<LiteHtmlScriptDefinition>(LiteElementType.HtmlScriptDefinition);
			Register<LiteHtmlStyleDefinition>(LiteElementType.HtmlStyleDefinition);
			Register<LiteMarkupExtensionExpression>(LiteElementType.MarkupExtensionExpression);

			// This enum member carries the Lite prefix, unlike the others. The switch uses the
			// same name.
			Register<LiteEmptyStatement>(LiteElementType.LiteEmptyStatement);
		}
		#endregion
		/// <summary>
		/// Adds one class-to-code pair. It is public, so it can also be called after the static
		/// constructor has run. Registering a class that is already present throws
		/// ArgumentException from Dictionary.Add, and the first pair is kept. This only affects
		/// GetElementType; CreateInstance has its own fixed switch and will not learn about a class
		/// added this way.
		/// </summary>
		public static void Register<T>(LiteElementType elementType) {
			// T has no constraint, so any type can be registered. Only instances of LiteElement
			// can reach GetElementType, though, so a key for a type outside that hierarchy is
			// never looked up. typeof(T) is the exact closed type. For example,
			// Register<LiteClassElement>(ClassElement) keys on LiteClassElement alone.
			Type type = typeof(T);
			// Add, not the indexer, so a second registration of the same class fails loudly
			// instead of silently replacing the code.
			_TypeToEnum.Add(type, elementType);
		}
		/// <summary>
		/// Returns a new, empty node of the class tied to the given code, for rebuilding stored
		/// trees. The caller fills in the node's contents afterwards. Each case must name the same
		/// class that RegisterLiteElements pairs with that code. Otherwise, a node read back would
		/// report a different code than the one it was stored under.
		/// </summary>
		public static LiteElement CreateInstance(LiteElementType elementType) {
			// The switch builds a new object on every call, so two calls with the same code return
			// two separate nodes. Each case returns directly, so no case falls through into the
			// next.
			switch (elementType) {
				// Trace: CreateInstance(NamespaceElement) matches this first case and returns a
				// new LiteNamespaceElement. GetElementType on that node gives NamespaceElement
				// again, which is the pairing at the top of RegisterLiteElements.
				case LiteElementType.NamespaceElement:
					return new LiteNamespaceElement();
				case LiteElementType.NamespaceReference:
					return new LiteNamespaceReference();
				case LiteElementType.XmlNamespaceReference:
					return new LiteXmlNamespaceReference();
				case LiteElementType.AliasReference:
					return new LiteAliasReference();
				case LiteElementType.ExternAlias:
					return new LiteExternAlias();
				case LiteElementType.AddressOfExpression:
					return new LiteAddressOfExpression();
				case LiteElementType.AggregateElementReferenceExpression:
					return new LiteAggregateElementReferenceExpression();
				case LiteElementType.AggregateMethodCallExpression:
					return new LiteAggregateMethodCallExpression();
				// The order of cases differs from the registration order in many places;
				// EmptyArgumentExpression, for example, comes much later here. Only the
				// code-to-class pairing matters.
				case LiteElementType.AnonymousMethodExpression:
					return new LiteAnonymousMethodExpression();
				case LiteElementType.AnonymousConstructorExpression:
		            return new LiteAnonymousConstructorExpression();
				case LiteElementType.ArgumentDirectionExpression:
					return new LiteArgumentDirectionExpression();
				case LiteElementType.ArrayCreateExpression:
					return new LiteArrayCreateExpression();
				case LiteElementType.ArrayInitializerExpression:
					return new LiteArrayInitializerExpression();
				// The AwaitExpression case comes before ObjectCollectionInitializer here, but
				// after AttributeVariableInitializer in the registration list. Neither position
				// affects the result.
				case LiteElementType.AwaitExpression:
					return new LiteAwaitExpression();
                case LiteElementType.ObjectCollectionInitializer:
                    return new LiteObjectCollectionInitializer();
                case LiteElementType.ArrayTypeReferenceExpression:
					return new LiteArrayTypeReferenceExpression();
				case LiteElementType.AssignmentExpression:
					return new LiteAssignmentExpression();
				case LiteElementType.AttributeVariableInitializer:
					return new LiteAttributeVariableInitializer();
				case LiteElementType.BaseReferenceExpression:
					return new LiteBaseReferenceExpression();
				case LiteElementType.BinaryOperatorExpression:
					return new LiteBinaryOperatorExpression();
				case LiteElementType.CastTargetExpression:
					return new LiteCastTargetExpression();
				case LiteElementType.CheckedExpression:
					return new LiteCheckedExpression();
				case LiteElementType.ComplexExpression:
					return new LiteComplexExpression();
				case LiteElementType.ConditionalExpression:
					return new LiteConditionalExpression();
				case LiteElementType.ConditionalTypeCast:
					return new LiteConditionalTypeCast();
				case LiteElementType.CppQualifiedElementReferenceExpression:
					return new LiteCppQualifiedElementReferenceExpression();
				case LiteElementType.CTypeExpression:
					return new LiteCTypeExpression();
				case LiteElementType.DefaultValueExpression:
					return new LiteDefaultValueExpression();
				case LiteElementType.DeleteExpression:
					return new LiteDeleteExpression();
				case LiteElementType.DirectCastExpression:
					return new LiteDirectCastExpression();
				case LiteElementType.DynamicTypeReferenceExpression:
					return new LiteDynamicTypeReferenceExpression();
				case LiteElementType.ElementReferenceExpression:
					return new LiteElementReferenceExpression();
				case LiteElementType.EmptyArgumentExpression:
					return new LiteEmptyArgumentExpression();
				case LiteElementType.FalsePrimitiveExpression:
					return new LiteFalsePrimitiveExpression();
				case LiteElementType.FunctionPointerTypeReference:
					return new LiteFunctionPointerTypeReference();
				case LiteElementType.GlobalQualifiedAliasExpression:
					return new LiteGlobalQualifiedAliasExpression();
				case LiteElementType.GetXmlNamespaceOperator:
					return new LiteGetXmlNamespaceOperator();
				case LiteElementType.IfOperatorExpression:
					return new LiteIfOperatorExpression();
				case LiteElementType.IndexerExpression:
					return new LiteIndexerExpression();
				case LiteElementType.IsExpression:
					return new LiteIsExpression();
				case LiteElementType.IsNotExpression:
					return new LiteIsNotExpression();
				case LiteElementType.LogicalInversionExpression:
					return new LiteLogicalInversionExpression();
				case LiteElementType.LogicalOperationExpression:
					return new LiteLogicalOperationExpression();
				case LiteElementType.MemberAccessExpression:
					return new LiteMemberAccessExpression();
				case LiteElementType.MethodCallExpression:
					return new LiteMethodCallExpression();
				case LiteElementType.MethodReferenceExpression:
					return new LiteMethodReferenceExpression();
				case LiteElementType.NullCoalescingExpression:
					return new LiteNullCoalescingExpression();
				case LiteElementType.NullPrimitiveExpression:
					return new LiteNullPrimitiveExpression();
				case LiteElementType.ObjectCreationExpression:
					return new LiteObjectCreationExpression();
				case LiteElementType.ParenthesizedExpression:
					return new LiteParenthesizedExpression();
				case LiteElementType.PointerElementReference:
					return new LitePointerElementReference();
				case LiteElementType.PointerTypeReferenceExpression:
					return new LitePointerTypeReferenceExpression();
				case LiteElementType.PrimitiveExpression:
					return new LitePrimitiveExpression();
				// This case builds the string subclass, not LitePrimitiveExpression. A stored
				// string literal therefore comes back as LiteStringPrimitiveExpression.
				case LiteElementType.StringPrimitiveExpression:
					return new LiteStringPrimitiveExpression();
				case LiteElementType.QualifiedAliasExpression:
					return new LiteQualifiedAliasExpression();
				case LiteElementType.QualifiedElementReferenceExpression:
					return new LiteQualifiedElementReferenceExpression();
				case LiteElementType.QualifiedGenericTypeReferenceExpression:
					return new LiteQualifiedGenericTypeReferenceExpression();
				case LiteElementType.QualifiedNestedReference:
					return new LiteQualifiedNestedReference();
				case LiteElementType.QualifiedTypeReferenceExpression:
					return new LiteQualifiedTypeReferenceExpression();
				case LiteElementType.ReDimExpression:
					return new LiteReDimExpression();
				case LiteElementType.RelationalOperationExpression:
					return new LiteRelationalOperationExpression();
				case LiteElementType.ShortInitializeExpression:
					return new LiteShortInitializeExpression();
				case LiteElementType.SimpleGenericTypeReferenceExpression:
					return new LiteSimpleGenericTypeReferenceExpression();
				case LiteElementType.SimpleTypeReferenceExpression:
					return new LiteSimpleTypeReferenceExpression();
				case LiteElementType.SizeOfExpression:
					return new LiteSizeOfExpression();
				case LiteElementType.ThisReferenceExpression:
					return new LiteThisReferenceExpression();
				case LiteElementType.MyClassExpression:
					return new LiteMyClassExpression();
				case LiteElementType.TruePrimitiveExpression:
					return new LiteTruePrimitiveExpression();
				case LiteElementType.TypeCastExpression:
					return new LiteTypeCastExpression();
				case LiteElementType.TypeCheckExpression:
					return new LiteTypeCheckExpression();
				case LiteElementType.TypedElementReferenceExpression:
					return new LiteTypedElementReferenceExpression();
				case LiteElementType.ParenthesizedTypeReferenceExpression:
					return new LiteParenthesizedTypeReferenceExpression();
				case LiteElementType.TypeOfExpression:
					return new LiteTypeOfExpression();
				case LiteElementType.TypeOfIsExpression:
					return new LiteTypeOfIsExpression();
				case LiteElementType.TypeReferenceExpressionWrapper:
					return new LiteTypeReferenceExpressionWrapper();
				case LiteElementType.UnaryDecrementExpression:
					return new LiteUnaryDecrementExpression();
				case LiteElementType.UnaryIncrementExpression:
					return new LiteUnaryIncrementExpression();
				case LiteElementType.UnaryOperatorExpression:
					return new LiteUnaryOperatorExpression();
				case LiteElementType.UncheckedExpression:
					return new LiteUncheckedExpression();
				case LiteElementType.AbortStatement:
					return new LiteAbortStatement();
				case LiteElementType.AddHandlerStatement:
					return new LiteAddHandlerStatement();
				case LiteElementType.AssignmentStatement:
					return new LiteAssignmentStatement();
				case LiteElementType.BreakStatement:
					return new LiteBreakStatement();
				case LiteElementType.BlockStatement:
					return new LiteBlockStatement();
				case LiteElementType.CaseClausesList:
					return new LiteCaseClausesList();
				case LiteElementType.CaseClauseStatement:
					return new LiteCaseClauseStatement();
				// CallStatement is matched after the two case-clause codes here but registered
				// before them. Reordering cases is harmless because each code is matched only
				// once.
				case LiteElementType.CallStatement:
					return new LiteCallStatement();
				case LiteElementType.CaseStatement:
					return new LiteCaseStatement();
				case LiteElementType.CatchStatement:
					return new LiteCatchStatement();
				case LiteElementType.ConstDeclarationStatement:
					return new LiteConstDeclarationStatement();
				case LiteElementType.ContinueStatement:
					return new LiteContinueStatement();
				case LiteElementType.DoStatement:
					return new LiteDoStatement();
				case LiteElementType.ElseIfStatement:
					return new LiteElseIfStatement();
				case LiteElementType.ElseStatement:
					return new LiteElseStatement();
				case LiteElementType.EmptyReturnStatement:
					return new LiteEmptyReturnStatement();
				case LiteElementType.FinallyStatement:
					return new LiteFinallyStatement();
				case LiteElementType.FixedStatement:
					return new LiteFixedStatement();
				case LiteElementType.ForEachStatement:
					return new LiteForEachStatement();
				case LiteElementType.ForStatement:
					return new LiteForStatement();
				case LiteElementType.GotoStatement:
					return new LiteGotoStatement();
				case LiteElementType.IfStatement:
					return new LiteIfStatement();
				case LiteElementType.InitializedVariableStatement:
					return new LiteInitializedVariableStatement();
				case LiteElementType.InitializedVolatileStatement:
					return new LiteInitializedVolatileStatement();
				case LiteElementType.LabelStatement:
					return new LiteLabelStatement();
				case LiteElementType.LockStatement:
					return new LiteLockStatement();
				case LiteElementType.MethodCallStatement:
					return new LiteMethodCallStatement();
				// These two newer statement cases sit among the older statements. Their
				// registrations come under the later marker in RegisterLiteElements.
				case LiteElementType.ReDimStatement:
					return new LiteReDimStatement();
				case LiteElementType.StopStatement:
					return new LiteStopStatement();
				case LiteElementType.OptionStatement:
					return new LiteOptionStatement();
				case LiteElementType.RemoveHandlerStatement:
					return new LiteRemoveHandlerStatement();
				case LiteElementType.ReturnStatement:
					return new LiteReturnStatement();
				case LiteElementType.FakeStatement:
					return new LiteFakeStatement();
				case LiteElementType.SwitchStatement:
					return new LiteSwitchStatement();
				case LiteElementType.ThrowStatement:
					return new LiteThrowStatement();
				case LiteElementType.TryStatement:
					return new LiteTryStatement();
				case LiteElementType.UsingDeclarationStatement:
					return new LiteUsingDeclarationStatement();
				case LiteElementType.UsingStatement:
					return new LiteUsingStatement();
				case LiteElementType.VariableDeclarationStatement:
					return new LiteVariableDeclarationStatement();
				case LiteElementType.VolatileStatement:
					return new LiteVolatileStatement();
				case LiteElementType.WhileStatement:
					return new LiteWhileStatement();
				case LiteElementType.WithStatement:
					return new LiteWithStatement();
				case LiteElementType.YieldBreakStatement:
					return new LiteYieldBreakStatement();
				case LiteElementType.YieldReturnStatement:
					return new LiteYieldReturnStatement();
				// Type-declaration cases start here, in the same order as their registrations
				// except AttributeSectionElement, which appears later among the member cases.
				case LiteElementType.AnonymousTypeElement:
					return new LiteAnonymousTypeElement();
				case LiteElementType.ArrayNameModifier:
					return new LiteArrayNameModifier();
				case LiteElementType.ArrayTypeElement:
					return new LiteArrayTypeElement();
				case LiteElementType.AttributeElement:
					return new LiteAttributeElement();
				case LiteElementType.ClassElement:
					return new LiteClassElement();
				case LiteElementType.ExternDeclaration:
					return new LiteExternDeclaration();
				case LiteElementType.DelegateElement:
					return new LiteDelegateElement();
				case LiteElementType.ElaboratedTypeElement:
					return new LiteElaboratedTypeElement();
				case LiteElementType.EnumerationElement:
					return new LiteEnumerationElement();
				case LiteElementType.InterfaceClassElement:
					return new LiteInterfaceClassElement();
				case LiteElementType.InterfaceElement:
					return new LiteInterfaceElement();
				case LiteElementType.InterfaceStructElement:
					return new LiteInterfaceStructElement();
				case LiteElementType.ModuleElement:
					return new LiteModuleElement();
				case LiteElementType.RefClassElement:
					return new LiteRefClassElement();
				case LiteElementType.RefStructElement:
					return new LiteRefStructElement();
				case LiteElementType.StructElement:
					return new LiteStructElement();
				case LiteElementType.UnionElement:
					return new LiteUnionElement();
				case LiteElementType.ValueClassElement:
					return new LiteValueClassElement();
				case LiteElementType.ValueStructElement:
					return new LiteValueStructElement();
				case LiteElementType.ClassTemplateParameterElement:
					return new LiteClassTemplateParameterElement();
				case LiteElementType.NamedTemplateParameterElement:
					return new LiteNamedTemplateParameterElement();
				case LiteElementType.NestedTemplateParameterElement:
					return new LiteNestedTemplateParameterElement();
				case LiteElementType.ActivatedTypeParameterElement:
					return new LiteActivatedTypeParameterElement();
				case LiteElementType.ClassTypeParameterConstraintElement:
					return new LiteClassTypeParameterConstraintElement();
				case LiteElementType.NamedTypeParameterConstraintElement:
					return new LiteNamedTypeParameterConstraintElement();
				case LiteElementType.NewTypeParameterConstraintElement:
					return new LiteNewTypeParameterConstraintElement();
				case LiteElementType.StructTypeParameterConstraintElement:
					return new LiteStructTypeParameterConstraintElement();
				case LiteElementType.TypeParameterElement:
					return new LiteTypeParameterElement();
				// The four statements under the later marker are rebuilt here. ReDimStatement and
				// StopStatement were handled above.
				case LiteElementType.UncheckedStatement:
					return new LiteUncheckedStatement();
				case LiteElementType.CheckedStatement:
					return new LiteCheckedStatement();
				case LiteElementType.UnsafeStatement:
					return new LiteUnsafeStatement();
				case LiteElementType.ExitStatement:
					return new LiteExitStatement();
				case LiteElementType.AnonymousTypeReferenceExpression:
					return new LiteAnonymousTypeReferenceExpression();
				case LiteElementType.EqualsExpression:
					return new LiteEqualsExpression();
				case LiteElementType.LambdaExpression:
					return new LiteLambdaExpression();
				case LiteElementType.LambdaFunctionExpression:
					return new LiteLambdaFunctionExpression();
				case LiteElementType.MemberInitializerExpression:
					return new LiteMemberInitializerExpression();
				case LiteElementType.ObjectInitializerExpression:
					return new LiteObjectInitializerExpression();
				case LiteElementType.XmlAttributeReferenceExpression:
					return new LiteXmlAttributeReferenceExpression();
				case LiteElementType.XmlElementReferenceExpression:
					return new LiteXmlElementReferenceExpression();
				case LiteElementType.XmlExpression:
					return new LiteXmlExpression();
				case LiteElementType.AggregateExpression:
					return new LiteAggregateExpression();
				case LiteElementType.FromExpression:
					return new LiteFromExpression();
				case LiteElementType.GroupByExpression:
					return new LiteGroupByExpression();
				case LiteElementType.InExpression:
					return new LiteInExpression();
				case LiteElementType.IntoExpression:
					return new LiteIntoExpression();
				case LiteElementType.JoinExpression:
					return new LiteJoinExpression();
				case LiteElementType.JoinIntoExpression:
					return new LiteJoinIntoExpression();
				case LiteElementType.LetExpression:
					return new LiteLetExpression();
				case LiteElementType.OrderByExpression:
					return new LiteOrderByExpression();
				case LiteElementType.OrderingExpression:
					return new LiteOrderingExpression();
				case LiteElementType.QueryExpression:
					return new LiteQueryExpression();
				case LiteElementType.SelectExpression:
					return new LiteSelectExpression();
				case LiteElementType.WhereExpression:
					return new LiteWhereExpression();
				// These five cases match the block registered under the declaration marker and
				// return the same classes.
				case LiteElementType.ExtensionMethodParam:
					return new LiteExtensionMethodParam();
				case LiteElementType.ImplicitVariableStatement:
					return new LiteImplicitVariableStatement();
				case LiteElementType.LambdaImplicitlyTypedParam:
					return new LiteLambdaImplicitlyTypedParam();
				case LiteElementType.QueryIdent:
					return new LiteQueryIdent();
				case LiteElementType.QueryableCollectionReferenceExpression:
					return new LiteQueryableCollectionReferenceExpression();
				case LiteElementType.BitFieldConst:
					return new LiteBitFieldConst();
				case LiteElementType.BitFieldVariable:
					return new LiteBitFieldVariable();
				case LiteElementType.BitFieldVolatile:
					return new LiteBitFieldVolatile();
				case LiteElementType.ConstFieldElement:
					return new LiteConstFieldElement();
				case LiteElementType.ConstructorElement:
					return new LiteConstructorElement();
				case LiteElementType.ConstructorInitializerElement:
					return new LiteConstructorInitializerElement();
				case LiteElementType.DestructorElement:
					return new LiteDestructorElement();
				case LiteElementType.EnumElement:
					return new LiteEnumElement();
				case LiteElementType.EventElement:
					return new LiteEventElement();
				case LiteElementType.FieldElement:
					return new LiteFieldElement();
				case LiteElementType.AspxFieldElement:
					return new LiteAspxFieldElement();
				case LiteElementType.FunctionElement:
					return new LiteFunctionElement();
				case LiteElementType.FunctionPrototype:
					return new LiteFunctionPrototype();
				case LiteElementType.IndexerPropertyElement:
					return new LiteIndexerPropertyElement();
				case LiteElementType.InitializedFieldElement:
					return new LiteInitializedFieldElement();
				case LiteElementType.MethodGroupElement:
					return new LiteMethodGroupElement();
				case LiteElementType.ParameterElement:
					return new LiteParameterElement();
				case LiteElementType.OptionalParameterElement:
					return new LiteOptionalParameterElement();
				case LiteElementType.ProcedureElement:
					return new LiteProcedureElement();
				case LiteElementType.ProcedurePrototype:
					return new LiteProcedurePrototype();
				case LiteElementType.PropertyElement:
					return new LitePropertyElement();
				case LiteElementType.TypeInitializerElement:
					return new LiteTypeInitializerElement();
				// AttributeSectionElement is matched among the member kinds here even though it is
				// registered with the type declarations. Its pair is still AttributeSectionElement
				// with LiteAttributeSectionElement in both places.
				case LiteElementType.AttributeSectionElement:
					return new LiteAttributeSectionElement();
				case LiteElementType.ConstructorPrototype:
					return new LiteConstructorPrototype();
				case LiteElementType.DestructorPrototype:
					return new LiteDestructorPrototype();
				case LiteElementType.FinalizerPrototype:
					return new LiteFinalizerPrototype();
				case LiteElementType.FinalizerElement:
					return new LiteFinalizerElement();
				// The CSS cases follow. For codes whose name differs from the class, the class
				// built here must be the one registered for that code, or a rebuilt node would
				// report a different code.
				case LiteElementType.CssAngleLiteral:
					return new LiteCssAngleLiteral();
				// A stored CssAttribute code rebuilds as a LiteCssAttributeSelector.
				// GetElementType on that node gives CssAttribute back, which closes the loop.
				case LiteElementType.CssAttribute:
					return new LiteCssAttributeSelector();
				case LiteElementType.CssCharsetDeclaration:
					return new LiteCssCharsetDeclaration();
				case LiteElementType.CssColorReference:
					return new LiteCssColorReference();
				case LiteElementType.CssCommentTag:
					return new LiteCssCommentTag();
				case LiteElementType.CssExpression:
					return new LiteCssExpression();
				case LiteElementType.CssFrequencyLiteral:
					return new LiteCssFrequencyLiteral();
				case LiteElementType.CssFunctionReference:
					return new LiteCssFunctionReference();
				case LiteElementType.CssIdentifierReference:
					return new LiteCssIdentifierReference();
				case LiteElementType.CssImportDirective:
					return new LiteCssImportDirective();
				case LiteElementType.CssLengthLiteral:
					return new LiteCssLengthLiteral();
				case LiteElementType.CssMediaDirective:
					return new LiteCssMediaDirective();
				case LiteElementType.CssNumberLiteral:
					return new LiteCssNumberLiteral();
				// Trace: CreateInstance(CssPageStyleDefinition) returns a new LiteCssPageStyle,
				// and GetElementType on it returns CssPageStyleDefinition, the code that was
				// stored.
				case LiteElementType.CssPageStyleDefinition:
					return new LiteCssPageStyle();
				case LiteElementType.CssPercentLiteral:
					return new LiteCssPercentLiteral();
				case LiteElementType.CssPropertyDeclaration:
					return new LiteCssPropertyDeclaration();
				// Trace: CssPseudoFunction builds LiteCssPseudoFunctionSelector, and CssPseudoId
				// builds LiteCssPseudoSelector. Swapping the two cases would make each rebuilt
				// node report the other's code.
				case LiteElementType.CssPseudoFunction:
					return new LiteCssPseudoFunctionSelector();
				case LiteElementType.CssPseudoId:
					return new LiteCssPseudoSelector();
				case LiteElementType.CssSelector:
					return new LiteCssSelector();
				case LiteElementType.CssStringLiteral:
					return new LiteCssStringLiteral();
				case LiteElementType.CssStyleRule:
					return new LiteCssStyleRule();
				case LiteElementType.CssStyleSheet:
					return new LiteCssStyleSheet();
				case LiteElementType.CssTimeLiteral:
					return new LiteCssTimeLiteral();
				case LiteElementType.CssURI:
					return new LiteCssURIReference();
				// The ASP, HTML and XML cases mirror the final registration block, one new node
				// per code.
				case LiteElementType.AspCodeEmbedding:
					return new LiteAspCodeEmbedding();
				case LiteElementType.HtmlElement:
					return new LiteHtmlElement();
				case LiteElementType.HtmlAttribute:
					return new LiteHtmlAttribute();
				case LiteElementType.XmlAttribute:
					return new LiteXmlAttribute();
				case LiteElementType.AspDirective:
					return new LiteAspDirective();
				case LiteElementType.HtmlScriptDefinition:
					return new LiteHtmlScriptDefinition();
				case LiteElementType.HtmlStyleDefinition:
					return new LiteHtmlStyleDefinition();
				case LiteElementType.MarkupExtensionExpression:
					return new LiteMarkupExtensionExpression();
				// Here the code name is the same as the class name, Lite prefix included, so this
				// case matches exactly the last Register call.
				case LiteElementType.LiteEmptyStatement:
					return new LiteEmptyStatement();
				// Any code without a case, including an out-of-range numeric value cast to the
				// enum, yields null rather than an exception. Callers must check for null before
				// using the result.
				default:
                    // The return type is the base LiteElement, so each case above hands back its
                    // concrete node typed as the base. A caller needing the concrete class must
                    // cast. Here the result is null, and any use of it without a check throws.
                    return null;
			}
		}
        /// <summary>
        /// Reverse lookup of the code for an existing node. The match is on the exact runtime
        /// class. A subclass of a registered class is not found unless it is registered itself.
        /// </summary>
        public static LiteElementType GetElementType(LiteElement element) {
            // The Dictionary indexer throws KeyNotFoundException for a class that was never
            // registered. A null element throws NullReferenceException from GetType before the
            // lookup.
            return _TypeToEnum[element.GetType()];
        }
	}
}
