/*
 * Selects which variables, fields and parameters may be reported as unused by overriding hooks of
 * UnusedElementIssueSearcher. GetDeclarationTypes limits candidates to IBaseVariable.
 * CanCheckUnusedDeclaration runs a chain of exclusions, and GetSearchScope picks the element in
 * which references are looked for. For optional parameters, FilterReferencesByScope keeps only the
 * references inside that scope, and GetIssueName gives parameters their own label. The only state
 * is the fixed list of MSpec type names; the helper predicates share nothing.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using System;


namespace DevExpress.CodeRush.Core {
    public class UnusedLocalIssueSearcher : UnusedElementIssueSearcher {
        /// <summary>
        /// Full type names that IsMSpecTestElement compares exactly and case-sensitively, so a
        /// generic type must include its arity suffix, as Behaves_like`1 does.
        /// </summary>
        private string[] STR_MachineSpecificationElements = new string[] {
            "Machine.Specifications.It",
            "Machine.Specifications.Behaves_like`1",
            "Machine.Specifications.Establish",
            "Machine.Specifications.Because",
            "Machine.Specifications.Cleanup",
        };

        /// <summary>
        /// True only when the element is a parameter whose immediate parent is an anonymous method
        /// expression.
        /// </summary>
        private bool IsAnonymousMethodParameter(IElement element) {
            if (element == null)
                return false;

            IParameterElement parameter = element as IParameterElement;
            if (parameter == null)
                return false;
            IAnonymousMethodExpression parentAnonymousMethodExpression = element.Parent as IAnonymousMethodExpression;
            return (parentAnonymousMethodExpression != null);
        }

        private bool IsArglistParameter(IElement element) {
            IParameterElement parameterElement = element as IParameterElement;
            if (parameterElement == null) return false;
            return parameterElement.IsArgList;
        }

        /// <summary>
        /// True for a parameter of an accessor method that belongs to a property and whose name
        /// starts with "set_" in any case, so "SET_Value" also matches; a null anywhere along the
        /// chain gives false.
        /// </summary>
        private bool IsSetParameter(IElement element) {
            if (element == null)
                return false;

            IParameterElement parameter = element as IParameterElement;
            if (parameter == null)
                return false;

            IMethodElement method = parameter.Parent as IMethodElement;
            if (method == null)
                return false;

            if (method.ParentProperty == null)
                return false;

            string methodName = method.Name;
            if (String.IsNullOrEmpty(methodName))
                return false;

            return methodName.StartsWith("set_", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Non-variables are searched across their first file. In JavaScript the caller's scope is
        /// kept. Locals use their enclosing member, or the caller's scope when there is none. Other
        /// variables, such as fields, use their declaring type.
        /// </summary>
        protected override IElement GetSearchScope(IElement scope, IElement declaration) {
            IBaseVariable variable = declaration as IBaseVariable;
            if (variable == null)
                return declaration.FirstFile;

            if (LiteModelUtils.InJavaScript(variable))
                return scope;
            if (variable.IsLocal) {
                IElement parentMember = declaration.ParentMember;
                return parentMember ?? scope;
            }
            return declaration.ParentType;
        }

        protected override Type[] GetDeclarationTypes() {
            return new Type[] {
                typeof(IBaseVariable),
            };
        }

        /// <summary>
        /// Matches a statement such as "var x = new Foo();" or "var x = Load();"; such locals are
        /// never reported.
        /// </summary>
        private bool IsLocalDeclarationStatementInitializedWithConstructorOrMethodCall(IElement declaration) {
            IVariableDeclarationStatement localDeclarationStatement = declaration as IVariableDeclarationStatement;
            if (localDeclarationStatement == null)
                return false;
            return (localDeclarationStatement.Expression is IObjectCreationExpression || localDeclarationStatement.Expression is IMethodCallExpression);
        }

        /// <summary>
        /// Each check returns false on its first match; only a declaration that passes every check
        /// may be reported as unused.
        /// </summary>
        protected override bool CanCheckUnusedDeclaration(ScopeResolveResult resolveResult, IElement declaration) {
            if (declaration == null)
                return false;

            if (IsLocalDeclarationStatementInitializedWithConstructorOrMethodCall(declaration))
                return false;

            IFieldElement field = declaration as IFieldElement;
            // Only private fields that are not ASPX tags go on; other fields can be reached from
            // outside the type.
            if (field != null) {
                if (field.Visibility != MemberVisibility.Private || field.IsAspxTag)
                    return false;
            }
            IElement parent = declaration.Parent;
            // Parameters declared on a delegate have no body that could use them.
            if (parent is IDelegateElement)
                return false;
            if (String.IsNullOrEmpty(declaration.Name))
                return false;
            if (LiteModelUtils.IsStatementScopeDeclaration(declaration))
                return false;
            if (IsSetParameter(declaration))
                return false;
            if (IsArglistParameter(declaration))
                return false;
            // Anonymous method parameters are skipped when the language supports types. Because
            // supportsTypes starts as true, they are also skipped when no language ID is found, so
            // only a language that reports no type support gets them checked.
            if (IsAnonymousMethodParameter(declaration)) {
                bool supportsTypes = true;
                string languageID = ParserServices.LanguageService.GetLanguageID(declaration);
                if (!String.IsNullOrEmpty(languageID)) {
                    supportsTypes = ParserServices.LanguageService.SupportsTypes(languageID);
                }
                if (supportsTypes)
                    return false;
            }
            IWithParameters parameterized = parent as IWithParameters;
            IMemberElement member = parent as IMemberElement;
            if (member != null && member.IsExplicitInterfaceMember)
                return false;
            if (member is IEventElement)
                return false;
            // Rejects parameters of abstract or extern members, and of members that sit inside a
            // Module.
            if (parameterized != null && member != null) {
                if (member.IsAbstract || member.IsExtern || member.GetParent(LanguageElementType.Module) != null)
                    return false;
            }
            // A parameter is kept when its signature is tied to something else: override, virtual
            // or explicit interface members, serialization constructors and event handlers. Any
            // attribute on the member also exempts it.
            if (declaration is IParameterElement && member != null) {
                if (member.IsOverride || member.IsVirtual || member.IsExplicitInterfaceMember)
                    return false;
                if (member.Attributes != null && member.Attributes.Count > 0)
                    return false;
                IMethodElement method = member as IMethodElement;
                if (method != null && SourceModelUtils.IsSerializationConstructor(method))
                    return false;
                if (IsEventHandler(resolveResult, member))
                    return false;
            }
            if (declaration is IExtensionMethodParam)
                return false;
            // member is the parent cast and is null when the parent is not a member.
            if (HasDllImportAttribute(member))
                return false;
            if (UnusedElementSearchHelper.IsInterfaceImplementedMember(member))
                return false;
            if (IsMSpecTestElement(declaration, resolveResult))
                return false;
            return true;
        }

        /// <summary>
        /// True for a private or public field that is initialized with an anonymous method or
        /// lambda and whose declared type resolves to one of the MSpec names, such as an It field
        /// assigned a lambda.
        /// </summary>
        private bool IsMSpecTestElement(IElement declaration, ScopeResolveResult resolveResult) {
            IFieldElement field = declaration as IFieldElement;
            if (field == null || field.Expression == null)
                return false;
            if (field.Visibility != MemberVisibility.Private && field.Visibility != MemberVisibility.Public)
                return false;
            IAnonymousMethodExpression anonymousMethodExpression = field.Expression as IAnonymousMethodExpression;
            ILambdaExpression lambdaExpression = field.Expression as ILambdaExpression;
            bool isMethodExpression = anonymousMethodExpression != null || lambdaExpression != null;
            if (!isMethodExpression)
                return false;
            ITypeReferenceExpression typeReferenceExpression = field.Type;
            ITypeElement type = resolveResult.Resolver.GetDeclaration(typeReferenceExpression) as ITypeElement;
            if (type == null)
                return false;
            string typeFullName = type.FullName;
            if (String.IsNullOrEmpty(typeFullName))
                return false;
            foreach (string mspecElement in STR_MachineSpecificationElements) {
                if (String.Compare(typeFullName, mspecElement, false) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For an optional parameter with a scope, keeps only the non-null references located
        /// inside the scope, which may leave an empty collection. Other declarations use the base
        /// filter, and null input yields null.
        /// </summary>
        protected override IElementCollection FilterReferencesByScope(IElementCollection references, IElement declaration, IElement scope) {
            if (references == null)
                return null;

            IParameterElement parameter = declaration as IParameterElement;
            if (parameter != null && parameter.IsOptional && scope != null) {
                IElementCollection filteredReferences = new IElementCollection();
                foreach (IElement reference in references) {
                    if (reference != null && reference.IsParentedBy(scope))
                        filteredReferences.Add(reference);
                }
                return filteredReferences;
            }
            return base.FilterReferencesByScope(references, declaration, scope);
        }

        /// <summary>
        /// Parameters are named "Unused parameter"; any other element, and null, gets the base
        /// name.
        /// </summary>
        protected override string GetIssueName(IElement element) {
            if (element == null)
                return base.GetIssueName(element);

            if (element is IParameterElement)
                return "Unused parameter";
            return base.GetIssueName(element);
        }
    }
}
