using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppCompileUnit;
using TelraTro.CppScanner;
using TelraTro.ParsedFileCache;

namespace TelraTro.NewPreprocessor
{
	/// <summary>
	/// The C++ preprocessor the parser hands each directive to. It reads the directive's line,
	/// adds the directive to the file's directive tree (#define, #undef, #if/#ifdef/#ifndef/#elif/
	/// #else/#endif, #include, #pragma, #error, #line, #using/#import), defines and undefines the
	/// compile unit's symbols, skips the text of the groups whose condition is false, and reads
	/// the directives of the files a #include names (their symbols are the unit's from then on).
	/// It also expands macros, for the parser and for the plug-ins.
	/// </summary>
	public class NewCppPreprocessor : CppPreprocessorBase
	{
		const int LineTerminatorKind = 1;
		const int MaxMacroDepth = 64;

		/// <summary>One #if group being read: whether a branch was taken, and whether the current one is.</summary>
		class Condition
		{
			public bool ParentActive;
			public bool BranchTaken;
			public bool Active;
		}

		readonly Stack<Condition> _Conditions = new Stack<Condition>();
		readonly string _FileName;
		CompilerDirective _Root;
		Stack _IncludeStack = new Stack();

		/// <summary>A header the plug-in reads itself: its #include is not followed.</summary>
		public string _StopIncludeFile;

		public NewCppPreprocessor(CompileUnit unit)
			: this(unit, unit == null ? null : unit.Name)
		{
		}
		public NewCppPreprocessor(CompileUnit unit, string fileName)
			: base(unit)
		{
			_FileName = fileName;
		}

		/// <summary>The files being included, innermost on top.</summary>
		public Stack IncludeStack
		{
			get { return _IncludeStack; }
			set { _IncludeStack = value ?? new Stack(); }
		}
		/// <summary>The file parsed: its directives, and the macro uses of its macros' definitions.</summary>
		public SourceFile CppSourceFile { get; set; }
		/// <summary>A plug-in's preprocessing (macro expansion on demand): no directive element is built.</summary>
		public bool IsPlugInMode { get; set; }
		bool Skipping { get { return _Conditions.Count > 0 && !_Conditions.Peek().Active; } }

		public Token PreProcess(Scanner scanner, Token directive)
		{
			return PreProcess(scanner, directive, null);
		}
		/// <summary>
		/// Reads the directive (and the directives after it), and returns the first token that
		/// is neither a directive nor in a group whose condition is false.
		/// </summary>
		public Token PreProcess(Scanner scanner, Token directive, CompilerDirective root)
		{
			_Root = root;
			Token token = directive;
			for (;;)
			{
				if (token.Type == 0)
					return token;
				if (IsDirective(token))
				{
					ReadDirective(scanner, token);
					token = NextToken(scanner);
					continue;
				}
				if (!Skipping)
					return token;
				if (!scanner.HasPeekedTokens)
					scanner.SkipNonPreprocessorSymbols();
				token = NextToken(scanner);
			}
		}
		static Token NextToken(Scanner scanner)
		{
			Token token = scanner.Scan();
			while (token.Type == LineTerminatorKind)
				token = scanner.Scan();
			return token;
		}

