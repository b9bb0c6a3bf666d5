/*
 * Defines a CodeRush StandardPlugIn, tagged with the StandAloneCodeIssuesPlugIn attribute, that
 * keeps a list of CodeIssueWrapperBase objects and holds many provider fields of three kinds:
 * CodeIssueProvider, IssueProvider and CodeProvider. When the plug-in loads, InitializePlugIn runs
 * the base setup first, then CreateCodeIssueWrappers, and only after that assigns the issue
 * messages on the two CodeProvider fields. When it unloads, FinalizePlugIn runs the base teardown
 * and then ClearCodeIssueWrappers, so building and clearing the wrappers follow the host's load
 * and unload calls. No line here assigns the provider fields, yet InitializePlugIn dereferences
 * the two CodeProvider fields, so those two must be non-null before it runs.
 */
namespace CR_CodeIssueUI {
    using System.ComponentModel;
    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StaticAnalysisTools.StandAlone;

    [StandAloneCodeIssuesPlugIn]
    public partial class CodeIssueProviders : StandardPlugIn {
        /// <summary>
        /// Holds CodeIssueWrapperBase instances. No line here creates or fills the list, so it
        /// stays null, the field default, until something assigns it.
        /// </summary>
        List<CodeIssueWrapperBase> _Wrappers;
        /// <summary>
        /// Explicitly starts as null. No code here reads it or disposes anything through it.
        /// </summary>
        IContainer components = null;
        /// <summary>
        /// Each field typed CodeIssueProvider, from here through the block below, names one check.
        /// The methods here neither read nor assign any of them, so adding or removing one of these
        /// fields does not affect InitializePlugIn or FinalizePlugIn.
        /// </summary>
        CodeIssueProvider cipUnusedLocals;
        CodeIssueProvider cipUnusedMethod;
        CodeIssueProvider cipUndeclaredElement;
        CodeIssueProvider cipComplexMethod;
        CodeIssueProvider cipUnImplementedMember;
        CodeIssueProvider cipRedundantExplicitDelegateCreation;
        CodeIssueProvider cipRedundantConstructor;
        CodeIssueProvider cipRedundantDestructor;
        CodeIssueProvider cipMemberCanBeStatic;
        CodeIssueProvider cipPropertyCanBeAutoImplemented;
        CodeIssueProvider cipInitializerCanBeUsed;
        CodeIssueProvider cipDelegateCanBeReplacedWithLambda;
        CodeIssueProvider cipTypeCanBeMovedToSeparateFile;
        CodeIssueProvider cipMemberNamesCannotBeTheSameAsEnclosingType;
        CodeIssueProvider cipAbstractMemberCannotBeInNonabstractClass;
        CodeIssueProvider cipRedundantLambdaParameterExplicitTypeSpecification;
        CodeIssueProvider cipRedundantStringFormatCall;
        CodeIssueProvider cipRedundantFieldInitialization;
        CodeIssueProvider cipRedundantBaseConstructorCall;
        CodeIssueProvider cipForEachActionCanBeCalled;
        CodeIssueProvider cipRedundantElseStatement;
        CodeIssueProvider cipNullCoalescingOperationCanBeUsed;
        CodeIssueProvider cipTernaryExpressionCanBeUsed;
        CodeIssueProvider cipLocalIsNotDisposed;
        CodeIssueProvider cipStringCompareCanBeUsed;
        CodeIssueProvider cipStringFormatCanBeUsed;
        CodeIssueProvider cipEnvironmentNewLineCanBeUSed;
        CodeIssueProvider cipRedundantFinallyBlock;
        CodeIssueProvider cipUnusedTypeParameter;
        CodeIssueProvider cipSwitchMissesEnumElementCase;
        CodeIssueProvider cipSwitchMissesDefaultCase;
        CodeIssueProvider cipConstructorCannotCallItself;
        CodeIssueProvider cipTypeNameDoesNotCorrespondToFileName;
        CodeIssueProvider cipRedundantPrivateSetter;
        CodeIssueProvider cipUnusedSetter;
        CodeIssueProvider cipRedundantPartialModifier;
        CodeIssueProvider cipVirtualMemberCannotBePrivate;
        CodeIssueProvider cipCanInlineTemporaryVariable;
        CodeIssueProvider cipRedundantBaseQualifier;
        CodeIssueProvider cipRedundantThisQualifier;
        CodeIssueProvider cipVirtualMemberCannotBeDeclaredInSealedClass;
        CodeIssueProvider cipVirtualMemberCannotBeDeclaredInStructures;
        CodeIssueProvider cipAbstractMemberCannotBePrivate;
        CodeIssueProvider cipAbstractMemberCannotBeSealed;
        CodeIssueProvider cipAbstractMemberCannotBeVirtual;
        CodeIssueProvider cipOverrideMemberCannotBeVirtual;
        CodeIssueProvider cipOverrideMemberCannotBeNew;
        CodeIssueProvider cipOverrideMemberCannotChangeAccessRights;
        CodeIssueProvider cipOverrideMemberCannotInheritSealedMember;
        CodeIssueProvider cipStaticClassCannotBeAbstract;
        CodeIssueProvider cipStaticClassCannotBeSealed;
        CodeIssueProvider cipStaticClassCannotDeclareInstanceMember;
        CodeIssueProvider cipStaticClassMemberCannotBeProtected;
        CodeIssueProvider cipSealedMemberInSealedClass;
        CodeIssueProvider cipMemberCannotBeSealedNonOverride;
        CodeIssueProvider cipSealedClassCannotBeAbstract;
        CodeIssueProvider cipStructCannotContainParameterlessConstructor;
        CodeIssueProvider cipCannotCreateInstanceOfAbstractClass;
        CodeIssueProvider cipCannotCreateInstanceOfInterface;
        CodeIssueProvider cipEmptyGeneralCatchStatement;
        CodeIssueProvider cipTryStatementWithoutCatchOrFinally;
        CodeIssueProvider cipPartialMethodCannotHaveModifiers;
        CodeIssueProvider cipPartialMethodHasOnlySinglePart;
        CodeIssueProvider cipPartialMethodMustBeDeclaratedInPartialType;
        CodeIssueProvider cipExtensionMethodCannotHaveParameterArray;
        CodeIssueProvider cipExtensionMethodCannotHavePointerParameter;
        CodeIssueProvider cipExtensionMethodMustBeDefinedInANonGenericStaticClass;
        CodeIssueProvider cipExtensionMethodMustBeDefinedInATopLevelStaticClass;
        CodeIssueProvider cipExtensionMethodThisParameterShouldBeFirst;
        CodeIssueProvider cipCannotInheritFromSealedType;
        CodeIssueProvider cipCannotInheritFromSpecialValueTypeClass;
        CodeIssueProvider cipInterfaceNameExpected;
        CodeIssueProvider cipOnlyClassTypesCanContainDestructors;
        CodeIssueProvider cipOperatorMustBeDeclaredStaticAndPublic;
        CodeIssueProvider cipProtectedMemberDeclaredInSealedClass;
        CodeIssueProvider cipProtectedMemberDeclaredInStruct;
        CodeIssueProvider cipThisKeywordIsNotValidInAStaticMember;
        CodeIssueProvider cipStaticConstructorsCannotHaveAccessModifiers;
        CodeIssueProvider cipBaseKeywordIsNotValidInAStaticMember;
        CodeIssueProvider cipEventInInterfaceCannotHaveAddOrRemoveAccessors;
        CodeIssueProvider cipCannotCreateInstanceOfStaticClass;
        CodeIssueProvider cipGenericTypeCannotDeriveFromAttribute;
        CodeIssueProvider cipInterfaceCannotContainConstructors;
        CodeIssueProvider cipMethodMustHaveAReturnType;
        CodeIssueProvider cipStaticConstructorsMustBeParameterless;
        CodeIssueProvider cipPartialMethodCannotHaveOutParameters;
        CodeIssueProvider cipControlCannotLeaveTheBodyOfAFinallyClause;
        CodeIssueProvider cipIndexerCannotBeStatic;
        CodeIssueProvider cipAnonymousMethodCannotHaveParamsParameter;
        CodeIssueProvider cipLambdaExpressionCannotHaveParamsParameter;
        CodeIssueProvider cipOperatorCannotHaveParamsParameter;
        CodeIssueProvider cipParamsParameterMustBeASingleDimensionalArray;
        CodeIssueProvider cipParamsParameterMustBeTheLastParameterInAFormalParameterList;
        CodeIssueProvider cipAbstractMemberCannotDeclareABody;
        CodeIssueProvider cipExternMemberCannotDeclareABody;
        CodeIssueProvider cipInterfaceMemberCannotHaveADefinition;
        CodeIssueProvider cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern;
        CodeIssueProvider cipOperatorCannotBeAbstract;
        CodeIssueProvider cipConstructorMustDeclareABody;
        CodeIssueProvider cipDestructorMustDeclareABody;
        CodeIssueProvider cipOperatorMustDeclareABody;
        CodeIssueProvider cipArrayElementsCannotBeOfStaticType;
        CodeIssueProvider cipConstantCannotBeMarkedStatic;
        CodeIssueProvider cipCannotDeclareVariableOfStaticType;
        CodeIssueProvider cipOverloadedUnaryOperatorTakesOneParameter;
        CodeIssueProvider cipPropertyCannotHaveVoidType;
        CodeIssueProvider cipCaseStatementCanBeUsed;
        CodeIssueProvider cipRedundantEmptyEventHandler;
        CodeIssueProvider cipCanCombineInitializationAndDeclaration;
        CodeIssueProvider cipCannotYieldInTheBodyOfACatchClause;
        CodeIssueProvider cipCannotYieldInTheBodyOfAFinallyClause;
        CodeIssueProvider cipCannotYieldInTheBodyOfATryBlockWithACatchClause;
        CodeIssueProvider cipDelegateCannotBeStatic;
        CodeIssueProvider cipRedundantEmptySwitchStatement;
        CodeIssueProvider cipRedundantEmptyNamespaceDeclaration;
        CodeIssueProvider cipCaseStatementHasIncorrectIntegerRangeExpression;
        CodeIssueProvider cipCanBeInitializedConditionally;
        CodeIssueProvider cipCannotInheritFromStaticClass;
        CodeIssueProvider cipRedundantTypeQualifier;
        CodeIssueProvider cipCanRemoveTypeQualifier;
        CodeIssueProvider cipNestedCodeCanBeFlattened;
        CodeIssueProvider cipImplicitVariableCanBeUsed;
        CodeIssueProvider cipRedundantToStringCall;
        CodeIssueProvider cipDeclarationCanBeMadeConstant;
        CodeIssueProvider cipFieldCanBeMadeReadOnly;
        CodeIssueProvider cipVirtualMemberCallInConstructor;
        CodeIssueProvider cipCanDeclareMvcView;
        CodeIssueProvider cipCanImplementBaseTypeConstructors;
        CodeIssueProvider cipBaseTypeConstructorsAreNotImplemented;

