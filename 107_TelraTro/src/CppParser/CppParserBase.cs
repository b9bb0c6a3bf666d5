using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppCompileUnit;
using TelraTro.CppScanner;
using TelraTro.NewPreprocessor;
using TelraTro.ParsedFileCache;

namespace TelraTro.CppParser
{
	/// <summary>
	/// The base of the C++ parser's productions (ParserCpp): the token lookahead (la, the next
	/// token; tToken, the last one read), syntax errors and their recovery, the stack of elements
	/// the productions add to (Context), and the parse's state: the compile unit and its
	/// preprocessor, the file, and what the productions keep between calls (attributes read
	/// before a declaration, the current access label, the generic modifier being read).
	/// </summary>
	public abstract partial class CppParserBase : ParserBase
	{
		const int MinErrDist = 2;
		const int LineTerminatorKind = 1;

		protected Token la;
		protected Token tToken;
		protected Scanner scanner;
		/// <summary>Tokens read since the last syntax error; an error closer than two tokens is not reported.</summary>
		protected int errDist = MinErrDist;
		/// <summary>The number of the grammar's last token kind (the set table has one column more).</summary>
		protected int maxTokens;
		/// <summary>The grammar's token sets, by number and token kind (StartOf).</summary>
		protected bool[,] set;
		protected ParserErrorsBase parserErrors;

		readonly Stack _Contexts = new Stack();
		LanguageElement _RootNode;

		protected CompileUnit _CompileUnit;
		protected string _FileName;
		protected ISourceReader _Reader;
		protected NewCppPreprocessor _Preprocessor;
		protected ParsedFile _ParsedFile;
		/// <summary>True while an include file is read for what it declares: method bodies are skipped.</summary>
		protected bool _IncludeFilesParsing;
		readonly Stack _IncludeFileStack = new Stack();
		bool _ParseAsNativeCode;

		// State the productions keep between calls.
		protected LanguageElementCollection _Attributes;
		protected GenericModifier _GenericModifier;
		protected bool _InTemplateArguments;
		protected bool _IsAttributeContext;
		protected bool _IsClassOperator;
		protected bool _IsConversionOperator;
		protected bool _IsGenericContext;
		protected Token _InitOnlyToken;
		protected Token _LiteralToken;
		protected Token _StaticToken;
		protected Token _VirtualToken;
		protected MethodType _MethodType;
		protected SourceRange _MethodTypeRange;
		/// <summary>The access label in force in each type body being read (its token and visibility), innermost on top.</summary>
		protected Stack _MemberVisibilities = new Stack();
		protected Stack _VisibilityTokens = new Stack();
		/// <summary>The storage class written before the type of the declaration being read, and its range.</summary>
		public SourceRange StorageClassRange = SourceRange.Empty;
		public string StorageClassSpecifierString = string.Empty;
		Token _FirstExpressionToken;

		public override string Language { get { return "C/C++"; } }
		public override bool SupportsFileExtension(string fileExtension)
		{
			switch ((fileExtension ?? string.Empty).ToLowerInvariant())
			{
				case ".cpp":
				case ".c":
				case ".cc":
				case ".cxx":
				case ".h":
				case ".hh":
				case ".hpp":
				case ".hxx":
				case ".inl":
					return true;
			}
			return false;
		}
		public override ExpressionParserBase CreateExpressionParser()
		{
			return new CppExpressionParser(this);
		}

		/// <summary>Reads the next token into la, with the preprocessor's and macros' work done.</summary>
		protected abstract void Get();
		protected virtual void HandlePragmas()
		{
		}
		protected abstract bool IsKeyword(int type);
		/// <summary>Parses one expression of the compile unit's code.</summary>
		public abstract Expression ParseExpression(CompileUnit unit, ISourceReader reader);

		#region Tokens and errors
		protected Scanner CppScanner { get { return scanner; } }

