using System.Collections;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.StructuralParser.Diagnostics;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The parser services the element model reaches through StructuralParserServicesHolder.
	/// </summary>
	public interface IStructuralParserServices {
		ArrayList FindAllReferencesForBaseVariable(BaseVariable variable);
		bool IsKeyword(string name);
		bool IsKeyword(IReferenceExpression reference);
		bool IsKeywordElement(IElement element);
		Expression BuildQueryTranslation(QueryExpression queryExpression);
		string GetEscapedString(string projectLanguage, string name, bool isVerbatim);
		Expression Invert(Expression expression);
		LanguageElementCollection GetUnusedDeclarations(IEnumerable allVariables);
		IElement FindElementByFullName(IElementCollection iElementCollection, string fullName, bool caseSensitive);
		ITypeElement[] GetAllDescendants(ITypeElement typeElement);
		ITypeElement[] GetAllDescendants(ITypeElement typeElement, IElement scope);
		ITypeElement[] GetAllDescendants(ISourceTreeResolver resolver, ITypeElement typeElement);
		ITypeElement[] GetAllDescendants(ISourceTreeResolver resolver, ITypeElement typeElement, IElement scope);
		ITypeElement[] GetDescendants(ITypeElement typeElement);
		ITypeElement[] GetDescendants(ITypeElement typeElement, IElement scope);
		ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement typeElement);
		ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement typeElement, IElement scope);
		string GetSignaturePart(IElement element);
		string ReplaceAccessOperators(string fullName);
		TypeReferenceExpression GetMethodType(AnonymousMethodExpression anonymousMethod);
		string GetOverrideCode(IMemberElement member, bool callBase, string codeBefore, string codeAfter);
		string GenerateElement(LanguageElement element);
		string GenerateElement(LanguageElement element, int precedingWhiteSpaceCount);
		string GenerateElement(LanguageElement element, string languageID, int precedingWhiteSpaceCount);
		bool IsBuiltInType(string typeName);
		string GetSimpleTypeName(string typeName);
		string GetComment(string text, string languageID);
		bool IdentifiersMatch(string first, string second);
		string ExtractFirstIdentifier(ref string remainingIdentifiers);
		bool IsCollapsible(LanguageElement element);
		SourceRange GetCollapsibleRange(LanguageElement element);
		bool DescendsFrom(ITypeElement type, string fullTypeName);
		bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type, string fullTypeName);
		Expression Simplify(Expression expression);
		Expression Simplify(Expression expression, bool considerMethodCalls);
		IElement FindElementInSnapshotStructure(IElement declaration);
		bool InMacroCall(LanguageElement element);
		IElement GetDeclaration(IElement element);
		IElement GetDeclaration(IElement element, bool restore);
		IElementCollection FindAllReferences(IElement element);
		IElementCollection FindAllReferences(IElement scope, IElement element);
		IAssemblyModel GetAssemblyModel(LanguageElement element);
		bool IsEventHandler(IMethodElement element);
		bool IsSerializationConstructor(IMethodElement method);
		bool IsMainProcedure(Method method);
		bool IsInitializeComponent(IMethodElement method);
		bool IsInteriorPtrPointer(TypeReferenceExpression type);
		IElementFilter GetMemberSignatureFilter(Method method);
		ITypeElement[] GetAllBaseTypes(ITypeElement element);
		bool IsWebMethod(Method method);
		bool CheckExtensionMethod(IMethodElement method);
		bool CheckExtensionMethod(ISourceTreeResolver resolver, IMethodElement method);
		bool HasDllImportAttribute(IMethodElement method);
		bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second);
		bool IsIdenticalTo(IElement first, IElement second);
		ITypeReferenceExpression GetInnerType(TypeReferenceExpression typeReferenceExpression);
		bool UsesTypeParameters(TypeReferenceExpression typeReferenceExpression, IGenericElement generic);
		bool IsTypeParameter(TypeReferenceExpression typeReferenceExpression, IGenericElement generic);
		IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors);
		IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors);
		IMemberElementCollection FindMembers(ISourceTreeResolver resolver, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors);
		SourceFileBuildAction GetBuildAction(SourceFile sourceFile);
		ParserBase GetParserFromLanguageID(string language);
		IBraceSettings LoadBraceSettings();
		ITabSettings GetTabSettings(ParserLanguageID language);
		void SetLogger(ILogger logger);
		ILogger GetLogger();
		string GetXMLTagName();
		bool HasXmlDocParser { get; }
		ISourceTreeResolver SourceTreeResolver { get; }
		IFormattingService FormattingService { get; }
		ISolutionElement ActiveSolution { get; }
	}

	/// <summary>
	/// Holds the parser services that ParserServices installs, for the code that reaches them
	/// without a reference to ParserServices.
	/// </summary>
	public static class StructuralParserServicesHolder {
		public static IStructuralParserServices StructuralParserServices { get; set; }

		public static bool IsEventHandler(IMethodElement method) {
			return StructuralParserServices.IsEventHandler(method);
		}
		public static bool HasDllImportAttribute(IMethodElement method) {
			return StructuralParserServices.HasDllImportAttribute(method);
		}
	}
}
