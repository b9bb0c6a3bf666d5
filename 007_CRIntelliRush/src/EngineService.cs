/*
 * Works out which expression is being completed from the text left of the caret, or from the
 * context editor's buffer. It then finds the type that expression stands for and lists the methods
 * of a given name on that type and its base types, plus matching extension methods from the
 * enclosing and imported namespaces. Setup stores the resolved element, its declaration, the type
 * and two flags in private properties. The public lookups rerun Setup through GetActiveElement
 * only when IsActual rejects the stored type; otherwise they reuse the stored state. FindMethods
 * wraps members in MethodAdapter, FindType wraps the type in TypeAdapter, and GetCompletionTypeMap
 * maps completion names to the parent type names of their methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.IntelliRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Core;

namespace CR_IntelliRush {
    public class EngineService : IEngineService {
        /// <summary>
        /// These names are resolved through the source tree resolver: System.Object is the fallback
        /// base of an interface in CollectMethods, and System.Type and System.Int32 are the fixed
        /// result types of typeof, sizeof and array length in GetTypeDeclaration.
        /// </summary>
        static string STR_SystemObject = "System.Object";
        static string STR_SystemType = "System.Type";
        static string STR_SystemInt32 = "System.Int32";
        /// <summary>
        /// These five properties are written together, and only by a Setup call that resolves both
        /// a declaration and a type; a failed Setup leaves the earlier values in place.
        /// IsTypeDeclaration means the qualifier names a type itself, so only static members apply;
        /// IsCurrentType means there was no usable qualifier and the enclosing type is searched.
        /// </summary>
        LanguageElement Active { get; set; }
        IElement Declaration { get; set; }
        ITypeElement TypeDeclaration { get; set; }
        bool IsTypeDeclaration { get; set; }
        bool IsCurrentType { get; set; }
        /// <summary>
        /// When Context is set and IsInsideEditor is false, GetActiveElement parses
        /// Context.Editor.BufferText instead of the caret's left text.
        /// </summary>
        public IIntelliRushSessionContext Context { get; set; }
        /// <summary>
        /// Follows nested unary operators down their operands until one operand is a qualified
        /// reference, so a unary applied to a unary applied to a.b yields a.b after two levels;
        /// returns null as soon as an operand is neither kind.
        /// </summary>
        QualifiedElementReference GetQualifiedElementReferenceFromUnaryOperatorExpression(UnaryOperatorExpression unaryOperator) {
            if (unaryOperator == null)
                return null;
            QualifiedElementReference result = unaryOperator.Expression as QualifiedElementReference;
            if (result != null)
                return result;
            return GetQualifiedElementReferenceFromUnaryOperatorExpression(unaryOperator.Expression as UnaryOperatorExpression);
        }
        /// <summary>
        /// Tries three shapes in turn: the element is itself a qualified reference, it is a unary
        /// chain around one, or it is a simple element reference whose parent is one. Anything else
        /// gives null, which sends GetDeclaration on to its method and type reference checks.
        /// </summary>
        QualifiedElementReference GetQualifiedElementReference(LanguageElement active) {
            var element = active as QualifiedElementReference;
            if (element != null)
                return element;
            element = GetQualifiedElementReferenceFromUnaryOperatorExpression(active as UnaryOperatorExpression);
            if(element != null)
                return element;
            var expression = active as IElementReferenceExpression;
            if (expression != null) {
                element = expression.Parent as QualifiedElementReference;
                if (element != null)
                    return element;
            }
            return null;
        }
        /// <summary>
        /// Strips any depth of enclosing parentheses, so ((a)) yields a; a non-parenthesized
        /// expression comes back unchanged and null stays null.
        /// </summary>
        Expression GetExpressionWithoutParentheses(Expression qualifier) {
            if (qualifier == null)
                return null;
            ParenthesizedExpression parenthesized = qualifier as ParenthesizedExpression;
            if (parenthesized == null)
                return qualifier;
            return GetExpressionWithoutParentheses(parenthesized.Expression);
        }
        /// <summary>
        /// Decides what the member search is based on and sets the two flags Setup stores. A
        /// qualified reference with a qualifier is checked first, then a method reference, then a
        /// type reference with a qualifier. When none applies, the enclosing class, interface,
        /// struct or module is returned with isCurrentType set, so its static members stay visible.
        /// </summary>
        IElement GetDeclaration(LanguageElement active, out bool isTypeDeclaration, out bool isCurrentType) {
            IElement declaration = null;
            isTypeDeclaration = false;
            isCurrentType = false;
            QualifiedElementReference reference = GetQualifiedElementReference(active);
            if (reference != null && reference.Qualifier != null) {
                // Unwrapping parentheses lets (Console).Write be treated like Console.Write when
                // checking element types and resolving the declaration.
                Expression expression = GetExpressionWithoutParentheses(reference.Qualifier);
                // These expression kinds are returned as the declaration themselves, with
                // isTypeDeclaration false. GetTypeDeclaration then derives their type from their
                // kind, for example typeof gives System.Type and a literal is resolved from its
                // own type name.
                if (expression.ElementType == LanguageElementType.BaseReferenceExpression ||
                    expression.ElementType == LanguageElementType.TypeOfExpression ||
                    expression.ElementType == LanguageElementType.SizeOfExpression ||
                    expression.ElementType == LanguageElementType.ArrayLengthExpression ||
                    expression.ElementType == LanguageElementType.SwitchExpression ||
                    expression.ElementType == LanguageElementType.ValueReferenceExpression ||
                    expression.ElementType == LanguageElementType.ElementValueReferenceExpression ||
                    expression.ElementType == LanguageElementType.ArrayPropertyReferenceExpression ||
                    expression.ElementType == LanguageElementType.BlockExpression ||
                    expression.ElementType == LanguageElementType.PrimitiveTypeReference ||
                    expression.ElementType == LanguageElementType.PrimitiveExpression ||
                    expression.ElementType == LanguageElementType.TerminalExpression) {
                    isTypeDeclaration = false;
                    return expression;
                }
                declaration = expression.GetDeclaration();
                // A this reference or an indexer can resolve to a type, but it stands for an
                // instance; forcing the flag false keeps instance members and drops the
                // static-only filter in CollectMethods.
                if (expression is IThisReferenceExpression || expression is IndexerExpression)
                    isTypeDeclaration = false;
                else
                    isTypeDeclaration = declaration is ITypeElement;
                return declaration;
            }
            MethodReferenceExpression method = active as MethodReferenceExpression;
            if (method != null && method.FirstChild != null) {
                // For a method reference, the declaration of its first child node is used, and the
                // flag records whether that child resolves to a type.
                declaration = method.FirstChild.GetDeclaration();
                isTypeDeclaration = declaration is ITypeElement;
                return declaration;
            }
            var typeReference = active as TypeReferenceExpression;
            if (typeReference != null && typeReference.Qualifier != null) {
                // The qualifier of a type reference is resolved through the source tree resolver
                // rather than GetDeclaration; the flag is set when it names a type.
                declaration = ParserServices.SourceTreeResolver.FindFirstElementDeclaration(typeReference.Qualifier);
                isTypeDeclaration = declaration is ITypeElement;
                return declaration;
            }
            isCurrentType = true;
            return active.GetParentClassInterfaceStructOrModule();
        }
        /// <summary>
        /// Descends through array element types until one resolves to a type element, so a jagged
        /// array of Foo ends at Foo. It returns null for a non-array, a missing element type or an
        /// element type that never resolves.
        /// </summary>
        ITypeElement GetArrayTypeDeclaration(ITypeReferenceExpression type) {
            if (type == null)
                return null;
            if (!type.IsArrayType)
                return null;
            if (type.BaseType == null)
                return null;
            ITypeElement result = type.BaseType.GetDeclaration() as ITypeElement;
            if (result != null)
                return result;
            return GetArrayTypeDeclaration(type.BaseType);
        }
        /// <summary>
        /// Maps whatever GetDeclaration produced to the type whose members are searched, checking
        /// the most specific shapes first. Type elements come back unchanged, which keeps
        /// declaration and type the same object for static access. Casts and default values use
        /// their written type. Fixed-kind expressions map to known types. Declarations with a Type
        /// use that type, falling back to the array element type. Initialized values without a
        /// usable Type are resolved from their initializer. Anything else gives null, which makes
        /// Setup fail.
        /// </summary>
        ITypeElement GetTypeDeclaration(IElement declaration) {
            if (declaration == null)
                return null;
            var type = declaration as ITypeElement;
            if (type != null)
                return type;
            var primitive = declaration as PrimitiveExpression;
            if (primitive != null)
                return ParserServices.SourceTreeResolver.ResolveType(declaration, primitive.ExpressionTypeName) as ITypeElement;
            var defaultValue = declaration as DefaultValueExpression;
            if (defaultValue != null)
                return defaultValue.TypeReference.GetDeclaration() as ITypeElement;
            var conditionalTypeCast = declaration as ConditionalTypeCast;
            if (conditionalTypeCast != null)
                return conditionalTypeCast.RightSide.GetDeclaration() as ITypeElement;
            var typeCast = declaration as TypeCastExpression;
            if (typeCast != null)
                return typeCast.TypeReference.GetDeclaration() as ITypeElement;
            var baseReferenceExpression = declaration as BaseReferenceExpression;
            if (baseReferenceExpression != null)
                return baseReferenceExpression.GetDeclaration() as ITypeElement;
            // Primitive type references, literals and terminal expressions that did not match the
            // PrimitiveExpression case are resolved as expressions instead.
            if (declaration.ElementType == LanguageElementType.PrimitiveTypeReference ||
                declaration.ElementType == LanguageElementType.PrimitiveExpression ||
                declaration.ElementType == LanguageElementType.TerminalExpression)
                return ResolveExpression(declaration as Expression);
            // typeof always gives System.Type, and sizeof and array length always give
            // System.Int32, whatever their operand is.
            if (declaration.ElementType == LanguageElementType.TypeOfExpression)
                return ParserServices.SourceTreeResolver.ResolveType(declaration, STR_SystemType) as ITypeElement;
            if (declaration.ElementType == LanguageElementType.SizeOfExpression)
                return ParserServices.SourceTreeResolver.ResolveType(declaration, STR_SystemInt32) as ITypeElement;
            if (declaration.ElementType == LanguageElementType.ArrayLengthExpression)
                return ParserServices.SourceTreeResolver.ResolveType(declaration, STR_SystemInt32) as ITypeElement;
            if (declaration.ElementType == LanguageElementType.SwitchExpression)
                return ResolveExpression(declaration as Expression);
            var hasType = declaration as IHasType;
            if (hasType != null && hasType.Type != null) {
                type = hasType.Type.GetDeclaration() as ITypeElement;
                if (type == null)
                    type = GetArrayTypeDeclaration(hasType.Type);
                if (type == null)
                    return null;
                // The declared type arguments are passed along with the type, so a variable
                // declared as a generic type with arguments is handed over with those arguments
                // rather than as the bare declaration.
                return GenericElementActivator.ActivateGenericElementIfNeeded(type, hasType.Type.TypeArguments) as ITypeElement;
            }
            var initializedValue = declaration as InitializedValue;
            // Reached only when the IHasType case did not apply or had no Type, so the initializer
            // expression decides the type.
            if (initializedValue != null && initializedValue.Expression != null)
                return ResolveExpression(initializedValue.Expression);
            var typeReferenceExpression = declaration as ITypeReferenceExpression;
            if (typeReferenceExpression != null) {
                type = typeReferenceExpression.GetDeclaration() as ITypeElement;
                if (type != null)
                    return type;
                return GetArrayTypeDeclaration(typeReferenceExpression);
            }
            return null;
        }
        /// <summary>
        /// Resolves in two steps, expression to element and element to its declaration, and returns
        /// null if either step gives nothing or the declaration is not a type.
        /// </summary>
        ITypeElement ResolveExpression(Expression expression) {
            if (expression == null)
                return null;
            IElement element = ParserServices.SourceTreeResolver.ResolveExpression(expression);
            if (element != null)
                return element.GetDeclaration() as ITypeElement;
            return null;
        }
        /// <summary>
        /// Since CollectMethods visits a type before its base types, a derived member with the same
        /// name and parameter types hides the base one here. Return types are not compared, and
        /// null entries are skipped.
        /// </summary>
        bool HasIdenticalMethod(IList<IMemberElement> members, IMemberElement method) {
            foreach (IMemberElement member in members) {
                if (member == null)
                    continue;
                if (member.Name != method.Name)
                    continue;
                if (ParametersAreIdentical(method, member))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Walks from the searched type up its base chain, adding each member named name that
        /// passes the filters. The flags are passed unchanged at every level, and the parameter
        /// typeDeclaration is the current level, not the stored TypeDeclaration. The walk ends at a
        /// type with no base type.
        /// </summary>
        void CollectMethods(IList<IMemberElement> members, IElement declaration, ITypeElement typeDeclaration, bool isTypeDeclaration, bool isCurrentType, string name) {
            if (declaration == null || typeDeclaration == null)
                return;
            IMemberElementCollection memberElements = typeDeclaration.FindMembers(name);
            bool forInterface = typeDeclaration is IInterfaceElement;
            foreach (IMemberElement member in memberElements) {
                if (members.Contains(member)) continue;
                // With a type qualifier, only static members count. Below the first level
                // declaration no longer equals typeDeclaration, so with a type qualifier, static
                // members of base types are skipped.
                if (isTypeDeclaration && !member.IsStatic) continue;
                if (isTypeDeclaration && member.IsStatic && (declaration != typeDeclaration)) continue;
                // Through an instance, static members are kept only when searching the enclosing
                // type with no qualifier.
                if (!isTypeDeclaration && member.IsStatic && !isCurrentType) continue;
                // forInterface is recomputed at each level, so members declared in interfaces are
                // dropped when walking a class, but kept when walking an interface.
                if (!forInterface && member.Parent is IInterfaceElement) continue;
                if (member.InReferencedAssembly && (member.Visibility == MemberVisibility.Private || member.Visibility == MemberVisibility.Internal || member.Visibility == MemberVisibility.FriendAssembly)) continue;
                if (member.Visibility == MemberVisibility.Protected || member.Visibility == MemberVisibility.ProtectedFriendAssembly || member.Visibility == MemberVisibility.ProtectedInternal) {
                    // Protected members are kept only when the type enclosing Active is the stored
                    // TypeDeclaration or descends from it; this needs Active and TypeDeclaration
                    // from a prior Setup.
                    ITypeElement parent = Active.GetParentTypeDeclaration() as ITypeElement;
                    if (parent == null)
                        continue;
                    if (!(parent.DescendsFrom(TypeDeclaration) || TypeDeclaration.ToLanguageElement() == parent.ToLanguageElement()))
                        continue;
                }
                if (HasIdenticalMethod(members, member)) continue;
                members.Add(member);
            }
            ITypeElement baseType = typeDeclaration.GetBaseType();
            // An interface without a base type continues with System.Object, so object's methods
            // are also offered on interface-typed expressions.
            if ((baseType == null) && (typeDeclaration is IInterfaceElement))
                baseType = ParserServices.SourceTreeResolver.ResolveType(typeDeclaration, STR_SystemObject) as ITypeElement;
            if (baseType == null)
                return;
            CollectMethods(members, declaration, baseType, isTypeDeclaration, isCurrentType, name);
        }
        /// <summary>
        /// Searches the namespace enclosing the active element first, then each namespace the file
        /// imports. An empty array comes back when the file, its project or an enclosing namespace
        /// is missing, so code outside any namespace gets no extension methods.
        /// </summary>
        IEnumerable<IMethodElement> CollectExtensionMethods(LanguageElement active, ITypeElement typeDeclaration, string name, bool isCaseSensitive) {
            if (active == null)
                return new IMethodElement[] { };
            SourceFile file = active.GetParent(LanguageElementType.SourceFile) as SourceFile;
            if (file == null)
                return new IMethodElement[] { };
            ProjectElement project = file.Project as ProjectElement;
            if (project == null)
                return new IMethodElement[] { };
            Namespace namespaceDeclaration = active.GetParent(LanguageElementType.Namespace) as Namespace;
            if (namespaceDeclaration == null)
                return new IMethodElement[] { };
            List<IMethodElement> extensionMethods = new List<IMethodElement>();
            CollectExtensionMethodsInNamespace(extensionMethods, project, namespaceDeclaration.Name, typeDeclaration, name, isCaseSensitive);
            foreach (string namespaceName in project.GetFileImportedNamespaces(file))
                CollectExtensionMethodsInNamespace(extensionMethods, project, namespaceName, typeDeclaration, name, isCaseSensitive);
            return extensionMethods;
        }
        void CollectExtensionMethodsInNamespace(IList<IMethodElement> methods, ProjectElement project, string namespaceName, ITypeElement typeDeclaration, string name, bool isCaseSensitive) {
            // Asks the project for extension methods called name in one namespace, honoring
            // isCaseSensitive; a null or empty result adds nothing.
            IElementCollection references = project.FindExtensionMethods(ParserServices.SourceTreeResolver, namespaceName, name, isCaseSensitive);
            if (references == null)
                return;
            if (references.Count == 0)
                return;
            foreach (object o in references) {
                IMethodElement reference = o as IMethodElement;
                if (reference == null)
                    continue;
                if (!IsCorrectMethod(reference, typeDeclaration))
                    continue;
                methods.Add(reference);
            }
        }
        /// <summary>
        /// An extension method applies when its first parameter's type is the target type or one
        /// that the target descends from; for example, a method whose first parameter is Base
        /// applies to Derived. Methods without parameters, or with a first parameter type that does
        /// not resolve to a type element, are rejected.
        /// </summary>
        bool IsCorrectMethod(IMethodElement method, ITypeElement typeDeclaration) {
            if ((method.Parameters == null) || (method.Parameters.Count == 0))
                return false;
            IParameterElement parameter = method.Parameters[0];
            if ((parameter == null) || (parameter.Type == null))
                return false;
            ITypeElement parameterDeclaration = parameter.Type.GetDeclaration() as ITypeElement;
            if (parameterDeclaration == null)
                return false;
            if ((typeDeclaration != parameterDeclaration) && !typeDeclaration.DescendsFrom(parameterDeclaration))
                return false;
            return true;
        }
        /// <summary>
        /// Parses the text in the given language and looks at the node after the parsed element. If
        /// that node is an initialized value or a return, its expression is the candidate;
        /// otherwise null, and GetActiveElement falls back to parsing the text as an expression.
        /// </summary>
        LanguageElement GetActiveElementViaParseString(string activeText, string activeLanguage) {
            LanguageElement element = CodeRush.Language.ParseString(activeText, activeLanguage);
            if (element == null)
                return null;
            if (element.NextNode == null)
                return null;
            var initialization = element.NextNode as InitializedValue;
            if (initialization != null)
                return initialization.Expression;
            var returning = element.NextNode as Return;
            if (returning != null)
                return returning.Expression;
            return null;
        }
        /// <summary>
        /// Only parameter types are compared, position by position; names and return types are
        /// ignored. Two parameterless members are identical, but a member that has no parameter
        /// list returns false and is never treated as a duplicate.
        /// </summary>
        bool ParametersAreIdentical(IMemberElement method1, IMemberElement method2) {
            if ((method1 == null) || (method2 == null))
                return false;
            IWithParameters method1WithParameters = method1 as IWithParameters;
            IWithParameters method2WithParameters = method2 as IWithParameters;
            if ((method1WithParameters == null) || (method2WithParameters == null))
                return false;
            int count1 = method1WithParameters.Parameters.Count;
            int count2 = method2WithParameters.Parameters.Count;
            if (count1 != count2)
                return false;
            for (int i = 0; i < count1; i++) {
                IParameterElement parameter1 = method1WithParameters.Parameters[i];
                IParameterElement parameter2 = method2WithParameters.Parameters[i];
                if (!TypesAreIdentical(parameter1.Type, parameter2.Type))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Two array types are compared by their element types only. Other type references are
        /// first simplified within their own files; when either side is not a
        /// TypeReferenceExpression or simplification returns null, the references are compared as
        /// written.
        /// </summary>
        internal static bool TypesAreIdentical(ITypeReferenceExpression type1, ITypeReferenceExpression type2) {
            if ((type1 == null) || (type2 == null))
                return false;
            if (type1.IsArrayType && type2.IsArrayType)
                return TypesAreIdentical(type1.BaseType, type2.BaseType);
            var typeReference1 = type1.ToLanguageElement() as TypeReferenceExpression;
            var typeReference2 = type2.ToLanguageElement() as TypeReferenceExpression;
            if ((typeReference1 != null) && (typeReference2 != null)) {
                typeReference1 = SourceModelUtils.SimplifyTypeReference(typeReference1.FileNode, typeReference1);
                typeReference2 = SourceModelUtils.SimplifyTypeReference(typeReference2.FileNode, typeReference2);
                if ((typeReference1 != null) && (typeReference2 != null))
                    return TypesAreIdenticalCore(typeReference1, typeReference2);
            }
            return TypesAreIdenticalCore(type1, type2);
        }
        /// <summary>
        /// When both types are generic, their argument counts must match and each pair of arguments
        /// must be identical, recursively; the names decide in the end. If only one side is
        /// generic, the argument check is skipped and names alone decide.
        /// </summary>
        static bool TypesAreIdenticalCore(ITypeReferenceExpression type1, ITypeReferenceExpression type2) {
            if ((type1 == null) || (type2 == null))
                return false;
            if (type1.IsGeneric && type2.IsGeneric) {
                int count1 = type1.TypeArguments.Count;
                int count2 = type2.TypeArguments.Count;
                if (count1 != count2)
                    return false;
                for (int i = 0; i < count1; i++) {
                    ITypeReferenceExpression argument1 = type1.TypeArguments[i];
                    ITypeReferenceExpression argument2 = type2.TypeArguments[i];
                    if (!TypesAreIdentical(argument1, argument2))
                        return false;
                }
            }
            return type1.Name == type2.Name;
        }
        /// <summary>
        /// The stored state counts as usable while TypeDeclaration exists and still has a parent;
        /// otherwise the public lookups rerun Setup first.
        /// </summary>
        bool IsActual() {
            if (TypeDeclaration == null)
                return false;
            if (TypeDeclaration.Parent == null)
                return false;
            return true;
        }
        /// <summary>
        /// Depth-first search, visiting detail nodes before child nodes and children before the
        /// element itself. It returns the first, deepest element whose range ends exactly at
        /// offset, or null if none does.
        /// </summary>
        LanguageElement GetChildAt(LanguageElement element, int offset) {
            if (element == null)
                return null;
            foreach (LanguageElement item in element.DetailNodes) {
                LanguageElement result = GetChildAt(item, offset);
                if (result != null)
                    return result;
            }
            foreach (LanguageElement item in element.Nodes) {
                LanguageElement result = GetChildAt(item, offset);
                if (result != null)
                    return result;
            }
            if (IsActiveElement(element, offset))
                return element;
            return null;
        }
        bool IsActiveElement(LanguageElement element, int offset) {
            if (element == null)
                return false;
            SourceRange xRange = element.Range;
            // Only the end offset matters, because the element being completed is the one that
            // ends at the caret.
            return (xRange.End.Offset == offset);
        }
        /// <summary>
        /// A statement-style parse is tried first, then a plain expression parse; null text gives
        /// null without parsing.
        /// </summary>
        LanguageElement GetActiveElement(string activeText, string activeLanguage) {
            if (activeText == null)
                return null;
            LanguageElement active = GetActiveElementViaParseString(activeText, activeLanguage);
            if (active != null)
                return active;
            return CodeRush.Language.ParseExpression(activeText);
        }
        /// <summary>
        /// Removes a trailing "&lt;&gt;" from a completion name, so "Select&lt;&gt;" becomes
        /// "Select"; other names are returned unchanged.
        /// </summary>
        string CorrectName(string name) {
            string str = name;
            if (name.EndsWith("<>"))
                str = name.Substring(0, name.Length - 2);
            return str;
        }
        /// <summary>
        /// Uses the state stored by Setup. It returns ordinary members first, wrapped with the
        /// extension flag false, then extension methods with the flag true. Case sensitivity
        /// follows the active language and defaults to true when no language is available.
        /// </summary>
        IEnumerable<IMethod> FindMethodsInternal(string methodName) {
            string name = CorrectName(methodName);
            var methods = new List<IMethod>();
            var memberElements = new List<IMemberElement>();
            CollectMethods(memberElements, Declaration, TypeDeclaration, IsTypeDeclaration, IsCurrentType, name);
            foreach (var element in memberElements)
                methods.Add(new MethodAdapter(this, element, false));
            var isCaseSensitive = CodeRush.Language != null ? CodeRush.Language.IsCaseSensitive : true;
            var extensionMethods = CollectExtensionMethods(Active, TypeDeclaration, name, isCaseSensitive);
            foreach (var extensionMethod in extensionMethods)
                methods.Add(new MethodAdapter(this, extensionMethod, true));
            return methods;
        }
        internal LanguageElement GetActiveElement() {
            // Inside the editor, or when no Context is set, the text left of the caret is parsed;
            // otherwise the context editor's whole buffer is parsed.
            string text = (Context != null && !Context.IsInsideEditor) ? Context.Editor.BufferText : CodeRush.Caret.LeftText;
            LanguageElement parent = CodeRush.Source.Active;
            string language = CodeRush.Language.Active;
            int offset = CodeRush.Caret.SourcePoint.Offset;
            LanguageElement active = GetActiveElement(text, language);
            return CorrectActiveElement(active, parent, offset);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public LanguageElement CorrectActiveElement(LanguageElement active, LanguageElement parent, int offset) {
            if (active == null)
                return null;
            LanguageElement child = GetChildAt(active, offset);
            if ((child != null) && (child != active))
                active = child;
            active.SetParent(parent);
            return active;
        }
        /// <summary>
        /// Nothing is stored unless both the declaration and its type resolve; on false or on a
        /// logged exception, the previous state stays in place.
        /// </summary>
        public bool Setup(LanguageElement active) {
            try {
                if (active == null)
                    return false;
                bool isTypeDeclaration, isCurrentType;
                IElement declaration = GetDeclaration(active, out isTypeDeclaration, out isCurrentType);
                if (declaration == null)
                    return false;
                ITypeElement typeDeclaration = GetTypeDeclaration(declaration);
                if (typeDeclaration == null)
                    return false;
                this.Active = active;
                this.Declaration = declaration;
                this.IsTypeDeclaration = isTypeDeclaration;
                this.IsCurrentType = isCurrentType;
                this.TypeDeclaration = typeDeclaration;
                return true;
            }
            catch (Exception ex) {
                Log.Send(ex.Message);
                return false;
            }
        }
        public IEnumerable<IMethod> FindMethods(string name) {
            try {
                // The result of Setup is ignored, so after a failed Setup the search runs against
                // the previous state or an empty one.
                if (!IsActual())
                    Setup(GetActiveElement());
                // Returns null on an exception, but an empty sequence when nothing is found.
                return FindMethodsInternal(name);
            }
            catch (Exception ex) {
                Log.Send(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Setup may run here, but the lookup itself uses only the active source element and name,
        /// resolving the first element of that name visible from there.
        /// </summary>
        public IElement FindFieldDeclaration(string name) {
            try {
                if (!IsActual())
                    Setup(GetActiveElement());
                LanguageElement parent = CodeRush.Source.Active;
                if (parent == null)
                    return null;
                return ParserServices.SourceTreeResolver.ResolveFirst(parent, name);
            }
            catch (Exception ex) {
                Log.Send(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Unlike the other lookups there is no exception handler here, so errors from Setup's
        /// element retrieval or from the adapter reach the caller.
        /// </summary>
        public IType FindType() {
            if (!IsActual())
                Setup(GetActiveElement());
            if (TypeDeclaration == null)
                return null;
            return new TypeAdapter(TypeDeclaration);
        }
        /// <summary>
        /// Only names with at least one method get an entry. Each value is a deferred Select over
        /// the method list, so ParentTypeName is read when the caller enumerates it. A repeated
        /// completion name makes Add throw, and the whole result becomes null.
        /// </summary>
        public IDictionary<string, IEnumerable<string>> GetCompletionTypeMap(IEnumerable<string> completions) {
            var result = new Dictionary<string, IEnumerable<string>>();
            try {
                if (!IsActual())
                    Setup(GetActiveElement());
                foreach (string completion in completions) {
                    var methods = FindMethodsInternal(completion);
                    if ((methods != null) && (methods.Count()) > 0)
                        result.Add(completion, methods.Select(m => m.ParentTypeName));
                }
            }
            catch (Exception ex) {
                Log.Send(ex.Message);
                return null;
            }
            return result;
        }
    }
}