		protected bool StartOf(int s)
		{
			int kind = la == null ? 0 : la.Type;
			if (kind < 0 || kind > maxTokens)
				kind = maxTokens;
			return set[s, kind];
		}
		protected void Expect(int n)
		{
			if (la.Type == n)
				Get();
			else if (!SplitShiftRight(n))
				SynErr(n);
		}
		/// <summary>Expects a token that may be missing: without it, tokens are skipped until one of the follow set.</summary>
		protected void ExpectWeak(int n, int follow)
		{
			if (la.Type == n)
				Get();
			else
			{
				SynErr(n);
				while (!StartOf(follow))
					Get();
			}
		}
		/// <summary>
		/// A separator that may be missing: true when the repetition goes on (the separator read,
		/// or a token that starts the next item).
		/// </summary>
		protected bool WeakSeparator(int n, int syFol, int repFol)
		{
			if (la.Type == n)
			{
				Get();
				return true;
			}
			if (StartOf(repFol))
				return false;
			SynErr(n);
			while (!(StartOf(syFol) || StartOf(repFol) || la.Type == 0))
				Get();
			return StartOf(syFol);
		}
		protected void SynErr(int n)
		{
			if (errDist >= MinErrDist && parserErrors != null && la != null)
				parserErrors.SynErr(la.Line, la.Column, n);
			errDist = 0;
		}
		protected void SemErr(string message)
		{
			if (errDist >= MinErrDist && parserErrors != null && tToken != null)
				parserErrors.SemErr(tToken.Line, tToken.Column, message);
			errDist = 0;
		}

		/// <summary>
		/// The token after the last one peeked at, passing line ends. A directive is not looked
		/// past: its line is the preprocessor's to read when the directive is scanned.
		/// </summary>
		protected Token Peek()
		{
			Token token = scanner.Peek();
			while (token.Type == LineTerminatorKind)
				token = scanner.Peek();
			return token;
		}
		protected void ResetPeek()
		{
			scanner.ResetPeek();
		}
		/// <summary>Line ends mean nothing to the grammar: they are passed.</summary>
		protected void SkipLineTerminators()
		{
			while (la != null && la.Type == LineTerminatorKind)
				la = scanner.Scan();
		}
		protected static bool IsPreprocessorDirective(Token token)
		{
			return token != null && token.Type >= TokenId.If && token.Type <= TokenId.MSIncludeAs;
		}
		/// <summary>Records the first token of an expression, where its recovery starts.</summary>
		protected void UpdateFirstExpressionToken(Token token)
		{
			_FirstExpressionToken = token;
		}
		/// <summary>
		/// A token that can stand in no C++ code (a stray '#' or backslash a macro left) after an
		/// expression that consumed something is passed over.
		/// </summary>
		protected bool ShouldSkipBadToken(Token token)
		{
			if (token == null || token == _FirstExpressionToken)
				return false;
			return token.Type == TokenId.Backslash || token.Type >= 146 && token.Type <= 148;
		}
		/// <summary>The kinds that can name something (identifiers and C++/CLI's context keywords).</summary>
		protected static bool IsIdentifier(int type)
		{
			switch (type)
			{
				case 6:
				case 97:
				case 145:
				case 171:
				case 172:
				case 175:
				case 180:
				case 182:
				case 183:
				case 201:
					return true;
			}
			return false;
		}
		/// <summary>True for the operators that end a token: no macro argument is pasted to them (##).</summary>
		public static bool IsDelimiterOperator(int type)
		{
			return type == 7 || type >= 10 && type <= 13 || type == 15 || type == 16;
		}
		#endregion

		#region Context
		/// <summary>The element the parse started in: the file, or the element parsed again.</summary>
		protected LanguageElement RootNode { get { return _RootNode; } }

