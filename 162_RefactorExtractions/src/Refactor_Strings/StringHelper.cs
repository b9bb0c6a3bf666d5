using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Strings
{
	/// <summary>
	/// The string plug-ins' helpers on the text of a string literal (its name: the literal as written,
	/// quotes and a verbatim @ included) and on inserting text with text commands.
	/// </summary>
	public static class StringHelper
	{
		const string STR_Verbatim = "@";

		/// <summary>True when the literal as written starts with the verbatim @.</summary>
		public static bool IsVerbatimString(string literal)
		{
			return literal != null && literal.StartsWith(STR_Verbatim);
		}

		/// <summary>True for a hexadecimal digit, as the digits of a \u or \x escape are.</summary>
		public static bool IsUnicodeNumber(char c)
		{
			return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
		}

		/// <summary>Index of the first character after the opening quote (and an @ before it).</summary>
		static int ContentStart(string literal)
		{
			return IsVerbatimString(literal) ? 2 : 1;
		}

		/// <summary>
		/// True when position (an index in the literal as written) falls between the two quotes of a
		/// doubled quote ("" stands for one quote in verbatim and Basic strings).
		/// </summary>
		public static bool IsSplitDoubleQuotes(string literal, int position)
		{
			if (literal == null)
				return false;
			for (int i = ContentStart(literal); i < literal.Length - 2; i++)
			{
				if (literal[i] != '"' || literal[i + 1] != '"')
					continue;
				if (position == i + 1)
					return true;
				i++;
			}
			return false;
		}

		/// <summary>
		/// True when position (an index in the literal as written) falls inside an escape sequence
		/// (\n, \\, \x41, \u0041, \U00000041...).
		/// </summary>
		public static bool IsSplitEscapeSequence(string literal, int position)
		{
			if (literal == null)
				return false;
			for (int i = ContentStart(literal); i < literal.Length - 1; i++)
			{
				if (literal[i] != '\\')
					continue;
				int length = EscapeSequenceLength(literal, i);
				if (position > i && position < i + length)
					return true;
				i += length - 1;
			}
			return false;
		}

		static int EscapeSequenceLength(string literal, int start)
		{
			if (start + 1 >= literal.Length)
				return 1;
			char kind = literal[start + 1];
			int maxDigits = kind == 'x' ? 4 : kind == 'u' ? 4 : kind == 'U' ? 8 : 0;
			int length = 2;
			while (maxDigits-- > 0 && start + length < literal.Length && System.Uri.IsHexDigit(literal[start + length]))
				length++;
			return length;
		}

		/// <summary>
		/// The call of string's static method name as the code style writes the type: the language's
		/// built-in name (string.IsNullOrEmpty) or the type's own (String.IsNullOrEmpty, which needs System).
		/// </summary>
		public static string GetStringMethodCall(string name)
		{
			string typeName = CodeRush.CodeStyle.UseBuiltInTypes ? CodeRush.Language.GetSimpleTypeName("System.String") : "String";
			return typeName + "." + name;
		}

		/// <summary>
		/// Declares System in the active file after a string method call was written. With
		/// onlyForStringTypeName the reference is needed only when the call names String (the code style
		/// does not use built-in types); without it (String.Compare with StringComparison) it is always needed.
		/// </summary>
		public static void DeclareSystemNamespaceReference(bool onlyForStringTypeName)
		{
			if (onlyForStringTypeName && CodeRush.CodeStyle.UseBuiltInTypes)
				return;
			CodeRush.Source.DeclareNamespaceReference("System");
		}

		/// <summary>Inserts text at point through the text expansions, so its text commands (the caret, the block anchor) act.</summary>
		public static SourceRange InsertText(string text, TextDocument textDocument, SourcePoint point)
		{
			return CodeRush.TextExpansions.Insert(textDocument, point, text);
		}
	}
}
