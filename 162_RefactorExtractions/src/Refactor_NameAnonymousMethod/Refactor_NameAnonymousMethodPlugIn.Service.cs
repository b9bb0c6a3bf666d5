/*
 * Turns the anonymous method under the caret into a named private method of the enclosing type and
 * puts a reference to that name where the anonymous method was. The availability check climbs from
 * the active element to the nearest anonymous method. It requires the caret on that method's name
 * range or parameter list, and it rejects methods that use variables declared outside them.
 * PrepareForRefactoring fills the shared fields (parenting element, method name, generated method
 * code, replaced range), and both the preview path and the apply path read them. Applying starts a
 * target picker, and the picked location is passed to ExecuteRefactoring, which inserts the new
 * method and swaps the anonymous method text for the name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

using DevExpress.Refactor.Core;

using DevExpress.ZenmeRix;

namespace Refactor_NameAnonymousMethod 
{
    partial class Refactor_NameAnonymousMethodPlugIn
    {
        /// <summary>
        /// Guards PreparePreview so a preview is built only once until HidePreview clears the flag.
        /// </summary>
        private bool _PreviewIsActive = false;
        /// <summary>
        /// Range of the anonymous method text; it is struck through in the preview and deleted on
        /// apply.
        /// </summary>
        private SourceRange _AnonymousMethodRange;
        /// <summary>
        /// Text placed where the anonymous method was; on apply it is wrapped in text-expansion
        /// commands, and AddTypeCastIfNeeded may prefix it with a cast.
        /// </summary>
        private string _MethodName;
        /// <summary>
        /// Generated source of the new method, inserted at the picked location.
        /// </summary>
        private string _DelegateCode;

        /// <summary>
        /// Created in InitializeComponent; Apply starts it and its TargetSelected event passes the
        /// insertion point to ExecuteRefactoring.
        /// </summary>
        BlockTargetPicker tpPicker;
        /// <summary>
        /// Member containing the anonymous method, or failing that its containing statement or
        /// variable; it supplies the preview insertion point and the scope for name uniqueness and
        /// the static check, and it is handed to the picker.
        /// </summary>
        LanguageElement _ParentingMethod;

        #region Private methods

        /// <summary>
        /// Returns true when any element or method reference inside the anonymous method resolves
        /// to a variable declaration whose first range lies outside the anonymous method and whose
        /// parent has parameters or is a statement. References that do not resolve, or that resolve
        /// to other kinds of declarations, do not count, and a null argument yields false.
        /// </summary>
        private bool AnonymousMethodUseLocalVariables(AnonymousMethodExpression anonymousMethod)
        {
            if (anonymousMethod == null)
                return false;
            ExpressionCollection expressions = anonymousMethod.AllExpressions;
            foreach (Expression expression in expressions)
            {
                if ((expression is ElementReferenceExpression) ||
                    (expression is MethodReferenceExpression))
                {
                    IElement declaration = CodeRush.Source.GetDeclaration(expression);
                    if ((declaration != null) && (declaration is IVariableDeclarationStatement) &&
                        (declaration.Ranges.Count > 0))
                    {
                        // Declarations inside the anonymous method's own range are its own locals
                        // and do not block the refactoring.
                        if (!anonymousMethod.Range.Contains(declaration.Ranges[0]))
                          if ((declaration.Parent is IHasParameters) || (declaration.Parent is IStatement))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the caret is in the name range or in the span from the opening to the
        /// closing parameter parenthesis, so the refactoring is not offered from inside the body.
        /// </summary>
        private bool IsValidLocation(AnonymousMethodExpression anonymousMethod, SourcePoint caret)
        {
            if (anonymousMethod == null)
                return false;

            SourceRange parametersRange = SourceRangeUtils.GetRange(anonymousMethod.ParamOpenRange, anonymousMethod.ParamCloseRange);
            if ((anonymousMethod.NameRange.Contains(caret)) ||
                (parametersRange.Contains(caret)))
                return true;

            return false;
        }

        private bool IsAnonymousMethod(LanguageElement activeElement)
        {
            if (activeElement == null)
                return false;

            return activeElement.ElementType == LanguageElementType.AnonymousMethod;
        }

        /// <summary>
        /// Follows parent links upward, stopping at the source file, and returns the nearest
        /// enclosing anonymous method, or null.
        /// </summary>
        private AnonymousMethodExpression GetAnonymousMethodFromParent(LanguageElement activeElement)
        {
            if (activeElement == null)
                return null;
            
            LanguageElement parent = activeElement.Parent;
            while ((parent != null) && !(parent is SourceFile))
            {
                if (IsAnonymousMethod(parent))
                    return parent as AnonymousMethodExpression;

                parent = parent.Parent;
            }

            return null;
        }

        /// <summary>
        /// Builds the new method's return type from the delegate's declared return type. A TOutput
        /// or TResult placeholder is swapped for the activated type argument when one is found; the
        /// result is then parented to the enclosing type and simplified in the context of the file.
        /// </summary>
        private TypeReferenceExpression GetMethodType(AnonymousMethodExpression anonymousMethod, IDelegateElement delegateDeclaration)
        {
            if ((anonymousMethod == null) || (delegateDeclaration == null))
                return null;

            TypeReferenceExpression methodType = SourceModelUtils.CreateTypeReferenceExpression(delegateDeclaration.Type);
            if (methodType == null)
                return null;
            if (IsUnresolvedGeneric(methodType))
            {
                methodType = GetMethodTypeFromDelegateDeclaration(anonymousMethod, methodType);
            }
            methodType.SetParent(anonymousMethod.GetParentClassInterfaceStructOrModule());

            return SourceModelUtils.SimplifyTypeReference(anonymousMethod.FileNode, methodType);
        }

        /// <summary>
        /// Resolves the anonymous method to its delegate. If one of that delegate's type parameters
        /// has the same name as the given type and has an activated type, returns a reference to
        /// that activated type; every other case returns the input unchanged. Example: a TResult
        /// parameter activated as int turns a TResult reference into int.
        /// </summary>
        private TypeReferenceExpression GetMethodTypeFromDelegateDeclaration(AnonymousMethodExpression anonymousMethod, TypeReferenceExpression type)
        {
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            IDelegateElement delegateElement = anonymousMethod.Resolve(resolver) as IDelegateElement;
            if (delegateElement == null) 
                return type;
            string typeName = type.Name;
            if (String.IsNullOrEmpty(typeName))
                return type;
            ITypeParameterCollection typeParameterCollection =
                ((IGenericElement)delegateElement).TypeParameters;
            if ((typeParameterCollection == null) || (typeParameterCollection.Count == 0))
                return type;
            for (int i = 0; i < typeParameterCollection.Count; i++)
            {
                ITypeParameter typeParameter = typeParameterCollection[i];
                if ((typeParameter != null) && (!String.IsNullOrEmpty(typeParameter.Name)) && (typeParameter.Name == typeName))
                    if (typeParameter.ActivatedType != null)
                        return SourceModelUtils.CreateTypeReferenceExpression(typeParameter.ActivatedType);
                
            }
            return type;
        }

        private string GenerateTypeReference(TypeReferenceExpression typeReferenceExpression)
        {
            if (typeReferenceExpression == null)
                return String.Empty;
            return CodeRush.Language.GenerateElement(typeReferenceExpression);
        }

        /// <summary>
        /// Rebuilds one delegate parameter for the new method: the type is printed and the
        /// direction is copied. The name is the FormatLocalName string applied to the type name,
        /// unless the type resolves to a primitive type, in which case the delegate's own parameter
        /// name is kept. Returns null when there is no builder or no type.
        /// </summary>
        private LanguageElement RestoreParameter(IParameterElement delegateParameter)
        {
            if (delegateParameter == null)
                return null;
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            if (builder == null)
                return null;

            TypeReferenceExpression type = SourceModelUtils.CreateTypeReferenceExpression(delegateParameter.Type);
            if (type == null)
                return null;
            string name = GenerateTypeReference(type);
            string localName = CodeRush.Strings.Get("FormatLocalName", name);

            IElement typeDeclaration = type.Resolve(ParserServices.SourceTreeResolver);
            TypeReferenceExpression outer = SourceModelUtils.CreateTypeReferenceExpression(typeDeclaration);
            // The null test comes first, so a type that does not resolve always gets the formatted
            // name.
            if ((typeDeclaration != null) && (PrimitiveTypeUtils.IsPrimitiveType(outer.FullSignature)))
                localName = delegateParameter.Name;

            return builder.BuildParameter(name, localName, delegateParameter.Direction);
        }

        /// <summary>
        /// Used when the anonymous method declares no parameters, so the new method still gets the
        /// delegate's parameter list. Parameters that cannot be rebuilt are left out, and null or
        /// empty input yields an empty collection.
        /// </summary>
        private LanguageElementCollection GetMethodParameters(AnonymousMethodExpression anonymousMethod,
            IParameterElementCollection parameters)
        {
            if ((anonymousMethod == null) || (parameters == null) || (parameters.Count == 0))
                return LanguageElementCollection.Empty;
            LanguageElementCollection result = new LanguageElementCollection();
            for (int i = 0; i < parameters.Count; i++)
            {
                IParameterElement parameter = parameters[i];
                LanguageElement methodParameter = RestoreParameter(parameter);
                if (methodParameter != null)
                    result.Add(methodParameter);
            }
            return result;
        }

        /// <summary>
        /// Infers the anonymous method's delegate type with lambda inference and returns it through
        /// typeReference, together with its declaration when that is a delegate; typeReference
        /// stays null when inference gives no type.
        /// </summary>
        private IDelegateElement GetDelegateDeclaration(AnonymousMethodExpression anonymousMethod, out ITypeReferenceExpression typeReference)
        {
            typeReference = null;
            if (anonymousMethod == null)
                return null;
            LambdaInferenceResult result = new LambdaExpressionInference().Resolve(anonymousMethod);
            if ((result == null) || (result.LambdaType == null))
                return null;

            typeReference = result.LambdaType;
            return typeReference.GetDeclaration() as IDelegateElement;
        }

        /// <summary>
        /// Only in preview mode, and only when the generated code is longer than
        /// INT_MaxPreviewLineCount lines, the method body is replaced by one placeholder comment
        /// and the code is regenerated. Example: a 25-line method previews as its signature around
        /// a single comment line. A method with no body nodes comes back unchanged, and apply mode
        /// always gets the full code.
        /// </summary>
        private string DecreaseInSizeIfNeeded(string sourceCode, Method delegateMethod, bool isPreview)
        {
            if ((delegateMethod == null) || (!isPreview))
                return sourceCode;
            if (CodeRush.StrUtil.CountLines(sourceCode) <= INT_MaxPreviewLineCount)
                return sourceCode;
            if (delegateMethod.Nodes.Count > 0)
            {
                // Clearing changes the delegateMethod object itself, and this is the same object
                // that PrepareForRefactoring later passes to AddTypeCastIfNeeded.
                delegateMethod.Nodes.Clear();
                Comment comment = CodeRush.Language.GetActiveElementBuilder().BuildComment(STR_CodeGoesHere, CommentType.SingleLine);
                delegateMethod.AddNode(comment);
                return CodeRush.Language.GenerateElement(delegateMethod);
            }
            return sourceCode;
        }

        /// <summary>
        /// Exact, case-sensitive name match on the two placeholder names; any other type name
        /// counts as resolved.
        /// </summary>
        private bool IsUnresolvedGeneric(TypeReferenceExpression methodType)
        {
            return (String.Compare(methodType.Name, "TOutput") == 0) ||
                (String.Compare(methodType.Name, "TResult") == 0);
        }

        /// <summary>
        /// Generates the text of the new private method. When the anonymous method resolves to a
        /// delegate, the return type comes from GetMethodType, and the parameters are the anonymous
        /// method's own or, if it has none, ones rebuilt from the delegate. With no type, or a
        /// placeholder type, the method is built from the anonymous method alone. The out
        /// parameters give the caller the type and the method element.
        /// </summary>
        private string GetDelegateCode(AnonymousMethodExpression anonymousMethod, string newMethodName, bool isPreview,
            out TypeReferenceExpression methodType, out Method delegateMethod)
        {
            methodType = null;
            delegateMethod = null;

            if (anonymousMethod == null)
                return String.Empty;

            IDelegateElement delegateDeclaration = anonymousMethod.Resolve(ParserServices.SourceTreeResolver) as IDelegateElement;
            LanguageElementCollection methodParameters = new LanguageElementCollection();
            if (delegateDeclaration != null)
            {
                methodType = GetMethodType(anonymousMethod, delegateDeclaration);
                if (anonymousMethod.ParameterCount == 0)
                    methodParameters = GetMethodParameters(anonymousMethod, delegateDeclaration.Parameters);
                else
                    methodParameters = anonymousMethod.Parameters;
            }

            if ((methodType == null) || (methodType != null) && IsUnresolvedGeneric(methodType))
                delegateMethod = anonymousMethod.CreateMethod(newMethodName);
            else
                delegateMethod = anonymousMethod.CreateMethod(newMethodName,
                    methodType, methodParameters);
            if (delegateMethod == null)
                return String.Empty;

            delegateMethod.Visibility = MemberVisibility.Private;
            // The static check reads _ParentingMethod, so PrepareForRefactoring must set that
            // field before calling here.
            bool isStatic = SourceModelUtils.CheckCanBeStatic(_ParentingMethod, anonymousMethod.Range);
            if (isStatic)
                delegateMethod.IsStatic = true;
            string result = CodeRush.Language.GenerateElement(delegateMethod);
            if (result != null)
                return DecreaseInSizeIfNeeded(result, delegateMethod, isPreview);
            else
                return String.Empty;
        }

        /// <summary>
        /// Returns the element itself if it is an anonymous method, otherwise the nearest enclosing
        /// one, or null.
        /// </summary>
        private AnonymousMethodExpression GetAnonymousMethod(LanguageElement activeElement)
        {
            if (activeElement == null)
                return null;

            if (IsAnonymousMethod(activeElement))
                return activeElement as AnonymousMethodExpression;

            return GetAnonymousMethodFromParent(activeElement);
        }
        #endregion

        #region RefactoringProvider event handlers

        /// <summary>
        /// Every early return leaves availability at None, so the refactoring is offered only on
        /// VS2008 or later, with no selection, with the caret on an anonymous method's name or
        /// parameter list, and only when that method uses no outside variables.
        /// </summary>
        private void rpNameAnonymousMethod_CheckAvailability(
            object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.None;

            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
                return;

            if (ea.TextView.Selection.Exists)
                return;

            LanguageElement activeElement = ea.Element;
            if (activeElement == null)
                return;

            AnonymousMethodExpression anonymousMethod = GetAnonymousMethod(activeElement);
            if (anonymousMethod == null)
                return;

            if (!IsValidLocation(anonymousMethod, ea.Caret))
                return;

            if (AnonymousMethodUseLocalVariables(anonymousMethod))
                return;

            ea.Availability = RefactoringAvailability.Available;
        }

        private void rpNameAnonymousMethod_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only the CSharp language ID is handled; for every other language Handled stays
            // false.
            ea.Handled = false;
            if (ea.LanguageID == "CSharp")
                ea.Handled = true;
        }

        private string GetMethodName(LanguageElement classLevelParent)
        {
            // Check for a conflicts that can occur if we use the "newMethod" method name.
            // This method name can't be declared at the domain class level and at the
            // scope where the new method will be generated. So, try another name for
            // max 20 times.
            int iteration = 0;
            string result = "NewMethod";
            string methodName = NameCollision.GetUniqueNameInsideScope(_ParentingMethod, result);
            string classMethodName = NameCollision.GetUniqueNameInsideScope
                (classLevelParent, result);
            // Alternates the candidate between the name that is unique in the parenting element
            // and the name that is unique in the enclosing type until both scopes return the same
            // name. Example: NewMethod is free in the member but taken in the class, so the class
            // scope returns NewMethod1; the candidate becomes NewMethod1, both scopes agree, and
            // that name is used. If they never agree, result keeps the last candidate.
            while (classMethodName != methodName && iteration < 20)
            {
                if (result == methodName)
                    result = classMethodName;
                else
                    result = methodName;
                methodName = NameCollision.GetUniqueNameInsideScope(_ParentingMethod,
                    result);
                classMethodName = NameCollision.GetUniqueNameInsideScope(classLevelParent,
                    result);
                iteration++;
            }

            if (classMethodName == methodName)
                result = methodName;
            return result;
        }

        #region Method parameter type cast support

        /// <summary>
        /// Returns true only when the anonymous method is an argument of a call whose target method
        /// resolves, and another member of the containing type with the same name and parameter
        /// count takes, at the same argument position, a delegate whose parameters match those of
        /// the new method. In that case a bare method name could fit either overload.
        /// </summary>
        private bool ShouldAddMethodParameterTypeCast(AnonymousMethodExpression anonymousMethod, IMethodElement delegateMethod)
        {
            if ((anonymousMethod == null) || (anonymousMethod.Parent == null) || (delegateMethod == null))
                return false;

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            if (resolver == null)
                return false;

            IWithArguments withArgs = anonymousMethod.Parent as IWithArguments;
            if ((withArgs == null) || (withArgs.Args == null))
                return false;
            IMethodElement methodElement = anonymousMethod.Parent.GetDeclaration(false) as IMethodElement; 
            
            int index = withArgs.Args.IndexOf(anonymousMethod);
            if (index == -1)
                return false;

            if (methodElement == null)
                return false;
            
            ITypeElement containerType = methodElement.ParentType;
            if (containerType == null)
                return false;

            // One dummy argument per parameter of the resolved method gives ParamsCountFilter the
            // count to match, so only same-name members with that parameter count are returned.
            ExpressionCollection paramTypeGenerator = new ExpressionCollection();
            for (int i = 0; i < methodElement.Parameters.Count; i++)
                paramTypeGenerator.Add(new ElementReferenceExpression("fake"));

            // We find all the methods in the type containing the anonymous method being refactored.
            IMemberElementCollection members =
                containerType.FindMembers(methodElement.Name, new ParamsCountFilter(paramTypeGenerator), true);
            // Next, we must check all the methods with the same name with different parameters.
            for (int i = 0; i < members.Count; i++)
            {
                IMethodElement currentMethod = members[i] as IMethodElement;
                if ((currentMethod == null) || (currentMethod == methodElement))
                    continue;

                ITypeReferenceExpression paramType = currentMethod.Parameters[index].Type;
                if (paramType != null)
                {
                    IDelegateElement paramDelegate = paramType.GetDeclaration(false) as IDelegateElement;
                    if (paramDelegate != null)
                        // Only exit this method if one of the parameters is a delegate with the same signature as the currently refactored.
                        // All other scenarios will result in the refactoring not added the type cast expression.
                        if (SignatureHelper.DelegateParametersMatch(resolver, null, delegateMethod.Parameters, paramDelegate.Parameters))
                            return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Prefixes _MethodName with a cast to the anonymous method's type, for example
        /// (Func&lt;int, string&gt;)NewMethod, but only when that type name is generic (contains
        /// '&lt;'). On versions newer than VS2010 this happens only if a competing overload is
        /// found; on earlier versions every generic type gets the cast. In apply mode the cast
        /// lands outside the text-command markers.
        /// </summary>
        private void AddTypeCastIfNeeded(AnonymousMethodExpression anonymousMethod, Method delegateMethod)
        {
            // There is no need to add a type cast for 2012+.
            if (CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2010) && 
                !ShouldAddMethodParameterTypeCast(anonymousMethod, delegateMethod))
                return;

            string anonymousMethodType = SourceUtils.GetExpressionTypeName(anonymousMethod);
            if (String.IsNullOrEmpty(anonymousMethodType) || (anonymousMethodType.IndexOf("<") == -1))
                return;

            _MethodName = "(" + anonymousMethodType + ")" + _MethodName;
        }
        #endregion    

        /// <summary>
        /// Fills the shared state for the preview (isPreview true) and for apply. It finds the
        /// anonymous method, picks its parenting element, chooses a unique name, generates the
        /// method code and records the range to replace. shouldReturn is set when there is no
        /// anonymous method or no parenting element, and callers must stop then because later steps
        /// read _ParentingMethod.
        /// </summary>
        private void PrepareForRefactoring(LanguageElement element, bool isPreview,
            out bool shouldReturn)
        {
            _ParentingMethod = null;
            shouldReturn = false;

            LanguageElement activeElement = element;
            AnonymousMethodExpression anonymousMethod = GetAnonymousMethod(activeElement);
            if (anonymousMethod == null)
            {
                shouldReturn = true;
                return;
            }
            _ParentingMethod = anonymousMethod.GetParentMethodOrPropertyOrEvent();
            if (_ParentingMethod == null)
                _ParentingMethod = anonymousMethod.GetParentStatementOrVariable();
            _MethodName = GetMethodName(anonymousMethod.GetParentClassInterfaceStructOrModule());
            // On apply the name is wrapped in the MultiLink text command before the method code is
            // generated, so the declaration carries the linked form. The copy placed where the
            // anonymous method was is then also wrapped as selected.
            if (!isPreview)
                _MethodName = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(_MethodName);

            TypeReferenceExpression methodType = null;
            Method delegateMethod;
            _DelegateCode = GetDelegateCode(anonymousMethod, _MethodName, isPreview,
                out methodType, out delegateMethod);

            if (!isPreview)
                _MethodName = DevExpress.ZenmeRix.Constants.TextCommands.Selected(_MethodName);

            AddTypeCastIfNeeded(anonymousMethod, delegateMethod);
            _AnonymousMethodRange = anonymousMethod.Range;

            // Without a parenting element there is no preview insertion point and nothing to start
            // the picker with.
            if (_ParentingMethod == null)
            {
                shouldReturn = true;
                return;
            }
        }

        /// <summary>
        /// Shows the new method at the start of the parenting element and the name at the start of
        /// the replaced range, both trimmed for display.
        /// </summary>
        private void ShowPreviews(PrepareContentPreviewEventArgs ea)
        {
            SourcePoint methodInsertionPoint = _ParentingMethod.Range.Start;
            ea.AddCodePreview(methodInsertionPoint, _DelegateCode.Trim(), true);
            ea.AddCodePreview(_AnonymousMethodRange.Start, _MethodName.Trim(), true);
        }

        private void PreparePreview(PrepareContentPreviewEventArgs ea)
        {
            if (_PreviewIsActive)
                return;

            // The flag is set before preparing, so even a preparation that bails out blocks
            // further previews until HidePreview resets it.
            _PreviewIsActive = true;

            bool shouldReturn;
            PrepareForRefactoring(ea.Element, true, out shouldReturn);
            if (shouldReturn)
                return;
            ShowPreviews(ea);
            ea.AddStrikethrough(_AnonymousMethodRange);
        }

        #endregion

        #region RefactoringProvider event handlers

        private void rpNameAnonymousMethod_PreparePreview(object sender, 
            PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea);
        }

        private void rpNameAnonymousMethod_HidePreview(object sender, 
            HideRefactoringPreviewEventArgs ea)
        {
            if (!_PreviewIsActive)
                return;

            _PreviewIsActive = false;
        }

        /// <summary>
        /// Prepares in apply mode and starts the picker with the parenting element; the text
        /// changes only when a target is selected.
        /// </summary>
        private void rpNameAnonymousMethod_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            bool shouldReturn;
            PrepareForRefactoring(ea.Element, false, out shouldReturn);
            if (shouldReturn)
                return;

            tpPicker.Start(ea.TextView, _ParentingMethod);
        }

       
        #endregion

        #region Methods' picker action handlers

        /// <summary>
        /// Clears the picker's constraint range and iteration mode before cancelling it, and only
        /// when it is still active; the shared fields are left as they were.
        /// </summary>
        void tpPicker_Canceled(object sender, EventArgs e)
        {
            if ((tpPicker != null) && (tpPicker.IsActive))
            {
                tpPicker.ConstraintRange = SourceRange.Empty;
                tpPicker.IterationMode = IterationMode.None;
                tpPicker.Cancel();
            }
        }

        /// <summary>
        /// Applies the edit as one compound action named after the provider, inside a
        /// linked-identifier group. The method code goes in at the chosen point, then the anonymous
        /// method text is deleted and the name is inserted at the top of that range. The range is
        /// bound to the document first so it follows the text shift caused by the earlier
        /// insertion.
        /// </summary>
        private void ExecuteRefactoring(SourcePoint insertionPoint)
        {
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(
                rpNameAnonymousMethod.DisplayName, true);

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            IMultiLidContainerGroup linkedIdentifiersContainer = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                _AnonymousMethodRange.BindToCode(document);

                // The code generator writes the method without a line terminator after it.
                _DelegateCode = CodeRush.StrUtil.AddLineTerminatorIfNecessery(_DelegateCode);
                // If we do not need to insert a semi-colon at the end
                // of the last delegate lie, remove it!
                if (!CodeRush.StrUtil.IsEndLineTerminatorNeeded(document, insertionPoint))
                {
                    // Remove(index) drops the last CRLF and anything after it; since the code now
                    // ends with a terminator, only the trailing line break goes.
                    int index = _DelegateCode.LastIndexOf("\r\n");
                    if (index != -1)
                        _DelegateCode = _DelegateCode.Remove(index);
                }

                CodeRush.TextExpansions.Insert(document, insertionPoint,
                    _DelegateCode, false, true);
                // Deletes through the bound range, which the insertion above may have moved.
                document.DeleteText(_AnonymousMethodRange);
                CodeRush.TextExpansions.Insert(document,
                    _AnonymousMethodRange.Top, _MethodName, false, true);
            }
            finally
            {
                // The group is closed before the compound action, and the range bindings are
                // removed last so the field stops tracking later edits.
                linkedIdentifiersContainer.Close();
                compoundAction.Close();
                // After the code has been refactored, active LinkedIdentifiers
                // (if exist) have become invalid. We should clear them.
                CodeRush.LinkedIdentifiers.Invalidate(document);
                _AnonymousMethodRange.RemoveAllBindings();
            }
        }

        private void tpPicker_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            // The picked location becomes the insertion point for the new method.
            ExecuteRefactoring(ea.Location.SourcePoint);
        }
        #endregion
    }
}