		/// <summary>Starts a parse in the element given: the productions add to it.</summary>
		protected void SetRootNode(LanguageElement context)
		{
			ResetState();
			_RootNode = context;
			Context = context;
			PrepareSourceFile(context as SourceFile);
		}
		protected void OpenRootContext(string path)
		{
			OpenRootContext(new SourceFile(path ?? string.Empty));
		}
		protected void OpenRootContext(SourceFile file)
		{
			SetRootNode(file);
		}
		/// <summary>A parse of a compile unit reads into the file the unit names.</summary>
		protected void OpenRootContext(CompileUnit unit)
		{
			OpenRootContext(unit == null ? null : unit.Name);
		}
		/// <summary>The file's directives are collected under its directive root, made here when it has none.</summary>
		void PrepareSourceFile(SourceFile file)
		{
			if (parserErrors != null)
				parserErrors.Errors = ParseErrors;
			if (file == null)
				return;
			if (file.CompilerDirectiveRootNode == null)
			{
				CompilerDirective root = new CompilerDirective();
				root.SetParent(file);
				file.CompilerDirectiveRootNode = root;
			}
			if (TextStrings == null)
				TextStrings = file.TextStrings ?? (file.TextStrings = new TextStringCollection());
		}
		void ResetState()
		{
			_Contexts.Clear();
			_MemberVisibilities.Clear();
			_VisibilityTokens.Clear();
			_IncludeFileStack.Clear();
			_Attributes = null;
			_GenericModifier = null;
			_InTemplateArguments = false;
			_IsAttributeContext = false;
			_IsGenericContext = false;
			_IsClassOperator = false;
			_IsConversionOperator = false;
			StorageClassRange = SourceRange.Empty;
			StorageClassSpecifierString = string.Empty;
			errDist = MinErrDist;
			_MacroNames.Clear();
		}
		/// <summary>Adds the element to the current context and makes it the current one.</summary>
		protected void OpenContext(LanguageElement element)
		{
			if (element == null)
				return;
			AddNode(element);
			_Contexts.Push(Context);
			Context = element;
		}
		protected void CloseContext()
		{
			if (_Contexts.Count > 0)
				Context = (LanguageElement)_Contexts.Pop();
		}
		protected void AddNode(LanguageElement element)
		{
			if (Context != null && element != null)
				Context.AddNode(element);
		}
		protected void AddDetailNode(LanguageElement element)
		{
			if (Context != null && element != null)
				Context.AddDetailNode(element);
		}
		/// <summary>The root element ends where the text ends; a file starts at its first line.</summary>
		protected void SetContextEnd(SourcePoint end)
		{
			if (_RootNode == null)
				return;
			SourcePoint start = _RootNode.Range.Start;
			if (_RootNode is SourceFile || start.IsEmpty)
				start = new SourcePoint(1, 1);
			_RootNode.SetRange(new SourceRange(start, end));
		}
		protected void ReadBlockStart(SourceRange range)
		{
			DelimiterCapableBlock block = Context as DelimiterCapableBlock;
			if (block != null)
				block.SetBlockStart(range);
		}
		protected void ReadBlockEnd(SourceRange range)
		{
			DelimiterCapableBlock block = Context as DelimiterCapableBlock;
			if (block != null)
				block.SetBlockEnd(range);
		}
		/// <summary>Drops what a parse holds once it is over, the elements built aside.</summary>
		protected void CleanUpParser()
		{
			_Contexts.Clear();
			_MemberVisibilities.Clear();
			_VisibilityTokens.Clear();
			_Attributes = null;
			_GenericModifier = null;
			_Preprocessor = null;
			_Reader = null;
			scanner = null;
			la = null;
			tToken = null;
			_FirstExpressionToken = null;
		}
		/// <summary>The comments the scanner collected.</summary>
		protected CommentCollection Comments { get { return scanner == null ? null : scanner.Comments; } }
		/// <summary>Puts each comment into the element it stands in, before the element that follows it.</summary>
		protected void BindComments()
		{
			IntroduceComments(_RootNode, Comments);
		}
		/// <summary>Collects a string literal of the text in the file's strings.</summary>
		protected void AddTextString(Token token)
		{
			if (token == null || TextStrings == null)
				return;
			TextString text = new TextString();
			text.Name = token.Value;
			text.SetRange(token.Range);
			TextStrings.Add(text);
		}
		#endregion