		#region Directives
		void ReadDirective(Scanner scanner, Token directive)
		{
			scanner.InIncludeDirective = directive.Type == TokenId.Include;
			scanner.ShouldReturnPpToken = true;
			Token rest = scanner.Scan();
			scanner.InIncludeDirective = false;
			string text = rest.Value == null ? string.Empty : rest.Value.Trim();
			SourceRange range = new SourceRange(directive.Range.Start, rest.Range.End.IsEmpty || rest.Range.End < directive.Range.End ? directive.Range.End : rest.Range.End);
			bool active = !Skipping;
			CompilerDirective element = null;
			switch (directive.Type)
			{
				case TokenId.If:
				case TokenId.Ifdef:
				case TokenId.Ifndef:
					element = OpenCondition(directive, text, active);
					break;
				case TokenId.Elif:
					element = ReadElif(directive, text);
					break;
				case TokenId.Else:
					element = new ElseDirective();
					if (_Conditions.Count == 0)
						SynErr(directive, 188);
					else
						SetBranch(_Conditions.Peek());
					break;
				case TokenId.Endif:
					element = new EndIfDirective();
					if (_Conditions.Count == 0)
						SynErr(directive, 188);
					else
						_Conditions.Pop();
					break;
				default:
					if (active)
						element = ReadControlLine(directive, text, rest);
					break;
			}
			AddDirective(element, range);
		}
		CompilerDirective OpenCondition(Token directive, string text, bool active)
		{
			bool value = active && Evaluate(directive, text);
			Condition condition = new Condition();
			condition.ParentActive = active;
			condition.BranchTaken = value;
			condition.Active = value;
			_Conditions.Push(condition);
			if (directive.Type == TokenId.If)
			{
				IfDirective result = new IfDirective();
				result.Expression = text;
				result.ExpressionValue = value;
				return result;
			}
			string symbol = FirstWord(text);
			if (directive.Type == TokenId.Ifdef)
			{
				IfDefDirective result = new IfDefDirective();
				result.Expression = symbol;
				result.Name = symbol;
				return result;
			}
			IfnDefDirective notDefined = new IfnDefDirective();
			notDefined.Expression = symbol;
			notDefined.Name = symbol;
			return notDefined;
		}
		CompilerDirective ReadElif(Token directive, string text)
		{
			ElifDirective result = new ElifDirective();
			result.Expression = text;
			if (_Conditions.Count == 0)
			{
				SynErr(directive, 188);
				return result;
			}
			Condition condition = _Conditions.Peek();
			bool value = condition.ParentActive && !condition.BranchTaken && Evaluate(directive, text);
			condition.Active = value;
			condition.BranchTaken |= value;
			result.ExpressionValue = value;
			return result;
		}
		/// <summary>#else: the branch is taken when no earlier one was.</summary>
		static void SetBranch(Condition condition)
		{
			condition.Active = condition.ParentActive && !condition.BranchTaken;
			condition.BranchTaken = true;
		}
		/// <summary>The directives that do something where they stand (in a group being compiled).</summary>
		CompilerDirective ReadControlLine(Token directive, string text, Token rest)
		{
			switch (directive.Type)
			{
				case TokenId.Define:
					return ReadDefine(directive, rest);
				case TokenId.Undef:
					UndefDirective undef = new UndefDirective();
					undef.Symbol = FirstWord(text);
					if (undef.Symbol.Length == 0)
						SynErr(directive, 189);
					else if (FileCompileUnit != null)
						FileCompileUnit.UnDefineLocal(undef.Symbol);
					return undef;
				case TokenId.Include:
					return ReadInclude(directive, text);
				case TokenId.Using:
				case TokenId.MSIncludeAs:
					ImportDirective import = new ImportDirective();
					import.Name = Unquote(text);
					return import;
				case TokenId.Pragma:
					PragmaDirective pragma = new PragmaDirective();
					pragma.Text = text;
					pragma.Name = FirstWord(text);
					return pragma;
				case TokenId.Error:
					ErrorDirective error = new ErrorDirective();
					error.Expression = text;
					return error;
				case TokenId.Line:
					LineDirective line = new LineDirective();
					string[] parts = text.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
					int number;
					if (parts.Length > 0 && int.TryParse(parts[0], out number))
						line.LineNumber = number;
					if (parts.Length > 1)
						line.FileName = Unquote(parts[1]);
					return line;
			}
			return null;
		}
		/// <summary>
		/// #define NAME, #define NAME text, #define NAME(a, b) text (a function-like macro: the
		/// parenthesis right after the name).
		/// </summary>
		CompilerDirective ReadDefine(Token directive, Token rest)
		{
			string line = rest.Value ?? string.Empty;
			int i = 0;
			while (i < line.Length && char.IsWhiteSpace(line[i]))
				i++;
			int nameStart = i;
			while (i < line.Length && (char.IsLetterOrDigit(line[i]) || line[i] == '_' || line[i] == '$'))
				i++;
			string name = line.Substring(nameStart, i - nameStart);
			if (name.Length == 0)
			{
				SynErr(directive, 191);
				return null;
			}
			DefineDirective result = new DefineDirective();
			result.Name = name;
			result.NameRange = new SourceRange(rest.Line, rest.Column + nameStart, rest.Line, rest.Column + i);
			if (i < line.Length && line[i] == '(')
			{
				int close = line.IndexOf(')', i);
				if (close < 0)
				{
					SynErr(directive, 192);
					close = line.Length;
				}
				result.Params = new ParamsStringCollection();
				foreach (string parameter in line.Substring(i + 1, Math.Max(0, close - i - 1)).Split(','))
					if (parameter.Trim().Length > 0)
						result.Params.Add(parameter.Trim());
				i = Math.Min(close + 1, line.Length);
			}
			int bodyStart = i;
			while (bodyStart < line.Length && char.IsWhiteSpace(line[bodyStart]))
				bodyStart++;
			string body = CommentRemovingHelper.RemoveCommentsFromMacro(line.Substring(bodyStart)).Trim();
			if (body.Length > 0)
				result.Expression = body;
			if (FileCompileUnit != null)
			{
				DefineBase define;
				if (result.Params != null)
					define = new DefineMacro(body, result.Params);
				else if (body.Length > 0)
					define = new DefineConst(body);
				else
					define = new DefineBase(name);
				define.DefinitionStartPoint = new SourcePoint(rest.Line, rest.Column + bodyStart);
				FileCompileUnit.DefineLocal(GlobalStringStorage.Intern(name), define, result.NameRange, CurrentFile);
			}
			return result;
		}
		static string FirstWord(string text)
		{
			string[] words = text.Split(new[] { ' ', '\t', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
			return words.Length == 0 ? string.Empty : words[0];
		}
		static string Unquote(string text)
		{
			text = text.Trim();
			if (text.Length >= 2 && (text[0] == '"' || text[0] == '<'))
			{
				int close = text.IndexOf(text[0] == '"' ? '"' : '>', 1);
				if (close > 0)
					return text.Substring(1, close - 1);
			}
			return text;
		}
		/// <summary>The directive goes to the file's directive tree (not a header's, nor a plug-in's reading).</summary>
		void AddDirective(CompilerDirective element, SourceRange range)
		{
			if (element == null || _Root == null || IsPlugInMode || _IncludeStack.Count > 0)
				return;
			element.SetRange(range);
			_Root.AddNode(element);
		}
		/// <summary>The file the directives being read stand in.</summary>
		string CurrentFile
		{
			get { return _IncludeStack.Count > 0 ? (string)_IncludeStack.Peek() : _FileName ?? string.Empty; }
		}
		#endregion

		#region #include
		/// <summary>
		/// #include "file" or &lt;file&gt;: the file is looked for beside the including one (for
		/// "file"), then in the unit's and the project's include folders. Its directives are read
		/// (its symbols become the unit's), and the unit records it.
		/// </summary>
		CompilerDirective ReadInclude(Token directive, string text)
		{
			IncludeDirective result = new IncludeDirective();
			result.IsSystemFile = text.StartsWith("<");
			result.Name = Unquote(text);
			if (result.Name.Length == 0)
			{
				SynErr(directive, 189);
				return result;
			}
			string path = FindIncludeFile(result.Name, result.IsSystemFile);
			if (path != null)
				Include(path);
			return result;
		}
		string FindIncludeFile(string name, bool isSystemFile)
		{
			List<string> folders = new List<string>();
			if (!isSystemFile && !string.IsNullOrEmpty(CurrentFile))
				folders.Add(Path.GetDirectoryName(CurrentFile));
			CompileUnit unit = FileCompileUnit;
			if (unit != null)
			{
				foreach (string folder in unit.AdditionalIncludeDirectories)
					folders.Add(folder);
				if (unit.Owner != null)
				{
					foreach (string folder in unit.Owner.UserPathFileList)
						folders.Add(folder);
					foreach (string folder in unit.Owner.SystemPathFileList)
						folders.Add(folder);
				}
			}
			foreach (string folder in folders)
			{
				if (string.IsNullOrEmpty(folder))
					continue;
				try
				{
					string candidate = Path.GetFullPath(Path.Combine(folder, name));
					if (File.Exists(candidate))
						return candidate;
				}
				catch (ArgumentException)
				{
				}
			}
			return null;
		}
		void Include(string path)
		{
			if (_IncludeStack.Contains(path) || _IncludeStack.Count >= MaxMacroDepth || string.Equals(path, _StopIncludeFile, StringComparison.OrdinalIgnoreCase))
				return;
			CompileUnit unit = FileCompileUnit;
			ParsedFile parsedFile = new ParsedFile(path);
			parsedFile.FileWasParsedFromCpp = true;
			FileInfo info = new FileInfo(path);
			parsedFile.Length = info.Length;
			parsedFile.LastWriteTime = info.LastWriteTime;
			Hashtable before = unit == null ? null : (Hashtable)unit.Defines.Clone();
			int depth = _Conditions.Count;
			_IncludeStack.Push(path);
			try
			{
				using (SourceStringReader reader = new SourceStringReader(File.ReadAllText(path)))
				{
					Scanner scanner = new Scanner(reader);
					scanner.ShouldSkipCommentAdding = true;
					for (Token token = NextToken(scanner); token.Type != 0; token = NextToken(scanner))
						if (IsDirective(token) || Skipping)
							PreProcess(scanner, token, _Root);
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				_IncludeStack.Pop();
				while (_Conditions.Count > depth)
					_Conditions.Pop();
			}
			if (unit == null)
				return;
			foreach (DictionaryEntry entry in unit.Defines)
				if (before == null || before[entry.Key] != entry.Value)
					parsedFile.DeclaredSymbols[entry.Key] = entry.Value;
			unit.AddInclude(parsedFile);
			if (unit.Owner != null && unit.Owner.ParsedFiles != null)
				unit.Owner.ParsedFiles.AddParsedFile(parsedFile);
		}
		#endregion

		#region Conditions
		/// <summary>The value of an #if's, #elif's or #ifdef's condition; a wrong expression is false.</summary>
		bool Evaluate(Token directive, string text)
		{
			if (directive.Type == TokenId.Ifdef || directive.Type == TokenId.Ifndef)
			{
				string symbol = FirstWord(text);
				bool defined = FileCompileUnit != null && symbol.Length > 0 && FileCompileUnit.IsDefinedLocal(symbol);
				return directive.Type == TokenId.Ifdef ? defined : !defined;
			}
			ConditionEvaluator evaluator = new ConditionEvaluator(this, directive);
			return evaluator.Evaluate(text) != 0;
		}

		/// <summary>
		/// An #if expression: integers, characters, defined(X) and defined X, macros (by their
		/// value; an unknown name is 0), and C's operators, with C's precedence.
		/// </summary>
		class ConditionEvaluator
		{
			readonly NewCppPreprocessor _Owner;
			readonly Token _Directive;
			List<Token> _Tokens;
			int _Index;
			int _Depth;
			bool _Failed;

			public ConditionEvaluator(NewCppPreprocessor owner, Token directive)
			{
				_Owner = owner;
				_Directive = directive;
			}
			public long Evaluate(string text)
			{
				_Tokens = Tokenize(text);
				_Index = 0;
				long value = Conditional();
				if (Current.Type != 0 && !_Failed)
					Fail(194);
				return _Failed ? 0 : value;
			}
			static List<Token> Tokenize(string text)
			{
				List<Token> result = new List<Token>();
				Scanner scanner = new Scanner(new SourceStringReader(text));
				scanner.IsPreprocessorDeclaration = true;
				for (Token token = scanner.Scan(); token.Type != 0; token = scanner.Scan())
					if (token.Type != LineTerminatorKind)
						result.Add(token);
				return result;
			}
			Token Current { get { return _Index < _Tokens.Count ? _Tokens[_Index] : EndToken; } }
			static readonly Token EndToken = new Token();
			bool Accept(int kind)
			{
				if (Current.Type != kind)
					return false;
				_Index++;
				return true;
			}
			void Fail(int n)
			{
				if (!_Failed)
					_Owner.SynErr(_Directive, n);
				_Failed = true;
			}

			long Conditional()
			{
				long condition = Binary(0);
				if (!Accept(28))
					return condition;
				long whenTrue = Conditional();
				if (!Accept(16))
					Fail(194);
				long whenFalse = Conditional();
				return condition != 0 ? whenTrue : whenFalse;
			}
			/// <summary>The binary operators, lowest precedence first.</summary>
			static readonly int[][] _Levels = {
				new[] { 48 }, new[] { 47 }, new[] { 23 }, new[] { 26 }, new[] { 22 }, new[] { 43, 44 },
				new[] { 29, 30, 45, 46 }, new[] { 39, 40 }, new[] { 17, 18 }, new[] { 19, 20, 21 } };
			long Binary(int level)
			{
				if (level == _Levels.Length)
					return Unary();
				long left = Binary(level + 1);
				for (;;)
				{
					int kind = Current.Type;
					if (Array.IndexOf(_Levels[level], kind) < 0)
						return left;
					_Index++;
					long right = Binary(level + 1);
					left = Apply(kind, left, right);
				}
			}
			static long Apply(int kind, long left, long right)
			{
				switch (kind)
				{
					case 48: return left != 0 || right != 0 ? 1 : 0;
					case 47: return left != 0 && right != 0 ? 1 : 0;
					case 23: return left | right;
					case 26: return left ^ right;
					case 22: return left & right;
					case 43: return left == right ? 1 : 0;
					case 44: return left != right ? 1 : 0;
					case 29: return left > right ? 1 : 0;
					case 30: return left < right ? 1 : 0;
					case 45: return left <= right ? 1 : 0;
					case 46: return left >= right ? 1 : 0;
					case 39: return left << (int)right;
					case 40: return left >> (int)right;
					case 17: return left + right;
					case 18: return left - right;
					case 19: return left * right;
					case 20: return right == 0 ? 0 : left / right;
					default: return right == 0 ? 0 : left % right;
				}
			}
			long Unary()
			{
				if (Accept(24))
					return Unary() == 0 ? 1 : 0;
				if (Accept(25))
					return ~Unary();
				if (Accept(18))
					return -Unary();
				if (Accept(17))
					return Unary();
				return Primary();
			}
			long Primary()
			{
				Token token = Current;
				if (Accept(12))
				{
					long value = Conditional();
					if (!Accept(13))
						Fail(195);
					return value;
				}
				if (token.Type == 2 || token.Type == 4)
				{
					_Index++;
					return Literal(token.Value);
				}
				if (token.Type == 86 || token.Type == 69)
				{
					_Index++;
					return token.Type == 86 ? 1 : 0;
				}
				if (IsWord(token.Value))
				{
					_Index++;
					if (token.Value == "defined")
						return Defined();
					return MacroValue(token.Value);
				}
				Fail(195);
				return 0;
			}
			static bool IsWord(string text)
			{
				return !string.IsNullOrEmpty(text) && (char.IsLetter(text[0]) || text[0] == '_');
			}
			long Defined()
			{
				bool parenthesized = Accept(12);
				Token name = Current;
				if (!IsWord(name.Value))
				{
					Fail(195);
					return 0;
				}
				_Index++;
				if (parenthesized && !Accept(13))
					Fail(195);
				CompileUnit unit = _Owner.FileCompileUnit;
				return unit != null && unit.IsDefinedLocal(name.Value) ? 1 : 0;
			}
			/// <summary>A macro's value is its definition's; a name that is no macro is 0.</summary>
			long MacroValue(string name)
			{
				CompileUnit unit = _Owner.FileCompileUnit;
				DefineConst define = unit == null ? null : unit.ReturnDefineLocal(name) as DefineConst;
				if (define == null || _Depth > MaxMacroDepth)
					return 0;
				ConditionEvaluator inner = new ConditionEvaluator(_Owner, _Directive);
				inner._Depth = _Depth + 1;
				return inner.Evaluate(define.ConstantDefinition);
			}
			/// <summary>An integer literal (decimal, 0x hexadecimal, 0 octal, suffixes passed) or a character's code.</summary>
			static long Literal(string text)
			{
				if (text.StartsWith("'") || text.StartsWith("L'"))
				{
					int quote = text.IndexOf('\'');
					if (quote + 2 < text.Length && text[quote + 1] == '\\')
						return EscapedCharacter(text[quote + 2]);
					return quote + 1 < text.Length ? text[quote + 1] : 0;
				}
				string digits = text.ToLowerInvariant().TrimEnd('u', 'l');
				int suffix = digits.IndexOf("i64");
				if (suffix >= 0)
					digits = digits.Substring(0, suffix);
				try
				{
					if (digits.StartsWith("0x"))
						return Convert.ToInt64(digits.Substring(2), 16);
					if (digits.Length > 1 && digits[0] == '0')
						return Convert.ToInt64(digits, 8);
					return Convert.ToInt64(digits, 10);
				}
				catch (FormatException)
				{
					return 0;
				}
				catch (OverflowException)
				{
					return 0;
				}
			}
			static long EscapedCharacter(char c)
			{
				switch (c)
				{
					case 'n': return '\n';
					case 't': return '\t';
					case 'r': return '\r';
					case '0': return 0;
					default: return c;
				}
			}
		}
		#endregion

		#region Macros
		/// <summary>
		/// The tokens a macro use at name expands to, for the parser: null when the name is no
		/// macro (or a function-like one not followed by '('). The use's arguments are read from
		/// the scanner.
		/// </summary>
		public Queue ExpandMacro(Token name, Scanner scanner)
		{
			return Expand(name, scanner, false);
		}
		/// <summary>The same, keeping the tokens' ranges in the definition (to know where spaces stood).</summary>
		public Queue ExpandMacroWithSaveRanges(bool saveRanges, Token name, Scanner scanner)
		{
			return Expand(name, scanner, saveRanges);
		}
		Queue Expand(Token name, Scanner scanner, bool saveRanges)
		{
			CompileUnit unit = FileCompileUnit;
			if (name == null || unit == null || scanner == null)
				return null;
			DefineBase define = unit.ReturnDefineLocal(name.Value);
			if (!(define is DefineConst) && !(define is DefineMacro))
				return null;
			NodeList tokens = new NodeList();
			tokens.Add(name);
			int scanned = 0;
			if (define is DefineMacro && !ReadArguments(scanner, tokens, out scanned))
				return null;
			MacroTokenProviderList provider = new MacroTokenProviderList(tokens, unit);
			provider.Index = 1;
			MacroState state = new MacroState();
			state.SourceFile = CppSourceFile;
			state.SetDummyRange = !saveRanges;
			MacroHelper helper = new MacroHelper(unit);
			helper.SourceFile = CppSourceFile;
			helper.SetMacroRanges = saveRanges;
			ArrayList expansion = helper.GetTokensFromMacro(name, provider, state);
			if (expansion == null)
				return null;
			for (int i = 0; i < scanned; i++)
				scanner.Scan();
			Queue result = new Queue();
			foreach (Token token in expansion)
				if (token != null && token.Type != 0)
					result.Enqueue(token);
			return result;
		}
		/// <summary>
		/// The arguments of a function-like macro's use, '(' to the ')' that closes it, looked at
		/// through the scanner's peeking; scanned counts the tokens (line ends too) to pass.
		/// </summary>
		static bool ReadArguments(Scanner scanner, NodeList tokens, out int scanned)
		{
			scanned = 0;
			scanner.ResetPeek();
			Token token = scanner.Peek();
			scanned++;
			while (token.Type == LineTerminatorKind)
			{
				token = scanner.Peek();
				scanned++;
			}
			if (token.Type != 12)
				return false;
			int depth = 0;
			for (;;)
			{
				if (token.Type != LineTerminatorKind)
					tokens.Add(token);
				if (token.Type == 12)
					depth++;
				else if (token.Type == 13 && --depth == 0)
					return true;
				if (token.Type == 0 || IsDirective(token))
					return false;
				token = scanner.Peek();
				scanned++;
			}
		}
		#endregion
	}
}
