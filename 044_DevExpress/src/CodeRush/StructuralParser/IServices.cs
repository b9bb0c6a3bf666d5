/*
 * Declares the service contracts the structural parser exposes: language queries, parsing and code
 * generation; source-model lookups and cache hooks; reference searching; string and text-range
 * utilities; profiling; solution processing; and Visual Studio settings. The contracts are mostly
 * independent method sets, but some signatures tie calls together. EndTask takes the
 * IProfilingTask that StartTask returns, ISearcher pairs its Search overloads with Start,
 * ReferenceFound and Stop events, and ISourceModelService has matching OnBeforeCacheElementUpdate
 * and OnAfterCacheElementUpdate hooks. Members marked EditorBrowsable Never stay callable but are
 * hidden from IntelliSense.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Processing;
using System.CodeDom.Compiler;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Specialized;
using EnvDTE;
using DevExpress.ZenmeRix.Common;

namespace DevExpress.CodeRush.StructuralParser {
    /// <summary>
    /// Many queries here come in a form without a language argument and a form taking a language ID
    /// string. Some add a third form with a skipLanguageMapping flag, and that form is always
    /// marked EditorBrowsable Never.
    /// </summary>
    public interface ILanguageService {
        bool IdentifiersMatch(string identifier1, string identifier2);
        /// <summary>
        /// The ref parameter lets the implementation rewrite the caller's string as well as return
        /// the first identifier, so pass a variable whose value may change.
        /// </summary>
        string ExtractFirstIdentifier(ref string qualifiedName);
        /// <summary>
        /// The isVerbatim flag lets one language string yield different escaping for verbatim and
        /// ordinary literals.
        /// </summary>
        string GetEscapedString(string language, string value, bool isVerbatim);
        string Active { get; }
        void IntroduceComments(ParserContext parserContext);
        string GetSimpleTypeName(string fullName);
        /// <summary>
        /// Overloaded at the end of the interface by a form that adds a language ID; the parameter
        /// names differ between the two, but the types match.
        /// </summary>
        PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second);
        string GetSimpleTypeName(string fullName, string languageID);

        /// <summary>
        /// EditorBrowsable Never only hides this overload from IntelliSense; code can still call it
        /// directly.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        string GetSimpleTypeName(string fullName, string languageID, bool skipLanguageMapping);
        string GetFullTypeName(string simpleName);
        string GetFullTypeName(string simpleName, string languageID);
        /// <summary>
        /// The conversion tables come back as untyped Hashtable instances, so both keys and values
        /// need casts when read.
        /// </summary>
        Hashtable GetBuiltInTypeWideningConversionTable();
        Hashtable GetBuiltInTypeNarrowingConversionTable();
        Hashtable GetBuiltInTypeWideningConversionTable(string languageID);

        [EditorBrowsable(EditorBrowsableState.Never)]
        Hashtable GetBuiltInTypeWideningConversionTable(string languageID, bool skipLanguageMapping);
        Hashtable GetBuiltInTypeNarrowingConversionTable(string languageID);

        [EditorBrowsable(EditorBrowsableState.Never)]
        BraceSettings LoadBraceSettings();
        string GetSimpleName(string name);
        string GetSimpleName(string name, string language);
        /// <summary>
        /// GetParserFromLanguageID and CreateParserFromLanguageID share a signature and return
        /// type; only their names separate them.
        /// </summary>
        ParserBase GetParserFromLanguageID(string languageID);
        ParserBase CreateParserFromLanguageID(string languageID);
        CodeGen GetCodeGenerator(string extension);
        bool IsBaseInstanceKeyword(string str);
        bool IsBaseInstanceKeyword(string language, string str);
        bool IsClassInstanceKeyword(string str);
        bool IsClassInstanceKeyword(string language, string str);
        bool IsTrailingIdentifierChar(char testChar);
        bool IsLeadingIdentifierChar(char testChar);
        bool IsQualifiedName(string name);
        bool IsQualifiedName(string name, string language);
        /// <summary>
        /// CheckQualifiedName returns a bool while CheckSimpleName returns a string, though both
        /// take the name and an operators string.
        /// </summary>
        bool CheckQualifiedName(string name, string operators);
        string CheckSimpleName(string name, string operators);
        /// <summary>
        /// Case sensitivity can be asked three ways: per element here, through the IsCaseSensitive
        /// property, and by language ID through IsCaseSensitiveLanguage.
        /// </summary>
        bool IsLanguageCaseSensitive(IElement node);
        bool IsDefaultPrimitiveValue(ITypeElement typeElement, IExpression expression);
        bool IsCaseSensitive { get; }
        string MemberAccessOperator { get; }
        string PointerAccessOperator { get; }
        string TypeAccessOperator { get; }
        bool SupportsRootNamespace(string language);
        /// <summary>
        /// The member name SupportsMacroses is part of the public contract, so implementations must
        /// match this spelling exactly.
        /// </summary>
        bool SupportsMacroses();
        bool SupportsMacroses(string language);
        bool SupportsNestedNamespaceSearch();
        bool SupportsNestedNamespaceSearch(string language);
        bool SupportsPrototypesAndImplementations();
        bool SupportsPrototypesAndImplementations(string language);
        bool SupportsObjectCreationFromMethod();
        bool SupportsObjectCreationFromMethod(string language);

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool SupportsObjectCreationFromMethod(string language, bool skipLanguageMapping);
        bool SupportsRootMembers();
        bool SupportsRootMembers(string language);

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool SupportsRootMembers(string language, bool skipLanguageMapping);
        bool SupportsTypes();
        bool SupportsTypes(string language);
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool SupportsTypes(string language, bool skipLanguageMapping);
        bool SupportsPartialClasses();
        bool SupportsParenslessCalls();
        bool SupportsParenslessCalls(string languageID);

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool SupportsParenslessCalls(string languageID, bool skipLanguageMapping);
        bool SupportsFileBuildAction(ISourceFile fileNode);
        bool CheckBaseMemberVirtualModifier();
        bool CheckBaseMemberVirtualModifier(string language);
        bool HasManagedPointers();
        bool SupportsImplicitPointers();
        bool SupportsImplicitPointers(string languageID);
        bool SupportsAutoImplementedPropertyAccessorVisibility();
        bool SupportsOutParameters();
        bool SupportsOutParameters(string language);
        bool SupportsImplicitImplementationRename();
        bool SupportsImplicitImplementationRename(string language);
        /// <summary>
        /// A language ID can be obtained from an element, a DotNetLanguageType value or a file
        /// extension. GetFileLanguageID takes a SourceFile instead.
        /// </summary>
        string GetLanguageID(IElement element);
        string GetLanguageID(DotNetLanguageType type);
        string GetLanguageID(string fileExt);
        string GetFileLanguageID(SourceFile element);
        bool IsJavaScriptLanguage(string languageID);
        bool IsXAMLLanguage(string languageID);
        bool IsCSharpLanguage(string languageID);
        bool IsBasicLanguage(string languageID);
        bool IsHtmlLanguage(string languageID);
        string SupportedFileExtensions { get; }
        bool SupportsCLRSettings { get; }

        /// <summary>
        /// These argument-free flags carry no language parameter, unlike the IsXxxLanguage(string)
        /// tests above that check a given language ID.
        /// </summary>
        bool IsCSharp { get; }
        bool IsBasic { get; }
        bool IsCPlusPlus { get; }
        bool IsNativeCPlusPlus { get; }
        bool IsHTML_XML { get; }
        bool IsPlainText { get; }
        bool IsVisualJSharp { get; }

        bool IsBasicEventExpression(IExpression expression);
        string GetBasicEventName(IExpression expression);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void ReloadProjectOptions(ProjectElement project);

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool IsOptionStrictOff(IElement element);

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool IsOptionInferOff(IElement element);
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool IsOptionExplicitOff(IElement element);

        bool SupportsPopulatingAnArrayWithInitialValues(IElement element);
        string GetSupportedFileExtensions(string languageID);
        bool IsKeyword(string s, string languageID);
        bool IsInVisualBasic(IElement element);
        bool IsInCPlusPlus(IElement element);
        bool IsInCSharp(IElement element);
        string GetTypeAccessOperator(string languageID);
        /// <summary>
        /// The second overload lets the caller choose the System.Text.Encoding used to read the
        /// file.
        /// </summary>
        LanguageElement Parse(string fileName);
        LanguageElement Parse(string fileName, System.Text.Encoding encoding);
        bool IsCollapsible(LanguageElement element);
        /// <summary>
        /// Four overloads combine an optional language ID with an optional count of preceding
        /// white-space characters.
        /// </summary>
        string GenerateElement(LanguageElement element, string languageID);
        string GenerateElement(LanguageElement element, string languageID, int precedingWhiteSpaceCount);
        string GenerateElement(LanguageElement element);
        string GenerateElement(LanguageElement element, int precedingWhiteSpaceCount);
        Expression GetNullCheck(string valueName);
        string GenerateExpressionCode(Expression expression, string languageID);
        string GenerateExpressionCode(Expression expression);
        string GenerateXmlCode(XmlDocComment xmlComment, string languageID);
        string GenerateXmlCode(XmlDocComment xmlComment);
        /// <summary>
        /// Pairs with IsCollapsible, which reports whether an element has a collapsible range to
        /// ask for.
        /// </summary>
        SourceRange GetCollapsibleRange(LanguageElement element);
        string GetComment(string text);
        string GetComment(string text, string languageID);
        CodeDomProvider GetActiveCodeDomProvider();
        string[] GetSupportedLanguages();
        ParserBase GetParserFromFileExt(string fileExt);
        TokenCollection GetTokens(string text);
        TokenCollection GetTokens(string text, string languageID);
        string GetTokenCategory(Token token, string language);
        Expression GetTypeParameterInitializer(string name);
        Expression GetNullReferenceExpression();
        /// <summary>
        /// Parsers are registered as a batch through one array argument.
        /// </summary>
        void RegisterParsers(ParserBase[] parsers);
        bool IsBuiltInType(string typeName);
        bool IsBuiltInType(string typeName, string languageID);
        StringCollection GetDefaultAssemblyReferences(string language);
        bool IsLanguageDisabled(string language);
        ElementBuilder GetActiveElementBuilder();
        ElementBuilder GetElementBuilder(string languageID);
        bool IsCaseSensitiveLanguage(string languageID);
        /// <summary>
        /// LoadProject and GetProjectLoader both take an EnvDTE Project, linking the parser's
        /// ProjectElement model to the Visual Studio automation object.
        /// </summary>
        ProjectElement LoadProject(Project project);
        ProjectLoaderBase GetProjectLoader(Project project);
        Expression GetDefaultValueExpression(PrimitiveExpression primitive);
        Expression GetDefaultValueExpression(PrimitiveExpression primitive, string language);
        bool IsExtensionMethod(IMethodElement method);

        /// <summary>
        /// Overloads add an ISourceTreeResolver, a language ID, or both, to the method under test.
        /// </summary>
        bool IsExtensionMethod(ISourceTreeResolver resolver, IMethodElement method);
        bool IsExtensionMethod(IMethodElement method, string languageID);
        bool IsExtensionMethod(ISourceTreeResolver resolver, IMethodElement method, string languageID);
        Expression ParseExpression(string expression);
        /// <summary>
        /// Besides the expression text, these overloads take a start line and column, and the last
        /// two also take a language ID.
        /// </summary>
        Expression ParseExpression(string expression, int startLine, int startColumn);
        Expression ParseExpression(string expression, int startLine, int startColumn, string languageID);
        Expression ParseTypeReferenceExpression(string expression, int startLine, int startColumn, string languageID);
        bool IsKeyword(string s);
        bool IsKeywordElement(IElement element);
        string GetIdentifierFromKeyword(string keyword);
        string GetOverloadableOperatorName(OperatorType op, int count);
        string GetOverloadableOperatorName(OperatorType op, int count, string languageID);
        PrimitiveType GetBinaryOperatorType(PrimitiveType firstType, PrimitiveType secondType, string languageID);
    }

    /// <summary>
    /// Extends IDependencyInfo with two settable metadata ITypeInfo properties, one for the owner
    /// type and one for the member type.
    /// </summary>
    public interface IMetaDataDependencyInfo : IDependencyInfo {
        DevExpress.ZenmeRix.MetaData.ITypeInfo OwnerTypeInfo { get; set; }
        DevExpress.ZenmeRix.MetaData.ITypeInfo MemberTypeInfo { get; set; }
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly, as is
    /// IParameterSetter.
    /// </summary>
    interface IMetaDataTypeProjection {
        bool IsProjectedType(ZenmeRix.MetaData.ITypeInfo type);
        string ProjectType(string fullName);
        /// <summary>
        /// Besides the member sequence, the caller gets a member predicate through the out
        /// parameter.
        /// </summary>
        IEnumerable<ProjectedMember> GetProjectedMembers(ZenmeRix.MetaData.ITypeInfo type, out Predicate<ZenmeRix.MetaData.IMemberInfo> projectionFilter);
    }

    /// <summary>
    /// ResolveAddedNamespaces takes no argument, so whatever it resolves must already be held by
    /// the collector from earlier AddNamespace calls.
    /// </summary>
    public interface INamespaceCollector {
        void AddNamespace(Namespace aNamespace);
        void RemoveNamespace(Namespace aNamespace);
        void ResolveAddedNamespaces();
    }

    /// <summary>
    /// The lookup by type name sits next to a ScanningInProgress flag that callers can read at any
    /// time.
    /// </summary>
    public interface INamespaceImportService {
        IEnumerable<ImportNamespaceItem> GetImportNamespaceItems(string typeName);
        bool ScanningInProgress { get; }
    }

    interface IParameterSetter {
        void AddParameter(CommonParameter parameter);
    }

    /// <summary>
    /// StartTask returns the IProfilingTask handle, and the caller must keep that handle to pass to
    /// EndTask. The three read-only flags sit alongside these calls.
    /// </summary>
    public interface IProfilingService {
        IProfilingTask StartTask(string name);
        void EndTask(IProfilingTask task);
        bool NeedProfileParsing { get; }
        bool NeedProfileResolving { get; }
        bool LogToDisk { get; }
    }

    /// <summary>
    /// Supports takes a declaration and returns a bool, while each Search overload takes one scope
    /// or an IElementCollection of scopes, with an optional count. The Viewer property is
    /// read-write.
    /// </summary>
    public interface ISearcher {
        bool Supports(IElement declaration);

        IElementCollection Search(IElement scope, IElement declaration);
        IElementCollection Search(IElement scope, IElement declaration, int count);
        IElementCollection Search(IElementCollection scopes, IElement declaration);
        IElementCollection Search(IElementCollection scopes, IElement declaration, int count);

        /// <summary>
        /// The three events use their own handler delegates, FarStartHandler,
        /// FarReferenceFoundHandler and FarStopHandler, so subscribers must match each signature.
        /// </summary>
        event FarStartHandler Start;
        event FarReferenceFoundHandler ReferenceFound;
        event FarStopHandler Stop;

        IProcessingViewer Viewer { get; set; }
    }

    /// <summary>
    /// Receives one callback for a whole solution and one per parsed ProjectElement.
    /// </summary>
    public interface ISolutionParseControllerListener {
        void OnSolutionParsed();
        void OnProjectParsed(ProjectElement project);
    }

    /// <summary>
    /// Work can be handed in at three sizes: a whole solution, one project, or a NodeList of files.
    /// </summary>
    public interface ISolutionProcessor {
        void ProcessSolution(SolutionElement solution);
        void ProcessProject(ProjectElement project);
        void ProcessFiles(NodeList files);
    }

    /// <summary>
    /// Returns the raw EnvDTE automation objects rather than the parser's own SolutionElement or
    /// ProjectElement.
    /// </summary>
    public interface ISolutionService {
        EnvDTE.Project FindEnvDTEProject(string name);
        EnvDTE.Solution Active { get; }
    }

    /// <summary>
    /// Lookups over the parsed source model come first, then storage and settings access, then
    /// hidden notification hooks that take project and file names.
    /// </summary>
    public interface ISourceModelService {

        void ReparseFiles(IEnumerable<SourceFile> files);
        LanguageElementCollection GetTypes(LanguageElement element);
        /// <summary>
        /// The findRecursive overloads of GetTypes, GetNamespaces, GetTypesOrNamespaces and
        /// GetMembers add a flag for a recursive search.
        /// </summary>
        LanguageElementCollection GetTypes(LanguageElement element, bool findRecursive);
        LanguageElementCollection GetNamespaces(LanguageElement element);
        LanguageElementCollection GetNamespaces(LanguageElement element, bool findRecursive);
        LanguageElementCollection GetTypesOrNamespaces(LanguageElement element);
        LanguageElementCollection GetTypesOrNamespaces(LanguageElement element, bool findRecursive);
        LanguageElementCollection GetMembers(LanguageElement element);
        LanguageElementCollection GetMembers(LanguageElement element, bool findRecursive);
        /// <summary>
        /// FindElement returns one element for a name while FindElements returns a collection, each
        /// searching a given LanguageElementCollection.
        /// </summary>
        LanguageElement FindElement(LanguageElementCollection elements, string name);
        LanguageElement FindElementByFullName(LanguageElementCollection elements, string fullName);
        LanguageElementCollection FindElements(LanguageElementCollection elements, string name);
        LanguageElement FindMember(LanguageElement element, string name);
        LanguageElementCollection FindMembers(LanguageElement element, string name);
        ITypeElement FindType(string typeName);
        ITypeElement FindType(string typeToFind, LanguageElement startNode);
        LanguageElement FindTypeOrNamespace(LanguageElement element, string name);
        LanguageElement FindTypeOrNamespace(LanguageElement element, string name, bool recursive);
        LanguageElement FindElementByLocation(LanguageElementCollection elements, string location);
        Namespace FindNamespaceByLocation(LanguageElement element, string location);
        LanguageElement FindTypeOrNamespaceByLocation(LanguageElement element, string location);
        CommentCollection GetComments(CodeElement element);
        Expression GetExpressionInRange(LanguageElement element, SourceRange range);
        IElement GetDeclaration(IElement element);
        /// <summary>
        /// Each GetDeclaration form, by element or by start element and identifier, has a twin
        /// adding a restore flag.
        /// </summary>
        IElement GetDeclaration(IElement element, bool restore);
        IElement GetDeclaration(IElement start, string identifier);
        IElement GetDeclaration(IElement start, string identifier, bool restore);
        ITypeElement[] GetBaseTypes(ITypeElement element);
        ITypeElement[] GetAllBaseTypes(ITypeElement element);
        string GetProjectConfigurationName(ProjectElement project);
        string StripNamespace(string typeFullName);
        string StripNamespace(SourceFile targetFile, SourcePoint targetPoint, string fullTypeName);
        string StripNamespace(SourceFile targetFile, ITypeElement typeElement, bool checkForBuiltInType);
        StringCollection GetAspImportedNamespaces(ProjectElement project);
        SourceFileBuildAction GetBuildAction(SourceFile fileNode);
        string GetCustomToolOutput(SourceFile sourceFile);
        /// <summary>
        /// Storage can be scoped to a solution, a project, or neither, and each scope can add a
        /// category in front of the page.
        /// </summary>
        IDecoupledStorage GetStorage(SolutionElement solution, string page);
        IDecoupledStorage GetStorage(SolutionElement solution, string category, string page);
        IDecoupledStorage GetStorage(ProjectElement project, string page);
        IDecoupledStorage GetStorage(ProjectElement project, string category, string page);
        IDecoupledStorage GetStorage(string category, string page);
        bool InMacroCall(LanguageElement element);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnFarCacheChanged();

        [EditorBrowsable(EditorBrowsableState.Never)]
        void ReloadProjectDefines(ProjectElement project);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnFarCacheInSync();

        ProjectElement ActiveProject { get; }

        /// <summary>
        /// The Obsolete attribute makes the compiler warn on every use of SolutionNode with the
        /// message pointing to ActiveSolution, and EditorBrowsable hides it from IntelliSense.
        /// </summary>
        [Obsolete("Use ActiveSolution instead."), EditorBrowsable(EditorBrowsableState.Never)]
        SolutionElement SolutionNode { get; }
        SolutionElement ActiveSolution { get; }

        /// <summary>
        /// OnBeforeCacheElementUpdate and OnAfterCacheElementUpdate both take the same
        /// ProjectElement and file name pair.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnAfterCacheElementUpdate(ProjectElement project, string fileName);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnBeforeCacheElementUpdate(ProjectElement project, string fileName);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnProjectItemLoaded(ProjectElement project, string fileName);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnProjectItemParsed(ProjectElement project, string fileName);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnAfterPreprocessMacro(string fileName, IDocument document, LanguageElement aElement);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnFileChanged(string filePath);

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool UsePostponedParsing { get; }
    }

    /// <summary>
    /// Supports takes an element and returns a bool, and Execute returns a LanguageElement for an
    /// element. EnumerationMode is a read-only property of type SourceTreeEnumerationMode.
    /// </summary>
    public interface ISourceTreeModificationRule {
        bool Supports(LanguageElement element);
        LanguageElement Execute(LanguageElement element);
        SourceTreeEnumerationMode EnumerationMode { get; }
    }

    /// <summary>
    /// Text helpers that work on plain strings and convert between character indexes and
    /// SourcePoint or SourceRange positions within the given text.
    /// </summary>
    public interface IStringService {
        bool IsNullOrEmpty(string value);
        string[] SplitLines(string text);
        bool EndsWithLineTerminator(string s);
        int GetLastLineTerminatorIndex(string s);
        DevExpress.CodeRush.Text.TagText GetLastLineTerminator(string s);
        int GetLineLength(string text, int line);
        int CountLines(string text);
        /// <summary>
        /// This SplitLines overload adds a removeLastIfEmpty flag.
        /// </summary>
        string[] SplitLines(string text, bool removeLastIfEmpty);
        /// <summary>
        /// Both halves come back through out parameters, split at the given offset in the line.
        /// </summary>
        void SplitCodeLine(string textLine, int offset, out string leftText, out string rightText);
        string GetText(string text, SourceRange r);
        string[] FillArray(string text, int length);
        string SetText(string fileText, SourceRange[] ranges, string text);
        /// <summary>
        /// This SetText overload also returns, through newRanges, one SourceRange array alongside
        /// the new text.
        /// </summary>
        string SetText(string fileText, SourceRange[] ranges, string text, out SourceRange[] newRanges);
        string RemoveText(string text, SourcePoint statPoint, SourcePoint endPoint);
        string PasteText(string text, int line, int offset, string value);
        string PasteText(string text, SourcePoint pastePoint, string value);
        /// <summary>
        /// ToSourceRange and ToSourcePoint map string indexes to positions, and ToIndex maps a
        /// SourcePoint back to an index, all relative to the text passed in.
        /// </summary>
        SourceRange ToSourceRange(string text, int startIndex, int endIndex);
        SourcePoint ToSourcePoint(string text, int index);
        int ToIndex(string text, SourcePoint point);
        /// <summary>
        /// The ref parameter lets the implementation rewrite the caller's string while returning
        /// TagText items, so pass a variable whose value may change.
        /// </summary>
        DevExpress.CodeRush.Text.TagText[] RemoveTextTags(ref string value, string startTag, string endTag);
        int GetClosingWhiteSpaceCharCount(string text);
        string RemoveLastLineTerminator(string s);
        string RemoveTrailingLineTerminator(string s);
        /// <summary>
        /// The member name AddLineTerminatorIfNecessery is part of the public contract, so
        /// implementations must match this spelling exactly.
        /// </summary>
        string AddLineTerminatorIfNecessery(string s);
    }

    /// <summary>
    /// Four comparisons take a VisualStudioVersion argument, while GetVersion, hidden by
    /// EditorBrowsable Never, returns one directly.
    /// </summary>
    public interface IVSSettingsService {
        bool VersionAtLeast(VisualStudioVersion version);
        bool VersionAtMost(VisualStudioVersion version);
        bool VersionLessThan(VisualStudioVersion version);
        bool VersionGreaterThan(VisualStudioVersion version);

        string GetXMLTagName();
        /// <summary>
        /// Tab settings are looked up by a ParserLanguageID value rather than a language ID string.
        /// </summary>
        ITabSettings GetTabSettings(ParserLanguageID language);

        [EditorBrowsable(EditorBrowsableState.Never)]
        VisualStudioVersion GetVersion();
    }
}
