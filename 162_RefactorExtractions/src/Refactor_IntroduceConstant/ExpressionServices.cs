/*
 * Suggests a name and a type for a constant pulled out of a literal expression. Settings come from
 * the options object that OptIntroduceConstant.LoadOptions returns. GetSuggestedConstantName
 * resolves the literal's type to a name without "System.", looks up that type's prefix and keeps
 * only its identifier characters. String and char literals are then named from their own text.
 * Other literals take the name of an enclosing assignment or initialized variable, or the default
 * name. Parts are joined with underscores. GetPrimitiveExpressionType reads the literal's type
 * through any unary operators and may widen small integers to Int32.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceConstant
{
	public class ExpressionServices
	{
		/// <summary>
		/// Full type name whose simple form is the fallback type for null or non-literal
		/// expressions, and the type that small integers are promoted to.
		/// </summary>
		private const string STR_SystemInt32 = "System.Int32";
		private const string STR_DefaultConstantName = "Constant";
		
		/// <summary>
		/// The Options getter reloads whenever this is null, so assigning null forces a fresh load
		/// on the next read.
		/// </summary>
		private IntroduceConstantOptions _Options = null;

		public ExpressionServices()
		{
			LoadOptions();
		}

		private void LoadOptions()
		{
			Options = OptIntroduceConstant.LoadOptions();
		}

		public IntroduceConstantOptions Options
		{
			get
			{
				if (_Options == null) LoadOptions();
				return _Options;
			}

			set
			{
				if (_Options == value)
					return;
				_Options = value;
			}
		}

		/// <summary>
		/// Accepts exactly three characters opened and closed by a single quote, such as 'a'. An
		/// escaped literal like '\n' is four characters long, so it is not named by
		/// GetNameFromCharValue.
		/// </summary>
		private bool IsCharValue(string value)
		{
			if (value == null || value.Length != 3) return false;
			char firstChar = value[0];
			char lastChar = value[value.Length - 1];
			if (firstChar != '\'' || firstChar != lastChar)
				return false;
			return true;
		}

		/// <summary>
		/// Needs at least two characters. Every first character passes the first test, so only a
		/// closing double quote decides; verbatim @"..." text also qualifies.
		/// </summary>
		private bool IsStringValue(string value)
		{
			if (value == null || value.Length < 2) return false;
			char firstChar = value[0];
			char lastChar = value[value.Length - 1];
			if (firstChar != '@' || firstChar != '\"')
				if (lastChar != '\"')
					return false;
			return true;
		}

		/// <summary>
		/// Cuts the candidate to MaxConstantNameLength and capitalizes its first letter. A limit of
		/// 0 leaves it untouched. Example: with a limit of 5, "helloWorld" becomes "Hello".
		/// </summary>
		private void ProcessTextValue(ref string value)
		{
			if (value == null || value.Length == 0)
				return;

			int maxNameLength = Options.MaxConstantNameLength;
			if (maxNameLength == 0)
				return;

			if (value.Length > maxNameLength)
				value = value.Substring(0, maxNameLength);

			value = char.ToUpper(value[0]).ToString() +
				value.Remove(0, 1);
		}

		private string ConvertVerbatimString(string name)
		{
			if (name == string.Empty || name.Length < 1)
				return name;

			if (name[0] == '@')
				return name.Substring(1);

			return name;
		}

		/// <summary>
		/// Turns literal text into an identifier. Identifier characters are kept, the character
		/// after a backslash is skipped unless the language is Basic or the literal is verbatim,
		/// whitespace capitalizes the next kept letter, and everything else is dropped. Example:
		/// "hello world" gives "helloWorld", then "HelloWorld", then STR_HelloWorld with prefix
		/// STR.
		/// </summary>
		private string GetNameFromStringValue(string name, string prefix)
		{
			if (prefix == null) prefix = string.Empty;
			// Checked before the @ is stripped, because backslashes inside a verbatim literal are
			// literal characters, not escapes.
			bool isVerbatimString = name != null && name.Length > 0 && name[0] == '@';
			string stringValue = ConvertVerbatimString(name);
			// A prefix before the opening quote (L"..." or u8"..." in C++) is no part of the text.
			if (stringValue != null && stringValue.IndexOf('\"') > 0)
				stringValue = stringValue.Substring(stringValue.IndexOf('\"'));
			string defaultConstName = GetDefaultConstantName();
			string result1 = FormatName(prefix, defaultConstName);
			if (stringValue == null || stringValue.Length < 2)
				return result1;

			string stringWithoutQuotes = stringValue.Substring(1, stringValue.Length - 2);
			result1 = string.Empty;
			bool toUpperNextChar = false;
			for (int i = 0; i < stringWithoutQuotes.Length; i++)
			{
				char c = stringWithoutQuotes[i];
				if (CodeRush.Language.IsTrailingIdentifierChar(c))
				{
					// A character right after an opening brace is dropped. So {0} adds nothing,
					// while {name} adds "ame".
					if (i == 0 || stringWithoutQuotes[i - 1] != '{')
					{
						if (toUpperNextChar)
						{
							result1 += char.ToUpper(c).ToString();
							toUpperNextChar = false;
						}
						else
						{
                            result1 += c.ToString();
						}
					}
				}
				else if (c == '\\')
				{
					if (!CodeRush.Language.IsBasic && !isVerbatimString)
					{
						// Skips the escaped character, so \n adds nothing instead of the letter n.
						i++;
					}
				}
				else if (char.IsWhiteSpace(c))
				{
					toUpperNextChar = true;
				}
			}

			if (result1.Length != 0)
			{
				// An identifier cannot start with a digit, so STR is forced in front when there is
				// no prefix. Example: "123 go" gives "123Go", then STR_123Go.
				if (char.IsDigit(result1[0]) && string.IsNullOrEmpty(prefix))
					prefix = "STR";
                ProcessTextValue(ref result1);
                result1 = FormatName(prefix, result1);
			}

			// An empty result falls back to prefix plus the default name. So does a result one
			// character longer than the prefix, such as a one-letter name with an empty prefix.
			if (result1.Length == prefix.Length + 1 || result1.Length == 0)
                result1 = FormatName(prefix, defaultConstName);
			return result1;
		}

		/// <summary>
		/// Uses the middle character when it is an identifier character. Example: 'a' with prefix
		/// CHAR gives CHAR_a_Constant. Anything else gives prefix plus the default name.
		/// </summary>
		private string GetNameFromCharValue(string value, string prefix)
		{
			string defaultConstName = GetDefaultConstantName();
			string result = FormatName(prefix, defaultConstName);
			if (value == null || value.Length < 2)
				return result;

			if (CodeRush.Language.IsTrailingIdentifierChar(value[1]))
				result = FormatName(prefix, value[1].ToString(), defaultConstName);
			return result;
		}

		private string FormatName(string prefix, string name, string suffix)
		{
			return string.Format("{0}_{1}", FormatName(prefix, name), suffix);
		}

		/// <summary>
		/// When either part is empty, the other part is returned alone with no underscore.
		/// </summary>
		private string FormatName(string prefix, string name)
		{
			if (prefix == null || prefix.Length == 0)
				return name;

			if (name == null || name.Length == 0)
				return prefix;

			return string.Format("{0}_{1}", prefix, name);
		}

		/// <summary>
		/// Strips a leading "System" (case-insensitive) plus the length of the type access
		/// operator, so System.Int32 becomes Int32, the key form of the prefix table. For input
		/// that is just "System", Substring throws and the input is kept.
		/// </summary>
		private string CutSystemString(string stringToCut)
		{
			string result = stringToCut;
			if (stringToCut == null || stringToCut.Length == 0)
				return result;

			string systemStr = "System";
			if (string.Compare(systemStr, 0, stringToCut, 0, systemStr.Length, true) == 0)
				try
				{
					result = stringToCut.Substring(systemStr.Length + CodeRush.Language.TypeAccessOperator.Length);
				}
				catch
				{
					result = stringToCut;
				}
			return result;
		}

		/// <summary>
		/// Returns null, not an empty string, for null or empty input or when no identifier
		/// character survives.
		/// </summary>
		public string TestPrefix(string prefix)
		{
			string result = null;
			if (prefix == null || prefix.Length == 0)
				return result;

			for (int i = 0; i < prefix.Length; i++)
			{
				char c = prefix[i];
				if (CodeRush.Language.IsTrailingIdentifierChar(c))
					result += c.ToString();
			}
			return result;
		}

		/// <summary>
		/// Filters like TestPrefix, then trims to MaxConstantNameLength when that limit is
		/// positive.
		/// </summary>
		private string TestSuffix(string suffix)
		{
			string result = null;
			if (suffix == null || suffix.Length == 0)
				return result;

			for (int i = 0; i < suffix.Length; i++)
			{
				char c = suffix[i];
				if (CodeRush.Language.IsTrailingIdentifierChar(c))
					result += c.ToString();
			}
			if (Options.MaxConstantNameLength > 0 && result.Length > Options.MaxConstantNameLength)
				result = result.Substring(0, Options.MaxConstantNameLength);
			return result;
		}

		/// <summary>
		/// The suffix is the literal's source text. Example: 42 with prefix INT and the default
		/// name gives INT_Constant_42.
		/// </summary>
		private string GetSuggestedNameWithSuffix(string prefix, string name,
			string suffix)
		{
			string formattedSuffix = TestSuffix(suffix);
			if (!string.IsNullOrEmpty(formattedSuffix))
				return string.Format("{0}_{1}",
					FormatName(prefix, name), formattedSuffix);
			else
				return FormatName(prefix, name);
		}

		/// <summary>
		/// Uses an initialized variable's name or the text of an assignment's left side. It drops
		/// one leading underscore and every non-identifier character, so _count gives count.
		/// </summary>
		private string GetSuggestedNameByParent(LanguageElement parent)
		{
			string result = null;
			if (parent == null)
				return result;

			string elementName = null;
			if (parent is InitializedVariable)
				elementName = ((BaseElement)parent).Name;
			else if (parent is Assignment)
				elementName = ((Assignment)parent).LeftSide.ToString();

			int start = elementName[0] == '_' ? 1 : 0;
			for (int i = start; i < elementName.Length; i++)
			{
				char c = elementName[i];
				if (CodeRush.Language.IsTrailingIdentifierChar(c))
					result += c.ToString();
			}
			return result;
		}

		/// <summary>
		/// With UseSuffix, the literal's text is appended after the name; otherwise only prefix and
		/// name are joined.
		/// </summary>
		private string CreateConstantName(string prefix, string constantName,
			string expressionName)
		{
			if (Options.UseSuffix)
				return GetSuggestedNameWithSuffix(prefix, constantName,
					expressionName);
			else
				return FormatName(prefix, constantName);
		}

		private string GetDefaultConstantName()
		{
			string constName = Options.DefaultConstantName;
			if (constName == null || constName.Length == 0)
				return STR_DefaultConstantName;

			return Options.DefaultConstantName;
		}

		private string GetPrimitiveExpressionType(PrimitiveExpression expression)
		{
			string result = CodeRush.Language.GetSimpleTypeName(STR_SystemInt32);
			if (expression == null)
				return result;

			return CodeRush.Language.GetSimpleTypeName(expression.ExpressionTypeName);
		}
		
		private string GetUnaryOperatorExpressionType(
			UnaryOperatorExpression expression)
		{
			string result = CodeRush.Language.GetSimpleTypeName(STR_SystemInt32);
			if (expression == null)
				return result;

			return GetExpressionType(expression.Expression);
		}

		/// <summary>
		/// Case-insensitive match on 8- and 16-bit integer names, in keyword or framework spelling;
		/// matches are replaced by the language's simple name for System.Int32.
		/// </summary>
		private void PromoteSuggestedType(ref string type)
		{
			if (type.ToLower() == "sbyte" || type.ToLower() == "byte" ||
				type.ToLower() == "short" || type.ToLower() == "ushort" ||
				type.ToLower() == "int16" || type.ToLower() == "uint16")
				type = CodeRush.Language.GetSimpleTypeName(STR_SystemInt32);
		}

		/// <summary>
		/// A literal supplies its own type, and a unary expression such as -5 recurses into its
		/// operand. Anything else keeps the Int32 fallback.
		/// </summary>
		private string GetExpressionType(Expression expression)
		{
			string result = CodeRush.Language.GetSimpleTypeName(STR_SystemInt32);
			if (expression == null)
				return result;

			if (expression is PrimitiveExpression)
				result = GetPrimitiveExpressionType(
					(PrimitiveExpression)expression);
			else if (expression is UnaryOperatorExpression)
				result = GetUnaryOperatorExpressionType(
					(UnaryOperatorExpression)expression);

			if (Options.PromoteTypes)
				PromoteSuggestedType(ref result);
			return result;
		}

		/// <summary>
		/// For a C++ string literal in a project with native compile options, the type is char*.
		/// Other expressions go through GetExpressionType, and non-expression elements get the
		/// Int32 name.
		/// </summary>
		public string GetPrimitiveExpressionType(LanguageElement expression)
		{
			string result = CodeRush.Language.GetSimpleTypeName(STR_SystemInt32);
			if (expression == null)
				return result;

            if (CodeRush.Language.IsCPlusPlus && (expression is PrimitiveExpression))
            {
                ProjectElement active = CodeRush.Source.ActiveProject;
                if (active != null && active.HasNativeCompileOptions && (
                    ((PrimitiveExpression)expression).PrimitiveType ==
                    PrimitiveType.String))
                    return "char*";
            }

			if (expression is Expression)
				return GetExpressionType((Expression)expression);
			return result;
		}

		/// <summary>
		/// String and char literals are named from their text before the parent is consulted. A
		/// string assigned to a variable is therefore named from its content. A null element or an
		/// empty name or type yields the bare default name.
		/// </summary>
		public string GetSuggestedConstantName(LanguageElement active, string name,
			string type)
		{
			string defaultConstName = GetDefaultConstantName();
			if (active == null || name == string.Empty || type == string.Empty)
				return defaultConstName;

			string typeName = CodeRush.Language.GetFullTypeName(type);
			string simpleTypeName = CutSystemString(typeName);
			// GetTypePrefix returns null for types missing from the table, so the name then
			// carries no prefix.
			string formattedPrefix = TestPrefix(Options.GetTypePrefix(simpleTypeName));

			if (IsStringValue(name))
				return GetNameFromStringValue(name, formattedPrefix);

			if (IsCharValue(name))
				return GetNameFromCharValue(name, formattedPrefix);

			LanguageElement parent = active.Parent;
			if (parent != null)
			{
				if (parent is Assignment || parent is InitializedVariable)
				{
					string suggestedName = GetSuggestedNameByParent(parent);
					return CreateConstantName(formattedPrefix, suggestedName, name);
				}
			}

			return CreateConstantName(formattedPrefix, defaultConstName, name);
		}
	}
}