        /// <summary>
        /// These fields are typed IssueProvider rather than CodeIssueProvider, so they are a
        /// separate provider kind from the large block above. Code that handles CodeIssueProvider
        /// instances does not take them without a conversion.
        /// </summary>
        IssueProvider cipAssignmentGlobalVariable;
        IssueProvider cipDuplicateLocalDeclration;
        IssueProvider cipOverridenLocal;
        IssueProvider cipDuplicatePropertyDeclaration;
        IssueProvider cipSuspiciousThisUsage;
        IssueProvider cipThisInGlobalContext;
        IssueProvider cipUnassignedVariableUsage;
        IssueProvider cipSuspiciousEqualToOperatorUsage;
        IssueProvider cipSuspiciousInequalToOperatorUsage;
        IssueProvider cipStatementIsNotTerminated;
        /// <summary>
        /// The two CodeProvider fields are the only providers that InitializePlugIn touches: it
        /// sets their CodeIssueMessage text on every load.
        /// </summary>
        CodeProvider cpDeclareMissingCaseStatements;
        CodeProvider cpDeclareDefaultCaseBranch;

        /// <summary>
        /// Typed CodeIssueProvider like the large block above, but declared apart from it, next to
        /// the IssueProvider fields that follow.
        /// </summary>
        CodeIssueProvider cipCatchBlockSimlyReThrow;
        IssueProvider cipXamlUndeclaredStaticResource;
        IssueProvider cipXamlObsoleteMemberUsage;
        IssueProvider cipXamlDefaultValueUsed;


