using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
    /// <summary>
    /// Describes an object that stores a collection of <see cref="DevExpress.CodeRush.Core.CodeIssueProvider"/> instances.
    /// </summary>
    public partial class CodeIssueProviders : StandardPlugIn {
        /// <summary>
        /// Populates the collection with wrappers around the <see cref="DevExpress.CodeRush.Core.CodeIssueProvider"/> instances and the searchers that detect their code issues.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "The method is called implicitly by CodeRush object model.")]
        private void CreateCodeIssueWrappers() {
            // A fresh list is built on each call, so any wrappers from an earlier call are dropped
            // rather than added to. Each wrapper ties one provider field of this class to a
            // user-visible description and to the searcher that finds its issues. The wrapper
            // class picks the languages the check runs for, so a new check must go into the group
            // whose wrapper matches the languages where its rule holds.
            // The searcher under SOURCE_MODEL_HELPERS is left out of the build: it asks for
            // BinaryOperatorType.Colon, which no parser here gives.
            _Wrappers = new List<CodeIssueWrapperBase>();
            // Checks wrapped in DotNETLanguageCodeIssueWrapper apply to every .NET language the
            // add-in handles, not just C# and VB. A searcher placed here must not rely on syntax
            // that only one language has.
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipCatchBlockSimlyReThrow, "Catch blocks that simply re-throw the same exception", new CatchBlockSimplyReThrowSearcher()));
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipUnusedLocals, "Unused variable", new UnusedLocalIssueSearcher()));
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipTernaryExpressionCanBeUsed, "Ternary expression can be used", new TernaryExpressionCanBeUsedSearcher()));
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipRedundantElseStatement, "Redundant else statement", new RedundantElseStatementSearcher()));
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipRedundantFinallyBlock, "Empty finally block", new RedundantFinallyBlockSearcher()));
            // This check reports a missing default branch for any .NET language. It is distinct
            // from the enum-coverage check further down, which reports unhandled enum values.
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipSwitchMissesDefaultCase, "Default branch is missing", new SwitchMissesElseClauseSearcher()));
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipCanInlineTemporaryVariable, "Can inline temporary variable", new CanInlineTemporaryVariableSearcher()));
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipTryStatementWithoutCatchOrFinally, "Try statement without catch or finally", new TryStatementWithoutCatchOrFinallySearcher()));
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipCaseStatementCanBeUsed, "Case statement can be used", new CaseStatementCanBeUsedSearcher()));
            _Wrappers.Add(new DotNETLanguageCodeIssueWrapper(cipCanCombineInitializationAndDeclaration, "Can combine initialization with declaration", new CanCombineInitializationAndDeclarationSearcher()));
            // From here on, CSharpOrVbCodeIssueWrapper limits each check to C# and Visual Basic
            // sources. Many of these entries mirror compiler errors, such as modifier clashes,
            // missing bodies and invalid inheritance, so the editor can flag them while the
            // developer types.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipUnusedMethod, "Unused member", new UnusedPrivateMethodIssueSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipUndeclaredElement, "Undeclared element", new UndeclaredElementIssueSearcher()));
            // Each searcher is constructed here with no arguments, so any threshold it uses, such
            // as what counts as complex, comes from the searcher itself and not from this
            // registration.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipComplexMethod, "Complex member", new ComplexMemberIssueSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipUnImplementedMember, "Member is not implemented", new UnImplementedMemberSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantExplicitDelegateCreation, "Redundant delegate creation", new RedundantExplicitDelegateCreationSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantConstructor, "Redundant constructor", new RedundantConstructorSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantDestructor, "Redundant destructor", new RedundantDestructorSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipMemberCanBeStatic, "Member can be static", new MemberCanBeStaticSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipPropertyCanBeAutoImplemented, "Property can be auto-implemented", new PropertyCanBeAutoImplementedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipInitializerCanBeUsed, "Initializer can be used", new InitializerCanBeUsedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipDelegateCanBeReplacedWithLambda, "Delegate can be replaced with lambda expression", new DelegateCanBeReplacedWithLambdaSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipTypeCanBeMovedToSeparateFile, "Type can be moved to separate file", new TypeCanBeMovedToSeparateFileSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipAbstractMemberCannotBeInNonabstractClass, "Abstract member cannot be declared in nonabstract class", new AbstractMemberCannotBeInNonabstractClassSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantLambdaParameterExplicitTypeSpecification, "Lambda parameter has redundant type specification", new RedundantLambdaParameterExplicitTypeSpecificationSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantStringFormatCall, "Redundant String.Format call", new RedundantStringFormatCallSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantFieldInitialization, "Redundant field initialization", new RedundantFieldInitializationSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantBaseConstructorCall, "Redundant base constructor call", new RedundantBaseConstructorCallSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipForEachActionCanBeCalled, "ForEach Action can be called", new ForEachActionCanBeCalledSearcher()));
            // The description given here is the label shown for the issue, so rewording it changes
            // what users see but not what the searcher detects.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipLocalIsNotDisposed, "Undisposed local", new LocalIsNotDisposedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipStringCompareCanBeUsed, "String.Compare can be used", new StringCompareCanBeUsedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipStringFormatCanBeUsed, "String.Format can be used", new StringFormatCanBeUsedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipEnvironmentNewLineCanBeUSed, "Environment.NewLine can be used", new EnvironmentNewLineCanBeUsedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipUnusedTypeParameter, "Unused type parameter", new UnusedTypeParameterSearcher()));
            // The switch statement checks are split by language scope. The enum-coverage check
            // here is limited to C# and VB, while the missing-default check above runs for every
            // .NET language.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipSwitchMissesEnumElementCase, "Case statements do not explicitly handle all enum values", new SwitchMissesEnumElementCaseSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipTypeNameDoesNotCorrespondToFileName, "Type name does not correspond to file name", new TypeNameDoesNotCorrespondToFileNameSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantPrivateSetter, "Redundant private setter", new RedundantPrivateSetterSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipUnusedSetter, "Unused setter", new UnusedSetterSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantPartialModifier, "Partial class has only a single part", new RedundantPartialModifierSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipVirtualMemberCannotBePrivate, "Virtual member cannot be private", new VirtualMemberCannotBePrivateSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantBaseQualifier, "Redundant base qualifier", new RedundantBaseQualifierSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantThisQualifier, "Redundant this qualifier", new RedundantThisQualifierSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipVirtualMemberCannotBeDeclaredInSealedClass, "Virtual member cannot be declared in sealed class", new VirtualMemberCannotBeInSealedClassSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipVirtualMemberCannotBeDeclaredInStructures, "Virtual member cannot be declared in structures", new VirtualMemberCannotBeInStructsSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipAbstractMemberCannotBePrivate, "Abstract member cannot be private", new AbstractMemberCannotBePrivateSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipAbstractMemberCannotBeSealed, "Abstract member cannot be marked as sealed", new AbstractMemberCannotBeSealedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipAbstractMemberCannotBeVirtual, "Abstract member cannot be marked as virtual", new AbstractMemberCannotBeVirtualSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOverrideMemberCannotBeVirtual, "Override member cannot be marked as virtual", new OverrideMemberCannotBeVirtualSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOverrideMemberCannotBeNew, "Override member cannot be marked as new", new OverrideMemberCannotBeNewSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOverrideMemberCannotChangeAccessRights, "Override member cannot change access rights", new OverrideMemberCannotChangeAccessRightsSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOverrideMemberCannotInheritSealedMember, "Cannot override inherited sealed member", new OverrideMemberCannotInheritSealedMemberSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipStaticClassCannotBeAbstract, "Static class cannot be abstract", new StaticClassCannotBeAbstractSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipStaticClassCannotBeSealed, "Static class cannot be sealed", new StaticClassCannotBeSealedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipStaticClassCannotDeclareInstanceMember, "Cannot declare instance member in a static class", new StaticClassCannotDeclareInstanceMemberSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipStaticClassMemberCannotBeProtected, "Static class cannot contain protected member", new StaticClassMemberCannotBeProtectedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipSealedMemberInSealedClass, "Redundant sealed modifier", new SealedMemberInSealedClassSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipMemberCannotBeSealedNonOverride, "Member cannot be sealed because it is not an override", new MemberCannotBeSealedNonOverrideSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipSealedClassCannotBeAbstract, "Sealed class cannot be abstract", new SealedClassCannotBeAbstractSearcher()));
            // The searcher type for this entry is named as it stands here; use the exact type name
            // when editing the entry.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipStructCannotContainParameterlessConstructor, "Struct cannot contain parameterless constructor", new StructCannotContainParameterlessConstructor()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotCreateInstanceOfAbstractClass, "Cannot create an instance of abstract class", new CannotCreateInstanceOfAbstractClassSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotCreateInstanceOfInterface, "Cannot create an instance of interface", new CannotCreateInstanceOfInterfaceSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipEmptyGeneralCatchStatement, "Catch block is empty", new EmptyGeneralCatchStatementSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipPartialMethodHasOnlySinglePart, "Partial method has only single part", new PartialMethodHasOnlySinglePartSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipPartialMethodMustBeDeclaratedInPartialType, "Partial method must be declared within a partial class or partial struct", new PartialMethodMustBeDeclaratedInPartialTypeSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipExtensionMethodCannotHaveParameterArray, "Extension method cannot have a parameter array used with 'this' modifier", new ExtensionMethodCannotHaveParameterArraySearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipExtensionMethodCannotHavePointerParameter, "Extension method cannot have a pointer parameter used with 'this' modifier", new ExtensionMethodCannotHavePointerParameterSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipExtensionMethodMustBeDefinedInANonGenericStaticClass, "Extension method must be defined in a non-generic static class", new ExtensionMethodMustBeDefinedInANonGenericStaticClassSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipExtensionMethodMustBeDefinedInATopLevelStaticClass, "Extension method must be defined in a top level static class", new ExtensionMethodMustBeDefinedInATopLevelStaticClassSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipExtensionMethodThisParameterShouldBeFirst, "Parameter modifier 'this' should be the first parameter of extension method", new ExtensionMethodThisParameterShouldBeFirstSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotInheritFromSealedType, "Cannot inherit from sealed type", new CannotInheritFromSealedTypeSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotInheritFromSpecialValueTypeClass, "Cannot inherit from special class 'System.ValueType'", new CannotInheritFromSpecialValueTypeClassSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipInterfaceNameExpected, "Interface expected", new InterfaceNameExpectedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOnlyClassTypesCanContainDestructors, "Only class types can contain destructors", new OnlyClassTypesCanContainDestructorsSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOperatorMustBeDeclaredStaticAndPublic, "Operator must be declared static and public", new OperatorMustBeDeclaredStaticAndPublicSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipProtectedMemberDeclaredInSealedClass, "Protected member in sealed type will be private", new ProtectedMemberDeclaredInSealedClassSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipProtectedMemberDeclaredInStruct, "Protected member cannot be declared in struct", new ProtectedMemberDeclaredInStructSearcher()));
            // The description names both this and Me because the check runs for C# and Visual
            // Basic alike, and the text has to fit either language.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipThisKeywordIsNotValidInAStaticMember, "Keyword this/Me is not valid in a static member", new ThisKeywordIsNotValidInAStaticMemberSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipStaticConstructorsCannotHaveAccessModifiers, "Static constructors cannot have access modifiers", new StaticConstructorsCannotHaveAccessModifiersSearcher()));
            // The description contains escaped double quotes, so the keyword appears quoted in the
            // text the user sees. Other descriptions quote keywords with single quotes instead.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipBaseKeywordIsNotValidInAStaticMember, "Keyword \"base\" is not valid in a static member", new BaseKeywordIsNotValidInAStaticMemberSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipEventInInterfaceCannotHaveAddOrRemoveAccessors, "Interface events cannot have add or remove accessors", new EventInInterfaceCannotHaveAddOrRemoveAccessorsSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotCreateInstanceOfStaticClass, "Cannot create an instance of static class", new CannotCreateInstanceOfStaticClassSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipGenericTypeCannotDeriveFromAttribute, "Generic class cannot derive from Attribute", new GenericTypeCannotDeriveFromAttributeSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipInterfaceCannotContainConstructors, "Interface cannot contain constructors", new InterfaceCannotContainConstructorsSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipMethodMustHaveAReturnType, "Method must have a return type", new MethodMustHaveAReturnTypeSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipStaticConstructorsMustBeParameterless, "Static constructors must be parameterless", new StaticConstructorsMustBeParameterlessSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipPartialMethodCannotHaveOutParameters, "Partial method cannot have out parameters", new PartialMethodCannotHaveOutParametersSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipControlCannotLeaveTheBodyOfAFinallyClause, "Control cannot leave the body of a finally clause", new ControlCannotLeaveTheBodyOfAFinallyClauseSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipAnonymousMethodCannotHaveParamsParameter, "Anonymous method cannot have 'params' parameter", new AnonymousMethodCannotHaveParamsParameterSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipLambdaExpressionCannotHaveParamsParameter, "Lambda expression cannot have 'params' parameter", new LambdaExpressionCannotHaveParamsParameterSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOperatorCannotHaveParamsParameter, "Operator cannot have 'params' parameter", new OperatorCannotHaveParamsParameterSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipParamsParameterMustBeASingleDimensionalArray, "The params parameter must be a single dimensional array", new ParamsParameterMustBeASingleDimensionalArraySearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipParamsParameterMustBeTheLastParameterInAFormalParameterList, "The params parameter must be the last parameter in a formal parameter list", new ParamsParameterMustBeTheLastParameterInAFormalParameterListSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipAbstractMemberCannotDeclareABody, "Abstract member cannot declare a body", new AbstractMemberCannotDeclareABodySearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipExternMemberCannotDeclareABody, "Extern member cannot declare a body", new ExternMemberCannotDeclareABodySearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipInterfaceMemberCannotHaveADefinition, "Interface member cannot have a definition", new InterfaceMemberCannotHaveADefinitionSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern, "Member must declare a body because it is not marked abstract or extern", new MemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExternSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOperatorCannotBeAbstract, "Operator cannot be abstract", new OperatorCannotBeAbstractSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipConstructorMustDeclareABody, "Constructor must declare a body", new ConstructorMustDeclareABodySearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipDestructorMustDeclareABody, "Destructor must declare a body", new DestructorMustDeclareABodySearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOperatorMustDeclareABody, "Operator must declare a body", new OperatorMustDeclareABodySearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipArrayElementsCannotBeOfStaticType, "Array elements cannot be of static type", new ArrayElementsCannotBeOfStaticTypeSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipConstantCannotBeMarkedStatic, "Constant cannot be marked static", new ConstantCannotBeMarkedStaticSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotDeclareVariableOfStaticType, "Cannot declare variable of static type", new CannotDeclareVariableOfStaticTypeSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipOverloadedUnaryOperatorTakesOneParameter, "Overloaded unary operator takes one parameter", new OverloadedUnaryOperatorTakesOneParameterSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipPropertyCannotHaveVoidType, "Property cannot have void type", new PropertyCannotHaveVoidTypeSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantEmptyEventHandler, "Empty event handler", new RedundantEmptyEventHandlerSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotYieldInTheBodyOfACatchClause, "Cannot yield in the body of a catch clause", new CannotYieldInTheBodyOfACatchClauseSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotYieldInTheBodyOfAFinallyClause, "Cannot yield in the body of a finally clause", new CannotYieldInTheBodyOfAFinallyClauseSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotYieldInTheBodyOfATryBlockWithACatchClause, "Cannot yield in the body of a try block with a catch clause", new CannotYieldInTheBodyOfATryBlockWithACatchClauseSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipDelegateCannotBeStatic, "Delegate cannot be marked static", new DelegateCannotBeStaticSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantEmptySwitchStatement, "Empty switch statement", new RedundantEmptySwitchStatementSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantEmptyNamespaceDeclaration, "Empty namespace declaration", new RedundantEmptyNamespaceDeclarationSearcher()));
