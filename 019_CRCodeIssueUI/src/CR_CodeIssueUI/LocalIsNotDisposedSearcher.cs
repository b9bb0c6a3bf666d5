/*
 * Finds local disposable objects that are created but never disposed or handed on, and reports
 * each as an "Undisposed local" warning. CheckCodeIssues asks GetIssueElements for candidates in
 * the scope, then warns once per distinct source range. Candidates are of three kinds: variable
 * declarations initialized with new, method call statements whose qualifier chain begins with new,
 * and object creations used directly as a qualifier. A declaration is dropped when IsDisposed
 * finds any reference that disposes it or hands it off, with results cached per variable in a
 * Hashtable for one scan. IsDisposableType leaves a Windows Form flag in a field that
 * IsWindowsFormShowMethodCalled reads afterwards, so type checks must run before that call.
 */
namespace CR_CodeIssueUI
{
    using System;
    using System.Collections;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;

    /// <summary>
    /// This analyzer is an extended version of the built-in Local Is Not Disposed analyzer. It does not 
    /// generate warnings on local IDisposables passed on to other initializer expressions.
    /// </summary>
    public partial class LocalIsNotDisposedSearcher : BaseCodeIssueSearcher
    {

        #region Private Consts
        /// <summary>
        /// Full type names compared against resolved types; HasDisposeCall treats Close as
        /// disposing only for the two non-interface types here or their descendants.
        /// </summary>
        private const string STR_SystemIDisposable = "System.IDisposable";
        private const string STR_SystemServiceModelServiceHostBase = "System.ServiceModel.ServiceHostBase";
        private const string STR_SystemIOStream = "System.IO.Stream";
        #endregion

        /// <summary>
        /// Set by every IsDisposableType call to whether the type just checked derives from
        /// System.Windows.Forms.Form. It therefore describes the most recently checked type, and
        /// IsWindowsFormShowMethodCalled relies on that check having just run for the same variable
        /// or creation.
        /// </summary>
        bool _IsWindowsForm;
        #region Private Methods

