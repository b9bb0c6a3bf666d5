/*
 * Turns source text, files or expression strings into CodeRush structural parser trees through one
 * shared instance. Every parse call ends in a language parser built by CreateParser from a
 * LanguageID and a Visual Studio version that is mapped to a ParserVersion. Overloads that take a
 * language name convert it with Language.FromString and fill in a default version. Full-text
 * parsing goes through Parse(ISourceReader, LanguageID), which gets a SourceFile from the parser
 * and wraps it in a ParserContext. ParseMethod and ParseProprety then pick the first top-level
 * node of the result. The static constructor registers an XML doc parser before the class is first
 * used.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Xml;

namespace DevExpress.ZenmeRix.StandAlone {
	public class ParserManager {		
		#region singleton
		/// <summary>
		/// Runs once, before Instance or any other member of the class is first used, so the XML
		/// doc parser is registered with ParserServices before any parser from this class is
		/// created.
		/// </summary>
		static ParserManager() {
			ParserServices.RegisterXmlDocParser(new NewXmlParser());
		}
		static ParserManager _Instance;
		/// <summary>
		/// Created on first read and reused afterwards; the protected constructor leaves subclasses
		/// as the only other way to make instances.
		/// </summary>
		public static ParserManager Instance {
			get {
				if(_Instance == null)
					_Instance = new ParserManager();
				return _Instance;
			}
		}
		protected ParserManager() { }
		#endregion

		/// <summary>
		/// Unlike CreateParserContext(SourceFile, ISourceReader), this overload makes its own
		/// SourceFile named TestFile and does not set RegionContext or CompilerDirectiveContext
		/// itself.
		/// </summary>
		public ParserContext CreateParserContext(string code) {
			ParserContext parserContext = new ParserContext();
			parserContext.SourceReader = new SourceStringReader(code);
			parserContext.SourceFile = new SourceFile("TestFile");
			parserContext.Context = parserContext.SourceFile;
			parserContext.AutoSetValues();
			return parserContext;
		}
		/// <summary>
		/// Defaults to VS2008, while the expression-parsing overloads below default to VS2003, so
		/// callers that mix both can get parsers for different versions.
		/// </summary>
		public ParserBase CreateParser(LanguageID language) {
			return CreateParser(language, VisualStudioVersion.VS2008);
		}
		public virtual ParserBase CreateParser(LanguageID language, VisualStudioVersion vsVersion) {
			// The version is cast to DevExpress.ZenmeRix.Common.VisualStudioVersion by its numeric
			// value, so the two enum types must keep matching values.
			ParserVersion parserVersion = ParserServices.GetParserVersion((DevExpress.ZenmeRix.Common.VisualStudioVersion)vsVersion);
			return ParserFactory.CreateParser(Language.ToParser(language), parserVersion);
		}

		public ExpressionParserBase CreateExpressionParser(LanguageID language) {
			return CreateExpressionParser(language, VisualStudioVersion.VS2003);
		}
		public ExpressionParserBase CreateExpressionParser(LanguageID language, VisualStudioVersion vsVersion) {
			// A full language parser is created on every call and used only to produce the
			// expression parser.
			return CreateParser(language, vsVersion).CreateExpressionParser();
		}
		public Expression ParseExpression(string expression, string language) {
			return ParseExpression(expression, language, VisualStudioVersion.VS2003);
		}
		public Expression ParseExpression(string expression, string language, VisualStudioVersion vsVersion) {
			return ParseExpression(expression, Language.FromString(language), vsVersion);
		}
		public Expression ParseExpression(string expression, LanguageID language) {
			return ParseExpression(expression, language, VisualStudioVersion.VS2003);
		}
		public Expression ParseExpression(string expression, LanguageID language, VisualStudioVersion vsVersion) {
			ExpressionParserBase parser = CreateExpressionParser(language, vsVersion);
			ISourceReader reader = new SourceStringReader(expression, 1, 1);
			return parser.Parse(reader);
		}
		public Expression ParseTypeReferenceExpression(string expression, string language) {
			return ParseTypeReferenceExpression(expression, language, VisualStudioVersion.VS2003);
		}
		public Expression ParseTypeReferenceExpression(string expression, string language, VisualStudioVersion vsVersion) {
			return ParseTypeReferenceExpression(expression, Language.FromString(language), vsVersion);
		}
		public Expression ParseTypeReferenceExpression(string expression, LanguageID language) {
			return ParseTypeReferenceExpression(expression, language, VisualStudioVersion.VS2003);
		}
		public Expression ParseTypeReferenceExpression(string expression, LanguageID language, VisualStudioVersion vsVersion) {
			// Unlike ParseExpression, the raw string goes straight to the expression parser
			// without a SourceStringReader.
			return CreateExpressionParser(language, vsVersion).ParseTypeReferenceExpression(expression);
		}
		public Expression ParseExpressionCSharp(string expression) {
			return ParseExpression(expression, LanguageID.CSharp);
		}
		public Expression ParseExpressionBasic(string expression) {
			return ParseExpression(expression, LanguageID.Basic);
		}
		public Method ParseMethod(string code, string language) {
			LanguageID langID = Language.FromString(language);
			return ParseMethod(code, langID);
		}
		/// <summary>
		/// Accepts either a Method returned directly or a SourceFile whose first child is a Method.
		/// Any other element, an empty SourceFile or a first child of another type gives null. For
		/// example, code holding a property followed by a method returns null, because only
		/// Nodes[0] is checked.
		/// </summary>
		protected Method LanguageElementToMethod(LanguageElement langElement) {
			if(langElement == null)
				return null;
			if(langElement is Method)
				return langElement as Method;
			if(langElement is SourceFile) {
				return langElement.Nodes.Count > 0 ? langElement.Nodes[0] as Method : null;
			}
			return null;
		}
		public Method ParseMethod(string code, LanguageID language) {
			LanguageElement langElement = Parse(code, language);
			return LanguageElementToMethod(langElement);
		}
		public Property ParseProprety(string code, string language) {
			LanguageID langID = Language.FromString(language);
			return ParseProprety(code, langID);
		}
		/// <summary>
		/// Same rule as LanguageElementToMethod, applied to a Property that is either the element
		/// itself or the first child of a SourceFile.
		/// </summary>
		protected Property LanguageElementToProprety(LanguageElement langElement) {
			if(langElement == null)
				return null;
			if(langElement is Property)
				return langElement as Property;
			if(langElement is SourceFile) {
				return langElement.Nodes.Count > 0 ? langElement.Nodes[0] as Property : null;
			}
			return null;
		}
		public Property ParseProprety(string code, LanguageID language) {
			LanguageElement langElement = Parse(code, language);
			return LanguageElementToProprety(langElement);
		}

		public LanguageElement ParseFile(string file) {
			return ParseFile(file, false);
		}
		public LanguageElement ParseFile(string file, bool parseOnDemand) {
			return ParseFile(file, parseOnDemand, null);
		}
		/// <summary>
		/// When no parser is passed, the language is taken from the file name through
		/// Language.FromFile and a VS2008 parser is created for it.
		/// </summary>
		public LanguageElement ParseFile(string file, bool parseOnDemand, ParserBase parser) {
			if(parser == null)
				parser = CreateParser(Language.FromFile(file));
			return parser.ParseFile(file);
		}
		/// <summary>
		/// Null or empty input gives an empty array. Otherwise the result keeps the input order
		/// with one element per path, and each file is parsed with its own newly created parser.
		/// </summary>
		public LanguageElement[] ParseFiles(string[] files, bool parseOnDemand) {
			if(files == null || files.Length == 0)
				return new LanguageElement[] { };
			LanguageElement[] files2 = new LanguageElement[files.Length];
			for(int i = 0; i < files.Length; i++) {
				files2[i] = ParseFile(files[i], parseOnDemand);
			}
			return files2;
		}
		public LanguageElement Parse(string s, LanguageID language) {
			return Parse(s, 1, 1, language);
		}
		/// <summary>
		/// The line and offset set where the reader starts counting, so positions in the tree can
		/// match a snippet's place inside a larger text.
		/// </summary>
		public LanguageElement Parse(string s, int line, int offset, LanguageID language) {
			SourceStringReader reader = new SourceStringReader(s, line, offset);
			return Parse(reader, language);
		}
		public ParserContext CreateParserContext(SourceFile file, ISourceReader reader) {
			// Binds the region root, the compiler directive root and the main context all to the
			// given file, and uses the reader it was given.
			return new ParserContext() { RegionContext = file.RegionRootNode, CompilerDirectiveContext = file.CompilerDirectiveRootNode, Context = file, SourceFile = file, SourceReader = reader };
		}
		public LanguageElement Parse(ISourceReader reader, LanguageID language) {
			ParserBase parser = CreateParser(language);
			SourceFile sourceFile = parser.GetSourceFile(System.String.Empty);
			ParserContext context = CreateParserContext(sourceFile, reader);
			return parser.Parse(context, reader);
		}
		public ParserBase[] GetParsers() {
			return GetParsers(VisualStudioVersion.VS2008);
		}
		/// <summary>
		/// Tries every LanguageID value and keeps only those for which CreateParser returns
		/// non-null, so languages without a parser are skipped without error.
		/// </summary>
		public ParserBase[] GetParsers(VisualStudioVersion vsVersion) {
			System.Collections.Generic.List<ParserBase> parsers = new System.Collections.Generic.List<ParserBase>();
			foreach(LanguageID language in Enum.GetValues(typeof(LanguageID))) {
				ParserBase parser = CreateParser(language, vsVersion);
				if(parser != null)
					parsers.Add(parser);
			}
			return parsers.ToArray();
		}
	}
}
