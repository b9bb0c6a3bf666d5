using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppScanner;
using TelraTro.VariableParametrs;

namespace TelraTro.CppParser
{
	/// <summary>
	/// What Get does to a token before the productions see it: macros are replaced by what they
	/// expand to, and C++/CLI's words that are keywords only in their place (ref class, for each,
	/// the generic constraints' where, attribute targets ...) become those keywords. Also the
	/// two small productions of the grammar that are not among ParserCpp's.
	/// </summary>
	public abstract partial class CppParserBase
	{
		readonly Dictionary<uint, SourceRange> _MacroNames = new Dictionary<uint, SourceRange>();
		uint _MacroCallCount;

		#region Macros
		/// <summary>
		/// A name that a #define made a macro is replaced by its expansion (a function-like one
		/// with its arguments): the expansion's tokens stand where the use stood (their range is
		/// the use's), and carry the number of the use. The use is recorded in the file's macro
		/// ranges.
		/// </summary>
		protected void ReplaceMacro(ref Token token, bool recordUse)
		{
			while (token != null && _Preprocessor != null && IsIdentifier(token.Type))
			{
				CppToken cppToken = token as CppToken;
				if (cppToken != null && cppToken.TokenWasCheckedForMacro)
					return;
				Token nameToken = token;
				Queue expansion = _Preprocessor.ExpandMacro(nameToken, scanner);
				if (expansion == null)
					return;
				uint number = ++_MacroCallCount;
				SourceRange useRange = GetRange(nameToken, scanner.GetScanToken());
				_MacroNames[number] = nameToken.Range;
				foreach (Token expanded in expansion)
				{
					CppToken cppExpanded = expanded as CppToken;
					if (cppExpanded != null)
					{
						cppExpanded.MacroCallNumber = number;
						cppExpanded.MacroName = nameToken.Value;
					}
					expanded.Range = useRange;
					expanded.StartPosition = nameToken.StartPosition;
					expanded.EndPosition = scanner.GetScanToken().EndPosition;
				}
				if (recordUse)
					RecordMacroUse(nameToken, useRange);
				if (expansion.Count > 0)
				{
					token = scanner.InsertTokensToScanPosition(expansion);
					return;
				}
				token = scanner.Scan();
				while (token.Type == 1)
					token = scanner.Scan();
			}
		}
		void RecordMacroUse(Token name, SourceRange useRange)
		{
			SourceFile file = RootNode as SourceFile;
			if (file == null || _CompileUnit == null)
				return;
			DefineBase define = _CompileUnit.ReturnDefineLocal(name.Value);
			MacroInfo info = new MacroInfo(useRange, define == null ? null : define.Path);
			info.MacroNameRange = name.Range;
			if (define != null)
			{
				info.MacroDefinitionNameRange = define.NameRange;
				info.MacroExpansion = define.ConstantDefinition;
			}
			file.MacroRanges[useRange] = info;
		}
		/// <summary>The number of the macro use la's token came from (0 for the file's own text).</summary>
		protected uint SetMacroNumber()
		{
			CppToken token = la as CppToken;
			return token == null ? 0 : token.MacroCallNumber;
		}
		/// <summary>An expression that a macro use expanded to, whole, is named by the macro's name.</summary>
		protected void AddExpressionMacroName(Expression expression, uint macroNumber)
		{
			if (expression == null || macroNumber == 0)
				return;
			CppToken last = tToken as CppToken;
			SourceRange nameRange;
			if (last != null && last.MacroCallNumber == macroNumber && _MacroNames.TryGetValue(macroNumber, out nameRange))
				expression.NameRange = nameRange;
		}
		#endregion