		#region Ranges
		static SourceRange RangeOf(object item)
		{
			if (item is SourceRange)
				return (SourceRange)item;
			Token token = item as Token;
			if (token != null)
				return token.Range;
			LanguageElement element = item as LanguageElement;
			if (element != null)
				return element.Range;
			return SourceRange.Empty;
		}
		/// <summary>The range that covers the items (tokens, elements or ranges); what has none adds nothing.</summary>
		protected SourceRange GetRange(object first, object last)
		{
			return SourceRange.Union(RangeOf(first), RangeOf(last));
		}
		protected SourceRange GetRange(object item)
		{
			return RangeOf(item);
		}
		/// <summary>The first range widened by the second, in either order.</summary>
		protected SourceRange AdditionRange(object first, object second)
		{
			return GetRange(first, second);
		}
		#endregion

		#region Compile unit and file
		public CompileUnit CompileUnit { get { return _CompileUnit; } }
		public string FileName { get { return _FileName; } }
		/// <summary>Whether the last parse read its text to the end.</summary>
		public bool LastParsingHasEOF { get; protected set; }
		/// <summary>The include files the preprocessor is in, innermost on top.</summary>
		protected Stack IncludeFileStack { get { return _IncludeFileStack; } }

		/// <summary>
		/// The compile unit of the file parsed: the project's one for the file (C++ projects keep
		/// them), else a unit of its own.
		/// </summary>
		protected CompileUnit GetCompileUnit(ParserContext parserContext)
		{
			SourceFile file = parserContext == null ? null : parserContext.SourceFile;
			string name = file == null ? string.Empty : file.Name ?? string.Empty;
			CppProjectElement project = file == null ? null : file.Project as CppProjectElement;
			CompileUnit unit = null;
			if (project != null)
				unit = project.CompileUnitManager.GetCompileUnit(name) ?? project.CompileUnitManager.AddIfNeeded(name);
			if (unit == null)
				unit = new CompileUnit(project == null ? new CompileUnitManager() : project.CompileUnitManager, name);
			return unit;
		}
		/// <summary>Native C++ (a project compiled without /clr) has no C++/CLI keywords made of words.</summary>
		protected void CheckForParseAsNativeCode(ParserContext parserContext)
		{
			SourceFile file = parserContext == null ? null : parserContext.SourceFile;
			ProjectElement project = file == null ? null : file.Project as ProjectElement;
			_ParseAsNativeCode = project != null && project.HasNativeCompileOptions;
		}
		/// <summary>The cached record of the file, when the compile unit's project keeps one.</summary>
		protected void GetParsedFile(string fileName)
		{
			FilesCache cache = _CompileUnit == null || _CompileUnit.Owner == null ? null : _CompileUnit.Owner.ParsedFiles;
			_ParsedFile = cache == null ? null : cache.GetParsedFile(fileName);
		}
		/// <summary>Records a type the code declares, so that later code can tell its name for a type.</summary>
		protected void DeclareType(string name, LanguageElement context)
		{
			if (string.IsNullOrEmpty(name) || _CompileUnit == null)
				return;
			_CompileUnit.DeclaredTypes.AddType(new TypeInformation(name, context));
		}
		/// <summary>A namespace's name qualifies names as a type's does.</summary>
		protected void AddNamespaceToDeclaredList(Namespace ns)
		{
			if (ns != null)
				DeclareType(ns.Name, ns.Parent);
		}
		/// <summary>True when the name is a type (or namespace) the code declared so far.</summary>
		protected bool IsDeclaredType(string name)
		{
			return _CompileUnit != null && !string.IsNullOrEmpty(name) && _CompileUnit.DeclaredTypes.GetType(name, Context) != null;
		}
		#endregion
	}
}