        /// <summary>
        /// The host calls this when the plug-in loads. The base initialization runs before any of
        /// this class's own work, so StandardPlugIn setup has finished before
        /// CreateCodeIssueWrappers is called.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            // Runs before the message assignments below. If it throws, neither CodeIssueMessage is
            // set and the remaining initialization is skipped.
            CreateCodeIssueWrappers();
            // Assigns a fixed literal on every load. Writing the property dereferences the field,
            // so a null provider throws NullReferenceException here and stops initialization
            // before the default-branch message is set.
            cpDeclareMissingCaseStatements.CodeIssueMessage = "Case statements do not explicitly handle all enum values";
            // Same pattern for the default-branch provider. Both messages are plain string
            // literals, so changing the wording means editing these lines directly.
            cpDeclareDefaultCaseBranch.CodeIssueMessage = "Default branch is missing";
        }
        /// <summary>
        /// The host calls this when the plug-in unloads. As in InitializePlugIn, the base step runs
        /// first and this class's own cleanup follows.
        /// </summary>
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
            // Pairs with CreateCodeIssueWrappers in InitializePlugIn. The CodeIssueMessage texts
            // set on load are not reset here, so a later InitializePlugIn call simply assigns them
            // again.
            ClearCodeIssueWrappers();
        }
    }
}
