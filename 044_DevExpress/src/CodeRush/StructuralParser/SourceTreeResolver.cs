/*
 * Resolves elements of the parsed source tree to their declarations and types. It holds the
 * constructors, the per-thread session state and caches, indexer lookup through ResolveExpression,
 * the choice of a result type for binary and unary operators, and helpers that search a type and
 * its enclosing and base types, namespaces, the project by full name, XAML and ASPX namespace
 * imports and script files. Project lookups go through GetProject, which prefers the element's own
 * project and otherwise uses the thread's active project. Full-name lookups go through a
 * per-thread cache keyed by project name and full name, but only while that cache exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Collections;
using DevExpress.CodeRush;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser {
	public partial class SourceTreeResolver : ISourceTreeResolver {
        #region Common constants
        /// <summary>
        /// Literal pieces for building and splitting qualified names: STR_Dot joins a namespace and
        /// a name in FindDeclarationInsideNamespaces, and CHAR_Dot is trimmed from extensions in
        /// GetFileExt.
        /// </summary>
        const string STR_Dot                                = ".";
        const string STR_Char                               = "char";
        const string STR_SystemType                         = @"System.Type";
        const string STR_SystemTypedReference               = @"System.TypedReference";
        const char CHAR_Dot                                 = '.';
        const char CHAR_At                                  = '@';
        const char CHAR_OpenBracket                         = '[';
        #endregion

        const int MAX_ResolveExpressionWithoutCacheCount    = 600;
        const string STR_At                                 = "@";
        const string STR_OpenBracket                        = "[";
        // Each thread resolves with its own stack: a search on the smart tag thread must not make the
        // UI thread's search of the same element look re-entrant.
        System.Threading.ThreadLocal<Stack<IElement>> _ElementDeclarationStack;

        #region Private constants
        /// <summary>
        /// Full CLR metadata names of generic awaitable types; the number after the backtick is the
        /// generic arity, so `1 takes one type argument and `2 takes two.
        /// </summary>
        const string STR_SystemThreadingTasksTask                   = @"System.Threading.Tasks.Task`1";
        const string STR_SystemRuntimeCompilerServicesConfiguredTaskAwaitable = @"System.Runtime.CompilerServices.ConfiguredTaskAwaitable`1";
        const string STR_WindowsFoundationIAsyncOperation           = @"Windows.Foundation.IAsyncOperation`1";
        const string STR_WindowsFoundationIAsyncOperationWithProgress = @"Windows.Foundation.IAsyncOperationWithProgress`2";
        #endregion

        #region Private fields
        // A resolve session (BeginResolve to EndResolve) and its caches belong to the thread that runs it: the smart
        // tag thread's session, begun before the solution was parsed, must not lend its caches to the UI thread's.
        [ThreadStatic] static WeakReference _ActiveProject;
        /// <summary>
        /// A ThreadStatic field runs no initializer on other threads, so on any thread that has not
        /// set them these overrides read as null, and IsInVisualBasic and IsLanguageCaseSensitive
        /// then ask the element's language instead.
        /// </summary>
        [ThreadStatic] static bool? _IsCaseSensitiveLanguage; //If set isn't null, _IsCaseSensitiveLanguage define the case sensitive stettings.
        [ThreadStatic] static bool? _IsInVisualBasic;//If set isn't null _IsInVisualBasic define the Visual Basic settings.
        bool _IsXamlReference;
        [ThreadStatic] static ResolverDeclarationsCache _DeclarationsCache;
        IResolvingCache _ResolvingCache;
        static LiteFunctionElement _FakeNameOfDeclaration;
        #endregion

        /// <summary>
        /// These three are set once in the constructor, which throws if any argument is null, so
        /// they are never null afterwards.
        /// </summary>
        readonly SourceTreeResolverOptions _Options;
        readonly ISourceModelService _SourceModelService;
        readonly ILanguageService _LanguageService;
        [ThreadStatic] static Hashtable _BaseTypesCache;//Contains cached base types.
        [ThreadStatic] static Hashtable _NamedArgumentsCache;//Contains cached named arguments.
        [ThreadStatic] static Hashtable _LocalDeclarationCaches;//Contains cached local declarations.
        [ThreadStatic] static Hashtable _ImplicitElements;  //For VB: contains cached implicit declarations. Example:'nt = Outer';
                                      // the 'Outer' will be resolved to 'int', so the 'nt' may be 
                                      // resolved to 'int' too.
        readonly object _FullNameCacheLock = new object();
        /// <summary>
        /// Keys are the project name, a space and the full name, as built in FindElementByFullName;
        /// while this is null, lookups go straight to the project and nothing is cached.
        /// </summary>
        [ThreadStatic] static Hashtable _FullNameCache; //Contains cached elements by their full names
        [ThreadStatic] static int _ResolveCounter;
        int _ResolveExpressionWithoutCacheCounter = 0;

        /// <summary>
        /// Initializes a default instance of the SourceTreeResolver class.
        /// </summary>
        public SourceTreeResolver() : this(SourceTreeResolverOptions.Default) {}

        /// <summary>
        /// Initializes an instance of the SourceTreeResolver class with specified options.
        /// </summary>
        /// <param name="options">The source tree resolver options.</param>
        public SourceTreeResolver(SourceTreeResolverOptions options) : this(options, ParserServices.SourceModelService, ParserServices.LanguageService) { }

        /// <summary>
        /// Initializes an instance of the SourceTreeResolver class with specified options and language service.
        /// </summary>
        /// <param name="options">The source tree resolver options.</param>
        /// <param name="languageService">The language service, required to work in a specified language.</param>
        public SourceTreeResolver(SourceTreeResolverOptions options, ILanguageService languageService) : this(options, ParserServices.SourceModelService, languageService) { }

        /// <summary>
        /// Initializes an instance of the SourceTreeResolver class with specified options, source model and language services.
        /// </summary>
        /// <param name="options">The source tree resolver options.</param>
        /// <param name="sourceModelService">The source model service to access the structural parser.</param>
        /// <param name="languageService">The language service, required to work in a specified language.</param>
        public SourceTreeResolver(SourceTreeResolverOptions options, ISourceModelService sourceModelService, ILanguageService languageService) {
            // Every shorter constructor chains here and fills missing services from
            // ParserServices, so these checks cover every way of building a resolver.
            if (options == null) { throw new ArgumentNullException("options"); }
            if (sourceModelService == null) { throw new ArgumentNullException("sourceModelService"); }
            if (languageService == null) { throw new ArgumentNullException("languageService"); }
            _Options = options;
            _SourceModelService = sourceModelService;
            _LanguageService = languageService;
            // The factory runs lazily once per thread, giving each thread an empty stack the first
            // time it reads the value.
            _ElementDeclarationStack = new System.Threading.ThreadLocal<Stack<IElement>>(() => new Stack<IElement>());
        }

        private IElement _DynamicTypeElement = null;

        #region Private Indexer Builder
        /// <summary>
        /// Resolves the indexed source expression to its type and hands both to the overload taking
        /// a type; a null expression, source or resolved type ends the search with null. For
        /// list[0], list is resolved first and its type is searched for an indexer.
        /// </summary>
        private IElement FindIndexerDeclaration(IIndexerExpression expression) {
            if (expression == null) { return null; }

            IExpression source = expression.Source;
            if (source == null) { return null; }

            IElement type = this.ResolveExpression(source);
            if (type == null) { return null; }

            return this.FindIndexerDeclaration(type, expression);
        }
        #endregion

        /// <summary>
        /// Supports the Visual Basic ! member-access operator, where dict!Key means dict("Key"):
        /// the first argument, when it is an element reference, is swapped for a string literal
        /// holding its name. The returned collection holds only that literal. Null, meaning the
        /// caller keeps its own arguments, comes back when there are no arguments or the first is
        /// not an element reference.
        /// </summary>
        IExpressionCollection GetExclamationOperatorArguments(IExpressionCollection arguments) {
            if (arguments == null || arguments.Count == 0)
                return null;
            //COMPATIBILITY: To not depend on the parse result file content (since the parsing) we
            //create a copy of target element for a fake argument(the element name will be inside "")
            IElementReferenceExpression targetArgument = arguments[0] as IElementReferenceExpression;
            if (targetArgument == null)
                return null;
            string name = targetArgument.Name;
            IExpression fakeArgument;
            // Lite elements get a lite string primitive; others get a full PrimitiveExpression
            // whose text is the quoted name and whose value is the bare name, so for Key the text
            // is "Key" in quotes and the value is Key.
            if (targetArgument is LiteElement)
                fakeArgument = new LiteStringPrimitiveExpression(targetArgument.Name);
            else
                fakeArgument = new PrimitiveExpression(String.Format("\"{0}\"", name)) { PrimitiveType = PrimitiveType.String, PrimitiveValue = name };
            // Giving the literal the original argument's parent places it at the same point in the
            // tree, so lookups that walk up from it (project, file, language) behave as they would
            // for the original.
            var fakeArgumentElementModifier = fakeArgument as IElementModifier;
            if (fakeArgumentElementModifier != null)
                fakeArgumentElementModifier.SetParent(targetArgument.Parent);
            return new LiteExpressionCollection() { fakeArgument };
        }

        /// <summary>
        /// Only the arguments change for the ! operator; the expression itself is passed on as the
        /// element for the public overload to search from.
        /// </summary>
        private IElement FindIndexerDeclaration(IElement sourceType, IIndexerExpression expression) {
            if (expression == null) { return null; }
            IExpressionCollection arguments = expression.Arguments;
            if (expression.IsExclamationOperator) {
                IExpressionCollection exclArguments = GetExclamationOperatorArguments(arguments);
                if (exclArguments != null)
                    arguments = exclArguments;
            }
            return this.FindIndexerDeclaration(expression, sourceType, arguments);
        }

        /// <summary>
        /// Returns indexer definition declared as the 'element'. The search is limited with the 'type'.
        /// </summary>
        public IElement FindIndexerDeclaration(IElement element, IElement type, IExpressionCollection arguments) {
            // Cases are tried in this order. An array type reference checks the argument count
            // through IsArrayIndexer and then resolves the element type, so for int[] with one
            // index the result is int. An array type element yields its base type. A dynamic type
            // yields the dynamic element. Any other type element goes to FindIndexer. Anything
            // else, or a null type or null arguments, gives null.
            if (type == null || arguments == null) { return null; }

            ITypeReferenceExpression arrayBracketExpression = type as ITypeReferenceExpression;
            if (arrayBracketExpression != null) {
                if (!this.IsArrayIndexer(arrayBracketExpression, arguments)) { return null; }
                return this.ResolveExpression(arrayBracketExpression.BaseType);
            }

            IArrayTypeElement arrayType = type as IArrayTypeElement;
            // Unlike the type-reference case above, the arguments are not checked here: any
            // indexing of an array type element yields its base type.
            if (arrayType != null) { return arrayType.BaseType; }

            if (type is IDynamicTypeElement) { return this.DynamicTypeElement; }

            ITypeElement sourceType = type as ITypeElement;
            if (sourceType != null) { return this.FindIndexer(element, sourceType, arguments); }

            return null;
        }

        #region Private Methods
        /// <summary>
        /// A per-thread override, when set, wins over asking ParserServices about the element.
        /// </summary>
        private bool IsInVisualBasic(IElement element) { return _IsInVisualBasic.HasValue && _IsInVisualBasic.HasValue ? _IsInVisualBasic.Value : ParserServices.IsInVisualBasic(element); }
        /// <summary>
        /// Same pattern as IsInVisualBasic: the per-thread setting is used when present, otherwise
        /// the language service decides for the element.
        /// </summary>
        private bool IsLanguageCaseSensitive(IElement element) {
            bool settingsExists = false; bool isCaseSensitiv = false;
            try {//There's a bug: TypeReferenceElement class - the IsCaseSensitive property always generate the NullReferenceException - ignore it
                if (_IsCaseSensitiveLanguage.HasValue && _IsCaseSensitiveLanguage.HasValue) {
                    isCaseSensitiv = _IsCaseSensitiveLanguage.Value;
                    settingsExists = true;
                }
            } catch { }
            return settingsExists ? isCaseSensitiv : this.LanguageService.IsLanguageCaseSensitive(element);
        }

        private string GetSimpleName(IElement element) { return LiteModelUtils.GetSimpleName(this.GetProject(element), element); }
        /// <summary>
        /// Elements that implement IHasResolvePoint are resolved from the point they report, which
        /// is returned as is; all other elements act as their own resolve point.
        /// </summary>
        private IElement GetResolvePoint(IElement element) {
            IHasResolvePoint hasResPoint = element as IHasResolvePoint;
            if (hasResPoint != null) { return hasResPoint.ResolvePoint; }
            return element;
        }
        //Example: for '_intFld2.Get[int]' the 'Get' will be returned.
        private string CutFullName(string name) {
            // Copies characters from the start until the first one the language service does not
            // accept as an identifier character, so Get[int] yields Get. Null or empty input
            // yields an empty string, and a leading non-identifier character also gives an empty
            // string.
            if (name == null || name.Length == 0) { return string.Empty; }
            StringBuilder strBuilder = new StringBuilder();
            for (int i = 0; i < name.Length; ++i) {
                char symbol = name[i];
                if (!this.LanguageService.IsTrailingIdentifierChar(symbol)) { break; }
                strBuilder.Append(symbol);
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// Widens both operand types through their implicit conversions and tries pairs in a fixed
        /// order. Each implicit type of the first is paired with the second as is, then with each
        /// implicit type of the second. After that the first as is is paired with each implicit
        /// type of the second. The first pair ChooseAppropriateType accepts wins. Null is returned
        /// if either type is null or no pair fits.
        /// </summary>
        private IElement ChooseAppropriateImplicitType(IElement expression, IElement firstType, IElement secondType) {
            if (firstType == null || secondType == null) { return null; }

            IElementCollection firstTypes = LiteModelUtils.GetImplicitTypes(this, firstType);
            IElementCollection secondTypes = LiteModelUtils.GetImplicitTypes(this, secondType);

            IElement result;
            if (firstTypes != null) {
                foreach (IElement t1 in firstTypes) {
                    result = this.ChooseAppropriateType(expression, t1, secondType);
                    if (result != null) { return result; }
                    if (secondTypes != null) {
                        foreach (IElement t2 in secondTypes) {
                            result = this.ChooseAppropriateType(expression, t1, t2);
                            if (result != null) { return result; }
                        }
                    }
                }
            }
            if (secondTypes != null) {
                foreach (IElement t2 in secondTypes) {
                    result = this.ChooseAppropriateType(expression, firstType, t2);
                    if (result != null) { return result; }
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the result type of a binary operator. The rules are tried in order: both
        /// primitive, then either one a string, then both pointers, then an implicit conversion in
        /// either direction, then a type parameter against a concrete type. If one side is null the
        /// other is returned, and null comes back when no rule applies.
        /// </summary>
        private IElement ChooseAppropriateType(IElement expression, IElement firstType, IElement secondType) {
            if (firstType == null && secondType == null) { return null; }
            if (firstType == null) { return secondType; }
            if (secondType == null) { return firstType; }

            if (PrimitiveTypeUtils.IsPrimitiveType(firstType.FullName) && PrimitiveTypeUtils.IsPrimitiveType(secondType.FullName)) {
                PrimitiveType resultType = PrimitiveType.Unknown;
                PrimitiveType leftType = PrimitiveTypeUtils.ToPrimitiveType(firstType);
                PrimitiveType rightType = PrimitiveTypeUtils.ToPrimitiveType(secondType);

                // Two DateTime operands give TimeSpan whatever the operator, as in end - start.
                if (leftType == PrimitiveType.DateTime && rightType == PrimitiveType.DateTime) { return this.ResolveType(expression, "System.TimeSpan"); }

                // Without a language service, the generic promotion rules are used instead of the
                // language's own operator table.
                if (this.LanguageService == null) {
                    resultType = PrimitiveTypeUtils.PromoteTypes(firstType, secondType);
                }
                else {
                    // In Visual Basic, Boolean with Boolean stays Boolean; every other pair is
                    // looked up through ParserServices for the expression's language.
                    if (this.LanguageService.IsInVisualBasic(expression) && leftType == PrimitiveType.Boolean && rightType == PrimitiveType.Boolean) {
                        resultType = PrimitiveType.Boolean;
                    }
                    else { resultType = ParserServices.GetBinaryOperatorType(expression, leftType, rightType); }
                }

                return this.Resolve(expression, resultType);
            }

            // Strings are checked before conversions, so string combined with a non-primitive type
            // such as an object yields string.
            if (LiteModelUtils.IsSystemString(firstType)) { return firstType; }
            if (LiteModelUtils.IsSystemString(secondType)) { return secondType; }

            // Two pointer type references combine to IntPtr.
            if (IsPointer(firstType) && IsPointer(secondType)) { return this.Resolve(expression, PrimitiveType.IntPtr); }

            // When the first type converts implicitly to the second, the second is the wider
            // result, and the reverse check follows.
            if (CodeAnalysis.TypeComparer.HasImplicitOperatorConversion(this, firstType, expression, secondType)) { return secondType; }
            if (CodeAnalysis.TypeComparer.HasImplicitOperatorConversion(this, secondType, expression, firstType)) { return firstType; }

            // A generic type parameter paired with a concrete type yields the concrete one; two
            // type parameters fall through to null.
            if (IsTypeParameterType(firstType) && !IsTypeParameterType(secondType)) { return secondType; }
            if (IsTypeParameterType(secondType) && !IsTypeParameterType(firstType)) { return firstType; }

            return null;
        }

        /// <summary>
        /// Only type reference expressions carry the pointer flag; any other element, including a
        /// resolved type declaration, counts as not a pointer.
        /// </summary>
        private bool IsPointer(IElement element) {
            if (element == null) { return false; }
            ITypeReferenceExpression typeReference = element as ITypeReferenceExpression;
            if (typeReference == null) { return false; }
            return typeReference.IsPointerType;
        }

        /// <summary>
        /// For a primitive operand the type is promoted according to the unary operator; for any
        /// other operand the operand's type itself is returned.
        /// </summary>
        private IElement ChooseAppropriateType(IUnaryOperatorExpression expression, IElement firstType) {
            if (firstType == null) { return null; }

            if (PrimitiveTypeUtils.IsPrimitiveType(firstType.FullName)) {
                PrimitiveType resultType = PrimitiveTypeUtils.PromoteType(firstType, expression.UnaryOperator);
                return this.Resolve(expression, resultType);
            }

            return firstType;
        }

        /// <summary>
        /// Both assembly helpers return null when no AssemblyReferenceManager instance exists.
        /// </summary>
        private AssemblyReference GetAssembly(string path) {
            AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
            return manager == null ? null : manager.GetAssemblyReference(path);
        }

        private AssemblyReferenceCollection GetAllAssemblies() {
            AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
            if (manager == null) { return null; }
            AssemblyReferenceCollection result = manager.Assemblies;
            return result;
        }

        /// <summary>
        /// The element's own project wins. Otherwise the thread's active project is used, which is
        /// held weakly, so the result is null once it has been collected or when the target is not
        /// a project element. The lock serializes this between threads that share the resolver
        /// instance.
        /// </summary>
        private IProjectElement GetProject(IElement start) {
            lock (this) {
                if (start != null) {
                    IProjectElement project = start.Project;
                    if (project != null) { return project; }
                }
                if (_ActiveProject == null) { return null; }
                return _ActiveProject.Target as IProjectElement;
            }
        }

        /// <summary>
        /// Only fields flagged as ASPX tags get a parent type here: the page class of the file the
        /// field first appears in.
        /// </summary>
        private ITypeElement GetAspControlFieldParentType(IElement element) {
            if (element == null) { return null; }
            IFieldElement field = element.GetParent(LanguageElementType.Field) as IFieldElement;
            if (field == null || !field.IsField || !field.IsAspxTag) { return null; }
            return this.GetAspPageClass(field.FirstFile as SourceFile, field.Project);
        }

        /// <summary>
        /// Only members named FictiveMethod are mapped to the ASPX page class of their file; any
        /// other member gives null.
        /// </summary>
        private ITypeElement GetAspPageClass(IMemberElement member) {
            if (member == null || member.Name != "FictiveMethod") { return null; }
            return this.GetAspPageClass(member.FirstFile as SourceFile, member.Project);
        }

        /// <summary>
        /// The page class name read from the ASPX file is looked up by full name in the project;
        /// null comes back for non-ASPX files, a missing class name, or a match that is not a type.
        /// </summary>
        private ITypeElement GetAspPageClass(SourceFile file, IProjectElement project) {
            if (file == null || project == null) { return null; }
            if (!SourceModelUtils.IsAspxFile(file)) { return null; }
            string className = SourceModelUtils.GetAspxPageClassName(file, true);
            if (String.IsNullOrEmpty(className)) { return null; }
            return project.FindElementByFullName(className) as ITypeElement;
        }

        /// <summary>
        /// Tried in this order: the declared parent type, then the ASPX control-field class when
        /// there is no parent member, then the ASPX page class of the member, then the type
        /// declared by the member's name qualifier.
        /// </summary>
        private ITypeElement GetParentTypeForElement(IElement element) {
            if (element == null) { return null; }
            ITypeElement parentType = element.ParentType;
            if (parentType != null) { return parentType; }
            IMemberElement member = element.ParentMember;
            if (member == null) { return this.GetAspControlFieldParentType(element); }//CodeRush can't define the qualifier for aspx file, so i take an additional action.
            parentType = this.GetAspPageClass(member);//CodeRush can't define the qualifier for aspx file, so i take an additional action.
            if (parentType != null) { return parentType; }
            IExpression qual = member.NameQualifier;
            // The qualifier is not resolved when it is the element itself or contains it, since
            // that lookup would start from inside the qualifier being resolved.
            if (qual == null || qual == element || element.IsParentedBy(qual)) { return null; }
            return FindFirstElementDeclaration(member.NameQualifier) as ITypeElement;
        }

        /// <summary>
        /// Replaces the namespace from the element's own tree with the one found by its full name,
        /// which can differ from the local element; the local namespace is kept when that lookup
        /// fails.
        /// </summary>
        private INamespaceElement GetParentNamespace(IElement element) {
            if (element == null) { return null; }
            INamespaceElement res = element.ParentNamespace;
            if (res == null) { return null; }
            INamespaceElement found = this.FindElementByFullName(element, res.FullName) as INamespaceElement;
            if (found == null) { return res; }
            return found;
        }

        /// <summary>
        /// Only method references have arguments here; every other expression yields null.
        /// </summary>
        private IExpressionCollection GetArguments(IExpression expression) {
            IMethodReferenceExpression methodExpression = expression as IMethodReferenceExpression;
            if (methodExpression == null) { return null; }
            return ArgumentsHelper.GetArguments(methodExpression);
        }

        /// <summary>
        /// Completion is requested only when the options allow searching assemblies and the element
        /// belongs to an assembly model; source elements are left untouched.
        /// </summary>
        private void CompleteElementIfNeeded(IElement element) {
            if (element == null) { return; }
            if (this.Options.SearchInAssemblies) {
                IAssemblyModel assemblyModel = element.AssemblyModel;
                if (assemblyModel != null) { assemblyModel.CompleteElementIfNeeded(element); }
            }
        }

        private void CompleteElementsIfNeeded(IElement[] elements) {
            if (elements == null) { return; }
            for (int i = 0; i < elements.Length; i++) { CompleteElementIfNeeded(elements[i]); }
        }

        /// <summary>
        /// Without an element or a project only Module elements pass; with a project the project's
        /// directly-visible-members filter decides.
        /// </summary>
        private IElementFilter GetModuleFilter(IElement element) {
            if (element == null) { return new ElementTypeFilter(LanguageElementType.Module); }
            IProjectElement project = this.GetProject(element);
            if (project == null) { return new ElementTypeFilter(LanguageElementType.Module); }
            return project.GetDirectlyVisibleMembersFilter();
        }

        /// <summary>
        /// Collects the parent's direct children that pass the module filter and completes each
        /// assembly-backed one before returning them.
        /// </summary>
        private IElementCollection GetElementModules(IElement parent) {
            if (parent == null) { return null; }
            IElementFilter moduleFilter = this.GetModuleFilter(parent);
            IElementCollection modules = ElementCollector.CollectDirectChildren(parent, moduleFilter);
            this.CompleteElementsIfNeeded((IElement[])modules.ToArray(typeof(IElement)));
            return modules;
        }

        /// <summary>
        /// Memoizes modules per parent in the resolving cache when there is one. A cached entry is
        /// returned as stored, even an empty one, so the collection is built once per parent while
        /// the cache lives.
        /// </summary>
        private IElementCollection GetModules(IElement parent) {
            if (parent == null) { return null; }
            IResolvingCache cache = this.GetResolvingCache();
            if (cache == null) { return GetElementModules(parent); }
            if (cache.ContainsElementModules(parent)) { return cache.GetElementModules(parent); }
            IElementCollection modules = GetElementModules(parent);
            cache.AddElementModules(parent, modules);
            return modules;
        }



        /// <summary>
        /// With the cache present, the project's full lookup runs only on a miss or when the cached
        /// element has left its file; otherwise the cached element is returned.
        /// </summary>
        private IElement FindElementByFullName(IProjectElement project, string fullName, bool isCaseSensitive) {
            if (project == null || fullName == null) { return null; }
            //If _FullNameCache isn't null, cached element may be found
            lock (_FullNameCacheLock) { //Lock is needed
                if (_FullNameCache == null) { return project.FindElementByFullName(fullName, true, true, isCaseSensitive); }
                IElement foundElement = null;
                string projectName = string.Empty; if (!string.IsNullOrEmpty(project.Name)) { projectName = project.Name; }
                // For project App and full name System.String the key is "App System.String"; an
                // unnamed project gives a key that starts with the space.
                string key = projectName + " " + fullName;
                if (_FullNameCache.Contains(key)) { foundElement = _FullNameCache[key] as IElement; }
                // An element whose file's symbols were rebuilt since (a provider edited it) has left its file: it is looked up again.
                if (foundElement == null || foundElement.FirstFile == null && !foundElement.InReferencedAssembly) {
                    foundElement = project.FindElementByFullName(fullName, true, true, isCaseSensitive);
                    // A failed lookup is not stored: a provider may declare the element later in the same session.
                    if (foundElement != null) { _FullNameCache[key] = foundElement; }
                }
                return foundElement;
            }
        }

        /// <summary>
        /// Both namespace lookups below are thin wrappers that return null when there is no
        /// project.
        /// </summary>
        private IElement FindElementInsideNamespace(IProjectElement project, string fullName, string name, bool isCaseSensitive) {
            if (project == null) { return null; }
            return project.FindElementInsideNamespace(fullName, name, isCaseSensitive);
        }
        private IElement FindInDefaultNamespace(IProjectElement project, string name, bool isCaseSensitive) {
            if (project == null) { return null; }
            return project.FindElementInsideDefaultNamespace(name, isCaseSensitive);
        }
        /// <summary>
        /// Searches the project's referenced assemblies by full name, passing the option that says
        /// whether elements taken from assemblies are cached.
        /// </summary>
        private IElement FindElementInProjectByFullName(IElement start, string fullName, bool caseSensitive) {
            IProjectElement project = this.GetProject(start);
            if (project == null) { return null; }
            return project.FindByFullNameInsideAssemblies(fullName, this.Options.CacheElementsFromAssemblies, caseSensitive);
        }

        private IElementCollection FindElementsInProjectByFullName(IElement start, string fullName, bool caseSensitive) {
            IProjectElement project = this.GetProject(start);
            return project == null ? null : project.FindElementsByFullNameInsideAssemblies(fullName, this.Options.CacheElementsFromAssemblies, caseSensitive);
        }

        /// <summary>
        /// Only elements inside a namespace are handled: the nearest enclosing namespace's full
        /// name is joined with the simple name and the result is searched in the project's
        /// assemblies.
        /// </summary>
        private IElement FindInProjectBySimpleName(IElement start, string name, bool caseSensitive) {
            if (start == null || name == null || name == string.Empty) { return null; }
            INamespaceElement nsElement = start.GetParent(LanguageElementType.Namespace) as INamespaceElement;
            if (nsElement == null) { return null; }
            string fullName = GetFullName(new string[] { nsElement.FullName, name });
            return this.FindElementInProjectByFullName(start, fullName, caseSensitive);
        }

        /// <summary>
        /// Compares assembly names without case, using only the part before the first comma, so
        /// Foo, Culture=neutral is compared as Foo. Elements with no assembly model or assembly,
        /// such as ones from source, always pass.
        /// </summary>
        bool CheckAssembly(NamespaceInfo info, IElement element) {
            IAssemblyModel model = element.AssemblyModel;
            if ((model == null) || (model.Assembly == null))
                return true;
            var assemblyName = info.AssemblyName;
            var commaPos = assemblyName.IndexOf(',');
            if (commaPos >= 0)
                assemblyName = assemblyName.Substring(0, commaPos);
            return String.Compare(model.Assembly.Name,
                assemblyName, true) == 0;
        }
        /// <summary>
        /// Wraps the single namespace in a list so both entry points share one search.
        /// </summary>
        private IElement FindDeclarationInsideNamespace(NamespaceInfo @namespace, IElement element, string elementName) {
            List<NamespaceInfo> l = new List<NamespaceInfo> { @namespace };
            return FindDeclarationInsideNamespaces(l, element, elementName);
        }

        /// <summary>
        /// Namespaces are tried in order by joining each name with the element name, so
        /// App.Controls and Button give App.Controls.Button. A match is accepted when the namespace
        /// names no assembly or the assemblies agree; a match from another assembly is skipped and
        /// the next namespace tried.
        /// </summary>
        private IElement FindDeclarationInsideNamespaces(IEnumerable<NamespaceInfo> namespaces, IElement element, string elementName) {
            if ((namespaces == null) || (element == null) || String.IsNullOrEmpty(elementName)) { return null; }
            foreach (NamespaceInfo namespaceInfo in namespaces) {
                string fullName = namespaceInfo.NamespaceName + STR_Dot + elementName;
                IElement result = this.FindElementByFullName(element, fullName);
                if (result != null) {
                    if (String.IsNullOrEmpty(namespaceInfo.AssemblyName) ||
                        CheckAssembly(namespaceInfo, result))
                        return result;
                }

            }
            return null;
        }

        /// <summary>
        /// Works only for XAML files and searches the name without its qualifier in the namespaces
        /// imported there. For a server control in HTML, the root-name part uses the attribute name
        /// instead. An inner tag with both a property and an attribute name first finds the type by
        /// the attribute name and returns its first member named by the property; a miss falls
        /// through to the plain search.
        /// </summary>
        private IElement FindIfXamlFile(IElement element) {
            if (element == null) { return null; }
            if (!SourceModelUtils.IsXamlFile(element.FirstFile)) { return null; }
            IEnumerable<NamespaceInfo> namespaces = XamlNamespaceHelper.GetNamespacesForElement(element);
            string elementName = SourceModelUtils.GetXamlNameWithoutQualifier(element.Name);
            //For WPF elements used in HTML files the name is taken from the attribute
            ServerControlElement sc = element as ServerControlElement;
            if (sc != null && sc.ActiveHtmlTagPart != ActiveHtmlTagPart.Attribute) {
                string attributeName = null; string propertyName = sc.GetPropertyName(out attributeName);
                if (sc.ActiveHtmlTagPart == ActiveHtmlTagPart.Root_Name && !String.IsNullOrEmpty(attributeName))
                    elementName = attributeName;
                else if (sc.ActiveHtmlTagPart == ActiveHtmlTagPart.InnerTag && !String.IsNullOrEmpty(propertyName) && !String.IsNullOrEmpty(attributeName)) {
                    IElement type = FindDeclarationInsideNamespaces(namespaces, element, attributeName);
                    if (type != null) {
                        IElementCollection cc = FindMembers(type.Children, propertyName);
                        if (cc != null && cc.Count > 0) { return cc[0]; }
                    }
                }
            }
            return FindDeclarationInsideNamespaces(namespaces, element, elementName);
        }
        /// <summary>
        /// Walks from the file's project to its source model cache, then to the file's reference
        /// cache and its lite elements, and returns the first type element found; null when any
        /// layer is missing.
        /// </summary>
        private IElement GetAspxClass(SourceFile file) {
            if (file == null || file.Project == null) { return null; }
            ProjectSourceModelCache srcCache = file.Project.SourceModel as ProjectSourceModelCache; if (srcCache == null) { return null; }
            if (srcCache.FileTables == null) { return null; }
            FileReferencesCache fileCache = srcCache.FileTables[file] as FileReferencesCache; if (fileCache == null) { return null; }
            IElementCollection elements = fileCache.LiteElements; if (elements == null) { return null; }
            // This code is very similar to the code of  the ProjectAspxReferencesCollector.GetCodebehindEntryPoint method
            foreach (IElement elem in elements)
                if (elem is ITypeElement) { return elem; }
            return null;
        }
        /// <summary>
        /// A tag prefix registered with a source file, such as a user control, resolves to that
        /// file's first type; otherwise the name without its qualifier is searched in the
        /// namespaces the ASPX file imports.
        /// </summary>
        private IElement FindAspxDeclaration(IElement element) {
            if (element == null) { return null; }
            if (!SourceModelUtils.IsAspxFile(element.FirstFile)) { return null; }

            string elementName = SourceModelUtils.GetXamlNameWithoutQualifier(element.Name);
            SourceFile prefSrc = AspxNamespaceHelper.GetTagPrefixSrcFile(element);
            if (prefSrc != null) { return this.GetAspxClass(prefSrc); }
            IEnumerable<NamespaceInfo> namespaces = AspxNamespaceHelper.GetNamespacesForElement(element);
            return FindDeclarationInsideNamespaces(namespaces, element, elementName);
        }

        private bool IsClassOrStruct(IElement element) { return element is IClassElement || element is IStructElement; }
        /// <summary>
        /// Resolves the base list in its declared order and returns the first class or struct,
        /// skipping interfaces, so class A : IDisposable, B gives B when B is a class.
        /// </summary>
        private IElement FindAncestorClassOrStruct(IElement element, ITypeReferenceExpressionCollection bases) {
            ArrayList resolvedTypes = this.ResolveBaseTypesList(element, bases);
            if (resolvedTypes == null) { return null; }
            for (int i = 0; i < resolvedTypes.Count; i++) {
                IElement baseElement = resolvedTypes[i] as IElement;
                if (IsClassOrStruct(baseElement)) { return baseElement; }
            }
            return null;
        }

        /// <summary>
        /// The type's members are first narrowed to those sharing the member's signature part, and
        /// the best match is chosen among those.
        /// </summary>
        private IElement FindBaseMemberDeclaration(ITypeElement type, IMemberElement member) {
            if (type == null) { return null; }
            string memberSignature = LiteModelUtils.GetSignaturePart(member);
            IMemberElementCollection members = type.Members;
            if (members == null || members.Count == 0) { return null; }
            IElementCollection elements = LiteModelUtils.FindElements(members, memberSignature);//An attempt to exclude wrong overridings
            return this.FindMatchingMember(elements, member);
        }

        /// <summary>
        /// Elements from referenced assemblies are skipped, and the language's case sensitivity is
        /// taken from the start element.
        /// </summary>
        private IElement FindInTheCurrentType(IElement start, string name) {
            if (start == null || name == null || name == string.Empty) { return null; }
            if (start.InReferencedAssembly) { return null; }
            ITypeElement parentType = this.GetParentOrCurrentType(start);
            if (parentType == null) { return null; }
            IElement result = LiteModelUtils.FindTypeOrNamespace(parentType, name, true, IsLanguageCaseSensitive(start));
            // If the name is found directly in the type that match is returned;
            // only a miss in the type itself falls through to a base-type search.
            return result == null ? this.FindInBaseTypes(parentType, name) : result;
        }

        /// <summary>
        /// Walks outward through enclosing types. Each pass checks a type's own declarations, then
        /// steps to its enclosing type and searches that type's base types; the enclosing type's
        /// own declarations are checked on the next pass. The walk ends when no enclosing type is
        /// left.
        /// </summary>
        private IElement FindInTheParentTypes(IElement start, string name) {
            if (start == null || name == null || name == string.Empty) { return null; }
            ITypeElement parentType = this.GetParentType(start);
            while (parentType != null) {
                IElement result = LiteModelUtils.FindTypeOrNamespace(parentType, name, false, IsLanguageCaseSensitive(parentType));
                //This code constraints the resolving of member declarations in the VB language.
                //For example, there's a 'Me.GetType' expression, because the 'Me.' qualifier resolving is failed
                //the 'GetType' is resolved at first as protected static method of the containing 'Control' class.
                if (result != null) { if (!(result is ITypeElement) || !(start.Parent is IAddressOfExpression) || !IsInVisualBasic(start)) { return result; } }
                parentType = parentType.Parent as ITypeElement;
                result = this.FindInBaseTypes(parentType, name);
                if (result != null) { if (!(result is ITypeElement) || !(start.Parent is IAddressOfExpression) || !IsInVisualBasic(start)) { return result; } }
            }
            return null;
        }

        /// <summary>
        /// Base types are searched in the order ResolveAllBaseTypes returns them, and the first one
        /// declaring the name wins.
        /// </summary>
        private IElement FindInBaseTypes(ITypeElement type, string name) {
            if (type == null) { return null; }
            ITypeElement[] baseTypes = ResolveAllBaseTypes(type);
            if (baseTypes == null) { return null; }
            foreach (ITypeElement baseType in baseTypes) {
                IElement result = LiteModelUtils.FindTypeOrNamespace(baseType, name, false, IsLanguageCaseSensitive(baseType));
                if (result != null) { return result; }
            }
            return null;
        }

        /// <summary>
        /// With a project, the project-wide search inside the namespace's full name is used;
        /// without one, only the namespace element's own tree is searched.
        /// </summary>
        private IElement FindInTheCurrentNamespace(IElement start, string name) {
            if (start == null || name == null || name == string.Empty) { return null; }
            INamespaceElement parentNamespace = this.GetParentNamespace(start);
            if (parentNamespace == null) { return null; }
            bool isCaseSesitive = IsLanguageCaseSensitive(start);
            IProjectElement project = this.GetProject(start);
            if (project == null) {
                IElement result = LiteModelUtils.FindTypeOrNamespace(parentNamespace, name, true, isCaseSesitive);
                if (result != null) { return result; }
                return null;
            }
            return this.FindElementInsideNamespace(project, parentNamespace.FullName, name, isCaseSesitive);
        }
        /// <summary>
        /// Keeps only locals, fields and methods among the same-named children; null when no child
        /// has the name.
        /// </summary>
        private IElementCollection FindNamespaceGlobals(IElementCollection children, string name) {
            if (children == null) { return null; }
            IElementCollection result = this.FindElements(children, name);
            if (result == null || result.Count == 0) { return null; }
            IElementFilter[] filters = new IElementFilter[] { 
				ElementFilters.Local, ElementFilters.Field, ElementFilters.Method };
            ElementFilterBase complexFilter = new ComplexOrFilter(filters);
            return complexFilter.Apply(result);
        }

        /// <summary>
        /// Same-named children are narrowed to members; null when no child has the name.
        /// </summary>
        private IElementCollection FindMembers(IElementCollection children, string name) {
            if (children == null) { return null; }
            IElementCollection result = this.FindElements(children, name);
            if (result == null || result.Count == 0) { return null; }
            MemberFilter memberFilter = new MemberFilter();
            return memberFilter.Apply(result);
        }

        /// <summary>
        /// Case sensitivity is read from the first child's language and applied to all children.
        /// </summary>
        private IElementCollection FindElements(IElementCollection children, string name) {
            if (children == null || children.Count == 0) { return null; }
            bool isCaseSensitive = IsLanguageCaseSensitive(children[0]);
            return LiteModelUtils.FindElements(children, name, isCaseSensitive);
        }

        private IElementCollection FindMembersInTheCurrentNamespace(IElement start, string name) {
            if (start == null || name == null || name == string.Empty) { return null; }
            INamespaceElement parentNamespace = this.GetParentNamespace(start);
            if (parentNamespace == null) { return null; }
            return FindMembers(parentNamespace.Children, name);
        }

        /// <summary>
        /// Climbs from the nearest namespace outward and returns the first non-empty set of
        /// members; null after the outermost namespace.
        /// </summary>
        private IElementCollection FindMembersInParentNamespaces(IElement start, string name) {
            if (start == null || name == null || name == string.Empty) { return null; }
            INamespaceElement parentNamespace = this.GetParentNamespace(start);
            while (parentNamespace != null) {
                IElementCollection result = FindMembers(parentNamespace.Children, name);
                if (result != null && result.Count > 0) { return result; }
                parentNamespace = this.GetParentNamespace(parentNamespace);
            }
            return null;
        }

        /// <summary>
        /// Uses only the element's first file. Without a project, the file's own children are
        /// searched. With a project, the project's disk copy of the file is used and searched in
        /// this order: its cached lite elements, the ASPX page base type, the XAML base type, then
        /// script files. The first non-empty result wins.
        /// </summary>
        private IElementCollection FindMembersInTheDefaultNamespace(IElement start, string name) {
            if (start == null || name == null || name == string.Empty) { return null; }
            if (start.Files == null || start.Files.Count == 0) { return null; }
            ISourceFile file = start.Files[0];
            if (file == null) { return null; }
            IElementCollection result = null;
            IProjectElement project = this.GetProject(start);
            if (project == null) {
                result = FindMembers(file.Children, name);
                if (result != null && result.Count > 0) { return result; }
                return null;
            }
            file = project.FindDiskFile(file);
            if (file == null) { return null; }
            ProjectSourceModelCache projSrcCache = project.SourceModel as ProjectSourceModelCache;
            if (projSrcCache == null || projSrcCache.FileTables == null) { return null; }
            FileReferencesCache fileCache = projSrcCache.FileTables[file] as FileReferencesCache;
            if (fileCache == null) { return null; }
            result = FindMembers(fileCache.LiteElements, name);
            if (result != null && result.Count > 0) { return result; }
            result = this.FindMembersInAspxPageBaseType(start, file, name);
            if (result != null && result.Count > 0) { return result; }
            result = this.FindMembersInXamlBaseType(start, file, name);
            if (result != null && result.Count > 0) { return result; }
            result = this.FindMembersInScriptFiles(project, projSrcCache, file, name);
            if (result != null && result.Count > 0) { return result; }
            return null;
        }

        /// <summary>
        /// Returns the extension without dots, so Default.ASPX gives ASPX, and a path without an
        /// extension gives an empty string; the callers compare without case.
        /// </summary>
        private string GetFileExt(string path) { string ext = System.IO.Path.GetExtension(path); if (String.IsNullOrEmpty(ext)) { return string.Empty; } else { return ext.Trim(new char[] { CHAR_Dot }); } }

        private bool IsSciptFile(string path) { return String.Compare(GetFileExt(path), "js", true) == 0; }

        private bool IsAspxFile(string path) { return String.Compare(GetFileExt(path), "aspx", true) == 0; }

        /// <summary>
        /// A non-script file supplies its own list of included scripts, while a .js file is
        /// searched against every other .js and .aspx file in the project.
        /// </summary>
        private IElementCollection FindMembersInScriptFiles(IProjectElement project, ProjectSourceModelCache cache, ISourceFile fileNode, string name) {
            SourceFile file = fileNode as SourceFile;
            System.Collections.Specialized.StringCollection uris = file.IncludedScriptFiles;
            if (IsSciptFile(fileNode.Name))
                uris = this.GetScriptFilesFromProject(project, fileNode.Name);
            return FindElementInScriptFiles(project, cache, uris, name);
        }

        /// <summary>
        /// Skips nodes that are not source files and the active file itself, matched by exact name;
        /// an empty collection comes back when the project is not a ProjectElement or has no file
        /// list.
        /// </summary>
        private System.Collections.Specialized.StringCollection GetScriptFilesFromProject(IProjectElement project, string activeFileName) {
            System.Collections.Specialized.StringCollection aspxFileNames = new System.Collections.Specialized.StringCollection();
            ProjectElement projElem = project as ProjectElement;
            if (projElem == null) {
                return aspxFileNames;
            }
            NodeList fileas = projElem.AllFiles;
            if (fileas == null) {
                return aspxFileNames;
            }
            for (int i = fileas.Count, j = 0; j < i; j++) {
                SourceFile fileNode = fileas[j] as SourceFile;
                if (fileNode == null) {
                    continue;
                }
                string fileName = fileNode.Name;
                if (fileName == activeFileName) {
                    continue;
                }
                if (IsSciptFile(fileName) || IsAspxFile(fileName)) {
                    aspxFileNames.Add(fileName);
                }
            }
            return aspxFileNames;
        }
        #endregion
    }
}
