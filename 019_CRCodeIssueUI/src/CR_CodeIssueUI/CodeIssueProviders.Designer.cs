namespace CR_CodeIssueUI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;

    using DevExpress.CodeRush.StaticAnalysisTools.StandAlone;

    public partial class CodeIssueProviders : StandardPlugIn
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeIssueProviders));
            this.cipUnusedLocals = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipUnusedMethod = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipUndeclaredElement = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipComplexMethod = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipUnImplementedMember = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantExplicitDelegateCreation = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantConstructor = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantDestructor = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipMemberCanBeStatic = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipPropertyCanBeAutoImplemented = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipInitializerCanBeUsed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipDelegateCanBeReplacedWithLambda = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipTypeCanBeMovedToSeparateFile = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipMemberNamesCannotBeTheSameAsEnclosingType = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipAbstractMemberCannotBeInNonabstractClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantLambdaParameterExplicitTypeSpecification = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantStringFormatCall = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantFieldInitialization = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantBaseConstructorCall = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipForEachActionCanBeCalled = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantElseStatement = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipNullCoalescingOperationCanBeUsed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipTernaryExpressionCanBeUsed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipLocalIsNotDisposed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipStringCompareCanBeUsed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipStringFormatCanBeUsed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipEnvironmentNewLineCanBeUSed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantFinallyBlock = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipUnusedTypeParameter = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipSwitchMissesEnumElementCase = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipSwitchMissesDefaultCase = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipConstructorCannotCallItself = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipTypeNameDoesNotCorrespondToFileName = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantPrivateSetter = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipUnusedSetter = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantPartialModifier = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipVirtualMemberCannotBePrivate = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCanInlineTemporaryVariable = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantBaseQualifier = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantThisQualifier = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipVirtualMemberCannotBeDeclaredInSealedClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipVirtualMemberCannotBeDeclaredInStructures = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipAbstractMemberCannotBePrivate = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipAbstractMemberCannotBeSealed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipAbstractMemberCannotBeVirtual = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOverrideMemberCannotBeVirtual = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOverrideMemberCannotBeNew = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOverrideMemberCannotChangeAccessRights = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOverrideMemberCannotInheritSealedMember = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipStaticClassCannotBeAbstract = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipStaticClassCannotBeSealed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipStaticClassCannotDeclareInstanceMember = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipStaticClassMemberCannotBeProtected = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipSealedMemberInSealedClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipMemberCannotBeSealedNonOverride = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipSealedClassCannotBeAbstract = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipStructCannotContainParameterlessConstructor = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotCreateInstanceOfAbstractClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotCreateInstanceOfInterface = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipEmptyGeneralCatchStatement = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipTryStatementWithoutCatchOrFinally = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipPartialMethodCannotHaveModifiers = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipPartialMethodHasOnlySinglePart = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipPartialMethodMustBeDeclaratedInPartialType = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipExtensionMethodCannotHaveParameterArray = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipExtensionMethodCannotHavePointerParameter = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipExtensionMethodThisParameterShouldBeFirst = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotInheritFromSealedType = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotInheritFromSpecialValueTypeClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipInterfaceNameExpected = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOnlyClassTypesCanContainDestructors = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOperatorMustBeDeclaredStaticAndPublic = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipProtectedMemberDeclaredInSealedClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipProtectedMemberDeclaredInStruct = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipThisKeywordIsNotValidInAStaticMember = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipStaticConstructorsCannotHaveAccessModifiers = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipBaseKeywordIsNotValidInAStaticMember = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotCreateInstanceOfStaticClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipGenericTypeCannotDeriveFromAttribute = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipInterfaceCannotContainConstructors = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipMethodMustHaveAReturnType = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipStaticConstructorsMustBeParameterless = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipPartialMethodCannotHaveOutParameters = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipControlCannotLeaveTheBodyOfAFinallyClause = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipIndexerCannotBeStatic = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipAnonymousMethodCannotHaveParamsParameter = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipLambdaExpressionCannotHaveParamsParameter = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOperatorCannotHaveParamsParameter = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipParamsParameterMustBeASingleDimensionalArray = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipAbstractMemberCannotDeclareABody = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipExternMemberCannotDeclareABody = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipInterfaceMemberCannotHaveADefinition = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOperatorCannotBeAbstract = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipConstructorMustDeclareABody = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipDestructorMustDeclareABody = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOperatorMustDeclareABody = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipArrayElementsCannotBeOfStaticType = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipConstantCannotBeMarkedStatic = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotDeclareVariableOfStaticType = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipOverloadedUnaryOperatorTakesOneParameter = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipPropertyCannotHaveVoidType = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCaseStatementCanBeUsed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantEmptyEventHandler = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCanCombineInitializationAndDeclaration = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotYieldInTheBodyOfACatchClause = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotYieldInTheBodyOfAFinallyClause = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipDelegateCannotBeStatic = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantEmptySwitchStatement = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantEmptyNamespaceDeclaration = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCaseStatementHasIncorrectIntegerRangeExpression = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCanBeInitializedConditionally = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCannotInheritFromStaticClass = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantTypeQualifier = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCanRemoveTypeQualifier = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipNestedCodeCanBeFlattened = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipImplicitVariableCanBeUsed = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipRedundantToStringCall = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipDeclarationCanBeMadeConstant = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipFieldCanBeMadeReadOnly = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipVirtualMemberCallInConstructor = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCanDeclareMvcView = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipCanImplementBaseTypeConstructors = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipBaseTypeConstructorsAreNotImplemented = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipAssignmentGlobalVariable = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipDuplicateLocalDeclration = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipOverridenLocal = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipDuplicatePropertyDeclaration = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipSuspiciousThisUsage = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipThisInGlobalContext = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipUnassignedVariableUsage = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipSuspiciousEqualToOperatorUsage = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipSuspiciousInequalToOperatorUsage = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipStatementIsNotTerminated = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cpDeclareMissingCaseStatements = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareDefaultCaseBranch = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cipCatchBlockSimlyReThrow = new DevExpress.CodeRush.Core.CodeIssueProvider(this.components);
            this.cipXamlObsoleteMemberUsage = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipXamlUndeclaredStaticResource = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            this.cipXamlDefaultValueUsed = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnusedLocals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnusedMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUndeclaredElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipComplexMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnImplementedMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantExplicitDelegateCreation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantConstructor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantDestructor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMemberCanBeStatic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPropertyCanBeAutoImplemented)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipInitializerCanBeUsed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDelegateCanBeReplacedWithLambda)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipTypeCanBeMovedToSeparateFile)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMemberNamesCannotBeTheSameAsEnclosingType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeInNonabstractClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantLambdaParameterExplicitTypeSpecification)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantStringFormatCall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantFieldInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantBaseConstructorCall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipForEachActionCanBeCalled)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantElseStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipNullCoalescingOperationCanBeUsed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipTernaryExpressionCanBeUsed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipLocalIsNotDisposed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStringCompareCanBeUsed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStringFormatCanBeUsed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipEnvironmentNewLineCanBeUSed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantFinallyBlock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnusedTypeParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSwitchMissesEnumElementCase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSwitchMissesDefaultCase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipConstructorCannotCallItself)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipTypeNameDoesNotCorrespondToFileName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantPrivateSetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnusedSetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantPartialModifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBePrivate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanInlineTemporaryVariable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantBaseQualifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantThisQualifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBeDeclaredInSealedClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBeDeclaredInStructures)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBePrivate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeSealed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeVirtual)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotBeVirtual)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotBeNew)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotChangeAccessRights)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotInheritSealedMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotBeAbstract)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotBeSealed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotDeclareInstanceMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticClassMemberCannotBeProtected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSealedMemberInSealedClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMemberCannotBeSealedNonOverride)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSealedClassCannotBeAbstract)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStructCannotContainParameterlessConstructor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfAbstractClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfInterface)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipEmptyGeneralCatchStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipTryStatementWithoutCatchOrFinally)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodCannotHaveModifiers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodHasOnlySinglePart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodMustBeDeclaratedInPartialType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodCannotHaveParameterArray)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodCannotHavePointerParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodThisParameterShouldBeFirst)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromSealedType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromSpecialValueTypeClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipInterfaceNameExpected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOnlyClassTypesCanContainDestructors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOperatorMustBeDeclaredStaticAndPublic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipProtectedMemberDeclaredInSealedClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipProtectedMemberDeclaredInStruct)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipThisKeywordIsNotValidInAStaticMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticConstructorsCannotHaveAccessModifiers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipBaseKeywordIsNotValidInAStaticMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfStaticClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipGenericTypeCannotDeriveFromAttribute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipInterfaceCannotContainConstructors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMethodMustHaveAReturnType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticConstructorsMustBeParameterless)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodCannotHaveOutParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipControlCannotLeaveTheBodyOfAFinallyClause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipIndexerCannotBeStatic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAnonymousMethodCannotHaveParamsParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipLambdaExpressionCannotHaveParamsParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOperatorCannotHaveParamsParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipParamsParameterMustBeASingleDimensionalArray)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotDeclareABody)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExternMemberCannotDeclareABody)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipInterfaceMemberCannotHaveADefinition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOperatorCannotBeAbstract)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipConstructorMustDeclareABody)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDestructorMustDeclareABody)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOperatorMustDeclareABody)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipArrayElementsCannotBeOfStaticType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipConstantCannotBeMarkedStatic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotDeclareVariableOfStaticType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverloadedUnaryOperatorTakesOneParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPropertyCannotHaveVoidType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCaseStatementCanBeUsed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptyEventHandler)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanCombineInitializationAndDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfACatchClause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfAFinallyClause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDelegateCannotBeStatic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptySwitchStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptyNamespaceDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCaseStatementHasIncorrectIntegerRangeExpression)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanBeInitializedConditionally)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromStaticClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantTypeQualifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanRemoveTypeQualifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipNestedCodeCanBeFlattened)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipImplicitVariableCanBeUsed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantToStringCall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDeclarationCanBeMadeConstant)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipFieldCanBeMadeReadOnly)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCallInConstructor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanDeclareMvcView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanImplementBaseTypeConstructors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipBaseTypeConstructorsAreNotImplemented)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAssignmentGlobalVariable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDuplicateLocalDeclration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverridenLocal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDuplicatePropertyDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSuspiciousThisUsage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipThisInGlobalContext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnassignedVariableUsage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSuspiciousEqualToOperatorUsage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSuspiciousInequalToOperatorUsage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStatementIsNotTerminated)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareMissingCaseStatements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareDefaultCaseBranch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCatchBlockSimlyReThrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipXamlObsoleteMemberUsage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipXamlUndeclaredStaticResource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipXamlDefaultValueUsed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cipUnusedLocals
            // 
            this.cipUnusedLocals.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipUnusedLocals.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipUnusedLocals.DefaultMetricWeight = 8D;
            this.cipUnusedLocals.Description = "The variable has no references and can be removed, which may improve readability." +
    "";
            this.cipUnusedLocals.ProviderName = "UnusedLocal";
            this.cipUnusedLocals.Register = true;
            // 
            // cipUnusedMethod
            // 
            this.cipUnusedMethod.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipUnusedMethod.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipUnusedMethod.DefaultMetricWeight = 10D;
            this.cipUnusedMethod.Description = "The member has no references and can be removed, which may improve readability.";
            this.cipUnusedMethod.ProviderName = "UnusedMethod";
            this.cipUnusedMethod.Register = true;
            // 
            // cipUndeclaredElement
            // 
            this.cipUndeclaredElement.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipUndeclaredElement.Description = "This element is undeclared.";
            this.cipUndeclaredElement.ProviderName = "UndeclaredElement";
            this.cipUndeclaredElement.Register = true;
            // 
            // cipComplexMethod
            // 
            this.cipComplexMethod.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.CodeSmell;
            this.cipComplexMethod.Description = "This member is complex and may be more useful and easier to read if broken down i" +
    "nto smaller methods.";
            this.cipComplexMethod.ProviderName = "ComplexMethod";
            this.cipComplexMethod.Register = true;
            // 
            // cipUnImplementedMember
            // 
            this.cipUnImplementedMember.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Warning;
            this.cipUnImplementedMember.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipUnImplementedMember.DefaultMetricWeight = 20D;
            this.cipUnImplementedMember.Description = "The member is not implemented and may be a sign of incomplete code.";
            this.cipUnImplementedMember.ProviderName = "UnImplementedMember";
            this.cipUnImplementedMember.Register = true;
            // 
            // cipRedundantExplicitDelegateCreation
            // 
            this.cipRedundantExplicitDelegateCreation.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipRedundantExplicitDelegateCreation.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantExplicitDelegateCreation.DefaultMetricWeight = 5D;
            this.cipRedundantExplicitDelegateCreation.Description = "The explicit delegate creation is redundant and can be removed, which may improve " +
    "readability.";
            this.cipRedundantExplicitDelegateCreation.ProviderName = "RedundantExplicitDelegateCreation";
            this.cipRedundantExplicitDelegateCreation.Register = true;
            // 
            // cipRedundantConstructor
            // 
            this.cipRedundantConstructor.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipRedundantConstructor.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantConstructor.DefaultMetricWeight = 10D;
            this.cipRedundantConstructor.Description = "The redundant constructor can be removed, which may improve readability.";
            this.cipRedundantConstructor.ProviderName = "RedundantConstructor";
            this.cipRedundantConstructor.Register = true;
            // 
            // cipRedundantDestructor
            // 
            this.cipRedundantDestructor.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantDestructor.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantDestructor.DefaultMetricWeight = 10D;
            this.cipRedundantDestructor.Description = "The redundant destructor can be removed, which may improve readability.";
            this.cipRedundantDestructor.ProviderName = "RedundantDestructor";
            this.cipRedundantDestructor.Register = true;
            // 
            // cipMemberCanBeStatic
            // 
            this.cipMemberCanBeStatic.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipMemberCanBeStatic.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipMemberCanBeStatic.DefaultMetricWeight = 10D;
            this.cipMemberCanBeStatic.Description = "The instance member can be made static, which increases the scope at which it may" +
    " be called.";
            this.cipMemberCanBeStatic.ProviderName = "MemberCanBeStatic";
            this.cipMemberCanBeStatic.Register = true;
            // 
            // cipPropertyCanBeAutoImplemented
            // 
            this.cipPropertyCanBeAutoImplemented.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipPropertyCanBeAutoImplemented.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipPropertyCanBeAutoImplemented.DefaultMetricWeight = 20D;
            this.cipPropertyCanBeAutoImplemented.Description = "The simple property can be more simply declared as auto-implemented, removing the " +
    "backing store, which may improve readability.";
            this.cipPropertyCanBeAutoImplemented.ProviderName = "PropertyCanBeAutoImplemented";
            this.cipPropertyCanBeAutoImplemented.Register = true;
            // 
            // cipInitializerCanBeUsed
            // 
            this.cipInitializerCanBeUsed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipInitializerCanBeUsed.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipInitializerCanBeUsed.DefaultMetricWeight = 5D;
            this.cipInitializerCanBeUsed.Description = "The instantiation and subsequent property assignments can be converted into an in" +
    "itializer expression, which is more compact and may improve readability.";
            this.cipInitializerCanBeUsed.ProviderName = "InitializerCanBeUsed";
            this.cipInitializerCanBeUsed.Register = true;
            // 
            // cipDelegateCanBeReplacedWithLambda
            // 
            this.cipDelegateCanBeReplacedWithLambda.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipDelegateCanBeReplacedWithLambda.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipDelegateCanBeReplacedWithLambda.DefaultMetricWeight = 15D;
            this.cipDelegateCanBeReplacedWithLambda.Description = "The anonymous method expression can replaced with a lambda expression, which may " +
    "improve readability.";
            this.cipDelegateCanBeReplacedWithLambda.ProviderName = "DelegateCanBeReplacedWithLambda";
            this.cipDelegateCanBeReplacedWithLambda.Register = true;
            // 
            // cipTypeCanBeMovedToSeparateFile
            // 
            this.cipTypeCanBeMovedToSeparateFile.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipTypeCanBeMovedToSeparateFile.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipTypeCanBeMovedToSeparateFile.DefaultMetricWeight = 5D;
            this.cipTypeCanBeMovedToSeparateFile.Description = "The type can be moved to a separate file, reducing the number of types in this fi" +
    "le. This may improve readability and make it easier to find and work with types " +
    "as application complexity increases.";
            this.cipTypeCanBeMovedToSeparateFile.ProviderName = "TypeCanBeMovedToSeparateFile";
            this.cipTypeCanBeMovedToSeparateFile.Register = true;
            // 
            // cipMemberNamesCannotBeTheSameAsEnclosingType
            // 
            this.cipMemberNamesCannotBeTheSameAsEnclosingType.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipMemberNamesCannotBeTheSameAsEnclosingType.Description = "Members names must not match the name of their enclosing type.";
            this.cipMemberNamesCannotBeTheSameAsEnclosingType.ProviderName = "MemberNamesCannotBeTheSameAsEnclosingType";
            this.cipMemberNamesCannotBeTheSameAsEnclosingType.Register = true;
            // 
            // cipAbstractMemberCannotBeInNonabstractClass
            // 
            this.cipAbstractMemberCannotBeInNonabstractClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipAbstractMemberCannotBeInNonabstractClass.Description = "The class that holds this abstract member must be marked as abstract.";
            this.cipAbstractMemberCannotBeInNonabstractClass.ProviderName = "AbstractMembersCannotBeInNonabstractClass";
            this.cipAbstractMemberCannotBeInNonabstractClass.Register = true;
            // 
            // cipRedundantLambdaParameterExplicitTypeSpecification
            // 
            this.cipRedundantLambdaParameterExplicitTypeSpecification.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantLambdaParameterExplicitTypeSpecification.Description = "The type specifier to the lambda expression parameter is redundant and can be rem" +
    "oved, which may improve readability.";
            this.cipRedundantLambdaParameterExplicitTypeSpecification.ProviderName = "RedundantLambdaParameterExplicitTypeSpecification";
            this.cipRedundantLambdaParameterExplicitTypeSpecification.Register = true;
            // 
            // cipRedundantStringFormatCall
            // 
            this.cipRedundantStringFormatCall.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantStringFormatCall.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantStringFormatCall.DefaultMetricWeight = 15D;
            this.cipRedundantStringFormatCall.Description = "The redundant String.Format call (having only one argument) can be removed, which m" +
    "ay improve readability.";
            this.cipRedundantStringFormatCall.ProviderName = "RedundantStringFormatCall";
            this.cipRedundantStringFormatCall.Register = true;
            // 
            // cipRedundantFieldInitialization
            // 
            this.cipRedundantFieldInitialization.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantFieldInitialization.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantFieldInitialization.DefaultMetricWeight = 5D;
            this.cipRedundantFieldInitialization.Description = "The fields initialization is redundant and can be removed.";
            this.cipRedundantFieldInitialization.ProviderName = "RedundantFieldInitialization";
            this.cipRedundantFieldInitialization.Register = true;
            // 
            // cipRedundantBaseConstructorCall
            // 
            this.cipRedundantBaseConstructorCall.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantBaseConstructorCall.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantBaseConstructorCall.DefaultMetricWeight = 10D;
            this.cipRedundantBaseConstructorCall.Description = "The call to the base constructor can be removed, which may improve readability.";
            this.cipRedundantBaseConstructorCall.ProviderName = "RedundantBaseConstructorCall";
            this.cipRedundantBaseConstructorCall.Register = true;
            // 
            // cipForEachActionCanBeCalled
            // 
            this.cipForEachActionCanBeCalled.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipForEachActionCanBeCalled.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipForEachActionCanBeCalled.DefaultMetricWeight = 15D;
            this.cipForEachActionCanBeCalled.Description = "The code block of the List iteration can be converted to an anonymous method which" +
    " can be passed as the Action delegate to the List<T>.ForEach method, which may " +
    "improve readability.";
            this.cipForEachActionCanBeCalled.ProviderName = "ForEachActionCanBeCalled";
            this.cipForEachActionCanBeCalled.Register = true;
            // 
            // cipRedundantElseStatement
            // 
            this.cipRedundantElseStatement.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantElseStatement.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantElseStatement.DefaultMetricWeight = 15D;
            this.cipRedundantElseStatement.Description = "The else statement is redundant and can be removed.";
            this.cipRedundantElseStatement.ProviderName = "RedundantElseStatement";
            this.cipRedundantElseStatement.Register = true;
            // 
            // cipNullCoalescingOperationCanBeUsed
            // 
            this.cipNullCoalescingOperationCanBeUsed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipNullCoalescingOperationCanBeUsed.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipNullCoalescingOperationCanBeUsed.DefaultMetricWeight = 15D;
            this.cipNullCoalescingOperationCanBeUsed.Description = "The ternary expression can be expressed as a null coalescing operation, which may" +
    " improve readability.";
            this.cipNullCoalescingOperationCanBeUsed.ProviderName = "Null coalescing operation can be used";
            this.cipNullCoalescingOperationCanBeUsed.Register = true;
            // 
            // cipTernaryExpressionCanBeUsed
            // 
            this.cipTernaryExpressionCanBeUsed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipTernaryExpressionCanBeUsed.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipTernaryExpressionCanBeUsed.DefaultMetricWeight = 5D;
            this.cipTernaryExpressionCanBeUsed.Description = "The conditional statement can be converted to a ternary expression, which tends to" +
    " be more compact and may improve readability.";
            this.cipTernaryExpressionCanBeUsed.ProviderName = "Ternary expression can be used";
            this.cipTernaryExpressionCanBeUsed.Register = true;
            // 
            // cipLocalIsNotDisposed
            // 
            this.cipLocalIsNotDisposed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Warning;
            this.cipLocalIsNotDisposed.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipLocalIsNotDisposed.DefaultMetricWeight = 200D;
            this.cipLocalIsNotDisposed.Description = "The local variable implements the IDisposable interface and it is not disposed in" +
    "side this method. This may be a sign of incomplete code.";
            this.cipLocalIsNotDisposed.ProviderName = "Local is not disposed";
            this.cipLocalIsNotDisposed.Register = true;
            // 
            // cipStringCompareCanBeUsed
            // 
            this.cipStringCompareCanBeUsed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipStringCompareCanBeUsed.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipStringCompareCanBeUsed.DefaultMetricWeight = 5D;
            this.cipStringCompareCanBeUsed.Description = "The string comparison can be replaced with String.Compare call, which may improve" +
    " readability and offer additional options for comparison.";
            this.cipStringCompareCanBeUsed.ProviderName = "String.Compare can be used";
            this.cipStringCompareCanBeUsed.Register = true;
            // 
            // cipStringFormatCanBeUsed
            // 
            this.cipStringFormatCanBeUsed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipStringFormatCanBeUsed.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipStringFormatCanBeUsed.DefaultMetricWeight = 5D;
            this.cipStringFormatCanBeUsed.Description = "The string composition can be converted into a single String.Format call, which c" +
    "an improve readability and prepare code for localization.";
            this.cipStringFormatCanBeUsed.ProviderName = "String.Format can be used";
            this.cipStringFormatCanBeUsed.Register = true;
            // 
            // cipEnvironmentNewLineCanBeUSed
            // 
            this.cipEnvironmentNewLineCanBeUSed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipEnvironmentNewLineCanBeUSed.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipEnvironmentNewLineCanBeUSed.DefaultMetricWeight = 5D;
            this.cipEnvironmentNewLineCanBeUSed.Description = "The carriage return line feed string can be converted to a call to Environment.New" +
    "Line, which may improve readability and portability.";
            this.cipEnvironmentNewLineCanBeUSed.ProviderName = "Environment.NewLine can be used";
            this.cipEnvironmentNewLineCanBeUSed.Register = true;
            // 
            // cipRedundantFinallyBlock
            // 
            this.cipRedundantFinallyBlock.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantFinallyBlock.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantFinallyBlock.DefaultMetricWeight = 10D;
            this.cipRedundantFinallyBlock.Description = "The finally block is empty and can be removed.";
            this.cipRedundantFinallyBlock.ProviderName = "RedundantFinallyBlock";
            this.cipRedundantFinallyBlock.Register = true;
            // 
            // cipUnusedTypeParameter
            // 
            this.cipUnusedTypeParameter.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipUnusedTypeParameter.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipUnusedTypeParameter.DefaultMetricWeight = 8D;
            this.cipUnusedTypeParameter.Description = "The type parameter to this generic class or method is not referenced within its s" +
    "cope and can be removed, which may improve readability.";
            this.cipUnusedTypeParameter.ProviderName = "UnusedTypeParameter";
            this.cipUnusedTypeParameter.Register = true;
            // 
            // cipSwitchMissesEnumElementCase
            // 
            this.cipSwitchMissesEnumElementCase.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipSwitchMissesEnumElementCase.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipSwitchMissesEnumElementCase.DefaultMetricWeight = 20D;
            this.cipSwitchMissesEnumElementCase.Description = "The switch or select statement handles only a subset of the possible enum values i" +
    "t\'s checking for. This may be a sign of incomplete code.";
            this.cipSwitchMissesEnumElementCase.ProviderName = "SwitchMissesEnumElementCase";
            this.cipSwitchMissesEnumElementCase.Register = true;
            // 
            // cipSwitchMissesDefaultCase
            // 
            this.cipSwitchMissesDefaultCase.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipSwitchMissesDefaultCase.Description = "The switch or select statement is missing a default branch and may be unintentiona" +
    "l.";
            this.cipSwitchMissesDefaultCase.ProviderName = "SwitchMissesDefaultCase";
            this.cipSwitchMissesDefaultCase.Register = true;
            // 
            // cipConstructorCannotCallItself
            // 
            this.cipConstructorCannotCallItself.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipConstructorCannotCallItself.Description = "Constructors may not include an initializer that calls itself.";
            this.cipConstructorCannotCallItself.ProviderName = "Constructor can not call itself";
            this.cipConstructorCannotCallItself.Register = true;
            // 
            // cipTypeNameDoesNotCorrespondToFileName
            // 
            this.cipTypeNameDoesNotCorrespondToFileName.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipTypeNameDoesNotCorrespondToFileName.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipTypeNameDoesNotCorrespondToFileName.DefaultMetricWeight = 20D;
            this.cipTypeNameDoesNotCorrespondToFileName.Description = resources.GetString("cipTypeNameDoesNotCorrespondToFileName.Description");
            this.cipTypeNameDoesNotCorrespondToFileName.ProviderName = "TypeNameDoesNotCorrespondToFileName";
            this.cipTypeNameDoesNotCorrespondToFileName.Register = true;
            // 
            // cipRedundantPrivateSetter
            // 
            this.cipRedundantPrivateSetter.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantPrivateSetter.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantPrivateSetter.DefaultMetricWeight = 10D;
            this.cipRedundantPrivateSetter.Description = "The private setter simply assigns a value to the field and can be removed without" +
    " side-effects, which may improve readability.";
            this.cipRedundantPrivateSetter.ProviderName = "RedundantPrivateSetter";
            this.cipRedundantPrivateSetter.Register = true;
            // 
            // cipUnusedSetter
            // 
            this.cipUnusedSetter.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipUnusedSetter.Description = "The property setter has no references and can be removed, which may improve reada" +
    "bility.";
            this.cipUnusedSetter.ProviderName = "UnusedSetter";
            this.cipUnusedSetter.Register = true;
            // 
            // cipRedundantPartialModifier
            // 
            this.cipRedundantPartialModifier.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantPartialModifier.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantPartialModifier.DefaultMetricWeight = 50D;
            this.cipRedundantPartialModifier.Description = "The partial class has only one declaration part, and does not need to be declared " +
    "as partial.";
            this.cipRedundantPartialModifier.ProviderName = "RedundantPartialModifier";
            this.cipRedundantPartialModifier.Register = true;
            // 
            // cipVirtualMemberCannotBePrivate
            // 
            this.cipVirtualMemberCannotBePrivate.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipVirtualMemberCannotBePrivate.Description = "Virtual members must have a visibility greater than private.";
            this.cipVirtualMemberCannotBePrivate.ProviderName = "VirtualMembersCannotBePrivate";
            this.cipVirtualMemberCannotBePrivate.Register = true;
            // 
            // cipCanInlineTemporaryVariable
            // 
            this.cipCanInlineTemporaryVariable.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipCanInlineTemporaryVariable.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipCanInlineTemporaryVariable.DefaultMetricWeight = 5D;
            this.cipCanInlineTemporaryVariable.Description = "The expression assigned to the temporary variable that is used only once can be i" +
    "nlined, which may improve readability.";
            this.cipCanInlineTemporaryVariable.ProviderName = "CanInlineTemporaryVariable";
            this.cipCanInlineTemporaryVariable.Register = true;
            // 
            // cipRedundantBaseQualifier
            // 
            this.cipRedundantBaseQualifier.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantBaseQualifier.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantBaseQualifier.DefaultMetricWeight = 5D;
            this.cipRedundantBaseQualifier.Description = "The \"base\" qualifier is redundant and can be removed, which may improve readabilit" +
    "y.";
            this.cipRedundantBaseQualifier.ProviderName = "RedundantBaseQualifier";
            this.cipRedundantBaseQualifier.Register = true;
            // 
            // cipRedundantThisQualifier
            // 
            this.cipRedundantThisQualifier.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantThisQualifier.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantThisQualifier.DefaultMetricWeight = 5D;
            this.cipRedundantThisQualifier.Description = "The \"this\" or \"Me\" qualifier is redundant and can be removed, which may improve r" +
    "eadability.";
            this.cipRedundantThisQualifier.ProviderName = "RedundantThisQualifier";
            this.cipRedundantThisQualifier.Register = true;
            // 
            // cipVirtualMemberCannotBeDeclaredInSealedClass
            // 
            this.cipVirtualMemberCannotBeDeclaredInSealedClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipVirtualMemberCannotBeDeclaredInSealedClass.Description = "The class is sealed and cannot contain virtual members.";
            this.cipVirtualMemberCannotBeDeclaredInSealedClass.ProviderName = "VirtualMembersCannotBeDeclaredInSealedClass";
            this.cipVirtualMemberCannotBeDeclaredInSealedClass.Register = true;
            // 
            // cipVirtualMemberCannotBeDeclaredInStructures
            // 
            this.cipVirtualMemberCannotBeDeclaredInStructures.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipVirtualMemberCannotBeDeclaredInStructures.Description = "Virtual members are only allowed in types that can be descended from.";
            this.cipVirtualMemberCannotBeDeclaredInStructures.ProviderName = "VirtualMembersCannotBeDeclaredInStructures";
            this.cipVirtualMemberCannotBeDeclaredInStructures.Register = true;
            // 
            // cipAbstractMemberCannotBePrivate
            // 
            this.cipAbstractMemberCannotBePrivate.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipAbstractMemberCannotBePrivate.Description = "The abstract member is private. The visibiltiy must be greater than private.";
            this.cipAbstractMemberCannotBePrivate.ProviderName = "AbstractMembersCannotBePrivate";
            this.cipAbstractMemberCannotBePrivate.Register = true;
            // 
            // cipAbstractMemberCannotBeSealed
            // 
            this.cipAbstractMemberCannotBeSealed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipAbstractMemberCannotBeSealed.Description = "The abstract member is sealed (this is not allowed).";
            this.cipAbstractMemberCannotBeSealed.ProviderName = "AbstractMembersCannotBeSealed";
            this.cipAbstractMemberCannotBeSealed.Register = true;
            // 
            // cipAbstractMemberCannotBeVirtual
            // 
            this.cipAbstractMemberCannotBeVirtual.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipAbstractMemberCannotBeVirtual.Description = "The abstract member is virtual (this is not allowed).";
            this.cipAbstractMemberCannotBeVirtual.ProviderName = "AbstractMembersCannotBeVirtual";
            this.cipAbstractMemberCannotBeVirtual.Register = true;
            // 
            // cipOverrideMemberCannotBeVirtual
            // 
            this.cipOverrideMemberCannotBeVirtual.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOverrideMemberCannotBeVirtual.Description = "Overridden members cannot also be marked as virtual.";
            this.cipOverrideMemberCannotBeVirtual.ProviderName = "OverrideMembersCannotBeVirtual";
            this.cipOverrideMemberCannotBeVirtual.Register = true;
            // 
            // cipOverrideMemberCannotBeNew
            // 
            this.cipOverrideMemberCannotBeNew.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOverrideMemberCannotBeNew.Description = "Overridden members cannot also be marked as new.";
            this.cipOverrideMemberCannotBeNew.ProviderName = "OverrideMembersCannotBeNew";
            this.cipOverrideMemberCannotBeNew.Register = true;
            // 
            // cipOverrideMemberCannotChangeAccessRights
            // 
            this.cipOverrideMemberCannotChangeAccessRights.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOverrideMemberCannotChangeAccessRights.Description = "The visibility of overridden members must match inherited visibility.";
            this.cipOverrideMemberCannotChangeAccessRights.ProviderName = "OverrideMembersCannotChangeAccessRights";
            this.cipOverrideMemberCannotChangeAccessRights.Register = true;
            // 
            // cipOverrideMemberCannotInheritSealedMember
            // 
            this.cipOverrideMemberCannotInheritSealedMember.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOverrideMemberCannotInheritSealedMember.Description = "The sealed member cannot be overriden.";
            this.cipOverrideMemberCannotInheritSealedMember.ProviderName = "OverrideMembersCannotInheritSealedMember";
            this.cipOverrideMemberCannotInheritSealedMember.Register = true;
            // 
            // cipStaticClassCannotBeAbstract
            // 
            this.cipStaticClassCannotBeAbstract.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipStaticClassCannotBeAbstract.Description = "This class is static and cannot also be abstract.";
            this.cipStaticClassCannotBeAbstract.ProviderName = "StaticClassCannotBeAbstract";
            this.cipStaticClassCannotBeAbstract.Register = true;
            // 
            // cipStaticClassCannotBeSealed
            // 
            this.cipStaticClassCannotBeSealed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipStaticClassCannotBeSealed.Description = "This class is static and cannot also be sealed.";
            this.cipStaticClassCannotBeSealed.ProviderName = "StaticClassCannotBeSealed";
            this.cipStaticClassCannotBeSealed.Register = true;
            // 
            // cipStaticClassCannotDeclareInstanceMember
            // 
            this.cipStaticClassCannotDeclareInstanceMember.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipStaticClassCannotDeclareInstanceMember.Description = "An instance member exists inside this static class.";
            this.cipStaticClassCannotDeclareInstanceMember.ProviderName = "StaticClassCannotDeclareInstanceMember";
            this.cipStaticClassCannotDeclareInstanceMember.Register = true;
            // 
            // cipStaticClassMemberCannotBeProtected
            // 
            this.cipStaticClassMemberCannotBeProtected.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipStaticClassMemberCannotBeProtected.Description = "This class is static and cannot also contain protected or protected internal memb" +
    "ers.";
            this.cipStaticClassMemberCannotBeProtected.ProviderName = "StaticClassMemberCannotBeProtected";
            this.cipStaticClassMemberCannotBeProtected.Register = true;
            // 
            // cipSealedMemberInSealedClass
            // 
            this.cipSealedMemberInSealedClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipSealedMemberInSealedClass.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipSealedMemberInSealedClass.DefaultMetricWeight = 5D;
            this.cipSealedMemberInSealedClass.Description = "The member resides inside a sealed class, and the redundant sealed modifier can be" +
    " removed, which may improve readability.";
            this.cipSealedMemberInSealedClass.ProviderName = "SealedMemberInSealedClass";
            this.cipSealedMemberInSealedClass.Register = true;
            // 
            // cipMemberCannotBeSealedNonOverride
            // 
            this.cipMemberCannotBeSealedNonOverride.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipMemberCannotBeSealedNonOverride.Description = "The \"sealed\" keyword is only permitted on overridden members.";
            this.cipMemberCannotBeSealedNonOverride.ProviderName = "MemberCannotBeSealedNonOverride";
            this.cipMemberCannotBeSealedNonOverride.Register = true;
            // 
            // cipSealedClassCannotBeAbstract
            // 
            this.cipSealedClassCannotBeAbstract.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipSealedClassCannotBeAbstract.Description = "This class is sealed and cannot also be abstract.";
            this.cipSealedClassCannotBeAbstract.ProviderName = "SealedClassCannotBeAbstract";
            this.cipSealedClassCannotBeAbstract.Register = true;
            // 
            // cipStructCannotContainParameterlessConstructor
            // 
            this.cipStructCannotContainParameterlessConstructor.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipStructCannotContainParameterlessConstructor.Description = "Constructors inside structs must have at least one parameter.";
            this.cipStructCannotContainParameterlessConstructor.ProviderName = "StructCannotContainParameterlessConstructor";
            this.cipStructCannotContainParameterlessConstructor.Register = true;
            // 
            // cipCannotCreateInstanceOfAbstractClass
            // 
            this.cipCannotCreateInstanceOfAbstractClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotCreateInstanceOfAbstractClass.Description = "Attempting to construct an instance of an abstract class.";
            this.cipCannotCreateInstanceOfAbstractClass.ProviderName = "CannotCreateInstanceOfAbstractClass";
            this.cipCannotCreateInstanceOfAbstractClass.Register = true;
            // 
            // cipCannotCreateInstanceOfInterface
            // 
            this.cipCannotCreateInstanceOfInterface.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotCreateInstanceOfInterface.Description = "Interfaces cannot be instantiated.";
            this.cipCannotCreateInstanceOfInterface.ProviderName = "CannotCreateInstanceOfInterface";
            this.cipCannotCreateInstanceOfInterface.Register = true;
            // 
            // cipEmptyGeneralCatchStatement
            // 
            this.cipEmptyGeneralCatchStatement.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Warning;
            this.cipEmptyGeneralCatchStatement.Description = "The catch block is empty and will supress all errors. This may be a sign of incomp" +
    "lete code.";
            this.cipEmptyGeneralCatchStatement.ProviderName = "EmptyGeneralCatchStatement";
            this.cipEmptyGeneralCatchStatement.Register = true;
            // 
            // cipTryStatementWithoutCatchOrFinally
            // 
            this.cipTryStatementWithoutCatchOrFinally.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipTryStatementWithoutCatchOrFinally.Description = "This try block is missing a corresponding catch or finally block.";
            this.cipTryStatementWithoutCatchOrFinally.ProviderName = "TryStatementWithoutCatchOrFinally";
            this.cipTryStatementWithoutCatchOrFinally.Register = true;
            // 
            // cipPartialMethodCannotHaveModifiers
            // 
            this.cipPartialMethodCannotHaveModifiers.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipPartialMethodCannotHaveModifiers.Description = "This partial method has an invalid modifier (e.g., virtual, abstract, override, n" +
    "ew, sealed, extern, or an access modifier).";
            this.cipPartialMethodCannotHaveModifiers.ProviderName = "PartialMethodCannotHaveModifiers";
            this.cipPartialMethodCannotHaveModifiers.Register = true;
            // 
            // cipPartialMethodHasOnlySinglePart
            // 
            this.cipPartialMethodHasOnlySinglePart.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipPartialMethodHasOnlySinglePart.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipPartialMethodHasOnlySinglePart.DefaultMetricWeight = 40D;
            this.cipPartialMethodHasOnlySinglePart.Description = "The partial method has only a single declaration, and does not need to be declared" +
    " as partial.";
            this.cipPartialMethodHasOnlySinglePart.ProviderName = "PartialMethodHasOnlySinglePart";
            this.cipPartialMethodHasOnlySinglePart.Register = true;
            // 
            // cipPartialMethodMustBeDeclaratedInPartialType
            // 
            this.cipPartialMethodMustBeDeclaratedInPartialType.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipPartialMethodMustBeDeclaratedInPartialType.Description = "Partial methods can only reside inside a partial class or a partial structure.";
            this.cipPartialMethodMustBeDeclaratedInPartialType.ProviderName = "PartialMethodMustBeDeclaratedInPartialType";
            this.cipPartialMethodMustBeDeclaratedInPartialType.Register = true;
            // 
            // cipExtensionMethodCannotHaveParameterArray
            // 
            this.cipExtensionMethodCannotHaveParameterArray.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipExtensionMethodCannotHaveParameterArray.Description = "The first parameter to an extension method cannot be a parameter array.";
            this.cipExtensionMethodCannotHaveParameterArray.ProviderName = "ExtensionMethodCannotHaveParameterArray";
            this.cipExtensionMethodCannotHaveParameterArray.Register = true;
            // 
            // cipExtensionMethodCannotHavePointerParameter
            // 
            this.cipExtensionMethodCannotHavePointerParameter.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipExtensionMethodCannotHavePointerParameter.Description = "The first parameter to an extension method must not be of pointer type.";
            this.cipExtensionMethodCannotHavePointerParameter.ProviderName = "ExtensionMethodCannotHavePointerParameter";
            this.cipExtensionMethodCannotHavePointerParameter.Register = true;
            // 
            // cipExtensionMethodMustBeDefinedInANonGenericStaticClass
            // 
            this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass.Description = "The class holding extension methods must be static and must not be generic.";
            this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass.ProviderName = "ExtensionMethodMustBeDefinedInANonGenericStaticClass";
            this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass.Register = true;
            // 
            // cipExtensionMethodMustBeDefinedInATopLevelStaticClass
            // 
            this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass.Description = "The class holding extension methods must be top level, and may not be nested.";
            this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass.ProviderName = "ExtensionMethodMustBeDefinedInATopLevelStaticClass";
            this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass.Register = true;
            // 
            // cipExtensionMethodThisParameterShouldBeFirst
            // 
            this.cipExtensionMethodThisParameterShouldBeFirst.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipExtensionMethodThisParameterShouldBeFirst.Description = "An extension method\'s first parameter must include the \"this\" modifier.";
            this.cipExtensionMethodThisParameterShouldBeFirst.ProviderName = "ExtensionMethodThisParameterShouldBeFirst";
            this.cipExtensionMethodThisParameterShouldBeFirst.Register = true;
            // 
            // cipCannotInheritFromSealedType
            // 
            this.cipCannotInheritFromSealedType.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotInheritFromSealedType.Description = "The class inherits from a sealed type.";
            this.cipCannotInheritFromSealedType.ProviderName = "CannotInheritFromSealedType";
            this.cipCannotInheritFromSealedType.Register = true;
            // 
            // cipCannotInheritFromSpecialValueTypeClass
            // 
            this.cipCannotInheritFromSpecialValueTypeClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotInheritFromSpecialValueTypeClass.Description = "Inheriting from a value type is not permitted.";
            this.cipCannotInheritFromSpecialValueTypeClass.ProviderName = "CannotInheritFromSpecialValueTypeClass";
            this.cipCannotInheritFromSpecialValueTypeClass.Register = true;
            // 
            // cipInterfaceNameExpected
            // 
            this.cipInterfaceNameExpected.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipInterfaceNameExpected.Description = "Interfaces may only descend from interfaces.";
            this.cipInterfaceNameExpected.ProviderName = "InterfaceNameExpected";
            this.cipInterfaceNameExpected.Register = true;
            // 
            // cipOnlyClassTypesCanContainDestructors
            // 
            this.cipOnlyClassTypesCanContainDestructors.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOnlyClassTypesCanContainDestructors.Description = "Destructors are only permitted inside class types.";
            this.cipOnlyClassTypesCanContainDestructors.ProviderName = "OnlyClassTypesCanContainDestructors";
            this.cipOnlyClassTypesCanContainDestructors.Register = true;
            // 
            // cipOperatorMustBeDeclaredStaticAndPublic
            // 
            this.cipOperatorMustBeDeclaredStaticAndPublic.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOperatorMustBeDeclaredStaticAndPublic.Description = "Operators must be static and have a public visibility.";
            this.cipOperatorMustBeDeclaredStaticAndPublic.ProviderName = "OperatorMustBeDeclaredStaticAndPublic";
            this.cipOperatorMustBeDeclaredStaticAndPublic.Register = true;
            // 
            // cipProtectedMemberDeclaredInSealedClass
            // 
            this.cipProtectedMemberDeclaredInSealedClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Warning;
            this.cipProtectedMemberDeclaredInSealedClass.Description = "Members in sealed types cannot have a protected visibility.";
            this.cipProtectedMemberDeclaredInSealedClass.ProviderName = "ProtectedMemberDeclaredInSealedClass";
            this.cipProtectedMemberDeclaredInSealedClass.Register = true;
            // 
            // cipProtectedMemberDeclaredInStruct
            // 
            this.cipProtectedMemberDeclaredInStruct.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipProtectedMemberDeclaredInStruct.Description = "Protected members are not allowed inside structs.";
            this.cipProtectedMemberDeclaredInStruct.ProviderName = "ProtectedMemberDeclaredInStruct";
            this.cipProtectedMemberDeclaredInStruct.Register = true;
            // 
            // cipThisKeywordIsNotValidInAStaticMember
            // 
            this.cipThisKeywordIsNotValidInAStaticMember.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipThisKeywordIsNotValidInAStaticMember.Description = "Self-referencing from static members is not possible.";
            this.cipThisKeywordIsNotValidInAStaticMember.ProviderName = "ThisKeywordIsNotValidInAStaticMember";
            this.cipThisKeywordIsNotValidInAStaticMember.Register = true;
            // 
            // cipStaticConstructorsCannotHaveAccessModifiers
            // 
            this.cipStaticConstructorsCannotHaveAccessModifiers.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipStaticConstructorsCannotHaveAccessModifiers.Description = "Access modifiers are not allowed on static constructors.";
            this.cipStaticConstructorsCannotHaveAccessModifiers.ProviderName = "StaticConstructorsCannotHaveAccessModifiers";
            this.cipStaticConstructorsCannotHaveAccessModifiers.Register = true;
            // 
            // cipBaseKeywordIsNotValidInAStaticMember
            // 
            this.cipBaseKeywordIsNotValidInAStaticMember.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipBaseKeywordIsNotValidInAStaticMember.Description = "Static members may not reference base members.";
            this.cipBaseKeywordIsNotValidInAStaticMember.ProviderName = "BaseKeywordIsNotValidInAStaticMember";
            this.cipBaseKeywordIsNotValidInAStaticMember.Register = true;
            // 
            // cipEventInInterfaceCannotHaveAddOrRemoveAccessors
            // 
            this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors.Description = "Interface events must be declared without add or remove accessors.";
            this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors.ProviderName = "EventInInterfaceCannotHaveAddOrRemoveAccessors";
            this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors.Register = true;
            // 
            // cipCannotCreateInstanceOfStaticClass
            // 
            this.cipCannotCreateInstanceOfStaticClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotCreateInstanceOfStaticClass.Description = "Attempting to construct an instance of a static class.";
            this.cipCannotCreateInstanceOfStaticClass.ProviderName = "CannotCreateInstanceOfStaticClass";
            this.cipCannotCreateInstanceOfStaticClass.Register = true;
            // 
            // cipGenericTypeCannotDeriveFromAttribute
            // 
            this.cipGenericTypeCannotDeriveFromAttribute.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipGenericTypeCannotDeriveFromAttribute.Description = "The generic class may not derive from an attribute class.";
            this.cipGenericTypeCannotDeriveFromAttribute.ProviderName = "GenericTypeCannotDeriveFromAttribute";
            this.cipGenericTypeCannotDeriveFromAttribute.Register = true;
            // 
            // cipInterfaceCannotContainConstructors
            // 
            this.cipInterfaceCannotContainConstructors.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipInterfaceCannotContainConstructors.Description = "Constructors are not permitted inside interfaces.";
            this.cipInterfaceCannotContainConstructors.ProviderName = "InterfaceCannotContainConstructors";
            this.cipInterfaceCannotContainConstructors.Register = true;
            // 
            // cipMethodMustHaveAReturnType
            // 
            this.cipMethodMustHaveAReturnType.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipMethodMustHaveAReturnType.Description = "Functions must have a return type.";
            this.cipMethodMustHaveAReturnType.ProviderName = "MethodMustHaveAReturnType";
            this.cipMethodMustHaveAReturnType.Register = true;
            // 
            // cipStaticConstructorsMustBeParameterless
            // 
            this.cipStaticConstructorsMustBeParameterless.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipStaticConstructorsMustBeParameterless.Description = "Parameters are not allowed on static constructors.";
            this.cipStaticConstructorsMustBeParameterless.ProviderName = "StaticConstructorsMustBeParameterless";
            this.cipStaticConstructorsMustBeParameterless.Register = true;
            // 
            // cipPartialMethodCannotHaveOutParameters
            // 
            this.cipPartialMethodCannotHaveOutParameters.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipPartialMethodCannotHaveOutParameters.Description = "Out parameters are not allowed inside partial methods.";
            this.cipPartialMethodCannotHaveOutParameters.ProviderName = "PartialMethodCannotHaveOutParameters";
            this.cipPartialMethodCannotHaveOutParameters.Register = true;
            // 
            // cipControlCannotLeaveTheBodyOfAFinallyClause
            // 
            this.cipControlCannotLeaveTheBodyOfAFinallyClause.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipControlCannotLeaveTheBodyOfAFinallyClause.Description = "Flow redirection (e.g., through \"return\" or \"goto\" statements) are not permitte" +
    "d inside finally blocks.";
            this.cipControlCannotLeaveTheBodyOfAFinallyClause.ProviderName = "ControlCannotLeaveTheBodyOfAFinallyClause";
            this.cipControlCannotLeaveTheBodyOfAFinallyClause.Register = true;
            // 
            // cipIndexerCannotBeStatic
            // 
            this.cipIndexerCannotBeStatic.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipIndexerCannotBeStatic.Description = "Indexer properties must not be static.";
            this.cipIndexerCannotBeStatic.ProviderName = "IndexerCannotBeStatic";
            this.cipIndexerCannotBeStatic.Register = true;
            // 
            // cipAnonymousMethodCannotHaveParamsParameter
            // 
            this.cipAnonymousMethodCannotHaveParamsParameter.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipAnonymousMethodCannotHaveParamsParameter.Description = "The anonymous method contains a \'params\' parameter.";
            this.cipAnonymousMethodCannotHaveParamsParameter.ProviderName = "AnonymousMethodCannotHaveParamsParameter";
            this.cipAnonymousMethodCannotHaveParamsParameter.Register = true;
            // 
            // cipLambdaExpressionCannotHaveParamsParameter
            // 
            this.cipLambdaExpressionCannotHaveParamsParameter.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipLambdaExpressionCannotHaveParamsParameter.Description = "Lambda expressions must have an unchanging number of parameters.";
            this.cipLambdaExpressionCannotHaveParamsParameter.ProviderName = "LambdaExpressionCannotHaveParamsParameter";
            this.cipLambdaExpressionCannotHaveParamsParameter.Register = true;
            // 
            // cipOperatorCannotHaveParamsParameter
            // 
            this.cipOperatorCannotHaveParamsParameter.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOperatorCannotHaveParamsParameter.Description = "Operators must have an unchanging number of parameters.";
            this.cipOperatorCannotHaveParamsParameter.ProviderName = "OperatorCannotHaveParamsParameter";
            this.cipOperatorCannotHaveParamsParameter.Register = true;
            // 
            // cipParamsParameterMustBeASingleDimensionalArray
            // 
            this.cipParamsParameterMustBeASingleDimensionalArray.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipParamsParameterMustBeASingleDimensionalArray.Description = "The params parameter is invalid.";
            this.cipParamsParameterMustBeASingleDimensionalArray.ProviderName = "ParamsParameterMustBeASingleDimensionalArray";
            this.cipParamsParameterMustBeASingleDimensionalArray.Register = true;
            // 
            // cipParamsParameterMustBeTheLastParameterInAFormalParameterList
            // 
            this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList.Description = "The params parameter must be the last parameter declared.";
            this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList.ProviderName = "ParamsParameterMustBeTheLastParameterInAFormalParameterList";
            this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList.Register = true;
            // 
            // cipAbstractMemberCannotDeclareABody
            // 
            this.cipAbstractMemberCannotDeclareABody.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipAbstractMemberCannotDeclareABody.Description = "The abstract member declares a member body.";
            this.cipAbstractMemberCannotDeclareABody.ProviderName = "AbstractMemberCannotDeclareABody";
            this.cipAbstractMemberCannotDeclareABody.Register = true;
            // 
            // cipExternMemberCannotDeclareABody
            // 
            this.cipExternMemberCannotDeclareABody.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipExternMemberCannotDeclareABody.Description = "Extern members must be declared without a member body.";
            this.cipExternMemberCannotDeclareABody.ProviderName = "ExternMemberCannotDeclareABody";
            this.cipExternMemberCannotDeclareABody.Register = true;
            // 
            // cipInterfaceMemberCannotHaveADefinition
            // 
            this.cipInterfaceMemberCannotHaveADefinition.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipInterfaceMemberCannotHaveADefinition.Description = "Interface members may not declare a body.";
            this.cipInterfaceMemberCannotHaveADefinition.ProviderName = "InterfaceMemberCannotHaveADefinition";
            this.cipInterfaceMemberCannotHaveADefinition.Register = true;
            // 
            // cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern
            // 
            this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern.Description = "Members which are not abstract and not externally implemented must declare a mem" +
    "ber body.";
            this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern.ProviderName = "MemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern";
            this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern.Register = true;
            // 
            // cipOperatorCannotBeAbstract
            // 
            this.cipOperatorCannotBeAbstract.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOperatorCannotBeAbstract.Description = "Operators must be implemented.";
            this.cipOperatorCannotBeAbstract.ProviderName = "OperatorCannotBeAbstract";
            this.cipOperatorCannotBeAbstract.Register = true;
            // 
            // cipConstructorMustDeclareABody
            // 
            this.cipConstructorMustDeclareABody.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipConstructorMustDeclareABody.Description = "Constructors must declare a constructor body.";
            this.cipConstructorMustDeclareABody.ProviderName = "ConstructorMustDeclareABody";
            this.cipConstructorMustDeclareABody.Register = true;
            // 
            // cipDestructorMustDeclareABody
            // 
            this.cipDestructorMustDeclareABody.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipDestructorMustDeclareABody.Description = "Destructors must declare a destructor body.";
            this.cipDestructorMustDeclareABody.ProviderName = "DestructorMustDeclareABody";
            this.cipDestructorMustDeclareABody.Register = true;
            // 
            // cipOperatorMustDeclareABody
            // 
            this.cipOperatorMustDeclareABody.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOperatorMustDeclareABody.Description = "Operators not marked with the extern modifier must declare a member body.";
            this.cipOperatorMustDeclareABody.ProviderName = "OperatorMustDeclareABody";
            this.cipOperatorMustDeclareABody.Register = true;
            // 
            // cipArrayElementsCannotBeOfStaticType
            // 
            this.cipArrayElementsCannotBeOfStaticType.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipArrayElementsCannotBeOfStaticType.Description = "Elements of an array may not be of a static type.";
            this.cipArrayElementsCannotBeOfStaticType.ProviderName = "ArrayElementsCannotBeOfStaticType";
            this.cipArrayElementsCannotBeOfStaticType.Register = true;
            // 
            // cipConstantCannotBeMarkedStatic
            // 
            this.cipConstantCannotBeMarkedStatic.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipConstantCannotBeMarkedStatic.Description = "Constant may not be marked as static.";
            this.cipConstantCannotBeMarkedStatic.ProviderName = "ConstantCannotBeMarkedStatic";
            this.cipConstantCannotBeMarkedStatic.Register = true;
            // 
            // cipCannotDeclareVariableOfStaticType
            // 
            this.cipCannotDeclareVariableOfStaticType.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotDeclareVariableOfStaticType.Description = "The variable is of a static type.";
            this.cipCannotDeclareVariableOfStaticType.ProviderName = "CannotDeclareVariableOfStaticType";
            this.cipCannotDeclareVariableOfStaticType.Register = true;
            // 
            // cipOverloadedUnaryOperatorTakesOneParameter
            // 
            this.cipOverloadedUnaryOperatorTakesOneParameter.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipOverloadedUnaryOperatorTakesOneParameter.Description = "Implicit and explicit unary operators must accept a single parameter.";
            this.cipOverloadedUnaryOperatorTakesOneParameter.ProviderName = "OverloadedUnaryOperatorTakesOneParameter";
            this.cipOverloadedUnaryOperatorTakesOneParameter.Register = true;
            // 
            // cipPropertyCannotHaveVoidType
            // 
            this.cipPropertyCannotHaveVoidType.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipPropertyCannotHaveVoidType.Description = "Properties must return a type that is not void.";
            this.cipPropertyCannotHaveVoidType.ProviderName = "PropertyCannotHaveVoidType";
            this.cipPropertyCannotHaveVoidType.Register = true;
            // 
            // cipCaseStatementCanBeUsed
            // 
            this.cipCaseStatementCanBeUsed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipCaseStatementCanBeUsed.Description = "Checks if possible to convert a nested if-else conditionals into a switch (C#) or" +
    " Select (VB) statement.";
            this.cipCaseStatementCanBeUsed.ProviderName = "Case statement can be used";
            this.cipCaseStatementCanBeUsed.Register = true;
            // 
            // cipRedundantEmptyEventHandler
            // 
            this.cipRedundantEmptyEventHandler.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantEmptyEventHandler.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantEmptyEventHandler.DefaultMetricWeight = 30D;
            this.cipRedundantEmptyEventHandler.Description = "The event handler is empty and can be removed, which may improve readability and m" +
    "ay improve performance by a small (probably unperceivable) amount.";
            this.cipRedundantEmptyEventHandler.ProviderName = "RedundantEmptyEventHandler";
            this.cipRedundantEmptyEventHandler.Register = true;
            // 
            // cipCanCombineInitializationAndDeclaration
            // 
            this.cipCanCombineInitializationAndDeclaration.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipCanCombineInitializationAndDeclaration.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipCanCombineInitializationAndDeclaration.DefaultMetricWeight = 5D;
            this.cipCanCombineInitializationAndDeclaration.Description = "The expression assigned to the temporary variable that is used only once can be i" +
    "nlined, which may improve readability.";
            this.cipCanCombineInitializationAndDeclaration.ProviderName = "CanCombineInitializationAndDeclaration";
            this.cipCanCombineInitializationAndDeclaration.Register = true;
            // 
            // cipCannotYieldInTheBodyOfACatchClause
            // 
            this.cipCannotYieldInTheBodyOfACatchClause.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotYieldInTheBodyOfACatchClause.Description = "Yield statements are not permitted inside a catch clause body.";
            this.cipCannotYieldInTheBodyOfACatchClause.ProviderName = "CannotYieldInTheBodyOfACatchClause";
            this.cipCannotYieldInTheBodyOfACatchClause.Register = true;
            // 
            // cipCannotYieldInTheBodyOfAFinallyClause
            // 
            this.cipCannotYieldInTheBodyOfAFinallyClause.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotYieldInTheBodyOfAFinallyClause.Description = "Yield statements are not permitted inside a finally clause body.";
            this.cipCannotYieldInTheBodyOfAFinallyClause.ProviderName = "CannotYieldInTheBodyOfAFinallyClause";
            this.cipCannotYieldInTheBodyOfAFinallyClause.Register = true;
            // 
            // cipCannotYieldInTheBodyOfATryBlockWithACatchClause
            // 
            this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause.Description = "Yield statements are not permitted inside a try block with a catch clause.";
            this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause.ProviderName = "CannotYieldInTheBodyOfATryBlockWithACatchClause";
            this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause.Register = true;
            // 
            // cipDelegateCannotBeStatic
            // 
            this.cipDelegateCannotBeStatic.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipDelegateCannotBeStatic.Description = "Delegates may not be marked as static.";
            this.cipDelegateCannotBeStatic.ProviderName = "DelegateCannotBeStatic";
            this.cipDelegateCannotBeStatic.Register = true;
            // 
            // cipRedundantEmptySwitchStatement
            // 
            this.cipRedundantEmptySwitchStatement.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantEmptySwitchStatement.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantEmptySwitchStatement.DefaultMetricWeight = 10D;
            this.cipRedundantEmptySwitchStatement.Description = "The switch statement is empty and can be removed.";
            this.cipRedundantEmptySwitchStatement.ProviderName = "RedundantEmptySwitchStatement";
            this.cipRedundantEmptySwitchStatement.Register = true;
            // 
            // cipRedundantEmptyNamespaceDeclaration
            // 
            this.cipRedundantEmptyNamespaceDeclaration.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantEmptyNamespaceDeclaration.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantEmptyNamespaceDeclaration.DefaultMetricWeight = 50D;
            this.cipRedundantEmptyNamespaceDeclaration.Description = "The namespace is empty and can be removed.";
            this.cipRedundantEmptyNamespaceDeclaration.ProviderName = "RedundantEmptyNamespaceDeclaration";
            this.cipRedundantEmptyNamespaceDeclaration.Register = true;
            // 
            // cipCaseStatementHasIncorrectIntegerRangeExpression
            // 
            this.cipCaseStatementHasIncorrectIntegerRangeExpression.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCaseStatementHasIncorrectIntegerRangeExpression.DefaultMetricWeight = 50D;
            this.cipCaseStatementHasIncorrectIntegerRangeExpression.Description = "This case statement\'s range expression may be invalid (e.g., \"Case 10-20\" rather" +
    " than \"Case 10 to 20\").";
            this.cipCaseStatementHasIncorrectIntegerRangeExpression.ProviderName = "CaseStatementHasIncorrectIntegerRangeExpression";
            this.cipCaseStatementHasIncorrectIntegerRangeExpression.Register = true;
            // 
            // cipCanBeInitializedConditionally
            // 
            this.cipCanBeInitializedConditionally.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipCanBeInitializedConditionally.Description = "The initialization can be moved to an else block of the following conditional sta" +
    "tement, and may result in more efficient code.";
            this.cipCanBeInitializedConditionally.ProviderName = "CanBeInitializedConditionally";
            this.cipCanBeInitializedConditionally.Register = true;
            // 
            // cipCannotInheritFromStaticClass
            // 
            this.cipCannotInheritFromStaticClass.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipCannotInheritFromStaticClass.Description = "Inheriting from a static class is not permitted.";
            this.cipCannotInheritFromStaticClass.ProviderName = "CannotInheritFromStaticClass";
            this.cipCannotInheritFromStaticClass.Register = true;
            // 
            // cipRedundantTypeQualifier
            // 
            this.cipRedundantTypeQualifier.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantTypeQualifier.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantTypeQualifier.DefaultMetricWeight = 8D;
            this.cipRedundantTypeQualifier.Description = "The type qualifier is redundant and can be removed, which may improve readability" +
    ".";
            this.cipRedundantTypeQualifier.ProviderName = "RedundantTypeQualifier";
            this.cipRedundantTypeQualifier.Register = true;
            // 
            // cipCanRemoveTypeQualifier
            // 
            this.cipCanRemoveTypeQualifier.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipCanRemoveTypeQualifier.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipCanRemoveTypeQualifier.DefaultMetricWeight = 15D;
            this.cipCanRemoveTypeQualifier.Description = "The namespace information contained in the current type qualifier can be removed " +
    "to the using section.";
            this.cipCanRemoveTypeQualifier.ProviderName = "CanRemoveTypeQualifier";
            this.cipCanRemoveTypeQualifier.Register = true;
            // 
            // cipNestedCodeCanBeFlattened
            // 
            this.cipNestedCodeCanBeFlattened.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipNestedCodeCanBeFlattened.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipNestedCodeCanBeFlattened.DefaultMetricWeight = 10D;
            this.cipNestedCodeCanBeFlattened.Description = "The conditional expression can be converted into a guard clause, allowing the neste" +
    "d code to be unindented, which may improve readability.";
            this.cipNestedCodeCanBeFlattened.ProviderName = "NestedCodeCanBeFlattened";
            this.cipNestedCodeCanBeFlattened.Register = true;
            // 
            // cipImplicitVariableCanBeUsed
            // 
            this.cipImplicitVariableCanBeUsed.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipImplicitVariableCanBeUsed.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipImplicitVariableCanBeUsed.DefaultMetricWeight = 5D;
            this.cipImplicitVariableCanBeUsed.Description = "The explicitly-typed variable declaration can be an implicit one, which may improv" +
    "e readability.";
            this.cipImplicitVariableCanBeUsed.ProviderName = "ImplicitVariableCanBeUsed";
            this.cipImplicitVariableCanBeUsed.Register = true;
            this.cipImplicitVariableCanBeUsed.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cipImplicitVariableCanBeUsed_LanguageSupported);
            // 
            // cipRedundantToStringCall
            // 
            this.cipRedundantToStringCall.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipRedundantToStringCall.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipRedundantToStringCall.DefaultMetricWeight = 10D;
            this.cipRedundantToStringCall.Description = "The ToString call is redundant and can be removed, which may improve readability.";
            this.cipRedundantToStringCall.ProviderName = "RedundantToStringCall";
            this.cipRedundantToStringCall.Register = true;
            // 
            // cipDeclarationCanBeMadeConstant
            // 
            this.cipDeclarationCanBeMadeConstant.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipDeclarationCanBeMadeConstant.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipDeclarationCanBeMadeConstant.DefaultMetricWeight = 5D;
            this.cipDeclarationCanBeMadeConstant.Description = "The declaration can be made constant.";
            this.cipDeclarationCanBeMadeConstant.ProviderName = "DeclarationCanBeMadeConstant";
            this.cipDeclarationCanBeMadeConstant.Register = true;
            // 
            // cipFieldCanBeMadeReadOnly
            // 
            this.cipFieldCanBeMadeReadOnly.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipFieldCanBeMadeReadOnly.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipFieldCanBeMadeReadOnly.DefaultMetricWeight = 5D;
            this.cipFieldCanBeMadeReadOnly.Description = "The field can be made read-only.";
            this.cipFieldCanBeMadeReadOnly.ProviderName = "FieldCanBeMadeReadOnly";
            this.cipFieldCanBeMadeReadOnly.Register = true;
            // 
            // cipVirtualMemberCallInConstructor
            // 
            this.cipVirtualMemberCallInConstructor.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Warning;
            this.cipVirtualMemberCallInConstructor.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipVirtualMemberCallInConstructor.DefaultMetricWeight = 100D;
            this.cipVirtualMemberCallInConstructor.Description = "The order in which constructors are called is different from the order in which v" +
    "irtual methods are called. It can produce unexpected results.";
            this.cipVirtualMemberCallInConstructor.ProviderName = "VirtualMemberCallInConstructor";
            this.cipVirtualMemberCallInConstructor.Register = true;
            // 
            // cipCanDeclareMvcView
            // 
            this.cipCanDeclareMvcView.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Warning;
            this.cipCanDeclareMvcView.Description = "An MVC view can be declared for this action.";
            this.cipCanDeclareMvcView.ProviderName = "DeclareMvcView";
            this.cipCanDeclareMvcView.Register = true;
            // 
            // cipCanImplementBaseTypeConstructors
            // 
            this.cipCanImplementBaseTypeConstructors.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipCanImplementBaseTypeConstructors.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Platinum;
            this.cipCanImplementBaseTypeConstructors.DefaultMetricWeight = 20D;
            this.cipCanImplementBaseTypeConstructors.Description = "The current class does not implement  some base class constructors whose absence " +
    "does not cause compilation errors.";
            this.cipCanImplementBaseTypeConstructors.ProviderName = "CanImplementBaseTypeConstructors";
            this.cipCanImplementBaseTypeConstructors.Register = true;
            // 
            // cipBaseTypeConstructorsAreNotImplemented
            // 
            this.cipBaseTypeConstructorsAreNotImplemented.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Error;
            this.cipBaseTypeConstructorsAreNotImplemented.Description = "The current class does not implement required base class constructors whose absen" +
    "ce causes compilation errors.";
            this.cipBaseTypeConstructorsAreNotImplemented.ProviderName = "BaseTypeConstructorsAreNotImplemented";
            this.cipBaseTypeConstructorsAreNotImplemented.Register = true;
            // 
            // cipAssignmentGlobalVariable
            // 
            this.cipAssignmentGlobalVariable.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipAssignmentGlobalVariable.Description = "Assignment to an implicitly declared global variable";
            this.cipAssignmentGlobalVariable.ProviderName = "AssignmentToGlobalVariable";
            this.cipAssignmentGlobalVariable.Register = true;
            // 
            // cipDuplicateLocalDeclration
            // 
            this.cipDuplicateLocalDeclration.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipDuplicateLocalDeclration.Description = "Duplicate local declaration";
            this.cipDuplicateLocalDeclration.ProviderName = "DuplicateLocalDeclaration";
            this.cipDuplicateLocalDeclration.Register = true;
            // 
            // cipOverridenLocal
            // 
            this.cipOverridenLocal.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipOverridenLocal.Description = "Declaration hides local from outer scope";
            this.cipOverridenLocal.ProviderName = "OverridenDeclaration";
            this.cipOverridenLocal.Register = true;
            // 
            // cipDuplicatePropertyDeclaration
            // 
            this.cipDuplicatePropertyDeclaration.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipDuplicatePropertyDeclaration.Description = "Duplicate property declaration";
            this.cipDuplicatePropertyDeclaration.ProviderName = "DuplicatePropertyDeclaration";
            this.cipDuplicatePropertyDeclaration.Register = true;
            // 
            // cipSuspiciousThisUsage
            // 
            this.cipSuspiciousThisUsage.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipSuspiciousThisUsage.Description = "Suspicious use of the \'this\' qualifier inside an inner function may yield unexpec" +
    "ted results.";
            this.cipSuspiciousThisUsage.DisplayName = "Suspicious use of \'this\' qualifier";
            this.cipSuspiciousThisUsage.ProviderName = "SuspiciousThisUsage";
            this.cipSuspiciousThisUsage.Register = true;
            // 
            // cipThisInGlobalContext
            // 
            this.cipThisInGlobalContext.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.DeadCode;
            this.cipThisInGlobalContext.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipThisInGlobalContext.DefaultMetricWeight = 5D;
            this.cipThisInGlobalContext.Description = "The \'this\' qualifier is redundant in the global context and can be removed";
            this.cipThisInGlobalContext.ProviderName = "ThisInGlobalContext";
            this.cipThisInGlobalContext.Register = true;
            // 
            // cipUnassignedVariableUsage
            // 
            this.cipUnassignedVariableUsage.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipUnassignedVariableUsage.Description = "Usage of possibly unassigned local variable";
            this.cipUnassignedVariableUsage.ProviderName = "UnassignedVariableUsage";
            this.cipUnassignedVariableUsage.Register = true;
            // 
            // cipSuspiciousEqualToOperatorUsage
            // 
            this.cipSuspiciousEqualToOperatorUsage.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipSuspiciousEqualToOperatorUsage.Description = "Suspicious usage of the equal-to operator";
            this.cipSuspiciousEqualToOperatorUsage.ProviderName = "SuspiciousEqualToOperatorUsage";
            this.cipSuspiciousEqualToOperatorUsage.Register = true;
            // 
            // cipSuspiciousInequalToOperatorUsage
            // 
            this.cipSuspiciousInequalToOperatorUsage.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipSuspiciousInequalToOperatorUsage.Description = "Suspicious usage of the inequal-to operator";
            this.cipSuspiciousInequalToOperatorUsage.ProviderName = "SuspiciousInequalToOperatorUsage";
            this.cipSuspiciousInequalToOperatorUsage.Register = true;
            // 
            // cipStatementIsNotTerminated
            // 
            this.cipStatementIsNotTerminated.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipStatementIsNotTerminated.Description = "Statement is not terminated";
            this.cipStatementIsNotTerminated.ProviderName = "Statement is not terminated";
            this.cipStatementIsNotTerminated.Register = true;
            // 
            // cpDeclareMissingCaseStatements
            // 
            this.cpDeclareMissingCaseStatements.ActionHintText = "Add Missing Case";
            this.cpDeclareMissingCaseStatements.ApplicationSphere.CodeMoving = false;
            this.cpDeclareMissingCaseStatements.ApplicationSphere.CodeSimplification = false;
            this.cpDeclareMissingCaseStatements.ApplicationSphere.MemberSignature = false;
            this.cpDeclareMissingCaseStatements.AutoActivate = true;
            this.cpDeclareMissingCaseStatements.AutoUndo = false;
            this.cpDeclareMissingCaseStatements.CodeIssueMessage = "The switch or select statement handles only a subset of the possible enum values i" +
    "t\'s checking for. This may be a sign of incomplete code.";
            this.cpDeclareMissingCaseStatements.Description = "Adds missing case statements for the active switch statement.";
            this.cpDeclareMissingCaseStatements.Image = null;
            this.cpDeclareMissingCaseStatements.NeedsSelection = false;
            this.cpDeclareMissingCaseStatements.ParentMenu = null;
            this.cpDeclareMissingCaseStatements.ProviderName = "Add Missing Case Statements";
            this.cpDeclareMissingCaseStatements.Register = true;
            this.cpDeclareMissingCaseStatements.RequiresSubMenuChoice = false;
            this.cpDeclareMissingCaseStatements.SupportsAsyncMode = false;
            this.cpDeclareMissingCaseStatements.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareMissingCaseStatements_CheckAvailability);
            this.cpDeclareMissingCaseStatements.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareMissingCaseStatements_Apply);
            this.cpDeclareMissingCaseStatements.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclareMissingCaseStatements_PreparePreview);
            this.cpDeclareMissingCaseStatements.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpDeclareMissingCaseStatements_HidePreview);
            // 
            // cpDeclareDefaultCaseBranch
            // 
            this.cpDeclareDefaultCaseBranch.ActionHintText = "Add Default Case";
            this.cpDeclareDefaultCaseBranch.ApplicationSphere.CodeMoving = false;
            this.cpDeclareDefaultCaseBranch.ApplicationSphere.CodeSimplification = false;
            this.cpDeclareDefaultCaseBranch.ApplicationSphere.MemberSignature = false;
            this.cpDeclareDefaultCaseBranch.AutoActivate = true;
            this.cpDeclareDefaultCaseBranch.AutoUndo = false;
            this.cpDeclareDefaultCaseBranch.CodeIssueMessage = "";
            this.cpDeclareDefaultCaseBranch.Description = "Adds missing default case branch for the active switch statement.";
            this.cpDeclareDefaultCaseBranch.Image = null;
            this.cpDeclareDefaultCaseBranch.NeedsSelection = false;
            this.cpDeclareDefaultCaseBranch.ParentMenu = null;
            this.cpDeclareDefaultCaseBranch.ProviderName = "Add Default Case Branch";
            this.cpDeclareDefaultCaseBranch.Register = true;
            this.cpDeclareDefaultCaseBranch.RequiresSubMenuChoice = false;
            this.cpDeclareDefaultCaseBranch.SupportsAsyncMode = false;
            this.cpDeclareDefaultCaseBranch.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareDefaultCaseBranch_CheckAvailability);
            this.cpDeclareDefaultCaseBranch.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareDefaultCaseBranch_Apply);
            this.cpDeclareDefaultCaseBranch.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclareDefaultCaseBranch_PreparePreview);
            this.cpDeclareDefaultCaseBranch.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpDeclareDefaultCaseBranch_HidePreview);
            // 
            // cipCatchBlockSimlyReThrow
            // 
            this.cipCatchBlockSimlyReThrow.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipCatchBlockSimlyReThrow.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Silver;
            this.cipCatchBlockSimlyReThrow.DefaultMetricWeight = 40D;
            this.cipCatchBlockSimlyReThrow.Description = "Catch blocks that simply re-throw the same exception";
            this.cipCatchBlockSimlyReThrow.ProviderName = "CatchBlockSimplyReThrow";
            this.cipCatchBlockSimlyReThrow.Register = true;
            //XAML
            this.cipXamlObsoleteMemberUsage.DefaultIssueType = CodeIssueType.Warning;
            this.cipXamlObsoleteMemberUsage.Description = "Member is obsolete";
            this.cipXamlObsoleteMemberUsage.ProviderName = "XamlObsoleteMemberUsage";
            this.cipXamlObsoleteMemberUsage.Register = true;
            this.cipXamlUndeclaredStaticResource.DefaultIssueType = CodeIssueType.Error;
            this.cipXamlUndeclaredStaticResource.Description = "Static resource is undeclared";
            this.cipXamlUndeclaredStaticResource.ProviderName = "XamlUndeclaredStaticResource";
            this.cipXamlUndeclaredStaticResource.Register = true;
            this.cipXamlDefaultValueUsed.DefaultIssueType = CodeIssueType.Hint;
            this.cipXamlDefaultValueUsed.Description = "This XAML property appears to be assigned its own default value. In some cases thi" +
    "s may be necessary (for example, to override styles or initialization at runtime" +
    "), however in many cases this assignment is truly redundant. Removing redundant " +
    "assignments can improve performance, reduce XAML file size, and make code easier" +
    " to read.";
            this.cipXamlDefaultValueUsed.ProviderName = "XamlDefaultValueUsed";
            this.cipXamlDefaultValueUsed.Register = true;

            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnusedLocals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnusedMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUndeclaredElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipComplexMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnImplementedMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantExplicitDelegateCreation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantConstructor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantDestructor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMemberCanBeStatic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPropertyCanBeAutoImplemented)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipInitializerCanBeUsed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDelegateCanBeReplacedWithLambda)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipTypeCanBeMovedToSeparateFile)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMemberNamesCannotBeTheSameAsEnclosingType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeInNonabstractClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantLambdaParameterExplicitTypeSpecification)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantStringFormatCall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantFieldInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantBaseConstructorCall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipForEachActionCanBeCalled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantElseStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipNullCoalescingOperationCanBeUsed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipTernaryExpressionCanBeUsed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipLocalIsNotDisposed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStringCompareCanBeUsed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStringFormatCanBeUsed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipEnvironmentNewLineCanBeUSed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantFinallyBlock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnusedTypeParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSwitchMissesEnumElementCase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSwitchMissesDefaultCase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipConstructorCannotCallItself)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipTypeNameDoesNotCorrespondToFileName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantPrivateSetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnusedSetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantPartialModifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBePrivate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanInlineTemporaryVariable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantBaseQualifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantThisQualifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBeDeclaredInSealedClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCannotBeDeclaredInStructures)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBePrivate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeSealed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotBeVirtual)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotBeVirtual)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotBeNew)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotChangeAccessRights)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverrideMemberCannotInheritSealedMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotBeAbstract)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotBeSealed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticClassCannotDeclareInstanceMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticClassMemberCannotBeProtected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSealedMemberInSealedClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMemberCannotBeSealedNonOverride)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSealedClassCannotBeAbstract)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStructCannotContainParameterlessConstructor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfAbstractClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfInterface)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipEmptyGeneralCatchStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipTryStatementWithoutCatchOrFinally)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodCannotHaveModifiers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodHasOnlySinglePart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodMustBeDeclaratedInPartialType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodCannotHaveParameterArray)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodCannotHavePointerParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodMustBeDefinedInANonGenericStaticClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodMustBeDefinedInATopLevelStaticClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExtensionMethodThisParameterShouldBeFirst)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromSealedType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromSpecialValueTypeClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipInterfaceNameExpected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOnlyClassTypesCanContainDestructors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOperatorMustBeDeclaredStaticAndPublic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipProtectedMemberDeclaredInSealedClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipProtectedMemberDeclaredInStruct)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipThisKeywordIsNotValidInAStaticMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticConstructorsCannotHaveAccessModifiers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipBaseKeywordIsNotValidInAStaticMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipEventInInterfaceCannotHaveAddOrRemoveAccessors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotCreateInstanceOfStaticClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipGenericTypeCannotDeriveFromAttribute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipInterfaceCannotContainConstructors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMethodMustHaveAReturnType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStaticConstructorsMustBeParameterless)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPartialMethodCannotHaveOutParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipControlCannotLeaveTheBodyOfAFinallyClause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipIndexerCannotBeStatic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAnonymousMethodCannotHaveParamsParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipLambdaExpressionCannotHaveParamsParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOperatorCannotHaveParamsParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipParamsParameterMustBeASingleDimensionalArray)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipParamsParameterMustBeTheLastParameterInAFormalParameterList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAbstractMemberCannotDeclareABody)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipExternMemberCannotDeclareABody)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipInterfaceMemberCannotHaveADefinition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipMemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExtern)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOperatorCannotBeAbstract)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipConstructorMustDeclareABody)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDestructorMustDeclareABody)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOperatorMustDeclareABody)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipArrayElementsCannotBeOfStaticType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipConstantCannotBeMarkedStatic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotDeclareVariableOfStaticType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverloadedUnaryOperatorTakesOneParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipPropertyCannotHaveVoidType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCaseStatementCanBeUsed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptyEventHandler)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanCombineInitializationAndDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfACatchClause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfAFinallyClause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotYieldInTheBodyOfATryBlockWithACatchClause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDelegateCannotBeStatic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptySwitchStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantEmptyNamespaceDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCaseStatementHasIncorrectIntegerRangeExpression)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanBeInitializedConditionally)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCannotInheritFromStaticClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantTypeQualifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanRemoveTypeQualifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipNestedCodeCanBeFlattened)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipImplicitVariableCanBeUsed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantToStringCall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDeclarationCanBeMadeConstant)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipFieldCanBeMadeReadOnly)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipVirtualMemberCallInConstructor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanDeclareMvcView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCanImplementBaseTypeConstructors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipBaseTypeConstructorsAreNotImplemented)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipAssignmentGlobalVariable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDuplicateLocalDeclration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipOverridenLocal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipDuplicatePropertyDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSuspiciousThisUsage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipThisInGlobalContext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipUnassignedVariableUsage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSuspiciousEqualToOperatorUsage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipSuspiciousInequalToOperatorUsage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipStatementIsNotTerminated)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareMissingCaseStatements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareDefaultCaseBranch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipCatchBlockSimlyReThrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipXamlObsoleteMemberUsage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipXamlUndeclaredStaticResource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipXamlDefaultValueUsed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
