/*
 * Offers two refactorings, a plain inline and an inline-and-delete, which copy a method's body
 * into its callers; both run the same code and differ only in the InlineType they pass along. The
 * availability check first maps the element under the caret to a method declaration or a call and
 * resolves the target method from it. It then applies several filters in order: selection shape,
 * method kind, deletability for the delete variant, references in the current file and then in the
 * whole solution, and a conflict with the "Inline Delegate" refactoring. Applying and previewing
 * resolve the same active element and target method again and hand them to MethodInfo, which does
 * the rewriting. The event handlers are hooked to the two providers by InitializeComponent, which
 * the constructor calls.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.Refactor.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Refactor_InlineMethod
{
    public partial class InlineMethodPlugIn : StandardPlugIn
    {
        /// <summary>
        /// InitializeComponent creates both refactoring providers and subscribes the handlers
        /// below, so it has to run before the host raises any availability, apply or preview event.
        /// </summary>
        public InlineMethodPlugIn()
        {
            InitializeComponent();
        }

        #region InitializePlugIn/FinalizePlugIn
        public override void InitializePlugIn() { base.InitializePlugIn(); }

        public override void FinalizePlugIn() { base.FinalizePlugIn(); }
        #endregion

        #region Code Analysis
        /// <summary>
        /// Maps each parameter of the target method to the references to it found inside that
        /// method. A null method or a method with no parameters gives an empty table. Entries are
        /// added in parameter order, and HasWrongParameterAssignments depends on that order when it
        /// pairs parameters with call arguments.
        /// </summary>
        private Dictionary<LanguageElement, IElementCollection> GetParameterReferencesTable(Method targetMethod)
        {
            Dictionary<LanguageElement, IElementCollection> table = new Dictionary<LanguageElement, IElementCollection>();
            if (targetMethod == null)
                return table;

            LanguageElementCollection parameters = targetMethod.Parameters;
            if (parameters == null || parameters.Count == 0)
                return table;

            for (int i = 0; i < parameters.Count; i++)
            {
                LanguageElement param = parameters[i];
                IElementCollection references = param.FindAllReferences(targetMethod);
                table.Add(param, references);
            }
            return table;
        }

        /// <summary>
        /// Compares, by full name, the type declaring the target method with the type containing
        /// the reference. A missing method, reference or either type gives false. For example, a
        /// method declared in N.C and called from inside N.C gives true, while a call from a
        /// derived class N.D gives false.
        /// </summary>
        private bool TypesAreEqual(Method targetMethod, IElement reference)
        {
            if (targetMethod == null || reference == null)
                return false;

            ITypeElement targetMethodType = targetMethod.GetParentTypeDeclaration() as ITypeElement;
            if (targetMethodType == null)
                return false;

            ITypeElement incomingArgumentType = reference.ParentType;

            if (incomingArgumentType == null)
                return false;

            return targetMethodType.FullName == incomingArgumentType.FullName;
        }

        /// <summary>
        /// Returns true when the method body assigns to a parameter and, at this call, that
        /// parameter is bound to an argument that cannot be assigned. For M(int x) { x = 5; }
        /// called as M(3), x has an assignment and 3 is a primitive expression, so the result is
        /// true. A reference that takes no arguments, or a call whose argument count differs from
        /// the parameter count, gives false.
        /// </summary>
        private bool HasWrongParameterAssignments(Dictionary<LanguageElement, IElementCollection> parameterReferencesTable, IElement reference)
        {
            if (parameterReferencesTable == null || reference == null)
                return false;

            IWithArguments withArgsReference = reference as IWithArguments;
            if (withArgsReference == null)
                return false;

            if (parameterReferencesTable.Keys.Count != withArgsReference.Args.Count)
                return false;

            // The index advances once per parameter, not once per reference, so Args[index] stays
            // the argument that sits at that parameter's position.
            int index = 0;
            foreach (var item in parameterReferencesTable)
            {
                LanguageElement parameter = item.Key;
                foreach (IElement parameterReference in item.Value)
                {
                    if (ParameterHasAssignment(parameterReference) && ArgumentCannotBeAssigned(withArgsReference.Args[index]))
                        return true;
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// Counts a reference only when it is itself the left side of an assignment statement or
        /// expression. In x.Field = 1, the reference x has a different parent and is not counted.
        /// </summary>
        private bool ParameterHasAssignment(IElement param)
        {
            if (param == null)
                return false;

            IAssignmentStatement assignmentStatement = param.Parent as IAssignmentStatement;
            if (assignmentStatement != null && assignmentStatement.LeftSide == param)
                return true;

            IAssignmentExpression assignmentExpression = param.Parent as IAssignmentExpression;
            if (assignmentExpression != null && assignmentExpression.LeftSide == param)
                return true;

            return false;
        }

        /// <summary>
        /// Literals, casts and as-casts are the argument forms treated as unassignable. A variable
        /// name or any other expression passes this check.
        /// </summary>
        private bool ArgumentCannotBeAssigned(IExpression arg)
        {
            return
                arg is IPrimitiveExpression ||
                arg is ITypeCastExpression ||
                arg is IConditionalTypeCast;
        }

        /// <summary>
        /// Return types are checked only when the method declares a return type and either has more
        /// than one return statement or is an iterator. The out value receives the resolved type,
        /// with nullable and array types unwrapped to their base type: int? resolves as int and
        /// string[] as string. It is set only when the result is true, and even then it can be null
        /// if resolution fails.
        /// </summary>
        private bool ShouldCheckMethodReturnTypes(Method targetMethod, out ITypeElement targetMethodType)
        {
            targetMethodType = null;
            if (targetMethod == null || targetMethod.MemberTypeReference == null)
                return false;

            LanguageElementCollection returnStatements = GetMethodReturnStatements(targetMethod);
            if (returnStatements != null)
            {
                if (returnStatements.Count > 1 || targetMethod.MethodType == MethodTypeEnum.Iterator)
                {
                    ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
                    TypeReferenceExpression typeRef = targetMethod.MemberTypeReference;
                    if (typeRef != null)
                    {
                        if (typeRef.IsNullable || typeRef.IsArrayType)
                            targetMethodType = typeRef.BaseType.Resolve(resolver) as ITypeElement;
                        else
                            targetMethodType = typeRef.Resolve(resolver) as ITypeElement;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects every return statement that appears anywhere inside the method.
        /// </summary>
        private LanguageElementCollection GetMethodReturnStatements(Method targetMethod)
        {
            return CodeRush.Refactoring.FindAllLanguageElements(targetMethod, LanguageElementType.ReturnStatement);
        }

        private bool IsMethodActiveElement(LanguageElement activeElement)
        {
            return activeElement.ElementType == LanguageElementType.Method;
        }

        /// <summary>
        /// Looks only at the method's direct child nodes, so a throw nested inside an if or a try
        /// does not count.
        /// </summary>
        private bool NotImplemented(Method method)
        {
            if (method == null)
                return false;

            foreach (LanguageElement statement in method.Nodes)
            {
                if (statement is Throw)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// With a selection, the selection must match exactly either the element's whole range or
        /// its name range. Without a selection, the caret must lie inside the element; for a method
        /// declaration that means inside its name, so a caret inside the body does not qualify.
        /// </summary>
        private bool IsValidSelection(LanguageElement activeElement, SourceRange selectionRange, bool selectionExists, SourcePoint caretPos)
        {
            if (selectionExists)
                return selectionRange == activeElement.Range || selectionRange == activeElement.NameRange;

            SourceRange activeElementRange = IsMethodActiveElement(activeElement) ? activeElement.NameRange : activeElement.Range;
            return activeElementRange.Contains(caretPos);
        }

        /// <summary>
        /// Each check rejects one kind of method. Besides the modifier and kind checks, a method
        /// with no body nodes, a params-array parameter or a yield return is also rejected.
        /// </summary>
        private bool IsValidTargetMethod(Method targetMethod, LanguageElement activeElement)
        {
            if (targetMethod == null || activeElement == null)
                return false;

            if (targetMethod.IsConstructor)
                return false;

            if (targetMethod.IsDestructor)
                return false;

            if (targetMethod.IsAbstract)
                return false;

            if (targetMethod.InsideInterface)
                return false;

            if (targetMethod.IsOverride)
                return false;

            if (targetMethod.IsPartial)
                return false;

            if (targetMethod.IsClassOperator)
                return false;

            if (targetMethod.IsExtern)
                return false;

            if (targetMethod.IsFinalizer)
                return false;

            if (targetMethod.IsOverloads)
                return false;

            if (targetMethod.IsUnsafe)
                return false;

            if (targetMethod.IsWebMethod)
                return false;

            if (targetMethod.IsWithEvents)
                return false;

            if (targetMethod.IsVirtual)
                return false;

            if (targetMethod.IsExtensionMethod())
                return false;

            if (targetMethod.IsEventHandler())
                return false;

            if (targetMethod.NodeCount == 0)
                return false;

            foreach (Param p in targetMethod.Parameters)
            {
                if (p.IsParamArray)
                    return false;
            }

            if (HasYieldReturnStatements(targetMethod))
                return false;

            return true;
        }

        /// <summary>
        /// A null element gives false. Otherwise the result is true as soon as at least one yield
        /// return is found.
        /// </summary>
        private bool HasYieldReturnStatements(LanguageElement element)
        {
            if (element == null)
                return false;

            LanguageElementCollection lec = CodeRush.Refactoring.FindAllLanguageElements(element, LanguageElementType.YieldReturnStatement, true);
            return lec != null && lec.Count > 0;
        }

        /// <summary>
        /// Returns true when the inlined body would use members that the call site cannot reach.
        /// Members from referenced assemblies, and elements that are not members, are skipped. A
        /// member declared in a type that the caller's type does not satisfy through Is gives true.
        /// So does an instance member when the caller is static; types themselves are exempt from
        /// this static check. For example, a body that reads an instance field _count and is called
        /// from a static Main gives true.
        /// </summary>
        private bool MethodHasOutsideNonAccessibleDependencies(IElementCollection referencedMembers, IElement activeReference)
        {
            if (referencedMembers == null || activeReference == null)
                return false;

            if (referencedMembers.Count == 0)
                return false;

            ITypeElement activeReferenceParentType = activeReference.ParentType;
            if (activeReferenceParentType == null)
                return false;

            bool isStaticMethod = activeReference.ParentMember.IsStatic;
            foreach (IElement referencedMemberElement in referencedMembers)
            {
                IMemberElement memberElement = referencedMemberElement as IMemberElement;
                if (memberElement == null || memberElement.InReferencedAssembly)
                    continue;
                ITypeElement parentType = memberElement.ParentType;
                if (parentType != null && !activeReferenceParentType.Is(parentType))
                    return true;

                if (isStaticMethod && !(memberElement is ITypeElement) && !memberElement.IsStatic)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Used only by the delete variant. Explicit interface members, overrides, overloads and
        /// interface implementations are kept. In languages with separate prototypes, a method that
        /// has a prototype is also kept.
        /// </summary>
        private bool CanDeleteTargetMethod(Method targetMethod)
        {
            if (targetMethod == null)
                return false;

            if (targetMethod.IsExplicitInterfaceMember)
                return false;

            if (targetMethod.IsOverride)
                return false;

            if (targetMethod.IsOverloads)
                return false;

            if (SourceModelUtils.IsInterfaceImplementedMember(targetMethod))
                return false;

            if (CodeRush.Language.SupportsPrototypesAndImplementations())
            {
                if (ParserServices.SourceTreeResolver.FindPrototype(targetMethod) != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the declared type of the member that contains the element. The result is null
        /// for a null element, for an element inside a property but outside its accessors, and for
        /// a member that has no type.
        /// </summary>
        private ITypeReferenceExpression GetParentMemberType(IElement element)
        {
            if (element == null)
                return null;

            IMemberElement memberElement = element.ParentMember;
            if (memberElement is IPropertyElement && element.GetParent(LanguageElementType.Accessor) == null)
                return null;

            IHasType memberWithType = memberElement as IHasType;
            if (memberWithType == null)
                return null;

            return memberWithType.Type;
        }

        /// <summary>
        /// When there is no enclosing member type, the result is true. If the types differ,
        /// inlining is allowed only for a void method with no return statements. If the types
        /// match, one return or none is enough. With several returns, the call must sit directly in
        /// a return statement, as in return Target(); inside a method of the same return type.
        /// </summary>
        private bool CanInlineMethodWithFewReturns(IElement expression, ITypeElement targetMethodType, int returnStatementsCount)
        {
            if (expression == null)
                return false;

            ITypeReferenceExpression memberType = GetParentMemberType(expression);
            if (memberType == null)
                return true;

            if (memberType.IsArrayType || memberType.IsNullable)
                memberType = memberType.BaseType;

            if (!TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, memberType, targetMethodType))
                return targetMethodType.Is("System.Void") && returnStatementsCount == 0;

            if (returnStatementsCount <= 1)
                return true;

            return expression.Parent is IReturnStatement;
        }

        /// <summary>
        /// The checks run from cheapest to most expensive, and any failure stops the rest. In
        /// particular, the solution-wide reference scan runs only after the current file has
        /// passed.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea, InlineType inlineType)
        {
            LanguageElement activeElement = GetValidActiveElement(ea.Element);
            if (activeElement == null)
                return false;

            if (!IsValidSelection(activeElement, ea.SelectionRange, ea.SelectionExists, ea.Caret))
                return false;

            // Retrieve the method to inline.
            Method targetMethod = GetTargetMethod(activeElement);
            if (targetMethod == null)
                return false;

            if (!IsValidTargetMethod(targetMethod, activeElement))
                return false;

            if (inlineType == InlineType.InlineAndDelete)
            {
                // Further validation for the "Inline Method and Delete" Refactoring.
                if (!CanDeleteTargetMethod(targetMethod))
                    return false;
            }

            // Validate the references in the current source file.
            if (!AreValidReferences(targetMethod, activeElement, activeElement.GetSourceFile(), inlineType))
                return false;

            // If IsValid passes in the context of the current file, also check the entire solution
            if (!AreValidReferences(targetMethod, activeElement, targetMethod.Solution, inlineType))
                return false;

            // Whenever the refactoring registered as "Inline Delegate" reports itself available,
            // this one reports itself unavailable.
            RefactoringProviderBase inlineDelegateProvider = CodeRush.Refactoring.Get("Inline Delegate");
            if (inlineDelegateProvider != null &&
                inlineDelegateProvider.IsAvailable)
                return false;

            return true;
        }

        /// <summary>
        /// A method declaration is its own target. Invocations, method references and callback
        /// references resolve to their declaration, and the result is null if that declaration is
        /// not a Method.
        /// </summary>
        private Method GetTargetMethod(LanguageElement activeElement)
        {
            if (activeElement == null)
                return null;

            switch (activeElement.ElementType)
            {
                case LanguageElementType.Method:
                    return activeElement as Method;
                case LanguageElementType.MethodInvocationExpression:
                case LanguageElementType.MethodReferenceExpression:
                case LanguageElementType.CallbackReferenceExpression:
                    return activeElement.GetDeclaration(true) as Method;
            }
            return null;
        }

        /// <summary>
        /// For a declaration, the current caret position is kept. For a call, the start of the call
        /// is used, taken as a copy so that binding and moving it later leaves the element's own
        /// range untouched.
        /// </summary>
        private SourcePoint GetTargetCaretPosition(LanguageElement activeElement)
        {
            if (activeElement.ElementType == LanguageElementType.Method)
                return CodeRush.Caret.SourcePoint;

            return activeElement.Range.Top.Clone();
        }

        /// <summary>
        /// A method declaration expression is replaced by its parent. The four supported element
        /// types pass through unchanged, and every other element type gives null, which makes
        /// availability false.
        /// </summary>
        private LanguageElement GetValidActiveElement(LanguageElement element)
        {
            if (element == null)
                return null;

            switch (element.ElementType)
            {
                case LanguageElementType.MethodDeclarationExpression:
                    return element.Parent;
                case LanguageElementType.Method:
                case LanguageElementType.MethodInvocationExpression:
                case LanguageElementType.MethodReferenceExpression:
                case LanguageElementType.CallbackReferenceExpression:
                    return element;
            }
            return null;
        }

        #endregion

        #region Execution
        void InlineMethod(TextDocument document, LanguageElement activeElement, Method targetMethod, InlineType inlineType)
        {
            if (document == null || activeElement == null || targetMethod == null)
                return;

            // Forces the enclosing statement, such as a single-statement if, to use a block, so
            // that the inlined statements can replace the call inside it.
            ParentingStatement parent = activeElement.Parent as ParentingStatement;
            if (parent != null)
                parent.HasBlock = true;

            SourcePoint previousCaretPosition = GetTargetCaretPosition(activeElement);
            // All edits, across every file touched, are grouped into one undoable action named
            // after the provider. The finally block always closes it, even when inlining throws.
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpInlineMethod.DisplayName, true);
            try
            {
                // Binding the point to the document lets it follow the text as the inlining
                // inserts and removes code, so the caret is restored to the matching spot. The
                // binding is removed in the finally block.
                previousCaretPosition.BindToCode(document);
                MethodInfo methodInfo = new MethodInfo(activeElement, targetMethod);
                methodInfo.DoInlineMethod(document, inlineType);
                CodeRush.Caret.MoveTo(previousCaretPosition);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                previousCaretPosition.RemoveBinding();
                compoundAction.Close();
            }
        }

        /// <summary>
        /// Each missing piece (the document, a supported active element or the target method) is
        /// logged with a stack trace and stops the apply step before any edit is made.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement element, InlineType inlineType)
        {
            if (document == null)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            LanguageElement activeElement = GetValidActiveElement(element);
            if (activeElement == null)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendErrorWithStackTrace("Active element is null.");
                return;
            }

            Method targetMethod = GetTargetMethod(activeElement);
            if (targetMethod == null)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendErrorWithStackTrace("Target method is null.");
                return;
            }
            InlineMethod(document, activeElement, targetMethod, inlineType);
        }
        #endregion

        #region Events
        /// <summary>
        /// Both providers share this handler, so they are offered only for the C#, Basic and C/C++
        /// language IDs.
        /// </summary>
        private void rpInlineMethod_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID == "CSharp"
                      || ea.LanguageID == "Basic"
                      || ea.LanguageID == "C/C++";
        }

        /// <summary>
        /// Each handler in the pairs below only forwards to the shared logic with its own
        /// InlineType, so behaviour changes belong in IsAvailable, ApplyRefactoring or
        /// PreparePreview.
        /// </summary>
        private void rpInlineMethod_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, InlineType.SimpleInline);
        }

        private void rpInlineMethod_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element, InlineType.SimpleInline);
        }

        private void rpInlineMethod_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, InlineType.SimpleInline);
        }

        private void rpInlineMethodAndDelete_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea, InlineType.InlineAndDelete);
        }

        private void rpInlineMethodAndDelete_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element, InlineType.InlineAndDelete);
        }

        private void rpInlineMethodAndDelete_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, InlineType.InlineAndDelete);
        }

        /// <summary>
        /// Builds a MethodInfo in the same way as the apply step and draws a preview only when
        /// GetPreviewInfo returns one.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, InlineType inlineType)
        {
            LanguageElement activeElement = GetValidActiveElement(ea.Element);
            Method targetMethod = GetTargetMethod(activeElement);
            MethodInfo methodInfo = new MethodInfo(activeElement, targetMethod);
            PreviewInfo previewInfo = methodInfo.GetPreviewInfo(ea.TextView, inlineType);
            if (previewInfo != null)
                previewInfo.DrawPreview(ea);
        }

        #endregion

    }
}
