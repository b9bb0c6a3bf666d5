/*
 * Expands C/C++ preprocessor macros for a compile unit into lists of tokens. A token is looked up
 * among the compile unit's local defines. An object-like define has its body scanned and
 * rescanned. For a function-like define, the call's arguments are first read from the caller's
 * provider up to the closing parenthesis, then substituted into the body, handling # stringizing
 * and ## pasting, and the result is rescanned. During rescanning, nested expansions are inserted
 * back into a provider to be scanned again. Two things stop a macro from expanding inside itself:
 * a stack of names whose expansion is in progress, and a snapshot of that stack stored on each
 * emitted token. Optionally, macro usages inside definitions are recorded in a source file, and
 * the columns of produced tokens are remapped onto the span of the original invocation.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppCompileUnit;
using TelraTro.CppScanner;

namespace TelraTro.NewPreprocessor
{
	public class MacroHelper
	{
		/// <summary>
		/// Compile unit used to look up local defines and, through its owner, the project for
		/// finding source files.
		/// </summary>
		private CompileUnit _CompileUnit;
		/// <summary>
		/// Names of macros whose expansion is in progress, innermost on top; each expansion pushes
		/// its name and pops it in a finally block, and any name found here is not expanded again.
		/// </summary>
		private Stack _OwnerNamesStack;
		
		/// <summary>
		/// Target file for recorded macro ranges; GetSourceFile also returns it directly when its
		/// path matches a definition's path.
		/// </summary>
		SourceFile _SourceFile;
		/// <summary>
		/// Paths of the definitions being expanded, pushed and popped in step with the owner names
		/// stack.
		/// </summary>
		private Stack _CurrentFileName;

		/// <summary>
		/// Static, so one count is shared by every instance; only function-like expansions change
		/// it, and above 1000 such an expansion returns null.
		/// </summary>
		private static int _NestingLevel;

		/// <summary>
		/// When true, macro usages inside definitions are recorded in SourceFile; the value is also
		/// passed to IsNextParenOpen.
		/// </summary>
		public bool SetMacroRanges = false;

		public SourceFile SourceFile
		{
			get { return _SourceFile; }

			set { _SourceFile = value; }
		}

		public MacroHelper(CompileUnit cm)
		{
			_CompileUnit = cm;

			// Both stacks are created here, so pushes and Contains checks never see null after
			// construction.
			Reset();
		}

		/// <summary>
		/// Replaces both stacks with empty ones, discarding the state of any interrupted expansion.
		/// </summary>
		public void Reset()
		{
			_OwnerNamesStack = new Stack();

			_CurrentFileName = new Stack();
		}

		/// <summary>
		/// Arguments are read first, which consumes them and the closing parenthesis from the
		/// caller's provider and sets ms.EndMacroOffset, before the body provider is built,
		/// substituted and rescanned.
		/// </summary>
		private ArrayList GetTokensFromMacro(MacroTokenProviderList provider,
			DefineMacro defineMacro, MacroState ms, string tokenName)
		{
			ParamsStringCollection queueParameters = defineMacro.Params;

			Hashtable macroArgumentValues = null;

			macroArgumentValues = GetMacroArgumentValues(provider, defineMacro, ms);

			MacroTokenProviderList macroProvider = GetProviderFromDefineMacro(defineMacro, ms);

			if (macroProvider == null)
			{
				return null;	
			}

			// This runs before the pushes below, so the path it compares against SourceFile is the
			// enclosing definition's, not this one's.
			SetMacroRangesInSourceFile(defineMacro);

			OwnerNamesStack.Push(tokenName);
			_CurrentFileName.Push(defineMacro.Path);

			try
			{
				// The counter is decremented in the finally block, so the early null return at the
				// limit still leaves it balanced.
				_NestingLevel++;
				if (_NestingLevel > 1000)
				{
					return null;
				}
				// Substitution rewrites the body provider in place; the rescan below then reads
				// the substituted tokens.
				ParamSubstitution(macroProvider, queueParameters, macroArgumentValues, ms);

				return GetTokensFromMacro(macroProvider, queueParameters, ms);	
			}
			finally
			{
				OwnerNamesStack.Pop();
				_CurrentFileName.Pop();

				_NestingLevel--;
			}
		}

		/// <summary>
		/// Records macros used inside a definition's text in that definition's source file, only
		/// when SetMacroRanges is on and SourceFile is set. With an empty path stack (a top-level
		/// expansion) no path check is made; otherwise the innermost expanding definition must
		/// belong to SourceFile.
		/// </summary>
		private void SetMacroRangesInSourceFile(DefineBase defineBase)
		{
			if (!SetMacroRanges)
				return;

			if (SourceFile == null)
				return;

			//CHECK FILENAME:
			if (_CurrentFileName != null && _CurrentFileName.Count > 0)
			{
				object filename = _CurrentFileName.Peek();

				if (filename == null)
				{
					return;
				}

				if (SourceFile.FilePath != (string) filename)
				{
					return;
				}
			}

			if (defineBase == null || defineBase.ConstantDefinition == null)
				return;

			SourceFile sourceFile = GetSourceFile(defineBase);

			if (sourceFile == null)
				return;

			CppPreprocessorBase.GetMacrosesFromDefinition(defineBase.ConstantDefinition,
				defineBase.DefinitionStartPoint, sourceFile, _CompileUnit);
		}

		/// <summary>
		/// Resolves a definition's path to a source file: SourceFile itself when its path matches,
		/// else a lookup in the owner project; null at any missing link or an empty path.
		/// </summary>
		private SourceFile GetSourceFile(DefineBase def)
		{
			if (def == null)
				return null;

			string path = def.Path;
			if (path == null || path == String.Empty)
				return null;

			if (SourceFile != null && SourceFile.FilePath == path)
			{
				return SourceFile;
			}

			if (_CompileUnit == null)
				return null;

			CompileUnitManager owner = _CompileUnit.Owner;

			if (owner == null)
				return null;

			var project = owner.Project;

			if (project == null)
				return null;

			SourceFile result = project.FindDiskFile(path);

			return result;
		}

		/// <summary>
		/// Object-like expansion has no argument reading or substitution and leaves the nesting
		/// counter unchanged; the name and path are pushed so rescanning the body cannot expand the
		/// same name.
		/// </summary>
		public ArrayList GetTokensFromMacro(DefineConst defineConst, MacroState ms, string name)
		{
			MacroTokenProviderList macroProvider = GetProviderFromDefineMacro(defineConst, ms);

			if (macroProvider == null)
			{
				return null;	
			}

			SetMacroRangesInSourceFile(defineConst);

			OwnerNamesStack.Push(name);
			_CurrentFileName.Push(defineConst.Path);
			try
			{
				return GetTokensFromMacro(macroProvider, null, ms);	
			}
			finally
			{
				OwnerNamesStack.Pop();
				_CurrentFileName.Pop();
			}
		}

		/// <summary>
		/// Returns null when the name is not a local define, is already being expanded (on the
		/// owner stack or in the token's MacroDepth), or the owner stack is deeper than 100. It
		/// also returns null for a function-like macro not followed by '('. ms.StartMacroOffset is
		/// set before any of these checks.
		/// </summary>
		private ArrayList GetTokensFromMacro(Token token, MacroTokenProviderList provider, Hashtable argumentValues, MacroState ms)
		{
			string tokenName = token.Value.Trim();

			//CHECK START COLUMN 
			int startToken = token.Column;

			ms.StartMacroOffset = startToken;

			DefineBase def = _CompileUnit.ReturnDefineLocal(tokenName);

			if (def == null)
				return null;

			if (!(def is DefineConst) && !(def is DefineMacro))
				return null;

			if (OwnerNamesStack != null)
			{
				if ((OwnerNamesStack.Count > 0 && OwnerNamesStack.Contains(tokenName)) || OwnerNamesStack.Count > 100)
				{
					return null;
				}
			}

			// MacroDepth is a snapshot of the owner stack taken when the token was emitted, so a
			// token produced by expanding X never expands X again, even after X's frame has been
			// popped.
			if (((CppToken) token).MacroDepth != null && ((CppToken) token).MacroDepth.Contains(tokenName))
			{
				return null;
			}

			ArrayList result = null;

			if (def is DefineConst)
			{
				result = new ArrayList();

				//REMOVE LAST TOKEN BECAUSE LAST TOKEN UNDER BACKSCANNER THIS TOKEN
				provider.RemoveLastToken(ms);

				int endTokenEx = token.EndColumn;

				result = GetTokensFromMacro((DefineConst)def, ms, tokenName);

				// With dummy ranges the tokens keep their scanned columns unchanged.
				if (!ms.SetDummyRange)
				{
					SetTokenRanges(result, startToken, endTokenEx);
				}
			}
			else if (def is DefineMacro && provider.IsNextParenOpen(SetMacroRanges))
			{
				result = new ArrayList();

				DefineMacro defMacro = (DefineMacro)def;

				result = GetTokensFromMacro(provider, defMacro, ms, tokenName);

				//WHEN SET ATTRIBUTE RANGE, END TOKEN RANGE IS CLOSE TOKEN RANGE
				if (!ms.SetDummyRange)
				{
					// ms.EndMacroOffset is the end column of the call's closing parenthesis, so
					// the last produced token ends where the invocation ends.
					SetTokenRanges(result, startToken, ms.EndMacroOffset);
				}
			}

			return result;
		}

		/// <summary>
		/// Remaps body-relative columns onto the invocation: the first token starts at startOffset,
		/// the last ends at endOffset, and the rest are shifted by startOffset. Example: start 10,
		/// end 25, tokens (0,3),(4,5),(6,9) become (10,13),(14,15),(16,25); a single token becomes
		/// (10,25). Entries that are not Tokens are skipped, but they still count when finding the
		/// first and last index.
		/// </summary>
		private void SetTokenRanges(ArrayList list, int startOffset, int endOffset)
		{
			if (list == null || list.Count == 0)
				return;

			int lastIndex = list.Count - 1;

			for (int listIndex = 0; listIndex <= lastIndex; listIndex++)
			{
				Token blockToken = list[listIndex] as Token;

				if (blockToken != null)
				{
					if (listIndex == 0)
					{
						blockToken.Column = startOffset;
						if (lastIndex == 0)
						{
							blockToken.EndColumn = endOffset;
						}
						else
						{
							blockToken.EndColumn = startOffset + (blockToken.EndColumn);
						}
					}
					else if (listIndex == lastIndex)
					{
						blockToken.Column = startOffset + blockToken.Column;
						blockToken.EndColumn = endOffset;
					}
					else
					{
						blockToken.Column = startOffset + blockToken.Column;
						blockToken.EndColumn = startOffset + blockToken.EndColumn;
					}
				}
			}
		}

		/// <summary>
		/// Rescans a provider until EOF, collecting emitted tokens. The next token is scanned when
		/// GetTokenCore returns false or left the token object unchanged. When a ## paste produced
		/// a new token, that token is processed again without scanning, so the pasted result can
		/// itself expand.
		/// </summary>
		private ArrayList GetTokensFromMacro(MacroTokenProviderList provider, ParamsStringCollection parameters, MacroState ms)
		{
			ArrayList resultList = new ArrayList();

			Token beforeDoubleSharpToken = null;

			bool isNextToken;

			Token token = ScannerNextStep(provider, ms);

			while (token.Type != CppEditor.CppTokenType.EOF)
			{
				Token prevToken = token;
				token = MergeStringLiterals(token, provider, ms);

				isNextToken = GetTokenCore(ref token, ref beforeDoubleSharpToken, provider, resultList, ms);

				if (!isNextToken || prevToken == token)
				{
					token = ScannerNextStep(provider, ms);
				}
			}
			return resultList;
		}

		/// <summary>
		/// Adjacent string literals are concatenated into one token, consuming each following
		/// literal from the provider.
		/// </summary>
		private Token MergeStringLiterals(Token token, MacroTokenProviderList provider, MacroState ms)
		{
			if (token == null || token.Type != CppEditor.CppTokenType.StringLiteral  || !provider.IsNextStringLiteral())
				return token;

			while (provider.IsNextStringLiteral())
			{
				Token prevToken = token;
				token = ScannerNextStep(provider, ms);
				token = MergeStringLiteral(prevToken, token);
			}

			return token;
		}

		/// <summary>
		/// Drops the closing quote of the first and the opening quote of the second, so "ab" and
		/// "cd" give "abcd". An empty first value yields the second; the new token gets only the
		/// StringLiteral type and the joined value here.
		/// </summary>
		private Token MergeStringLiteral(Token firstToken, Token secondToken)
		{
			if (firstToken == null && secondToken == null)
				return null;
			else if (firstToken == null)
				return secondToken;
			else if (secondToken == null)
				return firstToken;

			SourceRange range = firstToken.Range;

			string side1 = firstToken.Value;
			string side2 = secondToken.Value;

			if (side1 == null || side1 == String.Empty)
				side1 = side2;
			else if (side2 != null && side2 != String.Empty)
			{
				int index = side1.Length - 1;
				side1 = side1.Remove(index, 1);
				side2 = side2.Remove(0, 1);

				side1 += side2;
			}

			Token result = new CppToken(CppEditor.CppTokenType.StringLiteral);
			result.Value = side1;

			return result;
		}

		/// <summary>
		/// Returns true only when a ## paste replaced token. A non-empty expansion is inserted into
		/// the provider for rescanning, and an empty one simply drops the token. A non-expandable
		/// token is dropped when SkipMacros is true. Otherwise it is pasted onto a pending left
		/// operand, held as a new left operand when the provider reports ##, or emitted as a clone.
		/// </summary>
		private bool GetTokenCore(ref Token token, ref Token beforeDoubleSharpToken, 
			MacroTokenProviderList provider, ArrayList resultList, MacroState ms)
		{
			ArrayList foundedQueue = GetTokensFromMacro(token, provider, ms);

			if (foundedQueue == null)
			{
				if (!SkipMacros(token, provider))
				{
					if (beforeDoubleSharpToken != null)
					{
						ReplaceDoubleSharp(ref beforeDoubleSharpToken, ref token);
						return true;
					}
					else
					{
						if (!provider.DeleteDoubleSharp(ms))
						{
							((CppToken) token).MacroDepth = OwnerNamesStack.Clone() as Stack;
							resultList.Add(token.Clone());
						}
						else
						{
							//BEFORE TOKEN IS DOUBLE SHARP
							//SAVE DOUBLE SHARP TOKEN
							beforeDoubleSharpToken = token.Clone();
						}
					}
				}
			}
			else if (foundedQueue.Count > 0)
			{
				provider.InsertList(foundedQueue);
			}

			return false;
		}

		/// <summary>
		/// Walks the macro body once without expanding anything, replacing each parameter name with
		/// copies of its argument tokens. After # the argument becomes one string literal. After a
		/// DoubleSharp or "#@" token, the first argument token is wrapped in single quotes as a
		/// character literal. provider.Index is restored at the end so the rescan starts where
		/// substitution began.
		/// </summary>
		private void ParamSubstitution(MacroTokenProviderList provider, ParamsStringCollection parameters, Hashtable argumentValues, MacroState ms)
		{
			int prevIndex = provider.Index;

			ArrayList parameterList = null;

			Token token = ScannerNextStep(provider, ms, false);

			bool isSharp = false;
			bool isDoubleSharp = false;

			while (token.Type != CppEditor.CppTokenType.EOF)
			{
				if (token.Type == CppEditor.CppTokenType.Sharp || token.Value.Trim() == "#")
				{
					isSharp = true;
					//TO CHANGE STATE. NEXT TOKEN MUST BE TOKEN WITHOUT SCANNER
					//REMOVE "#":
					token = provider.GetRemovingLastToken(ms);
				}
				else
					if (token.Type == CppEditor.CppTokenType.DoubleSharp || token.Value.Trim() == "#@")
				{
					isDoubleSharp = true;
					token = provider.GetRemovingLastToken(ms);
				}

				if (parameters != null)
				{
					parameterList = GetQueueParametersFromDefineMacro(token, parameters, argumentValues, ms);
				}

				if (parameterList != null && parameterList.Count > 0)
				{
					if (isSharp)
					{
						Token result = MakeStringLiteral(parameterList);
						isSharp = false;
						provider.InsertLastToken(result);

						//REMOVE "#_TOKEN":
						provider.RemoveLastToken(ms);

						//EXCLUDE Parameter:
						provider.IncrList();
					}
					else
					{
						if (isDoubleSharp)
						{
							MakeSharpToken((Token) parameterList[0], "'");
							isDoubleSharp = false;
						}
						provider.InsertList(parameterList);
						//REMOVE "PARAMETER":
						provider.RemoveLastToken(ms);

						//ADD TO INDEX SIZE OF LIST:
						//EXCLUDE Parameter:
						provider.Index += parameterList.Count;
					}
				}
				token = ScannerNextStep(provider, ms, false);
			}

			provider.Index = prevIndex;
		}

		/// <summary>
		/// Mutates the given token and returns a clone; at its call site the return value is
		/// ignored, so the mutation is what takes effect.
		/// </summary>
		private Token MakeSharpToken(Token token, string delimiter)
		{
			token.Value = delimiter + token.Value + delimiter;

			if (delimiter == "\"")
			{
				token.Type = CppEditor.CppTokenType.StringLiteral;
			}

			else if (delimiter == "'")
			{
				token.Type = CppEditor.CppTokenType.CharacterLiteral;
			}

			token = token.Clone();
			return token;
		}

		/// <summary>
		/// Joins argument tokens into one quoted literal, inserting a single space wherever a token
		/// does not start at the previous token's end. So tightly written a+b gives "a+b", while a
		/// + b gives "a + b". A backslash directive is appended without its surrounding whitespace.
		/// The result's range spans first to last token, and an empty list gives a bare
		/// StringLiteral token.
		/// </summary>
		Token MakeStringLiteral(ArrayList tokens)
		{
			int count = tokens.Count;

			string resultString = String.Empty;

			if (count <= 0)
			{
				return new CppToken(CppEditor.CppTokenType.StringLiteral);
			}

			//ADD — SPACE BETWEEN TOKENS:
			for (int i = 0; i < count; i++)
			{
				Token token = tokens[i] as Token;

				if (i != 0)
				{
					//CHECK FOR ADD SPACE BETWEEN TOKENS:
					Token prevToken = tokens[i - 1] as Token;

					SourcePoint endPrevToken = prevToken.Range.End;
					SourcePoint startToken = token.Range.Start;

					if (endPrevToken != startToken)
					{
						resultString += " ";
					}
				}

				string val = token.Value;
				int tokenType = token.Type;

				if (tokenType == CppEditor.CppTokenType.Directive && token.Value.Trim() == "\\")
				{
					resultString += "\\";
					continue;
				}
				resultString += val;
			}

			resultString = '\"' + resultString + '\"';

			Token firstToken = tokens[0] as Token;

			SourceRange range = firstToken.Range;
			if (count > 1)
			{
				var lastToken = tokens[count - 1] as Token;
				range = new SourceRange(range.Start, lastToken.Range.End);
			}

			Token resultToken = new CppToken(CppEditor.CppTokenType.StringLiteral);
			resultToken.Value = resultString;
			resultToken.Range = range;

			return resultToken;
		}

		Hashtable GetMacroArgumentValues(DefineMacro defMacro, MacroState ms)
		{
			return GetMacroArgumentValues((MacroTokenProviderList) null, defMacro, ms);
		}

		/// <summary>
		/// Reads comma-separated arguments after the macro name, mapping each trimmed parameter
		/// name to its tokens; the first step consumes the '('. Example: for params x,y, the call
		/// M(a,(b,c)) gives x→[a] and y→[(,b,,,c,)]. For M() the table stays empty. Arguments
		/// beyond the parameter count are not stored.
		/// </summary>
		Hashtable GetMacroArgumentValues(MacroTokenProviderList provider, DefineMacro defMacro, MacroState ms)
		{
			Hashtable argumentList = new Hashtable();
			ParamsStringCollection parameters = defMacro.Params;

			int index = 0;

			Token token = null;

			token = NextDeleteStep(provider, ms);
			while (token.Type != CppEditor.CppTokenType.CloseParen)
			{
				if (token.Type == CppEditor.CppTokenType.EOF)
					break;

				token = NextDeleteStep(provider, ms);
				if (token.Type != CppEditor.CppTokenType.CloseParen)
				{
					if (index < parameters.Count)
					{
						ArrayList paramList = GetMacroParameterTokens(provider, ref token, ms);
	
						if (paramList == null)
							break;
 
						argumentList.Add(parameters[index].Trim(), paramList);
					}
					index++;
				}
			}

			// This is the closing parenthesis's end column, or the EOF token's when input ran out.
			ms.EndMacroOffset = token.EndColumn;

			//REMOVE CLOSED PAREN:

			provider.RemoveLastToken(ms);

			return argumentList;
		}

		/// <summary>
		/// Collects one argument, counting parenthesis depth so commas and parentheses nested
		/// inside stay in it. Each token passes through GetTokenCore, so macros inside arguments
		/// expand and ## pastes apply before substitution. Returns null at EOF; otherwise token is
		/// left on the terminating ',' or ')'.
		/// </summary>
		ArrayList GetMacroParameterTokens(MacroTokenProviderList provider, ref Token token, MacroState ms)
		{
			ArrayList resultList = new ArrayList();

			int level = 0;

			//FOR DOUBLE-SHARP STATEMENT
			bool isNextToken;

			Token beforeDoubleSharpToken = null;

			ArrayList tempList = new ArrayList();

			while ((token.Type != CppEditor.CppTokenType.CloseParen &&
			        token.Type != CppEditor.CppTokenType.Comma) || level != 0)
			{
				if (token.Type == CppEditor.CppTokenType.EOF)
					return null;

				if (token.Type == CppEditor.CppTokenType.OpenParen)
					level++;

				if (token.Type == CppEditor.CppTokenType.CloseParen)
					level--;

				isNextToken = GetTokenCore(ref token, ref beforeDoubleSharpToken, provider, resultList, ms);

				if (!isNextToken)
				{
					token = NextDeleteStep(provider, ms);
				}

			}

			return resultList;
		}

		/// <summary>
		/// Copies position fields and value into a new CppToken with its own copy of the MacroDepth
		/// stack, so remapping the copy's columns leaves the stored argument tokens unchanged.
		/// </summary>
		Token DuplicateToken(Token source)
		{
			if (source == null)
				return null;

			CppToken token = new CppToken();
			token.Type = source.Type;
			token.StartPosition = source.StartPosition;
			token.Column = source.Column;
			token.Line = source.Line;
			token.EndPosition = source.EndPosition;
			token.EndColumn = source.EndColumn;
			token.EndLine = source.EndLine;
			token.Value = source.Value;

			//MacroDepth CLONE
			if (((CppToken) source).MacroDepth != null)
			{
				token.MacroDepth = ((CppToken) source).MacroDepth.Clone() as Stack;
			}
			return token;
		}

		Token ScannerNextStep(MacroTokenProviderList provider, MacroState ms, bool withSharp)
		{
			return provider.ScannerWhichStep(ms);
		}

		Token ScannerNextStep(MacroTokenProviderList provider, MacroState ms)
		{
			return ScannerNextStep(provider, ms, true);
		}

		/// <summary>
		/// Removes the next token from the provider. If that token expands, the expansion is
		/// inserted, IncrList is called, and the first expanded token is returned in its place, so
		/// argument reading sees expanded text. IsDeleteToken is true only during that lookup.
		/// </summary>
		Token NextDeleteStep(MacroTokenProviderList provider, MacroState ms)
		{
			Token token = provider.GetRemovingLastToken(ms);

			provider.IsDeleteToken = true;
			ArrayList result = GetTokensFromMacro(token, provider, ms);
			provider.IsDeleteToken = false;

			if (result != null && result.Count > 0)
			{
				provider.InsertList(result);
				//REMOVE:
				provider.IncrList();

				return result[0] as Token;
			}
			else
				return token;
		}

		/// <summary>
		/// Returns fresh copies of the argument tokens for a parameter name, stopping at an EOF
		/// token. It returns null when there is no table, the token is not a parameter, or the
		/// parameter has no argument. The finally block remaps the copies onto the parameter
		/// token's columns, including on the early EOF return; the first matching parameter wins.
		/// </summary>
		ArrayList GetQueueParametersFromDefineMacro(Token token, ParamsStringCollection parameters, Hashtable argumentValues, MacroState ms)
		{
			if (argumentValues == null)
			{
				return null;
			}
			string tokenName = token.Value.Trim();
			for (int i = 0; i < parameters.Count; i++)
			{
				string param = parameters[i].Trim();
				if (param == tokenName)
				{
					ArrayList value = (ArrayList)argumentValues[param];

					//POSSIBLE AT UNNAMED MACROS:
					if (value == null)
					{
						return null;
					}

					ArrayList result = new ArrayList();

					try
					{
						for (int j = 0; j < value.Count; j++)
						{

							Token resultToken = value[j] as Token;

							if (resultToken != null)
							{
								if (resultToken.Type == CppEditor.CppTokenType.EOF)
								{
									return result;
								}
								result.Add(DuplicateToken(resultToken));
							}
						}
						return result;
					}
					finally
					{
						if (!ms.SetDummyRange)
						{
							SetTokenRanges(result, token.Column, token.EndColumn);
						}
					}
				}
			}
		
			return null;	
		}

		/// <summary>
		/// Returns the last element and removes it; the finally block runs after the element has
		/// been read.
		/// </summary>
		Token MakeBeforeDoubleSharpToken(ArrayList tempList)
		{
			int last = tempList.Count - 1;

			try
			{
				return (Token)tempList[last];
			}
			finally
			{
				tempList.RemoveAt(last);
			}
		}
			
		void ReplaceDoubleSharp(ref Token beforeDoubleSharpToken, ref Token token)
		{
			token = ReplaceDoubleSharp(ref beforeDoubleSharpToken, token);
		}

		/// <summary>
		/// Pastes the trimmed left and right texts and rescans the joined string, keeping its first
		/// token, so foo ## 1 scans "foo1". Two string or two character literals lose their inner
		/// quotes first: "a" ## "b" becomes "ab". The pending left operand is cleared and the
		/// result has a zero range; with no left operand the token is returned unchanged.
		/// </summary>
		Token ReplaceDoubleSharp(ref Token beforeDoubleSharpToken, Token token)
		{
			if (beforeDoubleSharpToken != null)
			{
				string value = beforeDoubleSharpToken.Value.Trim();
				string nextValue = token.Value.Trim();

				if ((beforeDoubleSharpToken.Type == CppEditor.CppTokenType.StringLiteral && token.Type == CppEditor.CppTokenType.StringLiteral) ||
				    (beforeDoubleSharpToken.Type == CppEditor.CppTokenType.CharacterLiteral && token.Type == CppEditor.CppTokenType.CharacterLiteral))
				{
					value = value.Remove(value.Length - 1, 1);
					nextValue = nextValue.Remove(0, 1);
				}
				string source = value + nextValue;
				ISourceReader sr = new SourceStringReader(source, 0, 0);

				Scanner s = new Scanner(sr);
				beforeDoubleSharpToken = null;
				Token result = s.Scan();

				if (result == null) return null;

				result.Range = new SourceRange(0, 0, 0, 0);

				return result;
			}
			return token;
		}

		/// <summary>
		/// Builds a token provider over a definition's body. The cached TokenList is reused only
		/// with dummy ranges and a non-empty cache. Otherwise the text is rescanned: with dummy
		/// ranges into the definition's cache, or without them into a fresh list with real scanner
		/// columns that SetTokenRanges can offset. Returns null when there is no definition text.
		/// </summary>
		MacroTokenProviderList GetProviderFromDefineMacro(DefineBase defMacro, MacroState ms)
		{
			if (defMacro == null)
				return null;
			if (defMacro.TokenList == null || defMacro.TokenList.Count == 0 || !ms.SetDummyRange)
			{
				string tokenString = defMacro.ConstantDefinition;

				if (tokenString == null)
					return null;

				ISourceReader sr = null;

				sr = new SourceStringReader(tokenString);

				Scanner sc = new Scanner(sr);

				sc.IsPreprocessorDeclaration = true;

				NodeList nl = NodeList.Empty;

				if (ms.SetDummyRange)
				{
					AssignTokenList(defMacro, sc, ms);

					nl = defMacro.TokenList;
				}
				else
				{
					nl = GetTokenList(defMacro, sc);
				}

				MacroTokenProviderList result = new MacroTokenProviderList(nl, _CompileUnit);

				return result;

			}
			else
			{
				MacroTokenProviderList result =
					new MacroTokenProviderList(defMacro.TokenList, _CompileUnit);

				return result;
			}
		}

		/// <summary>
		/// Scans into a new list, leaving out the EOF token.
		/// </summary>
		NodeList GetTokenList(DefineBase df, Scanner sc)
		{
			if (df == null || sc == null)
				return NodeList.Empty;

			Token token = sc.Scan();
			NodeList result = new NodeList();

			while (token.Type != CppEditor.CppTokenType.EOF)
			{
				result.Add(token);
				token = sc.Scan();
			}

			return result;
		}

		/// <summary>
		/// Appends to the definition's list without clearing it first; GetProviderFromDefineMacro
		/// calls it only when that list is empty. Each token gets a zero range when dummy ranges
		/// are on.
		/// </summary>
		public void AssignTokenList(DefineBase df, Scanner sc, MacroState ms)
		{
			Token token = sc.Scan();

			while (token.Type != CppEditor.CppTokenType.EOF)
			{
				if (ms.SetDummyRange)
				{
					token.Range = GetDummyRange();
				}
				df.TokenList.Add(token);

				token = sc.Scan();
			}
		}

		public SourceRange GetDummyRange()
		{
			return new SourceRange(0, 0, 0, 0);
		}

		/// <summary>
		/// Used only after expansion returned null. It returns true only for a locally defined name
		/// that would apply here (a const, or a function-like macro followed by '(') and that is
		/// not already in progress. In that case GetTokenCore discards the token instead of
		/// emitting it. A name in progress returns false, so it is emitted unexpanded.
		/// </summary>
		bool SkipMacros(Token token, MacroTokenProviderList provider)
		{
			string tokenString = token.Value;

			bool result = true;

			//DEFINE IN COMPILE UNIT:
			DefineBase def = _CompileUnit.ReturnDefineLocal(tokenString);

			bool isDefined = false;
			if (def == null)
			{
				return false;
			}

			//BUT NEED TO DETERMINE ONLY LOCAL REDEFINITION:
			//if not IsDefined in local CU, skip this define
			if ((def is DefineMacro && provider.IsNextParenOpen(SetMacroRanges))
				|| def is DefineConst)
			{
				if (_CompileUnit.IsDefinedLocal(tokenString))
				isDefined = true;
			}

			if (def != null)
			{
				if (OwnerNamesStack.Contains(tokenString) || (((CppToken) token).MacroDepth != null && ((CppToken) token).MacroDepth.Contains(tokenString)))
					result = false;
			}

			if (isDefined && result)
			{
				return true;
			}
			return false;
		}

		public ArrayList GetTokensFromMacro(Token token, MacroTokenProviderList provider, MacroState ms)
		{
			return GetTokensFromMacro(token, provider, null, ms);
		}

		/// <summary>
		/// Prepends the provider's HeadList to the expansion by appending the result to that same
		/// list and returning it; either list alone is returned when the other is null.
		/// </summary>
		public ArrayList GetAllTokensFromMacro(Token token, MacroTokenProviderList provider, MacroState ms)
		{
			ArrayList oldTokens = provider.HeadList;

			ArrayList result = GetTokensFromMacro(token, provider, null, ms);

			if (oldTokens == null)
				return result;

			if (result == null)
				return oldTokens;

			oldTokens.AddRange(result);

			return oldTokens;
		}

		Stack OwnerNamesStack
		{
			get { return _OwnerNamesStack; }
		}
	}
}
