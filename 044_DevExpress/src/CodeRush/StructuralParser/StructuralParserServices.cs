/*
 * Serves as the parser's implementation of IStructuralParserServices, mostly forwarding each call
 * to a provider held by the static ParserServices (language, source model, settings, simplifier,
 * resolver) or to the LiteModelUtils and SourceModelUtils helpers. Where a provider is optional,
 * members check the matching Has* flag and fall back: they return the input unchanged, a default
 * object, null or false. Its own logic covers choosing the scope of a variable's reference search,
 * marking and parenting query translations, inferring an anonymous method's return type, and
 * guarding expression simplification against out/ref side effects and changed call counts. The
 * only state is the logger stored by SetLogger.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.StructuralParser.Diagnostics;
	using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

	public class StructuralParserServices : IStructuralParserServices {
		// DevExpress.CodeRush.StructuralParser.Diagnostics.ILogger
		ILogger _Logger = null;

		/// <summary>
		/// Returns an empty ArrayList when no source tree resolver is registered; otherwise runs a
		/// ReferenceSearcher over the scope picked below and copies the found elements into the
		/// list.
		/// </summary>
		public ArrayList FindAllReferencesForBaseVariable(BaseVariable variable) {
			ArrayList list = new ArrayList();
			if (ParserServices.HasSourceTreeResolver) {
				ReferenceSearcher searcher = new ReferenceSearcher(ParserServices.SourceTreeResolver);
				// For a local the search is limited to the enclosing code block, for a field to
				// the enclosing type, and for a parameter to the member, accessor or lambda that
				// declares it. Any other variable leaves scope null, which finds nothing.
				LanguageElement scope = null;
				if (variable.IsLocal)
					scope = ((LanguageElement)variable).GetParentCodeBlock();
				else if (variable.IsField) 
					scope = ((LanguageElement)variable).GetParentClassInterfaceStructOrModule();
				else if (variable.IsParameter)
					scope = SourceModelUtils.GetParent(variable) as LanguageElement;
				// The cast to LanguageElement throws InvalidCastException for a BaseVariable that
				// is not a LanguageElement.
				LanguageElementCollection refs = searcher.FindReferences(scope, (LanguageElement)variable);
				list = NodeList.ToArrayList(refs);
			}
			return list;
		}
		public bool IsKeyword(string name) {
			return ParserServices.LanguageService.IsKeyword(name);
		}
		public bool IsKeyword(IReferenceExpression reference) {
			return ParserServices.IsKeyword(reference);
		}
		public bool IsKeywordElement(IElement element) {
#pragma warning disable 612,618
			return ParserServices.LanguageService.IsKeywordElement(element);
#pragma warning restore 612,618
		}
		/// <summary>
		/// The translator rewrites the query syntax into another expression; a null translation is
		/// passed straight back to the caller.
		/// </summary>
		public Expression BuildQueryTranslation(QueryExpression queryExpression) {
			Query.QueryExpressionTranslator translator = new Query.QueryExpressionTranslator(queryExpression);
			Expression result = translator.Translate(queryExpression) as Expression;
			QueryExpression realQueryExpression = result as QueryExpression;
			// Marking a QueryExpression result as a translation keeps it distinguishable from the
			// source query it was built from.
			if (realQueryExpression != null)
				realQueryExpression.IsTranslation = true;
			// Parenting the result to the source query places the translated tree under the
			// original node, so walking up from translated nodes reaches the surrounding code.
			if (result != null)
				result.SetParent(queryExpression);
			return result;
		}
		/// <summary>
		/// Without a language service the name comes back unescaped, whatever the language or
		/// verbatim flag.
		/// </summary>
		public string GetEscapedString(string projectLanguage, string name, bool isVerbatim) {
			if (!ParserServices.HasLanguageService)
				return name;
			return ParserServices.LanguageService.GetEscapedString(projectLanguage, name, isVerbatim);
		}
		/// <summary>
		/// Looks up the parser for the language ID the language service reports as active; null
		/// when no language service is registered.
		/// </summary>
		ParserBase GetActiveParser() {
			if (!ParserServices.HasLanguageService)
				return null;
			string ID = ParserServices.LanguageService.Active;
			return ParserServices.LanguageService.GetParserFromLanguageID(ID);
		}
		/// <summary>
		/// Falls back to ExpressionInverterBase.DefaultInvert in two cases: there is no active
		/// parser, or the parser creates no inverter.
		/// </summary>
		public Expression Invert(Expression expression) {
			ParserBase parser = GetActiveParser();
			if (parser == null)
				return ExpressionInverterBase.DefaultInvert(expression);
			IExpressionInverter inverter = parser.CreateExpressionInverter();
			if (inverter == null)
				return ExpressionInverterBase.DefaultInvert(expression);
			else
				return inverter.Invert(expression);
		}
		public LanguageElementCollection GetUnusedDeclarations(IEnumerable allVariables) {
			return SourceModelUtils.GetUnusedDeclarations(allVariables);
		}

		public IElement FindElementByFullName(IElementCollection iElementCollection, string fullName, bool caseSensitive) {
			return LiteModelUtils.FindElementByFullName(iElementCollection, fullName, caseSensitive);
		}
		public ITypeElement[] GetAllDescendants(ITypeElement typeElement) {
			return LiteModelUtils.GetAllDescendants(typeElement);
		}
		public ITypeElement[] GetAllDescendants(ITypeElement typeElement, IElement scope) {
			return LiteModelUtils.GetAllDescendants(typeElement, scope);
		}
		public ITypeElement[] GetAllDescendants(ISourceTreeResolver resolver, ITypeElement typeElement) {
			return LiteModelUtils.GetAllDescendants(resolver, typeElement);
		}
		public ITypeElement[] GetAllDescendants(ISourceTreeResolver resolver, ITypeElement typeElement, IElement scope) {
			return LiteModelUtils.GetAllDescendants(resolver, typeElement, scope);
		}
		public ITypeElement[] GetDescendants(ITypeElement typeElement) {
			return LiteModelUtils.GetDescendants(typeElement);
		}
		public ITypeElement[] GetDescendants(ITypeElement typeElement, IElement scope) {
			return LiteModelUtils.GetDescendants(typeElement, scope);
		}
		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement typeElement) {
			return LiteModelUtils.GetDescendants(resolver, typeElement);
		}
		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement typeElement, IElement scope) {
			return LiteModelUtils.GetDescendants(resolver, typeElement, scope);
		}
		public string GetSignaturePart(IElement element) {
			return LiteModelUtils.GetSignaturePart(element);
		}
		public string ReplaceAccessOperators(string fullName) {
			return SourceModelUtils.ReplaceAccessOperators(fullName);
		}
		/// <summary>
		/// Only the first Return in enumeration order that has an expression decides the type: for
		/// return 1 followed by return 2.0 the type comes from 1. When no Return has an expression,
		/// as in a body with only return; or no return at all, the result is void.
		/// </summary>
		public TypeReferenceExpression GetMethodType(AnonymousMethodExpression anonymousMethod) {
			ElementEnumerable returnStatementsEnumerable = new ElementEnumerable(anonymousMethod, LanguageElementType.Return, true);
			foreach (Return element in returnStatementsEnumerable) {
				if (element != null) {
					if (element.Expression != null) {
						// Each call resolves with a new SourceTreeResolver rather than
						// ParserServices.SourceTreeResolver.
						IElement returnType = element.Expression.Resolve(new SourceTreeResolver());
						TypeReferenceExpression typeReferenceExpression = SourceModelUtils.CreateTypeReferenceExpression(returnType);
						// The type reference is parented to the enclosing type before
						// simplification, so names in it are looked up from that position in the
						// tree.
						typeReferenceExpression.SetParent(anonymousMethod.GetParentClassInterfaceStructOrModule());
						typeReferenceExpression = SourceModelUtils.SimplifyTypeReference(anonymousMethod.FileNode, typeReferenceExpression);
						return typeReferenceExpression;
					}
				}
			}
			return new TypeReferenceExpression("void");
		}
		public string GetOverrideCode(IMemberElement member, bool callBase, string codeBefore, string codeAfter) {
			return SourceModelUtils.GetOverrideCode(member, callBase, codeBefore, codeAfter);
		}
		/// <summary>
		/// These language-service members have no HasLanguageService check and no fallback, so they
		/// need a registered language service.
		/// </summary>
		public string GenerateElement(LanguageElement element) {
			return ParserServices.LanguageService.GenerateElement(element);
		}
		public string GenerateElement(LanguageElement element, int precedingWhiteSpaceCount) {
			return ParserServices.LanguageService.GenerateElement(element, precedingWhiteSpaceCount);
		}
		public string GenerateElement(LanguageElement element, string languageID, int precedingWhiteSpaceCount) {
			return ParserServices.LanguageService.GenerateElement(element, languageID, precedingWhiteSpaceCount);
		}
		public bool IsBuiltInType(string typeName) {
			return ParserServices.LanguageService.IsBuiltInType(typeName);
		}
		public string GetSimpleTypeName(string typeName) {
			return ParserServices.LanguageService.GetSimpleTypeName(typeName);
		}
		public string GetComment(string text, string languageID) {
			return ParserServices.LanguageService.GetComment(text, languageID);
		}
		/// <summary>
		/// Checks LanguageService for null instead of HasLanguageService. Without a service the
		/// comparison is ordinal and case-sensitive, so Foo and foo do not match.
		/// </summary>
		public bool IdentifiersMatch(string first, string second) {
			if (ParserServices.LanguageService != null)
				return ParserServices.LanguageService.IdentifiersMatch(first, second);
			else
				return first == second;
		}
		/// <summary>
		/// The ref parameter lets the language service change the caller's string as well as return
		/// the first identifier.
		/// </summary>
		public string ExtractFirstIdentifier(ref string remainingIdentifiers) {
			return ParserServices.LanguageService.ExtractFirstIdentifier(ref remainingIdentifiers);
		}
		public bool IsCollapsible(LanguageElement element) {
			return ParserServices.LanguageService.IsCollapsible(element);
		}
		public SourceRange GetCollapsibleRange(LanguageElement element) {
			return ParserServices.LanguageService.GetCollapsibleRange(element);
		}
		public bool DescendsFrom(ITypeElement type, string fullTypeName) {
			return LiteTypeElement.DescendsFrom(type, fullTypeName);
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type, string fullTypeName) {
			return LiteTypeElement.DescendsFrom(resolver, type, fullTypeName);
		}
		/// <summary>
		/// Passes false, so a result that changes the number of method calls is still accepted.
		/// </summary>
		public Expression Simplify(Expression expression) {
			return this.Simplify(expression, false);
		}

		/// <summary>
		/// Counts MethodCallExpression and MethodReferenceExpression nodes among
		/// expression.AllExpressions; a null expression counts as 0.
		/// </summary>
		int GetMethodCallsCount(Expression element) {
			int result = 0;
			if (element == null)
				return result;
			foreach (LanguageElement linkedElement in element.AllExpressions) {
				if ((linkedElement is MethodCallExpression) || (linkedElement is MethodReferenceExpression))
					result++;
			}
			return result;
		}

		/// <summary>
		/// Returns the input unchanged when no simplifier is registered or CanExpressionSimplify
		/// rejects it. With considerMethodCalls set, a result whose call count differs is
		/// discarded: if Foo() &amp;&amp; Foo() becomes Foo(), the count drops from 2 to 1 and the
		/// original is returned.
		/// </summary>
		public Expression Simplify(Expression expression, bool considerMethodCalls) {
			if (!ParserServices.HasExpressionSimplifier)
				return expression;
			if (!CanExpressionSimplify(expression)) 
				return expression;
			// The count is taken before simplifying so it can be compared with the count in the
			// returned expression.
			int methodCallsBeforeSimplify = GetMethodCallsCount(expression);
			IExpressionSimplifier simplifier = ParserServices.ExpressionSimplifier;
			Expression result = simplifier.Simplify(expression);
			if (!considerMethodCalls) 
				return result;
			int methodCallsAfterSimplify = GetMethodCallsCount(result);
			if (methodCallsBeforeSimplify != methodCallsAfterSimplify) {
				return expression;
			}
			return result;
		}

		/// <summary>
		/// Returns false as soon as any method call inside the expression passes an out or ref
		/// argument whose variable is also used elsewhere in the same expression. For example, in
		/// TryParse(s, out n) &amp;&amp; n &gt; 0, n appears outside its argument, so the
		/// expression is left as it is; with no such argument it returns true.
		/// </summary>
		bool CanExpressionSimplify(Expression expression) {
			foreach (Expression linkedElement in expression.AllExpressions) {
				// Variable can't be changed in ref and in out param
				MethodCallExpression methodCallExpression = linkedElement as MethodCallExpression;
				if (methodCallExpression != null) {
					foreach (Expression argument in methodCallExpression.Arguments) {
						IArgumentDirectionExpression argumentDirectionExpression = argument as IArgumentDirectionExpression;
						if (argumentDirectionExpression != null) {
							if ((argumentDirectionExpression.Direction == ArgumentDirection.Out) || (argumentDirectionExpression.Direction == ArgumentDirection.Ref)) {
								if (UseInExpression(expression, argumentDirectionExpression)) {
									return false;
								}
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Matches nodes by Name only, so any node with the same name as the out/ref argument's
		/// inner expression counts as a use. The argument's own occurrence is excluded because its
		/// enclosing Argument element is the direction expression itself. Null inputs, or an
		/// argument with no inner expression, give false.
		/// </summary>
		bool UseInExpression(Expression expression, IArgumentDirectionExpression argumentDirectionExpr) {
			if (expression == null || argumentDirectionExpr == null)
				return false;
			IExpression methodArgument = argumentDirectionExpr.Expression;
			if (methodArgument == null)
				return false;
			foreach (Expression linkedExpression in expression.AllExpressions) {
				if (linkedExpression.Name == methodArgument.Name) {
					LanguageElement parent = linkedExpression.GetParent(LanguageElementType.Argument);
					if (parent != argumentDirectionExpr)
						return true;
				}
			}
			return false;
		}

		public IElement FindElementInSnapshotStructure(IElement declaration) {
			return LiteModelUtils.FindElementInSnapshotStructure(declaration);
		}
		public bool InMacroCall(LanguageElement element) {
			return ParserServices.SourceModelService.InMacroCall(element);
		}
		public IElement GetDeclaration(IElement element) {
			return LiteModelUtils.GetDeclaration(element);
		}
		public IElement GetDeclaration(IElement element, bool restore) {
			return LiteModelUtils.GetDeclaration(element, restore);
		}
		public IElementCollection FindAllReferences(IElement element) {
			return LiteModelUtils.FindAllReferences(element);
		}
		public IElementCollection FindAllReferences(IElement scope, IElement element) {
			return LiteModelUtils.FindAllReferences(scope, element);
		}
		public IAssemblyModel GetAssemblyModel(LanguageElement element) {
			return SourceModelUtils.GetAssemblyModel(element);
		}
		public bool IsEventHandler(IMethodElement element) {
			return SourceModelUtils.IsEventHandler(element);
		}
		public bool IsSerializationConstructor(IMethodElement method) {
			return SourceModelUtils.IsSerializationConstructor(method);
		}
		/// <summary>A method named Main in any case, or _tmain in C++ (see MethodElementExtensions).</summary>
		public bool IsMainProcedure(Method method) {
			return MethodElementExtensions.IsMainProcedure(method);
		}
		public bool IsInitializeComponent(IMethodElement method) {
			return SourceModelUtils.IsInitializeComponent(method);
		}
		public bool IsInteriorPtrPointer(TypeReferenceExpression type) {
			return ParametersHelper.IsInteriorPtrPointer(type);
		}
		public IElementFilter GetMemberSignatureFilter(Method method) {
			return new MemberSignatureFilter(ParserServices.SourceTreeResolver, method);
		}
		public ITypeElement[] GetAllBaseTypes(ITypeElement element) {
			return ParserServices.SourceModelService.GetAllBaseTypes(element);
		}
		public bool IsWebMethod(Method method) {
			return SourceModelUtils.IsWebMethod(method);
		}
		/// <summary>
		/// Returns false without a language service. When the method's language ID is known it is
		/// passed to IsExtensionMethod; otherwise the overload without an ID is used.
		/// </summary>
		public bool CheckExtensionMethod(IMethodElement method) {
			if (!ParserServices.HasLanguageService)
				return false;
			string languageID = ParserServices.LanguageService.GetLanguageID(method);
			if (!string.IsNullOrEmpty(languageID))
				return ParserServices.LanguageService.IsExtensionMethod(method, languageID);
			return ParserServices.LanguageService.IsExtensionMethod(method);
		}
		/// <summary>
		/// Follows the same steps as the overload above, but passes the given resolver through to
		/// the language service.
		/// </summary>
		public bool CheckExtensionMethod(ISourceTreeResolver resolver, IMethodElement method) {
			if (!ParserServices.HasLanguageService)
				return false;
			string languageID = ParserServices.LanguageService.GetLanguageID(method);
			if (!string.IsNullOrEmpty(languageID))
				return ParserServices.LanguageService.IsExtensionMethod(resolver, method, languageID);
			return ParserServices.LanguageService.IsExtensionMethod(resolver, method);
		}
		public bool HasDllImportAttribute(IMethodElement method) {
			return SourceModelUtils.HasDllImportAttribute(method);
		}
		public bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second) {
			return LiteModelUtils.DeclarationsMatch(resolver, first, second);
		}
		/// <summary>
		/// Compares the two elements with TypeComparer.TypesAreEqual, using the shared
		/// ParserServices.SourceTreeResolver.
		/// </summary>
		public bool IsIdenticalTo(IElement first, IElement second) {
			return CodeAnalysis.TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, first, second);
		}
		public ITypeReferenceExpression GetInnerType(TypeReferenceExpression typeReferenceExpression) {
			return SourceModelUtils.GetInnerType(typeReferenceExpression);
		}
		public bool UsesTypeParameters(TypeReferenceExpression typeReferenceExpression, IGenericElement generic) {
			return ArgumentsHelper.UsesTypeParameters(typeReferenceExpression, generic);
		}
		public bool IsTypeParameter(TypeReferenceExpression typeReferenceExpression, IGenericElement generic) { // FullName equals one of type parameters of generic object
			return ArgumentsHelper.IsTypeParameter(typeReferenceExpression, generic);
		}
		public IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors) {
			return LiteModelUtils.FindMember(type, name, filter, searchInAncestors);
		}
		public IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors) {
			return LiteModelUtils.FindMembers(type, name, filter, searchInAncestors);
		}
		public IMemberElementCollection FindMembers(ISourceTreeResolver resolver, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors) {
			return LiteModelUtils.FindMembers(resolver, type, name, filter, searchInAncestors);
		}
		public SourceFileBuildAction GetBuildAction(SourceFile sourceFile) {
			ISourceModelService service = ParserServices.SourceModelService;
			return service.GetBuildAction(sourceFile);
		}
		public ParserBase GetParserFromLanguageID(string language) {
			return ParserServices.LanguageService.GetParserFromLanguageID(language);
		}
		/// <summary>
		/// Without a language service a new DefaultBraceSettings is returned instead of loaded
		/// settings.
		/// </summary>
		public IBraceSettings LoadBraceSettings() {
			if (ParserServices.HasLanguageService)
				return ParserServices.LanguageService.LoadBraceSettings();
			return new DefaultBraceSettings();
		}
		public ITabSettings GetTabSettings(ParserLanguageID language) {
			return ParserServices.VSSettingsService.GetTabSettings(language);
		}
		public void SetLogger(ILogger logger) {
			_Logger = logger;
		}
		public ILogger GetLogger() {
			return _Logger; 
		}
		/// <summary>
		/// Without a settings service the fixed label XML Doc Tag is returned.
		/// </summary>
		public string GetXMLTagName() {
			if (ParserServices.HasVSSettingsService)
				return ParserServices.VSSettingsService.GetXMLTagName();
			return "XML Doc Tag";
		}
		public bool HasXmlDocParser { get { return ParserServices.HasXmlDocParser; } }
		public ISourceTreeResolver SourceTreeResolver { get { return ParserServices.SourceTreeResolver; } }
		/// <summary>
		/// Null when no code style service is registered; ActiveSolution below likewise gives null
		/// without a source model service.
		/// </summary>
		public IFormattingService FormattingService {
			get {
				if (ParserServices.HasCodeStyleService)
					return ParserServices.CodeStyleService.Formatting;
				else
					return null;
			}
		}
		public ISolutionElement ActiveSolution {
			get {
				if (ParserServices.HasSourceModelService)
					return ParserServices.SourceModelService.ActiveSolution;
				else
					return null;
			}
		}
	}
}