#if SOURCE_MODEL_HELPERS
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCaseStatementHasIncorrectIntegerRangeExpression, "Case statement has incorrect range of integers expression", new CaseStatementHasIncorrectIntegerRangeExpressionSearcher()));
#endif
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCanBeInitializedConditionally, "Can initialize conditionally", new CanBeInitializedConditionallySearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCannotInheritFromStaticClass, "Cannot inherit from static class", new CannotInheritFromStaticClassSearcher()));
            // This entry and the next share one searcher class and differ only in the Boolean
            // passed to its constructor. The flag is the sole thing that makes the two searchers
            // report different cases. Each is paired with its own provider field and description,
            // so swapping the arguments would swap which provider reports which case.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantTypeQualifier, "Redundant type qualifier", new RedundantTypeQualifierSearcher(true)));
            // This is the false-flag twin of the redundant type qualifier searcher above. Keep the
            // two entries paired if either one changes.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCanRemoveTypeQualifier, "Can remove type qualifier", new RedundantTypeQualifierSearcher(false)));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipNestedCodeCanBeFlattened, "Nested code can be flattened", new NestedCodeCanBeFlattenedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipImplicitVariableCanBeUsed, "Implicit variable can be used", new ImplicitVariableCanBeUsedSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipRedundantToStringCall, "Redundant ToString() call", new RedundantToStringCallSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipDeclarationCanBeMadeConstant, "Declaration can be a constant", new DeclarationCanBeMadeConstantSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipFieldCanBeMadeReadOnly, "Field can be read-only", new FieldCanBeMadeReadonlySearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipVirtualMemberCallInConstructor, "Virtual call in constructor", new VirtualMemberCallInConstructorSearcher()));
            // This entry and the two after it still use the C#-or-VB wrapper, so they are offered
            // in both languages.
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCanDeclareMvcView, "Can declare MVC View", new CanDeclareMvcViewSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipCanImplementBaseTypeConstructors, "Can implement base type constructors", new CanImplementBaseTypeConstructorsSearcher()));
            _Wrappers.Add(new CSharpOrVbCodeIssueWrapper(cipBaseTypeConstructorsAreNotImplemented, "Base type constructors are not implemented", new BaseTypeConstructorsAreNotImplementedSearcher()));
            // CSharpCodeIssueWrapper confines the checks below to C# alone. Their rules or syntax,
            // such as constructor chaining, indexer declarations and the ?? operator, are written
            // in C# terms.
            _Wrappers.Add(new CSharpCodeIssueWrapper(cipConstructorCannotCallItself, "Constructor cannot call itself", new ConstructorCannotCallItselfSearcher()));
            _Wrappers.Add(new CSharpCodeIssueWrapper(cipMemberNamesCannotBeTheSameAsEnclosingType, "Member names cannot be the same as their enclosing type", new MemberNamesCannotBeTheSameAsEnclosingTypeSearcher()));
            _Wrappers.Add(new CSharpCodeIssueWrapper(cipPartialMethodCannotHaveModifiers, "Partial method cannot have access modifiers or the virtual, abstract, override, new, sealed, or extern modifiers", new PartialMethodCannotHaveModifiersSearcher()));
            _Wrappers.Add(new CSharpCodeIssueWrapper(cipIndexerCannotBeStatic, "Indexer cannot be static", new IndexerCannotBeStaticSearcher()));
            // The null-coalescing operator is C# syntax, which is why this suggestion sits in the
            // C#-only group.
            _Wrappers.Add(new CSharpCodeIssueWrapper(cipNullCoalescingOperationCanBeUsed, "Null coalescing operation can be used", new NullCoalescingOperationCanBeUsedSearcher()));
            // MarkupCodeIssueWrapper covers markup sources. These searcher types are named through
            // the Searchers.Members namespace even though the file imports Searchers.Markup, so
            // new markup entries need the same explicit qualification unless the type is in an
            // imported namespace.
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipAssignmentGlobalVariable, "Assignment to Global Variable", new Searchers.Members.AssignmentToGlobalVariableSearcher()));
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipDuplicateLocalDeclration, "Duplicate local declaration", new Searchers.Members.DuplicateLocalDeclarationSearcher()));
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipDuplicatePropertyDeclaration, "Duplicate property declaration", new Searchers.Members.DuplicatePropertyDeclarationSearcher()));
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipOverridenLocal, "Hides declaration from the outer scope", new Searchers.Members.OverridenLocalDeclarationSearcher()));
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipSuspiciousThisUsage, "Suspicious use of 'this' qualifier", new Searchers.Members.ShadyThisUsageSearcher()));
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipThisInGlobalContext, "Redundant use of 'this' qualifier in the global context", new Searchers.Members.ThisQulifierInGlobalContextSearcher()));
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipUnassignedVariableUsage, "Possibly unassigned variable usage", new Searchers.Members.UnassignedVariableUsageSearcher()));
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipSuspiciousEqualToOperatorUsage, "Suspicious equal-to operator usage", new Searchers.Members.ShadyEqualToOperationUsageSearcher()));
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipSuspiciousInequalToOperatorUsage, "Suspicious unequal-to operator usage", new Searchers.Members.ShadyInequalToOperationUsageSearcher()));
            _Wrappers.Add(new MarkupCodeIssueWrapper(cipStatementIsNotTerminated, "Statement is not terminated", new Searchers.Members.StatementIsNotTerminatedSearcher()));
            // XamlCodeIssueWrapper restricts the remaining checks to XAML documents. Their
            // searchers are resolved without a namespace prefix, unlike the markup group above.
            _Wrappers.Add(new XamlCodeIssueWrapper(cipXamlObsoleteMemberUsage, "Member is obsolete", new XamlObsoleteMemberUsageSearcher()));
            _Wrappers.Add(new XamlCodeIssueWrapper(cipXamlUndeclaredStaticResource, "Undeclared static resource", new XamlUndeclaredStaticResourceSearcher()));
            _Wrappers.Add(new XamlCodeIssueWrapper(cipXamlDefaultValueUsed, "Default value may be assigned", new XamlDefaultValueUsedSearcher()));
        }
    }
}