		#region Context keywords
		/// <summary>
		/// Makes a word C++/CLI's keyword where it is one: "ref", "value" or "interface" before
		/// class or struct (one token), "each" after for, "in" in a for each, "generic" before
		/// '&lt;', "where" in a generic's header, "event", "initonly" and "literal" before a
		/// member's type, and an attribute's target before ':'.
		/// </summary>
		protected void CheckForContextTokens()
		{
			if (la == null || la.Type != 6)
				return;
			if (_IsAttributeContext && !_ParseAsNativeCode)
			{
				StartLookAhead();
				if (Kind(1) == 16)
				{
					int target = GetAttributeTargetKind(la.Value);
					if (target != 0)
						la.Type = target;
					return;
				}
			}
			if (_ParseAsNativeCode)
				return;
			switch (la.Value)
			{
				case "ref":
				case "value":
				case "interface":
					MergeClassKey();
					break;
				case "each":
					if (tToken != null && tToken.Type == 84)
						la.Type = 174;
					break;
				case "in":
					if (Context is ForEach && tToken != null && IsIdentifier(tToken.Type))
						la.Type = 216;
					break;
				case "generic":
					StartLookAhead();
					if (Kind(1) == 30)
						la.Type = 184;
					break;
				case "where":
					if (_IsGenericContext)
						la.Type = 223;
					break;
				case "event":
				case "initonly":
				case "literal":
					StartLookAhead();
					if (Context is TypeDeclaration && (IsIdentifier(Kind(1)) || IsDeclarationKeyword(Kind(1)) || Kind(1) == 170))
						la.Type = la.Value == "event" ? 181 : la.Value == "initonly" ? 178 : 179;
					break;
			}
		}
		static int GetAttributeTargetKind(string word)
		{
			switch (word)
			{
				case "assembly": return 225;
				case "constructor": return 226;
				case "field": return 227;
				case "method": return 228;
				case "module": return 229;
				case "parameter": return 230;
				case "returnvalue": return 231;
				case "event": return 181;
			}
			return 0;
		}
		/// <summary>"ref class", "value struct", "interface class" ... become one token over both words.</summary>
		void MergeClassKey()
		{
			StartLookAhead();
			int key = Kind(1);
			if (key != 103 && key != 57)
				return;
			Token keyToken = At(1);
			switch (la.Value)
			{
				case "ref":
					la.Type = key == 103 ? 219 : 220;
					break;
				case "value":
					la.Type = key == 103 ? 217 : 218;
					break;
				default:
					la.Type = key == 103 ? 222 : 221;
					break;
			}
			la.Value = la.Value + " " + keyToken.Value;
			la.EndLine = keyToken.EndLine;
			la.EndColumn = keyToken.EndColumn;
			la.EndPosition = keyToken.EndPosition;
			while (scanner.Scan() != keyToken)
			{
			}
		}
		#endregion

		#region Productions
		/// <summary>An assignment's operator (=, +=, -=, *=, /=, %=, ^=, &amp;=, |=, &gt;&gt;=, &lt;&lt;=).</summary>
		protected void AssignmentOperator(out AssignmentOperatorType result)
		{
			result = AssignmentOperatorType.Unknown;
			switch (la.Type)
			{
				case 27: result = AssignmentOperatorType.Assignment; break;
				case 31: result = AssignmentOperatorType.PlusEquals; break;
				case 32: result = AssignmentOperatorType.MinusEquals; break;
				case 33: result = AssignmentOperatorType.StarEquals; break;
				case 34: result = AssignmentOperatorType.SlashEquals; break;
				case 35: result = AssignmentOperatorType.PercentEquals; break;
				case 36: result = AssignmentOperatorType.XorEquals; break;
				case 37: result = AssignmentOperatorType.BitAndEquals; break;
				case 38: result = AssignmentOperatorType.BitOrEquals; break;
				case 41: result = AssignmentOperatorType.ShiftRightEquals; break;
				case 42: result = AssignmentOperatorType.ShiftLeftEquals; break;
				default:
					SynErr(279);
					return;
			}
			Get();
		}
		/// <summary>C++/CLI's visibility of a type at namespace level (public ref class, private ref class).</summary>
		protected void TopLevelVisibility(out MemberVisibility visibility, out Token visibilityToken)
		{
			visibility = MemberVisibility.Undefined;
			visibilityToken = null;
			if (la.Type == 109)
				visibility = MemberVisibility.Public;
			else if (la.Type == 93)
				visibility = MemberVisibility.Private;
			else
			{
				SynErr(323);
				return;
			}
			Get();
			visibilityToken = tToken;
		}
		#endregion

		#region Bodies read as text
		/// <summary>
		/// Passes a method's body without building it (an include file's methods matter only by
		/// their declarations): up to the '}' that closes the body, which is left for the caller.
		/// </summary>
		protected void SkipMethodBody()
		{
			int depth = 0;
			while (la.Type != 0 && !(la.Type == 11 && depth == 0))
			{
				if (la.Type == 10)
					depth++;
				else if (la.Type == 11)
					depth--;
				Get();
			}
		}
		/// <summary>An __asm block's text, read from the scanner up to the '}' that closes it.</summary>
		protected string GetAssemblerCodeString()
		{
			return scanner.GetAssemblerCodeString();
		}
		#endregion

		#region Splitting '>>'
		/// <summary>
		/// Where a template argument list closes with '&gt;&gt;' (List&lt;List&lt;int&gt;&gt;), the first
		/// '&gt;' closes this list: the token is split, and la keeps the second.
		/// </summary>
		bool SplitShiftRight(int expected)
		{
			if (expected != 29 || la.Type != 40)
				return false;
			Token first = new CppToken(29);
			first.Value = ">";
			first.Line = first.EndLine = la.Line;
			first.Column = la.Column;
			first.EndColumn = la.Column + 1;
			first.StartPosition = la.StartPosition;
			first.EndPosition = la.StartPosition + 1;
			tToken = first;
			la.Type = 29;
			la.Value = ">";
			la.Column++;
			la.StartPosition++;
			errDist++;
			return true;
		}
		#endregion
	}
}
