/*
 * Builds a language element tree from C++ source, whether a whole file from a path or reader, a
 * single expression or type reference, or a reparse of an existing element through DoParse. Each
 * entry point stores the compile unit and file name, opens a root context and wraps the reader in
 * a Scanner. It then runs a grammar rule and clears parser state in a finally block.
 * CallAppropriateParseRule chooses the rule from the element type and climbs outward through
 * enclosing contexts.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using TelraTro;
using TelraTro.CppCompileUnit;
using TelraTro.CppScanner;
using TelraTro.VariableParametrs;
using TelraTro.NewPreprocessor;
using DevExpress.CodeRush.PlugInCore;

namespace TelraTro.CppParser {
	public partial class ParserCpp : CppParserBase{
		/// <summary>
		/// A null context parses nothing, and types with no case run no rule but still reach the
		/// type 11 check below. After a rule returns, a lookahead of type 11 is consumed and the
		/// current context is closed. The method then recurses on the enclosing Context, so parsing
		/// resumes one scope further out for each such token.
		/// </summary>
		void CallAppropriateParseRule(LanguageElement context){
			if(context == null)
				return;
			LanguageElementType type = context.ElementType;
			switch(type) {
				case LanguageElementType.SourceFile:
					Parser();
					// Expect consumes EOF here, so tToken holds EOF afterwards, which DoParse
					// relies on for LastParsingHasEOF.
					Expect(Tokens.EOF);
					SetContextEnd(tToken.Range.End);
					break;
				case LanguageElementType.TopLevelScope:
				case LanguageElementType.Namespace:
				case LanguageElementType.LinkageSpecification:
					TranslationUnit();
					break;
				case LanguageElementType.Method:
				case LanguageElementType.Get:
				case LanguageElementType.Set:
				case LanguageElementType.EventAdd:
				case LanguageElementType.EventRemove:
				case LanguageElementType.EventRaise:
				case LanguageElementType.If:
				case LanguageElementType.Else:
				case LanguageElementType.For:
				case LanguageElementType.ForEach:
				case LanguageElementType.While:
				case LanguageElementType.Do:
				case LanguageElementType.Switch:
				case LanguageElementType.Case:
				case LanguageElementType.Try:
				case LanguageElementType.Catch:
				case LanguageElementType.Finally:
					StatementSeq();
					break;
				case LanguageElementType.Property:
				case LanguageElementType.Event:
					AccessorSpecification();
					break;
				case LanguageElementType.Class:
				case LanguageElementType.Struct:
				case LanguageElementType.Interface:
				case LanguageElementType.Union:
				case LanguageElementType.ManagedClass:
				case LanguageElementType.ManagedStruct:
				case LanguageElementType.InterfaceClass:
				case LanguageElementType.InterfaceStruct:
				case LanguageElementType.ValueClass:
					MemberSpecification();
					break;
				case LanguageElementType.Enum:
					EnumeratorList();
					break;
				default:
					break;
			}
			if (la == null || la.Type != 11) {
				return;
			}
			Get();
			// The range and block end must be recorded before CloseContext, because afterwards
			// Context refers to the parent element.
			Context.SetRange(GetRange(Context, tToken));
			ReadBlockEnd(tToken.Range);
			CloseContext();
			CallAppropriateParseRule(Context);
		}

		public LanguageElement Parse(CompileUnit unit) {
			// A null unit returns null before its Name is read; otherwise the unit name doubles as
			// the file path.
			if(unit == null)
				return null;
			return Parse(unit, unit.Name);
		}
		public LanguageElement Parse(CompileUnit unit, string path) {
			return Parse(unit, path, null);
		}
		public LanguageElement Parse(CompileUnit unit, string path, SourceFile rootNode) {
			ISourceReader reader = null;
			try {
				_FileName = path;
				if(unit == null)
					return null;
				_CompileUnit = unit;
				GetParsedFile(_FileName);

				// With no root node the context is opened from the path, otherwise the given node
				// becomes the root.
				if(rootNode == null)
					OpenRootContext(path);
				else
					OpenRootContext(rootNode);

				// The reader is created and owned here, so the finally block disposes it.
				// CleanUpParser also runs for the early null return, since that return sits inside
				// the try.
				reader = CppFileHelper.GetSourceReader(path);
				Scanner sc = new Scanner(reader);
				Parse(unit, sc);
				return RootNode as LanguageElement;
			}
			finally {
				if(reader != null)
					((IDisposable)reader).Dispose();
				CleanUpParser();
			}
		}
		/// <summary>
		/// The caller owns this reader and it is not disposed here; unit must be non-null because
		/// its Name is read.
		/// </summary>
		public LanguageElement Parse(CompileUnit unit, ISourceReader reader) {
			try {
				_CompileUnit = unit;
				_FileName = unit.Name;
				GetParsedFile(_FileName);
				OpenRootContext(unit);
				Scanner sc = new Scanner(reader);
				_Reader = reader;
				this.Parse(unit, sc);			  
				return this.RootNode as LanguageElement;
			}
			finally {
				CleanUpParser();
			}
		}
		
		/// <summary>
		/// Shared setup for the expression and type parsers. Unlike Parse(unit, reader), it also
		/// creates the preprocessor and primes the lookahead. The empty placeholder token is
		/// assigned before the first Get.
		/// </summary>
		private void PrepParse(CompileUnit unit, ISourceReader reader) {
			this._CompileUnit = unit;
			this._FileName = unit.Name;
			GetParsedFile(this._FileName);
			this.OpenRootContext(unit);
			this.scanner = new Scanner(reader);
			this._Reader = reader;
			this._Preprocessor = new NewCppPreprocessor(this._CompileUnit, this._FileName);
			this._Preprocessor.IncludeStack = IncludeFileStack;
			SourceFile sourceFile = this.RootNode as SourceFile;
			if(sourceFile != null)
				this._Preprocessor.CppSourceFile = sourceFile;
			// Include files are scanned without collecting their comments.
			if(_IncludeFilesParsing) {
				this.CppScanner.ShouldSkipCommentAdding = true;
			}
			this.la = new CppToken();
			this.la.Value = "";
			Get();
		}
		
		public TypeReferenceExpression ParseTypeReferenceExpression(CompileUnit unit, ISourceReader reader) {
			try {
				PrepParse(unit, reader);
				TypeReferenceExpression type = null;
				CppDeclarator declarator = new CppDeclarator();
				declarator.ParseWithoutVarName = false;
				// A null type from DeclSpecifier ends the parse with null. Otherwise the
				// declarator is parsed and folded into the full type by GetFullType.
				this.DeclSpecifier(ref declarator, out type);
				if (type == null)
					return null;
				Expression expr;
				this.Declarator(ref declarator, out expr);
				type = GetFullType(declarator, type);
				return type;
			}
			finally {
				CleanUpParser();
			}
		}

		public override Expression ParseExpression(CompileUnit unit, ISourceReader reader) {
			try {
				PrepParse(unit, reader);
				Expression expr = null;
				Expression(out expr);
				return expr;
			}
			finally {
				CleanUpParser();
			}
		}

		protected override LanguageElement DoParse(ParserContext parserContext, ISourceReader reader) {
			try {
				LanguageElement context = parserContext.Context;
				if(context == null)
					return null;
				SetRootNode(context);
				CheckForParseAsNativeCode(parserContext);
				_CompileUnit = this.GetCompileUnit(parserContext);
				_FileName = _CompileUnit.Name;
				GetParsedFile(_FileName);
				_Reader = reader;
				_Preprocessor = new NewCppPreprocessor(_CompileUnit, _FileName);
				_Preprocessor.IncludeStack = IncludeFileStack;
				// Per-file state is reset only when a whole SourceFile is reparsed: text strings,
				// defines, declared types and macro ranges. Reparsing an inner element keeps them.
				SourceFile sourceFile = context as SourceFile;
				if(sourceFile != null) {
					sourceFile.SetDocument(parserContext.Document);
					sourceFile.TextStrings = this.TextStrings;
					TextStrings.Clear();
					_CompileUnit.ClearDefines();
					_CompileUnit.DeclaredTypes.Clear();
					if(sourceFile.MacroRanges != null) {
						sourceFile.MacroRanges.Clear();
					}
					_Preprocessor.CppSourceFile = sourceFile;
				}
				scanner = new Scanner(reader);
				if(_IncludeFilesParsing) {
					this.CppScanner.ShouldSkipCommentAdding = true;
				}
				la = new CppToken();
				la.Value = "";
				Get();
				CallAppropriateParseRule(context);
				// Comments gathered during this parse are copied into the parser context before
				// BindComments runs.
				if(parserContext != null && Comments != null) {
					parserContext.Comments.AddRange(Comments);
				}
				BindComments();
				// A SourceFile parse consumes EOF into tToken, while a partial parse leaves EOF
				// unconsumed in la, so each case checks a different token.
				if(context is SourceFile) {
					LastParsingHasEOF = tToken != null && tToken.Type == Tokens.EOF;
				}
				else {
					LastParsingHasEOF = la != null && la.Type == Tokens.EOF;
				}
				return RootNode;
			}
			finally {
				CleanUpParser();
			}
		}
	}
}
