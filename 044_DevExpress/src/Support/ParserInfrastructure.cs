using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The text a parser reads.
	/// </summary>
	public interface ISourceReader : IDisposable {
		bool IsDisposing { get; }
		bool IsDisposed { get; }
	}

	/// <summary>
	/// Reads source text held in memory or read from a file. StartLine and StartOffset give where
	/// the text starts in its document (1, 1 for a whole file).
	/// </summary>
	public class SourceStringReader : StringReader, ISourceReader {
		bool _IsDisposing;
		bool _IsDisposed;

		public SourceStringReader(string text) : this(text, 1, 1) {
		}
		public SourceStringReader(string text, int startLine, int startOffset) : base(text ?? string.Empty) {
			StartLine = startLine;
			StartOffset = startOffset;
		}
		public SourceStringReader(string filePath, Encoding encoding) : this(File.ReadAllText(filePath, encoding)) {
		}

		protected override void Dispose(bool disposing) {
			if (_IsDisposed)
				return;
			_IsDisposing = true;
			try {
				base.Dispose(disposing);
			}
			finally {
				_IsDisposing = false;
				_IsDisposed = true;
			}
		}

		public int StartLine { get; private set; }
		public int StartOffset { get; private set; }
		public bool IsDisposing { get { return _IsDisposing; } }
		public bool IsDisposed { get { return _IsDisposed; } }
	}

	/// <summary>
	/// What a parse starts from: the element parsed into, the file and document, the roots the
	/// regions, strings and compiler directives are collected under, and the options.
	/// </summary>
	public class ParserContext {
		public LanguageElement Context { get; set; }
		public LanguageElement RegionContext { get; set; }
		public TextStringCollection TextStrings { get; set; }
		public LanguageElement CompilerDirectiveContext { get; set; }
		public IDocument Document { get; set; }
		public SourceFile SourceFile { get; set; }
		public ISourceReader SourceReader { get; set; }
		public bool AllowCommentsInParseTree { get; set; }
		public bool SaveUserFormat { get; set; }
		/// <summary>The part of the document to parse again, for a parse of less than the whole file.</summary>
		public SourceRange ParseRange { get; set; }
		/// <summary>True for a parse of the changed part of a document that replaces some nodes of the tree.</summary>
		public bool IsIncremental { get; set; }
		/// <summary>The element the parse ended in, where a parser reports one; null when it stayed in Context.</summary>
		public LanguageElement ContextAfterParse { get; set; }
		readonly ErrorList _Errors = new ErrorList();
		readonly CommentCollection _Comments = new CommentCollection();
		/// <summary>The errors the parser reports while reading this context.</summary>
		public ErrorList Errors { get { return _Errors; } }
		/// <summary>The comments the parser read, for IntroduceComments to place in the tree.</summary>
		public CommentCollection Comments { get { return _Comments; } }

		/// <summary>
		/// Takes what is not set from the source file: the element parsed into and the roots of
		/// its regions, strings and compiler directives.
		/// </summary>
		public void AutoSetValues() {
			SourceFile file = SourceFile;
			if (file == null)
				return;
			if (Context == null)
				Context = file;
			if (RegionContext == null)
				RegionContext = file.RegionRootNode;
			if (TextStrings == null)
				TextStrings = file.TextStrings;
			if (CompilerDirectiveContext == null)
				CompilerDirectiveContext = file.CompilerDirectiveRootNode;
		}
	}

	/// <summary>
	/// The base of the language parsers. Parse takes the context's roots, then DoParse reads the
	/// text into the element model.
	/// </summary>
	public abstract partial class ParserBase {
		public abstract string Language { get; }
		public abstract bool SupportsFileExtension(string fileExtension);
		protected abstract LanguageElement DoParse(ParserContext parserContext, ISourceReader reader);

		public LanguageElement Parse(ParserContext parserContext, ISourceReader reader) {
			if (parserContext == null)
				throw new ArgumentNullException("parserContext");
			parserContext.AutoSetValues();
			Context = parserContext.Context;
			RegionContext = parserContext.RegionContext;
			TextStrings = parserContext.TextStrings;
			CompilerDirectiveContext = parserContext.CompilerDirectiveContext;
			_ParseErrors = parserContext.Errors;
			LastParsingHasEOF = true;
			return DoParse(parserContext, reader);
		}
		/// <summary>
		/// Whether the last parse read its text to the end. A parser that can stop before the end
		/// sets it in DoParse; the others read the whole text.
		/// </summary>
		public bool LastParsingHasEOF { get; protected set; }
		ErrorList _ParseErrors = new ErrorList();
		/// <summary>The errors of the last parse.</summary>
		public ErrorList ParseErrors { get { return _ParseErrors; } }

		/// <summary>
		/// Puts each comment into the tree under the context: into the innermost element whose
		/// range holds it, before the first child that starts after it.
		/// </summary>
		public virtual void IntroduceComments(LanguageElement context, CommentCollection comments) {
			if (context == null || comments == null)
				return;
			for (int i = 0; i < comments.Count; i++) {
				Comment comment = comments[i] as Comment;
				if (comment == null || comment.Parent != null)
					continue;
				SourcePoint start = comment.Range.Start;
				LanguageElement parent = context.GetChildAt(start) ?? context;
				int index = 0;
				while (index < parent.NodeCount && ((LanguageElement)parent.Nodes[index]).Range.Start <= start)
					index++;
				parent.InsertNode(index, comment);
			}
		}
		/// <summary>
		/// The file node a file of this language is parsed into.
		/// </summary>
		public virtual SourceFile GetSourceFile(string fileName) {
			return new SourceFile(fileName);
		}
		public LanguageElement ParseString(string code) {
			using (SourceStringReader reader = new SourceStringReader(code))
				return Parse(CreateContext(GetSourceFile(string.Empty), reader), reader);
		}
		public LanguageElement ParseFile(string filePath) {
			return ParseFile(filePath, Encoding.Default);
		}
		public LanguageElement ParseFile(string filePath, Encoding encoding) {
			if (!File.Exists(filePath))
				return null;
			using (SourceStringReader reader = new SourceStringReader(filePath, encoding ?? Encoding.Default))
				return Parse(CreateContext(GetSourceFile(filePath), reader), reader);
		}
		static ParserContext CreateContext(SourceFile file, ISourceReader reader) {
			ParserContext context = new ParserContext();
			context.SourceFile = file;
			context.SourceReader = reader;
			return context;
		}
		/// <summary>
		/// The statements of a code fragment, or null for a language without statements.
		/// </summary>
		public virtual NodeList ParseStatements(string code) {
			return null;
		}
		/// <summary>
		/// Parses a file that belongs to no project (a miscellaneous file); a language whose
		/// parse needs no project parses it as any other file.
		/// </summary>
		public virtual LanguageElement ParseMiskFile(ParserContext parserContext, ISourceReader reader) {
			return Parse(parserContext, reader);
		}
		ExpressionParserBase _ExpressionParser;
		/// <summary>
		/// The parser of this language's expressions, made once; null for a language without them.
		/// </summary>
		public ExpressionParserBase ExpressionParser {
			get {
				if (_ExpressionParser == null)
					_ExpressionParser = CreateExpressionParser();
				return _ExpressionParser;
			}
		}
		/// <summary>
		/// A new parser of this language's expressions, or null for a language without them.
		/// </summary>
		public virtual ExpressionParserBase CreateExpressionParser() {
			return null;
		}
		/// <summary>
		/// The inverter of this language's expressions, or null where the default one serves.
		/// </summary>
		public virtual IExpressionInverter CreateExpressionInverter() {
			return null;
		}

		public LanguageElement Context { get; set; }
		public LanguageElement RegionContext { get; set; }
		public TextStringCollection TextStrings { get; set; }
		public LanguageElement CompilerDirectiveContext { get; set; }
	}

	/// <summary>
	/// Reads one expression or type reference of a language on its own (text typed by the user,
	/// a type name held as a string), with the positions of the reader's start.
	/// </summary>
	public abstract class ExpressionParserBase {
		protected ExpressionParserBase(ParserBase parser) {
			Parser = parser;
		}
		/// <summary>The language's parser this expression parser belongs to.</summary>
		public ParserBase Parser { get; private set; }
		public abstract Expression Parse(ISourceReader reader);
		public abstract TypeReferenceExpression ParseTypeReferenceExpression(string expression);
		/// <summary>
		/// The type reference the reader's text names. A language that keeps the reader's start
		/// position overrides this; here the text is read as a string.
		/// </summary>
		public virtual TypeReferenceExpression ParseTypeReferenceExpression(ISourceReader reader) {
			TextReader textReader = reader as TextReader;
			return ParseTypeReferenceExpression(textReader == null ? string.Empty : textReader.ReadToEnd());
		}
	}

	/// <summary>
	/// One token of source text: its position, its type code in the language's token table and
	/// its text.
	/// </summary>
	public partial class Token {
		public Token() {
		}
		/// <summary>A token known by its lines and columns alone; its stream positions stay 0.</summary>
		public Token(int line, int column, int endLine, int endColumn, int type, string value)
			: this(0, 0, line, column, endLine, endColumn, type, value) {
		}
		public Token(int startPosition, int endPosition, int line, int column, int endLine, int endColumn, int type, string value) {
			StartPosition = startPosition;
			EndPosition = endPosition;
			Line = line;
			Column = column;
			EndLine = endLine;
			EndColumn = endColumn;
			Type = type;
			Value = value;
		}

		/// <summary>A copy of the token with the default clone options.</summary>
		public Token Clone() {
			return Clone(ElementCloneOptions.Default);
		}
		public virtual Token Clone(ElementCloneOptions options) {
			Token result = new Token();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected virtual void CloneDataFrom(Token source, ElementCloneOptions options) {
			StartPosition = source.StartPosition;
			EndPosition = source.EndPosition;
			Line = source.Line;
			Column = source.Column;
			EndLine = source.EndLine;
			EndColumn = source.EndColumn;
			Type = source.Type;
			Value = source.Value;
		}

		public int StartPosition { get; set; }
		public int EndPosition { get; set; }
		public int Line { get; set; }
		public int Column { get; set; }
		public int EndLine { get; set; }
		public int EndColumn { get; set; }
		public int Type { get; set; }
		public string Value { get; set; }
		public int Length { get { return EndPosition - StartPosition; } }
		/// <summary>The token's span of lines and columns.</summary>
		public SourceRange Range {
			get { return new SourceRange(Line, Column, EndLine, EndColumn); }
			set {
				Line = value.Start.Line;
				Column = value.Start.Offset;
				EndLine = value.End.Line;
				EndColumn = value.End.Offset;
			}
		}
		/// <summary>The token after this one in a scanner's list of read tokens.</summary>
		public Token Next { get; set; }
	}

	public class TokenCollection : List<Token> {
	}

	/// <summary>
	/// Tokens waiting to be read, first in, first out.
	/// </summary>
	public class TokenQueueBase : Queue<Token> {
	}

	/// <summary>
	/// The token table of a language: which token texts and type codes are keywords, operators,
	/// literals, comments and so on.
	/// </summary>
	public abstract class LanguageTokensBase {
		public abstract bool IsKeyword(string text);
		public abstract bool IsIdentifier(string text);
		public abstract bool IsDirective(int tokenType);
		public abstract bool IsOperator(int tokenType);
		public abstract bool IsStringLiteral(int tokenType);
		public abstract bool IsNumber(int tokenType);
		public abstract bool IsComment(int tokenType);
		public abstract bool IsXmlDocComment(int tokenType);
	}
}