        /// <summary>
        /// Walks every element of the chosen kinds under scope and returns those that should be
        /// reported. A null scope yields an empty collection. The cache created below lives only
        /// for this walk, so results from one scan are never reused in the next.
        /// </summary>
        private IElementCollection GetIssueElements(IElement scope)
        {
            IElementCollection result = new IElementCollection();
            if (scope == null)
                return result;

            Hashtable checkedVariables = new System.Collections.Hashtable();

            // The filter admits several variable and call kinds, but only elements implementing
            // one of the three interfaces tested below can become issues. Other matches fall
            // through without effect.
            LanguageElementType[] elementTypes = new LanguageElementType[] 
			{   
				LanguageElementType.VariableDeclaration, 
				LanguageElementType.MethodCallStatement, 
				LanguageElementType.ImplicitVariableDeclaration, 
				LanguageElementType.Variable, 
				LanguageElementType.InitializedVariable, 
				LanguageElementType.ImplicitVariable, 
				LanguageElementType.InstanceMethodCall, 
				LanguageElementType.ObjectCreationExpression
			};

            IElementFilter elementFilter = new ElementTypeFilter(elementTypes);
            foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, elementFilter))
            {
                if (element is IVariableDeclarationStatement)
                {
                    IVariableDeclarationStatement declaration = (IVariableDeclarationStatement)element;
                    // The checks are ordered. IsValidVariable requires a new initializer, and
                    // IsValidIDisposableType sets the Form flag that IsDisposed reads, so
                    // IsDisposed runs only after both pass.
                    if (IsValidVariable(declaration) && IsValidIDisposableType(declaration) && !IsDisposed(checkedVariables, declaration))
                        result.Add(declaration);
                    continue;
                }

                if (element is IMethodCallStatement)
                {
                    IMethodCallStatement methodCall = (IMethodCallStatement)element;
                    if (methodCall != null && IsValidMethodCall(methodCall))
                    {
                        result.Add(methodCall);
                    }
                    continue;
                }

                if (element is IObjectCreationExpression)
                {
                    IObjectCreationExpression objectCreation = (IObjectCreationExpression)element;
                    if ((objectCreation != null) && IsValidObjectCreation(objectCreation) && IsDisposableObjectCreation(objectCreation))
                    {
                        // An object created inside a using statement's initializer is disposed by
                        // that using, so it is skipped. A creation merely in the using body is
                        // still reported.
                        IUsingStatement usingStatement = objectCreation.GetParent(LanguageElementType.UsingStatement) as IUsingStatement;
                        if ((usingStatement != null) && (usingStatement.Initializers != null))
                        {
                            bool initializesThisInstance = false;
                            foreach (IElement usingInitializer in usingStatement.Initializers)
                            {
                                if (objectCreation.IsParentedBy(usingInitializer))
                                {
                                    initializesThisInstance = true;
                                    break;
                                }
                            }
                            if (initializesThisInstance)
                                continue;
                        }
                        result.Add(objectCreation);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Exact full-name match only. A null type gives false.
        /// </summary>
        private bool IsServiceHostBaseOrStream(ITypeElement type)
        {
            return ((type != null) && ((type.FullName == STR_SystemServiceModelServiceHostBase) || (type.FullName == STR_SystemIOStream)));
        }

        /// <summary>
        /// Returns true when the reference is the target of a Dispose call, or of a Close call on a
        /// type for which Close counts. Name matching follows the language's case sensitivity, so
        /// in a case-insensitive language "dispose()" also matches.
        /// </summary>
        private bool HasDisposeCall(ITypeElement variableType, IElement reference)
        {
            IMethodReferenceExpression parentMethodReference = reference.GetParent(LanguageElementType.MethodReferenceExpression) as IMethodReferenceExpression;
            if (parentMethodReference == null)
                return false;

            bool isCaseSensitive = ParserServices.IsCaseSensitiveLanguage(reference);

            if (SourceModelUtils.NamesMatch(parentMethodReference.Name, "Dispose", isCaseSensitive)) return true;

            if (SourceModelUtils.NamesMatch(parentMethodReference.Name, "Close", isCaseSensitive))
            {
                if (IsServiceHostBaseOrStream(variableType)) return true;

                ITypeElement[] baseTypes = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(variableType);
                // When the base types cannot be resolved, a Close call is accepted as disposing
                // rather than reported.
                if (baseTypes == null || baseTypes.Length == 0) return true;

                foreach (ITypeElement baseType in baseTypes)
                {
                    if (IsServiceHostBaseOrStream(baseType))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches a statement of the form "something.Controls.Add(...)" whose first child is the
        /// Add reference. Both names are compared case-sensitively, and the argument's position is
        /// not checked.
        /// </summary>
        private bool IsAddedToControls(IElement parent)
        {
            if (parent == null)
                return false;

            IMethodCallStatement methodCall = parent as IMethodCallStatement;
            if (methodCall == null || (methodCall.Children.Count == 0))
                return false;

            IMethodReferenceExpression methodReference = methodCall.Children[0] as IMethodReferenceExpression;
            if (methodReference == null)
                return false;

            if (methodReference.Name != "Add")
                return false;

            IExpression source = methodReference.Source;
            if (source == null)
                return false;

            return (source.Name == "Controls");
        }

        /// <summary>
        /// True for assignments such as "e.Result = x" where the qualifier "e" resolves to
        /// DoWorkEventArgs. Unqualified left sides have no source and give false.
        /// </summary>
        private bool IsAssignedToDoWorkEventArgs(IExpression leftSide)
        {
            if (leftSide == null)
                return false;

            IExpression source = null;
            if (leftSide is IWithSource)
                source = ((IWithSource)leftSide).Source;
            if (source == null)
                return false;

            ITypeElement type = source.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            return ((type != null) && (type.FullName == "System.ComponentModel.DoWorkEventArgs"));
        }

        /// <summary>
        /// Any call or method reference whose name begins with "Add" (e.g. Add, AddRange,
        /// AddHandler) counts. The comparison uses the default culture-sensitive, case-sensitive
        /// StartsWith.
        /// </summary>
        private bool IsAddParentMethodCall(IElement parent)
        {
            if ((parent == null)
                || (!(parent is IMethodCallExpression)
                && (!(parent is IMethodCallStatement))
                && (!(parent is IMethodReferenceExpression))))
                return false;

            return (parent.Name.StartsWith("Add"));
        }

        /// <summary>
        /// True for names starting with "Show" other than ShowDialog. "Show" and "ShowForm" give
        /// true, and "ShowDialog" gives false. In a case-insensitive language, "Showdialog" also
        /// gives false, because the ignore-case flag is the inverse of the language's sensitivity.
        /// </summary>
        private bool IsShowParentMethodCall(IElement parent)
        {
            if ((parent == null)
                || (!(parent is IMethodCallExpression)
                && (!(parent is IMethodCallStatement))
                && (!(parent is IMethodReferenceExpression))))
                return false;

            string name = parent.Name;
            return (name.StartsWith("Show") && (String.Compare(name, "ShowDialog", !IsCaseSensitive(parent)) != 0));
        }

        /// <summary>
        /// Here "disposed" means the variable needs no warning: it is disposed, returned, stored,
        /// passed on or otherwise handed off. Any single reference meeting one of the tests below
        /// settles it as true. With no references at all the result is false, unless one of the two
        /// checks after the loop holds.
        /// </summary>
        private bool IsDisposedCore(Hashtable checkedVariables, IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;
            IMemberElement declMember = variable.ParentMember;
            if (declMember == null)
                return false;

            IElementCollection references = variable.FindAllReferences(declMember);
            if (references == null)
                return false;

            // Relies on _IsWindowsForm having been set by the type check run for this declaration
            // just before IsDisposed.
            if (IsWindowsFormShowMethodCalled(references))
                return true;


            ITypeElement variableType = ParserServices.SourceTreeResolver.ResolveElementType(variable) as ITypeElement;
            int count = references.Count;
            for (int i = 0; i < count; i++)
            {
                IElement reference = references[i];

                IElement parent = reference.Parent;
                // Parentheses are skipped so that "(x).Dispose()" and "Foo((x))" are judged by the
                // construct around them.
                while (parent is IParenthesizedExpression)
                    parent = parent.Parent;

                if (!IsParentValid(reference, parent, variable))
                    return true;

                if (HasDisposeCall(variableType, reference))
                    return true;

                if (parent is IAssignmentStatement)
                {
                    IAssignmentStatement assignment = (IAssignmentStatement)parent;
                    IExpression assignmentLeftSide = assignment.LeftSide;
                    // Assigning the local to an out parameter hands ownership to the caller.
                    IParameterElement leftSideArg = (assignmentLeftSide.GetDeclaration(false) as IParameterElement);
                    if ((leftSideArg != null) && (leftSideArg.Direction == ArgumentDirection.Out))
                        return true;

                    if ((assignmentLeftSide.Name == "Result") && IsAssignedToDoWorkEventArgs(assignmentLeftSide))
                        return true;
                }

                if (IsAddedToControls(parent))
                    return true;

                if ((parent is IMethodCallExpression) || (parent is IMethodCallStatement))
                {
                    // Adding the local to a collection through "owner...Add(x)" counts as handled
                    // when the owner variable is itself disposed. This may recurse into IsDisposed
                    // for the owner.
                    if ((parent.Name == "Add") && IsReferencedControlDisposed(checkedVariables, parent as IWithSource))
                        return true;
                }

                if (IsStoredInAFieldOrProperty(reference))
                    return true;

                if (IsUsedInsideInitializerExpression(reference))
                    return true;

                if (IsPassedToAStreamReaderOrWriter(reference))
                    return true;

                // Only the last reference is tested for a Show-style call, so a Show call followed
                // by further use of the variable does not settle it here.
                if ((i == count - 1) && IsShowParentMethodCall(parent))
                    return true;

                if (IsAddParentMethodCall(parent))
                    return true;

                if (PassedAsAnArgument(reference))
                    return true;

                if (IsAssignedToAnyVariable(reference))
                    return true;
            }

            if (HasAssignmentsOutsideParentingStatement(variable, references))
                return true;

            if (AnotherIDisposableIsUsed(variable))
                return true;

            return false;
        }

        /// <summary>
        /// Returns false, which IsDisposedCore treats as handed off, when the reference sits
        /// directly in a return, yield return, using or object creation. It also returns false when
        /// the nearest enclosing creation or call does not contain the declaration itself. It
        /// returns true when no such call encloses the reference, or when the declaration lies
        /// inside that same call.
        /// </summary>
        private bool IsParentValid(IElement reference, IElement parent, IVariableDeclarationStatement variable)
        {
            if (parent == null)
                return false;
            if (parent is IReturnStatement)
                return false;
            if (parent is IYieldReturnStatement)
                return false;
            if (parent is IUsingStatement)
                return false;
            if (parent is IObjectCreationExpression)
                return false;

            parent = reference.GetParent(LanguageElementType.ObjectCreationExpression, LanguageElementType.MethodCallExpression, LanguageElementType.InvocationExpression);
            if (parent == null)
                return true;

            return variable.IsParentedBy(parent);
        }

        /// <summary>
        /// True when reference is element itself or nested inside it. A null on either side gives
        /// false.
        /// </summary>
        private bool ContainsReference(IElement element, IElement reference)
        {
            if ((reference == null) || (element == null))
                return false;
            return ((reference == element) || reference.IsParentedBy(element));
        }

        private bool PassedAsAnArgument(IElement reference)
        {
            return ParserServices.RefactoringService.ReferenceIsPassedAsAnArgument(reference);
        }

        /// <summary>
        /// Only a reference that is a direct argument of new StreamReader or new StreamWriter
        /// counts. A parenthesized or nested argument does not.
        /// </summary>
        private bool IsPassedToAStreamReaderOrWriter(IElement reference)
        {
            if (reference == null)
                return false;

            IObjectCreationExpression objectCreation = reference.Parent as IObjectCreationExpression;
            if (objectCreation == null)
                return false;

            return (objectCreation.Is("System.IO.StreamReader") || objectCreation.Is("System.IO.StreamWriter"));
        }

        /// <summary>
        /// For "var b = new X(a)", returns true when any argument resolves to a local declaration
        /// of a disposable type. The new object is then assumed to wrap that resource. Note that
        /// IsValidIDisposableType also overwrites _IsWindowsForm with the argument's type.
        /// </summary>
        private bool AnotherIDisposableIsUsed(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;
            IObjectCreationExpression objectCreation = variable.Expression as IObjectCreationExpression;
            if (objectCreation == null)
                return false;

            IExpressionCollection arguments = objectCreation.Arguments;
            if (arguments.Count == 0)
                return false;

            foreach (IExpression arg in arguments)
            {
                IVariableDeclarationStatement argVariable = arg.GetDeclaration(false) as IVariableDeclarationStatement;
                if ((argVariable != null) && IsValidIDisposableType(argVariable))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Looks for a reference whose immediate parent is a call or method reference named exactly
        /// "Show". It only applies while the last type checked was a Form.
        /// </summary>
        private bool IsWindowsFormShowMethodCalled(IElementCollection references)
        {
            if (!_IsWindowsForm) return false;
            foreach (IElement reference in references)
            {
                IElement parent = reference.Parent;
                if ((parent is IMethodReferenceExpression) || (parent is IMethodCallStatement) || (parent is IMethodCallExpression))
                {
                    if (parent.Name == "Show")
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each reference on the right side of an assignment to a plain unqualified name, e.g.
        /// "other = x", checks whether the assigned target is used outside the statement that holds
        /// this declaration. A declaration whose parent is a member gives false.
        /// </summary>
        private bool HasAssignmentsOutsideParentingStatement(IVariableDeclarationStatement variable, IElementCollection references)
        {
            if ((variable == null) || (references == null))
                return false;

            IElement parentingStatement = variable.Parent;
            if (parentingStatement == null)
                return false;

            if (parentingStatement is IMemberElement)
                return false;

            IMemberElement parentingMember = variable.ParentMember;

            foreach (IElement reference in references)
            {
                if (reference.GetParent(LanguageElementType.AssignmentStatement) is IAssignmentStatement parentAssignment)
                {
                    // Requires the reference to lie within the assigned expression, so a reference
                    // on the left side is not treated as the value being copied.
                    if (parentAssignment.Expression.FirstNameRange.Contains(reference.FirstNameRange.Start))
                    {
                        IExpression leftSide = parentAssignment.LeftSide;
                        if (!(leftSide is IWithSource) || ((leftSide as IWithSource).Source == null))
                        {
                            IElement leftSideReference = leftSide.GetDeclaration(false);
                            if (leftSideReference != null)
                            {
                                if (HasReferencesOutsideParentingStatement(parentingMember, parentingStatement, leftSideReference))
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Finds references to declaration within memberScope and returns true if any starts
        /// outside the parenting statement's first range, or outside its name range. Either test
        /// alone is enough.
        /// </summary>
        private bool HasReferencesOutsideParentingStatement(IMemberElement memberScope, IElement parentingStatement, IElement declaration)
        {
            if ((memberScope == null) || (parentingStatement == null) || (declaration == null))
                return false;

            IElementCollection references = declaration.FindAllReferences(memberScope);
            if ((references == null) || (references.Count == 0))
                return false;

            foreach (IElement reference in references)
            {
                if (!parentingStatement.FirstRange.Contains(reference.FirstNameRange.Start))
                    return true;
                if (!parentingStatement.FirstNameRange.Contains(reference.FirstNameRange.Start))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Memoizes results per declaration. The entry is stored as false before the real check so
        /// that a cycle through IsReferencedControlDisposed, where two variables are added to each
        /// other, reads the provisional false instead of recursing forever. The entry is then
        /// overwritten with the final result.
        /// </summary>
        private bool IsDisposed(Hashtable checkedVariables, IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;

            if (checkedVariables.ContainsKey(variable))
                return (bool)checkedVariables[variable];

            checkedVariables.Add(variable, false);
            bool result = IsDisposedCore(checkedVariables, variable);
            checkedVariables[variable] = result;

            return result;
        }

        /// <summary>
        /// True only for a direct assignment such as "_field = x" or "Prop = x", where the
        /// reference is the immediate child of the assignment and the left side resolves to a field
        /// or property.
        /// </summary>
        private bool IsStoredInAFieldOrProperty(IElement reference)
        {
            if (reference == null)
                return false;

            IAssignmentStatement assignment = reference.Parent as IAssignmentStatement;
            if (assignment == null)
                return false;

            IExpression leftSide = assignment.LeftSide;
            if (leftSide == null)
                return false;

            IElement declaration = leftSide.GetDeclaration(false);
            return ((declaration != null) && ((declaration is IFieldElement) || (declaration is IPropertyElement)));
        }

        /// <summary>
        /// The reference must be the immediate child of an initializer expression. Deeper nesting
        /// does not count.
        /// </summary>
        private bool IsUsedInsideInitializerExpression(IElement reference)
        {
            IElement parent = reference.Parent;
            if ((parent != null) && (parent.ElementType == LanguageElementType.InitializerExpression))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the qualifier chain of the Add call down to the deepest expression that is still
        /// an IWithSource, and resolves it to a local declaration. The added item then counts as
        /// handled exactly when that owner variable is disposed. The result is false when there is
        /// no qualifier or it is not a local.
        /// </summary>
        private bool IsReferencedControlDisposed(Hashtable checkedVariables, IWithSource methodCall)
        {
            if (methodCall == null)
                return false;
            IExpression withSource = null;
            IExpression source = methodCall.Source;
            while (source is IWithSource)
            {
                withSource = source;
                source = ((IWithSource)source).Source;
            }
            if (withSource == null)
                return false;
            IVariableDeclarationStatement ownerVariable = withSource.GetDeclaration(false) as IVariableDeclarationStatement;
            if (ownerVariable == null)
                return false;

            return IsDisposed(checkedVariables, ownerVariable);
        }

        /// <summary>
        /// Besides testing for IDisposable, this updates _IsWindowsForm as a side effect on every
        /// non-null call.
        /// </summary>
        private bool IsDisposableType(ITypeElement type)
        {
            if (type == null)
                return false;
            _IsWindowsForm = type.Is("System.Windows.Forms.Form");
            return type.Is(STR_SystemIDisposable);
        }

        /// <summary>
        /// Resolves the type reference and rejects two families before the IDisposable test. The
        /// first is one specific container type. The second is any type whose full name begins with
        /// System.Threading.Tasks.Task, which covers Task and generic Task but also, by prefix,
        /// names such as TaskFactory.
        /// </summary>
        private bool IsValidIDisposableType(ITypeReferenceExpression type)
        {
            if (type == null)
                return false;
            ITypeElement resolvedType = ParserServices.SourceTreeResolver.ResolveType(type) as ITypeElement;
            if (resolvedType == null)
                return false;
            if (resolvedType.FullName == "DevExpress.XtraReports.UI.WinControlContainer")
                return false;
            if (resolvedType.FullName.StartsWith("System.Threading.Tasks.Task"))
                return false;

            return IsDisposableType(resolvedType);
        }

        /// <summary>
        /// For an implicitly typed variable, the type comes from the resolved method call result or
        /// from the created object's type. Any other initializer leaves the reference null and
        /// gives false. An explicitly typed variable uses its declared type, so "IDisposable d =
        /// new Foo()" is judged by IDisposable.
        /// </summary>
        private bool IsValidIDisposableType(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;
            ITypeReferenceExpression typeReference = null;
            if (variable is IImplicitVariable)
            {
                IMethodCallExpression methodCall = variable.Expression as IMethodCallExpression;
                if (methodCall != null)
                {
                    ITypeElement resolvedType = ParserServices.SourceTreeResolver.Resolve(methodCall) as ITypeElement;
                    if (resolvedType != null)
                        return IsDisposableType(resolvedType);
                }
                IObjectCreationExpression objectCreation = variable.Expression as IObjectCreationExpression;
                if (objectCreation != null)
                {
                    typeReference = objectCreation.ObjectType;
                }
            }
            else
            {
                typeReference = variable.Type;
            }

            return IsValidIDisposableType(typeReference);
        }

        /// <summary>
        /// Accepts only a creation that is the direct source of a reference, as in "new Foo().Bar".
        /// It rejects a creation used as a declaration initializer, which is handled through the
        /// declaration path. It also rejects a creation that starts where an enclosing instance
        /// method call starts, i.e. one that leads that call.
        /// </summary>
        private bool IsValidObjectCreation(IObjectCreationExpression objectCreation)
        {
            IElement parent = objectCreation.Parent;
            if (parent is IVariableDeclarationStatement)
                return false;
            IElement instanceMethodCall = objectCreation.GetParent(LanguageElementType.InstanceMethodCall);
            if (instanceMethodCall != null && objectCreation.FirstRange.Start == instanceMethodCall.FirstRange.Start)
                return false;
            IReferenceExpression parentReference = parent as IReferenceExpression;
            if ((parentReference == null) || (parentReference.Source != objectCreation))
                return false;
            return IsDisposableObjectCreation(objectCreation);
        }

        private bool IsDisposableObjectCreation(IObjectCreationExpression objectCreation)
        {
            if (objectCreation == null)
                return false;
            ITypeElement resolvedType = objectCreation.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            return IsDisposableType(resolvedType);
        }

        /// <summary>
        /// Follows Source links to the start of a qualified chain and strips parentheses. For "(new
        /// Foo()).Bar().Baz()" the result is "new Foo()". A call with no qualifier yields null.
        /// </summary>
        private IExpression GetLastQualifier(IWithSource withSource)
        {
            IExpression lastExpression = null;
            while (withSource != null)
            {
                lastExpression = withSource.Source;
                withSource = withSource.Source as IWithSource;
            }
            while (lastExpression is IParenthesizedExpression)
                lastExpression = ((IParenthesizedExpression)lastExpression).Expression;
            return lastExpression;
        }

        /// <summary>
        /// Reports a statement such as "new Foo().Run();" when the chain starts with a disposable
        /// creation, unless it is a Form's Show call or the call name starts with Add or Show. The
        /// Form check works because IsValidIDisposableType sets the flag and passes the creation,
        /// whose parent is the Show reference.
        /// </summary>
        private bool IsValidMethodCall(IMethodCallStatement methodCall)
        {
            if (methodCall == null)
                return false;
            IObjectCreationExpression objectCreation = GetLastQualifier(methodCall) as IObjectCreationExpression;
            if (objectCreation == null)
                return false;
            if (!IsValidIDisposableType(objectCreation.ObjectType))
                return false;

            IElementCollection refernces = new IElementCollection();
            refernces.Add(objectCreation);
            if (IsWindowsFormShowMethodCalled(refernces))
                return false;

            if (IsAddParentMethodCall(methodCall))
                return false;

            if (IsShowParentMethodCall(methodCall))
                return false;

            return true;
        }

        /// <summary>
        /// Only locals initialized directly with new, after unwrapping parentheses, are checked.
        /// Parameters and using-declared variables are excluded, and so is a value obtained from a
        /// factory call such as File.OpenRead.
        /// </summary>
        private bool IsValidVariable(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;
            if (variable is IParameterElement)
                return false;
            if (variable.Parent is IUsingStatement)
                return false;
            return (GetExpression(variable) is IObjectCreationExpression);
        }

        private IExpression GetExpression(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return null;
            IExpression expression = variable.Expression;
            while (expression is IParenthesizedExpression)
                expression = ((IParenthesizedExpression)expression).Expression;
            return expression;
        }

        /// <summary>
        /// Places the warning on the name of the leading creation, e.g. "Foo" in "new
        /// Foo().Run();". An empty range is used when the chain has no qualifier.
        /// </summary>
        private TextRange GetIssueRangeForMethodCall(IMethodCallStatement methodCall)
        {
            IExpression lastExpression = GetLastQualifier(methodCall);
            if (lastExpression == null)
                return (TextRange)SourceRange.Empty;
            return lastExpression.FirstNameRange;
        }

        #endregion

        /// <summary>
        /// Ranges are de-duplicated before the suppression check. A suppressed element still claims
        /// its range, so a later element with the same range gets no warning either.
        /// </summary>
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElementCollection issueElements = GetIssueElements(ea.Scope);
            SourceRangeCollection issueRanges = new SourceRangeCollection();
            foreach (IElement issueElement in issueElements)
            {
                SourceRange issueRange = (SourceRange)(issueElement is IMethodCallStatement ? GetIssueRangeForMethodCall((IMethodCallStatement)issueElement) : issueElement.FirstNameRange);
                if (issueRanges.Contains(issueRange))
                    continue;
                issueRanges.Add(issueRange);
                if (!ea.IsSuppressed(issueElement))
                    ea.AddWarning(issueRange, "Undisposed local");
            }
        }
    }
}
