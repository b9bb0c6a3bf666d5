/*
 * Finds a string.Format-style call around a string literal, reads its format text from the active
 * document and splits that text into format items. GetParentStringFormatMethodCall checks that the
 * literal is the call's first argument and returns a clone of the call. GetStringFormatArgument
 * then reads that argument's source text and drops any leading @ and the quotes.
 * GetAllStringFormatArguments turns the text into FormatItem entries that hold positions and index
 * numbers. ConvertToStringExpression goes the other way and wraps text back into a quoted snippet
 * expression.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_Strings
{
	public sealed class FormatItemUtils
	{
		/// <summary>
		/// The private constructor and sealed class leave only static members, so no instances are
		/// made.
		/// </summary>
		private FormatItemUtils()
		{
		}
		/// <summary>
		/// Keeps only the leading run of digits: "12,5}" gives "12", while "x1" or null gives an
		/// empty string.
		/// </summary>
		static string GetFirstDigitsString(string intString)
		{
			string retVal = string.Empty;
			if(CodeRush.StrUtil.IsNullOrEmpty(intString))
				return retVal;
			foreach(char c in intString)
			{
				if (!Char.IsDigit(c))
					break;
				retVal += c.ToString();
			}
			return retVal;
		}
		static MethodReferenceExpression GetMethodReferenceExpression(LanguageElement parent)
		{
			if (parent == null)
				return null;
			if(parent.NodeCount==1)
				return parent.Nodes[0] as MethodReferenceExpression;
			// The source model holds a call's method reference as its qualifier (a detail node).
			Expression qualifier = parent is MethodCallExpression ? ((MethodCallExpression)parent).Qualifier : parent is MethodCall ? ((MethodCall)parent).Qualifier : null;
			return qualifier as MethodReferenceExpression;
		}
		/// <summary>
		/// Only MethodCall and MethodCallExpression are cloned; any other element gives null.
		/// </summary>
		public static LanguageElement CloneMethodCall(LanguageElement parent)
		{
			if (parent == null)
				return null;
			if (parent is MethodCall)
				return parent.Clone() as MethodCall;
			if(parent is MethodCallExpression)
				return parent.Clone() as MethodCallExpression;
			return null;
		}
		public static Expression ConvertToStringExpression(string text)
		{
			return ConvertToStringExpression(text, false);
		}
		public static Expression ConvertToStringExpression(string text, bool isVerbatim)
		{
			return ConvertToStringExpression(text, isVerbatim, false);
		}
		public static Expression ConvertToStringExpression(string text, bool isVerbatim, bool isSelected)
		{
			string expText =  isVerbatim ? "@" : "";
			expText += CodeRush.StrUtil.AddQuotes(text);
			// Wraps the literal in the caret and block-anchor text commands, so inserting the
			// snippet marks the literal as a selection.
			if (isSelected)
				expText = TextCommands.Caret + expText + TextCommands.BlockAnchor;

			return new SnippetExpression(expText);
		}
		/// <summary>
		/// For example, "{0} and {1,5}" gives two items: start 0, end 3, index 0; and start 8, end
		/// 13, index 1.
		/// </summary>
		public static ArrayList GetAllStringFormatArguments(string formatArgument)
		{
			ArrayList retVal = new ArrayList();
			if (CodeRush.StrUtil.IsNullOrEmpty(formatArgument))
			    return retVal;

			int fatLen = formatArgument.Length;
			for (int i = 0; i< fatLen; i++)
			{
			    char c = formatArgument[i];
			    char prev = i > 0 ? formatArgument[i - 1] : '\0';
			    char next = i + 1 < fatLen ? formatArgument[i + 1] : '\0';
			    // A brace next to another brace is skipped, so escaped "{{0}}" yields no item. A
			    // brace in the last position is also rejected.
			    if (c == '{' && next != '{' && prev != '{' && i + 1 < fatLen)
			    {
			        int startIndex = i;
			        while (i < fatLen && formatArgument[i] != '}')
			            ++i;
			        // Without a closing brace, i has reached the end, no item is added and the
			        // outer loop stops.
			        if (i < fatLen && formatArgument[i] == '}')
			        {
						// The end is one past the '}'. The substring still contains the '}', but
						// only its leading digits are parsed, so "{x}" gets index 0.
						FormatItem fItem = new FormatItem(startIndex, i + 1, ParseStringForInterger(formatArgument.Substring(startIndex + 1, i - startIndex)));
						retVal.Add(fItem);						
 					}
				}
			}
			return retVal;
		}
		public static LanguageElement GetParentStringFormatMethodCall(PrimitiveExpression active)
		{
			if (active == null)
				return null;
			LanguageElement parent = active.Parent;				
			if (IsStringFormatMethodCall (parent))
			{
				LanguageElement el = GetStringFormatArgumentElement(parent);
				// Comparing ranges ensures the literal is the format argument itself and not a
				// later argument of the same call.
				if (el != null && el.Range == active.Range)
					return CloneMethodCall(parent);
			}
			return null;
		}
		public static string GetStringFormatArgument(LanguageElement parentMethodCall, out bool isVerbatim)
		{
			isVerbatim = false;
			if (parentMethodCall == null)
				return string.Empty;
			PrimitiveExpression el = GetStringFormatArgumentElement(parentMethodCall);
			if (el == null)
				return string.Empty;
			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			if (doc == null)
				return string.Empty;
			// This is raw source, so @"a{0}" first loses the '@' and then its quotes.
			string exp = doc.GetText(el.Range);
			isVerbatim = IsVerbatimString(el);
			if (isVerbatim)
				exp = exp.Substring(1);
			return CodeRush.StrUtil.RemoveQuotes(exp);
		}
		public static PrimitiveExpression GetStringFormatArgumentElement(LanguageElement parentMethodCall)
		{
			if (parentMethodCall == null)
				return null;
			// The call's first argument (the source model's detail nodes start with the call's qualifier).
			ExpressionCollection arguments = parentMethodCall is MethodCallExpression ? ((MethodCallExpression)parentMethodCall).Arguments : parentMethodCall is MethodCall ? ((MethodCall)parentMethodCall).Arguments : null;
			// FirstDetail is used only when no argument collection, or an empty one, is found.
			PrimitiveExpression el = (arguments != null && arguments.Count > 0 ? arguments[0] : parentMethodCall.FirstDetail) as PrimitiveExpression;
			if (el == null || el.PrimitiveType != PrimitiveType.String)
				return null;
			return el;
		}
		public static bool IsStringFormatMethodCall(LanguageElement element)
		{
			MethodReferenceExpression mre = GetMethodReferenceExpression(element);
			if (LiteModelUtils.IsStringFormatCall(mre))
				return true;
			// Also accepts a reference named format and qualified by string, compared in lower
			// case, so both String.Format and string.Format match.
			if (mre != null && mre.Name != null 
				&& mre.Name.ToLower() == "format" && mre.Qualifier != null
				&& mre.Qualifier.Name != null && mre.Qualifier.Name.ToLower() == "string")
				return true;
			return false;
		}
		public static bool IsValidExpressionType(PrimitiveExpression active)
		{
			if (active == null)
				return false;
			if (active.PrimitiveType == PrimitiveType.String)
				return true;
			return false;
		}
		public static bool IsVerbatimString(string str)
		{
			if (str == null)
				return false;
			// The length check keeps a lone "@" from counting as verbatim.
			return (str.Length > 1 && str[0] == '@');
		}
		public static bool IsVerbatimString(PrimitiveExpression exp)
		{
			if (exp == null)
				return false;
			// The expression's range is read from the active document, so it must belong to that
			// document.
			return IsVerbatimString(CodeRush.Documents.ActiveTextDocument.GetText(exp.Range));
		}
		public static int ParseStringForInterger(string intString)
		{
			return ParseStringForInterger(intString, 0);
		}
		public static int ParseStringForInterger(string intString, int defaultValue)
		{
			int retVal = defaultValue;
			try
			{
				// An empty digit string or an overflow such as "99999999999" throws, and the catch
				// returns defaultValue.
				retVal = Int32.Parse(GetFirstDigitsString(intString), System.Globalization.NumberStyles.Any);
			}
			catch{retVal = defaultValue;}
			return retVal;
		}
	}
}
