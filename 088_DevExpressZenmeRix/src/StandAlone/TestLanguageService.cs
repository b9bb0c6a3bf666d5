/*
 * Answers language questions (syntax rules, code generation, parsing and type conversions) for one
 * active language and Visual Studio version, both fixed at construction. Most members take an
 * optional language string, fall back to the stored active LanguageID, and map the string to a
 * LanguageID. They then either answer from fixed tables and comparisons here or forward to the
 * wrapped service passed to the constructor. The extension hook GetLanguageExtension returns null
 * in this class, so every member that consults it takes its fallback branch unless a subclass
 * overrides the hook. Parsers, code generators and builders are created fresh on each call; the
 * wrapped service is asked only when no built-in parser matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.CodeDom.Compiler;
using EnvDTE;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.CodeRush.StructuralParser.Xml;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;
using Project = EnvDTE.Project;

namespace DevExpress.ZenmeRix.StandAlone
{
    /// <summary>
    /// Holds three pieces of state: the version, the active language and the wrapped service. All
    /// three are set by the constructor; the version and the active language also have setters, but
    /// the wrapped service does not.
    /// </summary>
    public class TestLanguageService : ILanguageService
    {

        /// <summary>
        /// Shared by FindCodeGenerator, GetLanguageID and IsHtmlLanguage, so all three match the
        /// same exact, case-sensitive spelling of HTML.
        /// </summary>
        private const string STR_HTML = "HTML";
        /// <summary>
        /// Drives the version-dependent answers, such as SupportsPartialClasses and the
        /// array-initializer check, and the version given to the Visual Basic parser and to
        /// BraceSettings.
        /// </summary>
        private VisualStudioVersion _Version;
        /// <summary>
        /// Default language for every member called without a language argument; read and written
        /// through ActiveLanguageID and exposed as a string through Active.
        /// </summary>
        private LanguageID _Active;
        /// <summary>
        /// Receives parsing, identifier-character, name-checking, parser-registration and fallback
        /// keyword calls. Only IsDefaultPrimitiveValue checks it for null, so the other forwarding
        /// members need a non-null service.
        /// </summary>
        private ILanguageService _Language;

        /// <summary>
        /// Turns a language string into a LanguageID and hands it to the overridable overload,
        /// which every string-taking extension lookup goes through.
        /// </summary>
        private LanguageParserBase GetLanguageExtension(string languageID)
        {
            // A null or empty string stands for the active language, so passing an empty string
            // behaves like passing Active.
            if (string.IsNullOrEmpty(languageID))
                languageID = Language.ToString(ActiveLanguageID);
            LanguageID lang_id = Language.FromString(languageID);
            return GetLanguageExtension(lang_id);
        }

        /// <summary>
        /// Extension hook consulted by most language-specific queries. Returning null here sends
        /// each caller to its default branch, for example "." as the member access operator or the
        /// default widening table.
        /// </summary>
        protected virtual LanguageParserBase GetLanguageExtension(LanguageID languageID)
        {
            return null;
        }
        
        public bool IsLanguageDisabled(string language)
        {
            return false;
        }

        #region TypeWideningConversionTable
        /// <summary>
        /// NOTE: The base type in the table must 'fit' the derived type.
        /// </summary>
        private Hashtable GetDefaultTypeWideningConversionTable()
        {
            // Builds a new table on every call, so a caller can modify the result without
            // affecting later calls. Each key is a full type name and each value is a
            // comma-and-space separated list that starts with the key itself and ends with
            // System.Object; for example System.Int16 lists Int16, Int32, Int64, Single, Double,
            // Decimal and Object.
            return new Hashtable
                            {
                                {"System.Object", "System.Object"},
                                {"System.DateTime", "System.DateTime, System.Object"},
                                {"System.Char", "System.Char, System.String, System.Object"},
                                {"System.String", "System.String, System.Object"},
                                {"System.Boolean", "System.Boolean, System.Object"},
                                {"System.Byte", "System.Byte, System.UInt16, System.Int16, System.UInt32, System.Int32, System.UInt64, System.Int64, System.Single, System.Double, System.Decimal, System.Object"},
                                {"System.SByte", "System.SByte, System.Int16, System.Int32, System.Int64, System.Single, System.Double, System.Decimal, System.Object"},
                                {"System.Int16", "System.Int16, System.Int32, System.Int64, System.Single, System.Double, System.Decimal, System.Object"},
                                {"System.UInt16", "System.UInt16, System.UInt32, System.Int32, System.UInt64, System.Int64, System.Single, System.Double, System.Decimal, System.Object"},
                                {"System.Int32", "System.Int32, System.Int64, System.Single, System.Double, System.Decimal, System.Object"},
                                {"System.UInt32", "System.UInt32, System.Int64, System.UInt64, System.Single, System.Double, System.Decimal, System.Object"},
                                {"System.Int64", "System.Int64, System.Single, System.Double, System.Decimal, System.Object"},
                                {"System.UInt64", "System.UInt64, System.Single, System.Double, System.Decimal, System.Object"},
                                {"System.Decimal", "System.Decimal, System.Single, System.Double, System.Object"},
                                {"System.Single", "System.Single, System.Double, System.Object"},
                                {"System.Double", "System.Double, System.Object"}
                            };
        }

        /// <summary>
        /// Overridable per-extension widening table; it returns null here, which makes
        /// GetBuiltInTypeWideningConversionTable fall back to the default table.
        /// </summary>
        protected virtual Hashtable GetLanguageBuiltInTypeWideningConversionTable(LanguageParserBase extension)
        {
            return null;
        }
        
        /// <summary>
        /// Overridable per-extension narrowing table; it returns null here, which sends
        /// GetBuiltInTypeNarrowingConversionTable to its fallback table.
        /// </summary>
        protected virtual Hashtable GetLanguageBuiltInTypeNarrowingConversionTable(LanguageParserBase extension)
        {
            return null;
        }
        
        #endregion		

        public BraceSettings LoadBraceSettings()
        {
            return new BraceSettings(_Version, null);
        }

        /// <summary>
        /// Decides whether GetOverloadableOperatorName uses Visual Basic or C# operator names; it
        /// returns false here, so C# names are used.
        /// </summary>
        protected virtual bool IsVisualBasic(LanguageParserBase extension)
        {
            return false;
        }

        /// <summary>
        /// Overridable hook for the result type of a binary operator. Here it returns the enum's
        /// zero value, which both public overloads pass straight through.
        /// </summary>
        protected virtual PrimitiveType GetBinaryOperatorType(LanguageParserBase extension, PrimitiveType first, PrimitiveType second)
        {
            return 0;
        }

        public PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second)
        {
            // Resolves the extension from the active language's string form, so this gives the
            // same answer as the three-argument overload called with Active.
            LanguageParserBase extension = GetLanguageExtension(Active);
            return GetBinaryOperatorType(extension, first, second);
        }

        public PrimitiveType GetBinaryOperatorType(PrimitiveType firstType, PrimitiveType secondType, string languageID)
        {
            // A null or empty languageID resolves to the active language inside
            // GetLanguageExtension.
            LanguageParserBase extension = GetLanguageExtension(languageID);
            return GetBinaryOperatorType(extension, firstType, secondType);
        }

        public void ReloadProjectDefines(ProjectElement project)
        {
        }

        public void ReloadProjectOptions(ProjectElement project)
        {
        }

        public bool SupportsObjectCreationFromMethod()
        {
            return false;
        }

        public bool SupportsObjectCreationFromMethod(string language)
        {
            return false;
        }

        public virtual string GenerateElement(LanguageElement element, int i)
        {
            return CodeGenHelper.GenerateCode(element, _Active);
        }

        /// <summary>
        /// Maps the language string with this class's own exact-name GetLanguageID. Only CSharp,
        /// Basic, HTML, InternalHTML, F#, Xaml, Cpp and CppMe name a language; every other string
        /// becomes LanguageID.None before generation.
        /// </summary>
        public virtual string GenerateElement(LanguageElement element, string language, int i)
        {
            return CodeGenHelper.GenerateCode(element, GetLanguageID(language));
        }

        /// <summary>
        /// Uses exact, case-sensitive names. HTML and Xaml share the HTML/XML generator, and any
        /// other name, null included, yields null.
        /// </summary>
        protected virtual CodeGen FindCodeGenerator(string language)
        {
            if (string.Equals(language, "CSharp"))
                return new CSharpCodeGen(CodeGenOptions.Default);
            if (string.Equals(language, "Basic"))
                return new VBCodeGen(CodeGenOptions.Default);
            if (string.Equals(language, STR_HTML) || string.Equals(language, "Xaml"))
                return new HtmlXmlCodeGen(CodeGenOptions.Default);
            return null;
        }

        /// <summary>
        /// Each call creates a new generator, so callers never share output buffers.
        /// </summary>
        public CodeGen GetCodeGenerator(string language)
        {
            CodeGen result = FindCodeGenerator(language);
            if (result != null)
            {
                // Attaches a writer over a new StringBuilder with default options and an empty
                // third argument. The writer is attached only when a generator was found, and a
                // null result is returned unchanged.
                CodeWriter cw = new CodeWriter(new System.IO.StringWriter(new System.Text.StringBuilder()), CodeGenOptions.Default, string.Empty);
                result.Code = cw;
            }
            return result;
        }

        /// <summary>
        /// Implemented explicitly because the public GetLanguageID(string) returns a LanguageID,
        /// and C# cannot overload two methods with the same parameter list on return type alone.
        /// </summary>
        string ILanguageService.GetLanguageID(string fileExt)
        {
            return GetLanguageIDInternal(fileExt);
        }

        /// <summary>
        /// Returns an empty string until the core reports itself initialized; only after that is
        /// the wrapped service asked for the extension's language.
        /// </summary>
        protected virtual string GetLanguageIDInternal(string fileExt)
        {
            if (!DevExpress.CodeRush.Core.CodeRush.Initialized)
                return string.Empty;
            return _Language.GetLanguageID(fileExt);
        }

        /// <summary>
        /// Uses exact, case-sensitive matches: "csharp", "C#" and null all yield LanguageID.None,
        /// while both "HTML" and "InternalHTML" map to Html.
        /// </summary>
        public LanguageID GetLanguageID(string language)
        {
            if (string.Equals(language, "CSharp"))
                return LanguageID.CSharp;
            if (string.Equals(language, "Basic"))
                return LanguageID.Basic;
            if (string.Equals(language, STR_HTML) || string.Equals(language, "InternalHTML"))
                return LanguageID.Html;
            if (string.Equals(language, "F#"))
                return LanguageID.FSharp;
            if (string.Equals(language, "Xaml"))
                return LanguageID.Xaml;
            if (string.Equals(language, "Cpp"))
                return LanguageID.Cpp;
            if (string.Equals(language, "CppMe"))
                return LanguageID.CppMe;
            return LanguageID.None;
        }

        public Hashtable GetBuiltInTypeNarrowingConversionTable()
        {
            return GetBuiltInTypeNarrowingConversionTable(Language.ToString(_Active));
        }

        public Hashtable GetBuiltInTypeNarrowingConversionTable(string language)
        {
            // The default widening table is built before the extension lookup and serves as the
            // fallback here, the same table the widening lookup falls back to.
            Hashtable s_DefaultTypeWideningConversionTable = GetDefaultTypeWideningConversionTable();
            LanguageParserBase extension = GetLanguageExtension(language);
            if (extension == null)
                return s_DefaultTypeWideningConversionTable;
            // Reached only when an extension exists; a null result from the hook still yields the
            // default table through the null-coalescing return.
            Hashtable hashTable = GetLanguageBuiltInTypeNarrowingConversionTable(extension);
            return hashTable ?? s_DefaultTypeWideningConversionTable;
        }

        public Hashtable GetBuiltInTypeWideningConversionTable()
        {
            return GetBuiltInTypeWideningConversionTable(Language.ToString(_Active));
        }

        public Hashtable GetBuiltInTypeWideningConversionTable(string language)
        {
            // Falls back in two steps: a language with no extension gets the default table, and an
            // extension whose hook returns null also gets it.
            Hashtable s_DefaultTypeWideningConversionTable = GetDefaultTypeWideningConversionTable();
            LanguageParserBase extension = GetLanguageExtension(language);
            if (extension == null)
                return s_DefaultTypeWideningConversionTable;
            Hashtable hashTable = GetLanguageBuiltInTypeWideningConversionTable(extension);
            return hashTable ?? s_DefaultTypeWideningConversionTable;
        }

        public bool SupportsTypes()
        {
            return true;
        }

        public bool SupportsTypes(string languageID)
        {
            return true;
        }

        /// <summary>
        /// Stores the active language, version and wrapped service without validating any of them,
        /// so a null service fails only when a forwarding member calls it.
        /// </summary>
        public TestLanguageService(LanguageID language, VisualStudioVersion version, ILanguageService originalService)
        {
            _Active = language;
            _Language = originalService;
            _Version = version;
        }

        /// <summary>
        /// Resolves the name through this class's exact-name GetLanguageID, so unknown names give
        /// an empty string. Lists are semicolon separated; for example both "Cpp" and "CppMe" give
        /// ".c;.cpp;.h;.hpp". Xaml has no entry and also gives an empty string.
        /// </summary>
        public string GetSupportedFileExtensions(string languageID)
        {
            LanguageID id = GetLanguageID(languageID);
            if (id == LanguageID.Basic)
                return ".vb";
            if (id == LanguageID.Cpp || id == LanguageID.CppMe)
                return ".c;.cpp;.h;.hpp";
            if (id == LanguageID.CSharp)
                return ".cs";
            if (id == LanguageID.Html)
                return ".html;.aspx; .ascx;.xml";
            if (id == LanguageID.FSharp)
                return ".fs";
            return string.Empty;
        }

        public string SupportedFileExtensions
        {
            // Passes the active language's string form through the same exact-name matching as the
            // method above.
            get { return GetSupportedFileExtensions(Active); }
        }

        public bool SupportsCLRSettings
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Setting this changes the default language for every member that takes no language
        /// argument, including the IsCSharp and IsBasic properties and the operator properties.
        /// </summary>
        public LanguageID ActiveLanguageID
        {
            get { return _Active; }
            set { _Active = value; }
        }

        protected VisualStudioVersion VisualStudioVersion
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string MemberAccessOperator
        {
            // Resolves through the extension hook for the active ID and falls back to "." when no
            // extension exists.
            get { return GetMemberAccessOperator(ActiveLanguageID); }
        }

        public string TypeAccessOperator
        {
            // Only Basic and C# get "."; every other active language, C++ included, gets null.
            get
            {
                if (ActiveLanguageID == LanguageID.Basic || ActiveLanguageID == LanguageID.CSharp)
                    return ".";
                return null;
            }
        }

        public string PointerAccessOperator
        {
            get
            {
                if (ActiveLanguageID == LanguageID.Basic || ActiveLanguageID == LanguageID.CSharp)
                    return ".";
                return null;
            }
        }

        /// <summary>
        /// String form of ActiveLanguageID produced by Language.ToString; many parameterless
        /// members pass it to their string-taking counterparts.
        /// </summary>
        public string Active
        {
            get { return Language.ToString(ActiveLanguageID); }
        }

        /// <summary>
        /// C# and Cpp each get a new builder from the factory; every other language gets null.
        /// </summary>
        protected virtual ElementBuilder GetElementBuilder(LanguageID languageID)
        {
            if (languageID == LanguageID.CSharp)
                return ElementBuilderFactory.CreateElementBuilder();
            if (languageID == LanguageID.Cpp)
                return ElementBuilderFactory.CreateElementBuilder();
            return null;
        }

        public ElementBuilder GetActiveElementBuilder()
        {
            return GetElementBuilder(ActiveLanguageID);
        }

        /// <summary>
        /// Maps the string with the exact-name GetLanguageID, so names other than CSharp and Cpp
        /// give null.
        /// </summary>
        public ElementBuilder GetElementBuilder(string languageID)
        {
            return GetElementBuilder(GetLanguageID(languageID));
        }

        /// <summary>
        /// Creates a new CodeDom provider on each call, and the caller owns it. Active languages
        /// other than C# and Basic give null.
        /// </summary>
        public CodeDomProvider GetActiveCodeDomProvider()
        {
            if (ActiveLanguageID == LanguageID.CSharp)
                return new Microsoft.CSharp.CSharpCodeProvider();
            if (ActiveLanguageID == LanguageID.Basic)
                return new Microsoft.VisualBasic.VBCodeProvider();
            return null;
        }

        /// <summary>
        /// Parsing of files is entirely delegated to the wrapped service.
        /// </summary>
        public LanguageElement Parse(string fileName)
        {
            return _Language.Parse(fileName);
        }

        public LanguageElement Parse(string fileName, System.Text.Encoding encoding)
        {
            return _Language.Parse(fileName);
        }

        public bool IsTrailingIdentifierChar(char testChar)
        {
            return _Language.IsTrailingIdentifierChar(testChar);
        }

        public bool IsLeadingIdentifierChar(char testChar)
        {
            return _Language.IsLeadingIdentifierChar(testChar);
        }

        /// <summary>
        /// Null or empty text is never a keyword. Without an extension the wrapped service decides;
        /// with one, the extension's own keyword check decides.
        /// </summary>
        private bool IsKeyword(LanguageParserBase extension, string test)
        {
            if (string.IsNullOrEmpty(test))
                return false;
            if (extension == null)
                return _Language.IsKeyword(test);
            return extension.CheckKeyword(test);
        }

        public string GetComment(string text)
        {
            return GetComment(text, Active);
        }

        public string GetComment(string text, string languageID)
        {
            // Wraps the text in a single-line comment element and generates it through the
            // string-language overload of GenerateElement, so the comment syntax follows the given
            // language.
            Comment comment = new Comment {Name = text, CommentType = CommentType.SingleLine};
            return GenerateElement(comment, languageID);
        }

        public bool IsKeyword(string test)
        {
            return IsKeyword(GetLanguageExtension(Active), test);
        }

        public bool IsKeyword(string test, string languageID)
        {
            return IsKeyword(GetLanguageExtension(languageID), test);
        }

        public string GetIdentifierFromKeyword(string test)
        {
            return test;
        }

        public TokenCollection GetTokens(string text)
        {
            return GetTokens(text, Active);
        }

        public TokenCollection GetTokens(string text, string languageID)
        {
            // Without an extension, a tokenizer helper is created from the parser-language form of
            // the ID on each call; with one, the extension tokenizes the text.
            LanguageParserBase extension = GetLanguageExtension(languageID);
            if (extension == null)
                return TokenCategoryHelperFactory.CreateHelper(ParserLanguage.FromString(languageID)).GetTokens(text);
            return extension.GetTokenCollection(text);
        }

        public string GetTokenCategory(Token token, string languageID)
        {
            // Same fallback pattern as GetTokens: a fresh helper without an extension, otherwise
            // the extension's own categorization.
            LanguageParserBase extension = GetLanguageExtension(languageID);
            if (extension == null)
                return TokenCategoryHelperFactory.CreateHelper(ParserLanguage.FromString(languageID)).GetTokenCategory(token);
            return extension.GetTokenCategory(token);
        }

        public Expression GetTypeParameterInitializer(string name)
        {
            // Every type parameter gets the same null literal, whatever its name.
            return new PrimitiveExpression(null) {PrimitiveType = PrimitiveType.Null};
        }

        public Expression GetNullReferenceExpression()
        {
            // An extension supplies the language's own null expression; otherwise a primitive null
            // literal is built.
            LanguageParserBase extension = GetLanguageExtension(ActiveLanguageID);
            if (extension != null)
                return extension.GetNullReferenceExpression(); 
            return new PrimitiveExpression(null) {PrimitiveType = PrimitiveType.Null};
        }

        /// <summary>
        /// Decides an element's language in order: a null element gives the active language, a
        /// first file ending in .xaml gives Xaml, and then the project's language is used if the
        /// project exists and names one; otherwise the active language. For example, an element in
        /// Window.xaml inside a Basic project is reported as Xaml because the file check runs
        /// first.
        /// </summary>
        public string GetLanguageID(IElement element)
        {
            if (element == null)
                return Language.ToString(_Active);
            ISourceFile file = element.FirstFile;
            // The suffix test is case-sensitive, so a file ending in .XAML falls through to the
            // project check.
            if (file != null && file.Name.EndsWith(".xaml"))
                return Language.ToString(LanguageID.Xaml);
            IProjectElement project = element.Project;
            if (project == null)
                return Language.ToString(_Active);
            string language = project.Language;
            if (string.IsNullOrEmpty(language))
                return Language.ToString(_Active);
            return language;
        }

        /// <summary>
        /// Tries its sources in order: a parser created by LanguageUtils for the extension, the
        /// reflection-loaded C++ parser, then the wrapped service.
        /// </summary>
        public ParserBase GetParserFromFileExt(string fileExt)
        {
            LanguageUtils langUtils = LanguageUtils.Create(fileExt);
            ParserBase parser = null;  
            if (langUtils != null)
                parser = langUtils.CreateParser();
            // A JavaScript parser from the first step is turned into null immediately, so
            // JavaScript extensions never reach the later sources.
            if (parser is DevExpress.CodeRush.StructuralParser.JavaScript.JavaScriptParser)
                return null;
            if (parser != null)
                return parser;
            // Only the exact strings .cpp and .h take the reflection path; other C++ extensions go
            // on to the wrapped service.
            if (fileExt == ".cpp" || fileExt == ".h")
                return GetCppParser();

            return _Language.GetParserFromFileExt(fileExt);
        }

        /// <summary>
        /// Finds the C++ parser by reflection rather than through a direct reference. It scans only
        /// assemblies already loaded into the current domain; if the named assembly is not loaded,
        /// or has no exported type named ParserCpp, the result is null.
        /// </summary>
        private ParserBase GetCppParser()
        {
            System.Reflection.Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            System.Reflection.Assembly cppParserAssembly = null;
            foreach (System.Reflection.Assembly ad in allAssemblies)
            {
                // Matches the assembly's simple name exactly and stops at the first match.
                if (ad.GetName().Name == "TelraTro")
                {
                    cppParserAssembly = ad;
                    break;
                }
            }
            if (cppParserAssembly == null)
                return null;
            // Only public types are searched; the first one named ParserCpp is created through its
            // public parameterless constructor, and the as-cast gives null if it is not a
            // ParserBase.
            Type[] t = cppParserAssembly.GetExportedTypes();
            foreach (Type tp in t)
            {
                if (tp.Name == "ParserCpp")
                    return Activator.CreateInstance(tp) as ParserBase;
            }
            return null;
        }

        public ParserBase CreateParserFromLanguageID(string language)
        {
            return GetParserFromLanguageID(language);
        }

        /// <summary>
        /// C#, Basic, Html, JavaScript, Xaml and Xml have built-in parsers, and Xaml reuses the
        /// HTML parser created with a true argument. Any other ID gives null, which lets
        /// GetParserFromLanguageID ask the wrapped service.
        /// </summary>
        protected virtual ParserBase FindParserFromLanguageID(LanguageID languageID)
        {
            if (languageID == LanguageID.CSharp)
                return new CSharp30Parser();
            if (languageID == LanguageID.Basic)
            {
                VB10Parser p = new VB10Parser();
                // A cast between two enum types keeps the underlying number, so each stored
                // version maps to the member with the same number in the common enum.
                p.VsVersion = ParserServices.GetParserVersion((DevExpress.ZenmeRix.Common.VisualStudioVersion)_Version);
                return p;
            }
            if (languageID == LanguageID.Html)
                return new DevExpress.CodeRush.StructuralParser.Html.HtmlParser();
            if (languageID == LanguageID.JavaScript)
                return new DevExpress.CodeRush.StructuralParser.JavaScript.JavaScriptParser();
            if (languageID == LanguageID.Xaml)
                return new DevExpress.CodeRush.StructuralParser.Html.HtmlParser(true);
            if (languageID == LanguageID.Xml)
                return new NewXmlParser();
            return null;
        }

        public ParserBase GetParserFromLanguageID(string language)
        {
            // Converts with Language.FromString, not with the exact-name GetLanguageID, so the
            // accepted spellings follow that library method.
            ParserBase result = FindParserFromLanguageID(Language.FromString(language));
            // The wrapped service is asked only when no built-in parser matched, and it receives
            // the original string.
            if (result == null)
                result = _Language.GetParserFromLanguageID(language);
            return result;
        }

        /// <summary>
        /// True only for the listed versions; any version not listed gives false.
        /// </summary>
        public bool SupportsPartialClasses()
        {
            return _Version == VisualStudioVersion.VS2005 || _Version == VisualStudioVersion.VS2008 ||
                   _Version == VisualStudioVersion.VS2010 || _Version == VisualStudioVersion.VS2012 ||
                   _Version == VisualStudioVersion.VS2013 || _Version == VisualStudioVersion.VS2015;
        }

        public bool IsExtensionMethod(ISourceTreeResolver resolver, IMethodElement method, string languageID)
        {
            return IsExtensionMethod(resolver, method);
        }

        public bool IsExtensionMethod(IMethodElement method, string languageID)
        {
            return IsExtensionMethod(method);
        }

        public bool IsExtensionMethod(IMethodElement method)
        {
            return IsExtensionMethod(ParserServices.SourceTreeResolver, method);
        }

        /// <summary>
        /// Decides in order: a null method or one with no parameters gives false, and a first
        /// parameter of the extension-parameter kind gives true. Otherwise only methods whose
        /// parent type is a module are checked further, by resolving each attribute and comparing
        /// its declaration's full name with ExtensionAttribute.
        /// </summary>
        public bool IsExtensionMethod(ISourceTreeResolver resolver, IMethodElement method)
        {
            if (method == null)
                return false;
            // A null collection and an empty one are treated alike, which also guards the index
            // access below.
            if (method.Parameters == null || method.Parameters.Count == 0)
                return false;
            if (method.Parameters[0] is IExtensionMethodParam)
                return true;
            // Outside a module, attributes are not consulted at all, so such a method counts only
            // through its first parameter.
            if (!(method.ParentType is IModuleElement))
                return false;
            IAttributeElementCollection attributes = method.Attributes;
            if (attributes == null)
                return false;
            // A null resolver argument falls back to the shared resolver; if that is also null,
            // the answer is false.
            if (resolver == null)
                resolver = ParserServices.SourceTreeResolver;
            if (resolver == null)
                return false;
            foreach (IAttributeElement attribute in attributes)
            {
                // Attributes whose declaration cannot be resolved are skipped rather than failing
                // the whole check.
                IElement decl = resolver.FindAttributeDeclaration(attribute);
                if (decl != null && decl.FullName == "System.Runtime.CompilerServices.ExtensionAttribute")
                    return true;
            }
            return false;
        }

        public void RegisterParsers(ParserBase[] parsers)
        {
            _Language.RegisterParsers(parsers);
        }

        public string ExtractFirstIdentifier(ref string qualifiedName)
        {
            return null;
        }

        public void IntroduceComments(ParserContext parserContext)
        {
            
        }

        public bool IsClassInstanceKeyword(string str)
        {
            return false;
        }

        public bool IsClassInstanceKeyword(string str, string language)
        {
            return false;
        }

        public bool IsBaseInstanceKeyword(string str)
        {
            return false;
        }

        public bool IsBaseInstanceKeyword(string str, string language)
        {
            return false;
        }

        public SourceRange GetCollapsibleRange(LanguageElement element)
        {
            return new SourceRange();
        }

        public bool IdentifiersMatch(string identifier1, string identifier2)
        {
            return false;
        }

        public string GetEscapedString(string language, string value, bool isVerbatim)
        {
            return null;
        }

        public bool IsCollapsible(LanguageElement element)
        {
            return false;
        }

        /// <summary>
        /// Generates for the stored active ID directly, without a string round trip.
        /// </summary>
        public virtual string GenerateElement(LanguageElement element)
        {
            return CodeGenHelper.GenerateCode(element, _Active);
        }

        /// <summary>
        /// Converts with Language.FromString, unlike the int-index overload above, which uses the
        /// exact-name GetLanguageID.
        /// </summary>
        public virtual string GenerateElement(LanguageElement element, string languageID)
        {
            return CodeGenHelper.GenerateCode(element, Language.FromString(languageID));
        }

        public virtual string GenerateExpressionCode(Expression element)
        {
            return CodeGenHelper.GenerateCode(element, _Active);
        }

        public virtual string GenerateExpressionCode(Expression element, string languageID)
        {
            return CodeGenHelper.GenerateCode(element, Language.FromString(languageID));
        }

        public virtual string GenerateXmlCode(XmlDocComment element)
        {
            return CodeGenHelper.GenerateCode(element, _Active);
        }

        public virtual string GenerateXmlCode(XmlDocComment element, string languageID)
        {
            return CodeGenHelper.GenerateCode(element, Language.FromString(languageID));
        }

        /// <summary>
        /// A new collection is built on each call. With Basic active it holds
        /// Microsoft.VisualBasic; otherwise it is empty.
        /// </summary>
        public StringCollection GetDefaultAssemblyReferences(string language)
        {
            StringCollection s = new StringCollection();
            if (ActiveLanguageID == LanguageID.Basic)
                s.Add("Microsoft.VisualBasic");
            return s;
        }

        /// <summary>
        /// A new loader on each call builds the project element from the automation project.
        /// </summary>
        public ProjectElement LoadProject(Project project)
        {
            ProjectLoaderBase projectLoader = new ProjectLoaderBase();
            return projectLoader.LoadProject(project);
        }

        public ProjectLoaderBase GetProjectLoader(Project project)
        {
            return new ProjectLoaderBase();
        }

        /// <summary>
        /// A null or empty ID means the active language; otherwise the string is converted with
        /// Language.FromString before the extension lookup.
        /// </summary>
        private string GetMemberAccessOperator(string languageID)
        {
            LanguageID langID = ActiveLanguageID;
            if (!string.IsNullOrEmpty(languageID))
                langID = Language.FromString(languageID);
            return GetMemberAccessOperator(langID);
        }

        /// <summary>
        /// Without an extension, every language gets ".".
        /// </summary>
        private string GetMemberAccessOperator(LanguageID languageID)
        {
            LanguageParserBase extension = GetLanguageExtension(languageID);
            if (extension != null)
                return extension.MemberAccessOperator;
            return ".";
        }

        public string CheckSimpleName(string fullName, string operators)
        {
            return _Language.CheckSimpleName(fullName, operators);
        }

        public string GetSimpleName(string fullName)
        {
            // Passes the enum's own ToString name rather than Language.ToString, and
            // GetMemberAccessOperator converts it back with Language.FromString.
            return GetSimpleName(fullName, ActiveLanguageID.ToString());
        }

        public string GetSimpleName(string fullName, string languageID)
        {
            // Computes the member access operator for the language and lets the wrapped service
            // check the name against it; with no extension that operator is ".".
            return _Language.CheckSimpleName(fullName, GetMemberAccessOperator(languageID));
        }

        public bool CheckQualifiedName(string fullName, string operators)
        {
            return _Language.CheckQualifiedName(fullName, operators);
        }

        public bool IsQualifiedName(string fullName)
        {
            return IsQualifiedName(fullName, ActiveLanguageID.ToString());
        }

        public bool IsQualifiedName(string fullName, string languageID)
        {
            // Same pattern as GetSimpleName: the operator is derived here and the qualification
            // test is delegated to the wrapped service.
            return _Language.CheckQualifiedName(fullName, GetMemberAccessOperator(languageID));
        }

        /// <summary>
        /// With an extension, the active language supplies the default value; otherwise an element
        /// reference named Test is returned.
        /// </summary>
        public Expression GetDefaultValueExpression(PrimitiveExpression expression)
        {
            LanguageParserBase extension = GetLanguageExtension(ActiveLanguageID);
            if (extension != null)
                return extension.GetDefaultValueExpression(expression);
            return new ElementReferenceExpression("Test");
        }

        public Expression GetDefaultValueExpression(PrimitiveExpression expression, string langauge)
        {
            return new ElementReferenceExpression("Test");
        }

        public string GetSimpleTypeName(string fullName)
        {
            return GetSimpleTypeName(fullName, ActiveLanguageID.ToString());
        }

        /// <summary>
        /// Without an extension the full name is returned unchanged; for example, System.Int32
        /// stays System.Int32.
        /// </summary>
        public string GetSimpleTypeName(string fullName, string languageID)
        {
            LanguageParserBase extension = GetLanguageExtension(languageID);
            if (extension != null)
                return extension.GetSimpleTypeName(fullName);
            return fullName;
        }
		        
        public bool SupportsImplicitPointers()
        {
            return ActiveLanguageID == LanguageID.Basic || ActiveLanguageID == LanguageID.CSharp;
        }

        public bool SupportsRootMembers()
        {
            return ActiveLanguageID == LanguageID.Cpp || ActiveLanguageID == LanguageID.CppMe;
        }

        public bool SupportsRootMembers(string language)
        {
            return Language.FromString(language) == LanguageID.Cpp || Language.FromString(language) == LanguageID.CppMe;
        }

        public bool HasManagedPointers()
        {
            return false;
        }

        public string GetFullTypeName(string simpleName)
        {
            return GetFullTypeName(simpleName, ActiveLanguageID.ToString());
        }

        /// <summary>
        /// Without an extension the simple name is returned unchanged.
        /// </summary>
        public string GetFullTypeName(string simpleName, string languageID)
        {
            LanguageParserBase extension = GetLanguageExtension(languageID);
            if (extension != null)
                return extension.GetFullTypeName(simpleName);
            return simpleName;
        }

        public bool IsBuiltInType(string typeName)
        {
            return IsBuiltInType(typeName, ActiveLanguageID.ToString());
        }

        /// <summary>
        /// Simplifies the name with the one-argument GetSimpleTypeName, which uses the active
        /// language, then asks the extension for the given language. With no extension, nothing
        /// counts as built-in.
        /// </summary>
        public bool IsBuiltInType(string typeName, string languageID)
        {
            string name = GetSimpleTypeName(typeName);
            LanguageParserBase extension = GetLanguageExtension(languageID);
            return extension != null && extension.IsStandardType(name);
        }

        public bool IsDefaultPrimitiveValue(ITypeElement typeElement, IExpression expression)
        {
            // The only forwarding member that tolerates a null wrapped service; it answers false
            // in that case.
            if (_Language == null)
                return false;
            return _Language.IsDefaultPrimitiveValue(typeElement, expression);
        }

        /// <summary>
        /// Only Basic is case-insensitive; null, empty and every other language, unknown names
        /// included, count as case-sensitive.
        /// </summary>
        public bool IsCaseSensitiveLanguage(string language)
        {
            if (language == null || language.Length == 0)
                return true;
            LanguageID langID = Language.FromString(language);
            if (langID == LanguageID.CSharp)
                return true;
            if (langID == LanguageID.Basic)
                return false;
            return true;
        }

        /// <summary>
        /// Elements from referenced assemblies are treated as case-sensitive without checking their
        /// language. Other elements use GetLanguageID(IElement), so an element in a Basic project
        /// gives false.
        /// </summary>
        public bool IsLanguageCaseSensitive(IElement node)
        {
            if (node == null)
                return true;
            if (node.InReferencedAssembly)
                return true;
            string language = GetLanguageID(node);
            return IsCaseSensitiveLanguage(language);
        }

        /// <summary>
        /// True only when C# is active, whereas IsCaseSensitiveLanguage defaults to true; for
        /// example, with Cpp active this gives false.
        /// </summary>
        public bool IsCaseSensitive
        {
            get
            {
                if (ActiveLanguageID == LanguageID.CSharp)
                    return true;
                return false;
            }
        }
        
        /// <summary>
        /// Null or empty means the active language; only Basic supports a root namespace.
        /// </summary>
        public bool SupportsRootNamespace(string language)
        {
            if (language == null || language.Length == 0)
                return ActiveLanguageID == LanguageID.Basic;
            if (Language.FromString(language) == LanguageID.Basic)
                return true;
            return false;
        }

        /// <summary>
        /// Builds an identity comparison of the named value with the language's null expression, so
        /// the null literal follows GetNullReferenceExpression's choice.
        /// </summary>
        public Expression GetNullCheck(string valueName)
        {
            ElementReferenceExpression elem = new ElementReferenceExpression(valueName);
            Expression nullExpr = GetNullReferenceExpression();
            return new RelationalOperation(elem, RelationalOperator.IdentityEquality, nullExpr);
        }

        public bool SupportsMacroses()
        {
            return SupportsMacroses(Active);
        }

        /// <summary>
        /// Without an extension, macros are reported as unsupported.
        /// </summary>
        public bool SupportsMacroses(string language)
        {
            LanguageParserBase langParser = GetLanguageExtension(language);
            if (langParser == null)
            {
                return false;
            }
            else
            {
                return langParser.SupportsMacroses;
            }
        }

        public bool SupportsNestedNamespaceSearch()
        {
            return SupportsNestedNamespaceSearch(ActiveLanguageID.ToString());
        }

        /// <summary>
        /// C# is the only language without nested namespace search; null or empty checks the active
        /// language.
        /// </summary>
        public bool SupportsNestedNamespaceSearch(string language)
        {
            if (language == null || language.Length == 0)
                return ActiveLanguageID != LanguageID.CSharp;
            if (Language.FromString(language) == LanguageID.CSharp)
                return false;
            return true;
        }

        public bool SupportsPrototypesAndImplementations()
        {
            return SupportsPrototypesAndImplementations(ActiveLanguageID.ToString());
        }

        public bool SupportsPrototypesAndImplementations(string language)
        {
            // Only Cpp and CppMe separate prototypes from implementations; null or empty checks
            // the active language.
            if (language == null || language.Length == 0)
                return ActiveLanguageID == LanguageID.Cpp || ActiveLanguageID == LanguageID.CppMe;
            if (Language.FromString(language) == LanguageID.Cpp || Language.FromString(language) == LanguageID.CppMe)
                return true;
            return false;
        }
        

        public bool SupportsAutoImplementedPropertyAccessorVisibility()
        {
            return ActiveLanguageID == LanguageID.CSharp;
        }

        public bool SupportsParenslessCalls()
        {
            return SupportsParenslessCalls(ActiveLanguageID.ToString());
        }

        public bool SupportsParenslessCalls(string language)
        {
            // Only Basic allows calls without parentheses; null or empty checks the active
            // language.
            if (language == null || language.Length == 0)
                return ActiveLanguageID == LanguageID.Basic;
            if (Language.FromString(language) == LanguageID.Basic)
                return true;
            return false;
        }

        public bool SupportsOutParameters()
        {
            return SupportsOutParameters(Active);
        }

        /// <summary>
        /// Any language other than Basic is taken to support out parameters.
        /// </summary>
        public bool SupportsOutParameters(string language)
        {
            if (Language.FromString(language) == LanguageID.Basic)
                return false;
            return true;
        }

        public bool CheckBaseMemberVirtualModifier()
        {
            return CheckBaseMemberVirtualModifier(_Active.ToString());
        }

        /// <summary>
        /// Null or empty means the active language; every language except Cpp and CppMe gives true.
        /// </summary>
        public bool CheckBaseMemberVirtualModifier(string language)
        {
            LanguageID langID;
            if (language == null || language.Length == 0)
                langID = ActiveLanguageID;
            else
                langID = Language.FromString(language);
            return langID != LanguageID.Cpp && langID != LanguageID.CppMe;
        }

        public bool IsBasicEventExpression(IExpression expression)
        {
            return !string.IsNullOrEmpty(GetBasicEventName(expression));
        }

        /// <summary>
        /// Applies only while Basic is active: a name ending in Event loses that five-character
        /// suffix, so ClickEvent (10 characters) becomes Click by removing 5 characters from index
        /// 5. A null expression, any other name, a name that is exactly Event, or a non-Basic
        /// active language gives an empty string, which IsBasicEventExpression reads as false.
        /// </summary>
        public string GetBasicEventName(IExpression expression)
        {
            if (expression == null || !IsBasic)
                return string.Empty;
            string name = expression.Name;
            if (!name.EndsWith("Event"))
                return string.Empty;
            return name.Remove(name.Length - 5, 5);
        }

        public Expression ParseExpression(string expression)
        {
            return ParseExpression(expression, 1, 1);
        }

        public Expression ParseExpression(string expression, int line, int offset)
        {
            return ParseExpression(expression, line, offset, Active);
        }

        public Expression ParseExpression(string expression, int line, int offset, string language)
        {
            // Takes the expression parser from a freshly created parser for the language; if no
            // parser is returned, reading ExpressionParser throws NullReferenceException.
            ExpressionParserBase parser = GetParserFromLanguageID(language).ExpressionParser;
            SourceStringReader reader = new SourceStringReader(expression, line, offset);
            return parser.Parse(reader);
        }

        public Expression ParseTypeReferenceExpression(string expression, int startLine, int startColumn, string languageID)
        {
            ExpressionParserBase parser = GetParserFromLanguageID(languageID).ExpressionParser;
            SourceStringReader sourceReader = new SourceStringReader(expression, startLine, startColumn);
            return parser.ParseTypeReferenceExpression(sourceReader);
        }

        /// <summary>
        /// Unlisted language types default to CSharp.
        /// </summary>
        public string GetLanguageID(DotNetLanguageType type)
        {
            switch (type)
            {
                case DotNetLanguageType.CSharp:
                    return "CSharp";
                case DotNetLanguageType.Basic:
                    return "Basic";
                case DotNetLanguageType.FSharp:
                    return "F#";
                default:
                    return "CSharp";
            }
        }

        /// <summary>
        /// The Basic helper supplies operator names only when the hook reports Visual Basic;
        /// otherwise, including a null extension, the C# helper is used.
        /// </summary>
        private string GetOverloadableOperatorName(LanguageParserBase extension, OperatorType op, int count)
        {
            if (IsVisualBasic(extension))
                return VBOperatorHelper.GetOperatorName(op, count);
            return CSharpOperatorHelper.GetOperatorName(op, count);
        }

        public string GetOverloadableOperatorName(OperatorType op, int count)
        {
            return GetOverloadableOperatorName(GetLanguageExtension(Active), op, count);
        }

        public string GetOverloadableOperatorName(OperatorType op, int count, string languageID)
        {
            return GetOverloadableOperatorName(GetLanguageExtension(languageID), op, count);
        }

        public bool SupportsFileBuildAction(ISourceFile fileNode)
        {
            return false;
        }

        /// <summary>
        /// Only Basic elements can have Option Strict off. For a Basic element whose first file is
        /// not a SourceFile instance the answer is true; otherwise the file's own setting decides.
        /// </summary>
        public bool IsOptionStrictOff(IElement element)
        {
            if (element == null)
                return false;
            if (GetLanguageID(element) != "Basic")
                return false;
            // The as-cast gives null both for a missing first file and for a file of another
            // ISourceFile type.
            SourceFile sourceFile = element.FirstFile as SourceFile;
            if (sourceFile == null) 
                return true; // default for this option
            return sourceFile.OptionStrict == OptionStrict.Off;
        }

        /// <summary>
        /// Uses the same three-step check as IsOptionStrictOff, applied to Option Infer.
        /// </summary>
        public bool IsOptionInferOff(IElement element)
        {
            if (element == null)
                return false;
            if (GetLanguageID(element) != "Basic")
                return false;
            SourceFile sourceFile = element.FirstFile as SourceFile;
            if (sourceFile == null) 
                return true;
            return sourceFile.OptionInfer == OptionInfer.Off;
        }

        public bool IsOptionExplicitOff(IElement element)
        {
            if (element == null)
                return false;
            if (GetLanguageID(element) != "Basic")
                return false;
            SourceFile sourceFile = element.FirstFile as SourceFile;
            if (sourceFile == null) 
                return true; // default for this option
            return sourceFile.OptionExplicit == OptionExplicit.Off;
        }

        public bool SupportsPopulatingAnArrayWithInitialValues(IElement element)
        {
            // Requires both Basic active and one of the listed versions.
            return (ActiveLanguageID == LanguageID.Basic) && (_Version == VisualStudioVersion.VS2010 || _Version == VisualStudioVersion.VS2012 || _Version == VisualStudioVersion.VS2013 || _Version == VisualStudioVersion.VS2015);
        }

        public bool IsCSharp
        {
            get { return ActiveLanguageID == LanguageID.CSharp; }
        }

        public bool IsBasic
        {
            get { return ActiveLanguageID == LanguageID.Basic; }
        }

        public bool IsCPlusPlus
        {
            get { return ActiveLanguageID == LanguageID.Cpp || ActiveLanguageID == LanguageID.CppMe; }
        }

        /// <summary>
        /// Reports exactly what IsCPlusPlus reports, so CppMe also counts as native.
        /// </summary>
        public bool IsNativeCPlusPlus
        {
            get { return IsCPlusPlus; }
        }

        public bool IsHTML_XML
        {
            get { return false; }
        }

        public bool IsPlainText
        {
            get { return false; }
        }

        public bool IsVisualJSharp
        {
            get { return false; }
        }

        /// <summary>
        /// Checks the element's name as a keyword of the active language; a null element is never a
        /// keyword.
        /// </summary>
        public bool IsKeywordElement(IElement element)
        {
            if (element == null)
                return false;
            return IsKeyword(element.Name);
        }

        /// <summary>
        /// Resolves the element's language string, then maps it with the exact-name GetLanguageID;
        /// names outside that list give None and therefore false.
        /// </summary>
        public bool IsInCSharp(IElement element)
        {
            string langID = GetLanguageID(element);
            return GetLanguageID(langID) == LanguageID.CSharp;
        }

        public bool IsInVisualBasic(IElement element)
        {
            string langID = GetLanguageID(element);
            LanguageID id = GetLanguageID(langID);
            return id == LanguageID.Basic || id == LanguageID.Basic_90;
        }

        public bool IsInCPlusPlus(IElement element)
        {
            string langID = GetLanguageID(element);
            LanguageID id = GetLanguageID(langID);
            return id == LanguageID.Cpp || id == LanguageID.CppMe;
        }

        /// <summary>
        /// The parameterless overload allows only Basic and C#, but this one denies only Cpp and
        /// CppMe, so unknown names give true.
        /// </summary>
        public bool SupportsImplicitPointers(string languageID)
        {
            LanguageID id = GetLanguageID(languageID);
            if (id == LanguageID.Cpp || id == LanguageID.CppMe)
                return false;
            return true;
        }

        public string GetSimpleTypeName(string fullName, string languageID, bool skipLanguageMapping)
        {
            return GetSimpleTypeName(fullName, languageID);
        }

        public bool SupportsParenslessCalls(string languageID, bool skipLanguageMapping)
        {
            return SupportsParenslessCalls(languageID);
        }

        public bool SupportsRootMembers(string language, bool skipLanguageMapping)
        {
            return SupportsRootMembers(language);
        }

        public Hashtable GetBuiltInTypeWideningConversionTable(string languageID, bool skipLanguageMapping)
        {
            return GetBuiltInTypeWideningConversionTable(languageID);
        }

        public bool SupportsObjectCreationFromMethod(string language, bool skipLanguageMapping)
        {
            return SupportsObjectCreationFromMethod(language);
        }

        public bool SupportsTypes(string language, bool skipLanguageMapping)
        {
            return SupportsTypes(language);
        }

        public bool SupportsImplicitImplementationRename()
        {
            return SupportsImplicitImplementationRename(Active);
        }

        /// <summary>
        /// Null or empty means the active language; every language except Basic and Basic_90
        /// supports implicit implementation rename.
        /// </summary>
        public bool SupportsImplicitImplementationRename(string languageID) 
        {
            if (string.IsNullOrEmpty(languageID))
                languageID = Language.ToString(ActiveLanguageID);
            LanguageID lang_id = Language.FromString(languageID);
            return (lang_id != LanguageID.Basic && lang_id != LanguageID.Basic_90);
        }

        /// <summary>
        /// A SourceFile is passed as an element, so this goes through GetLanguageID(IElement),
        /// including its .xaml check on the first file.
        /// </summary>
        public string GetFileLanguageID(SourceFile element)
        {
            return GetLanguageID(element);
        }

        public bool IsJavaScriptLanguage(string languageID)
        {
            return languageID == "JavaScript";
        }
        
        public string GetTypeAccessOperator(string languageID)
        {
            LanguageParserBase languageID_LP = GetLanguageExtension(languageID);
            if (languageID_LP != null)
            {
                return languageID_LP.MemberAccessOperator;
            }
            else
            {
                return ".";
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against XAML; other casings give false.
        /// </summary>
        public bool IsXAMLLanguage(string languageID)
        {
            return languageID == "XAML";
        }

        public bool IsCSharpLanguage(string languageID)
        {
            return languageID == "CSharp";
        }

        public bool IsBasicLanguage(string languageID)
        {
            return languageID == "Basic";
        }

        public bool IsHtmlLanguage(string languageID)
        {
            return languageID == STR_HTML;
        }
        /// <summary>
        /// Walks every parser-language enum value, maps it to a LanguageID and asks for a parser
        /// using that ID's ToString name. Each parser found contributes its Language string; values
        /// with no built-in or wrapped parser are skipped, and duplicate strings are kept.
        /// </summary>
        public string[] GetSupportedLanguages()
        {
            List<string> result = new List<string>();
            Array parsers = Enum.GetValues(typeof(ParserLanguageID));
            foreach (ParserLanguageID parserLanguageId in parsers)
            {
                LanguageID lang = Language.FromParser(parserLanguageId);
                // Each lookup creates a new parser object, which is used only to read its Language
                // and is then discarded.
                ParserBase parser = GetParserFromLanguageID(lang.ToString());
                if (parser != null)
                    result.Add(parser.Language);
            }
            return result.ToArray();
        }
    }
}
