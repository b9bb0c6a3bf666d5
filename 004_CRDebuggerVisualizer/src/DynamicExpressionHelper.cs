/*
 * Expands display templates in which debugger expressions sit between braces. QualifyExpression
 * first puts "{this}." before method calls and before names the debugger cannot evaluate on their
 * own. ExpandExpression then replaces each braced block with its evaluated text:
 * EvaluateExpression handles "condition ? a : b", and EvaluateCore substitutes {this} and
 * {original} and calls the debugger. A brace preceded by a backslash opens no block, and that
 * backslash is removed after expansion. The regexes are built on first use and cached in static
 * fields.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
    internal class DynamicExpressionHelper
    {
        #region Constants
        public const string STR_OriginalExpression = "{original}";
        public const string STR_This = "{this}";
        public const string STR_ThisDot = "{this}.";
        private const string STR_Original = "original";
        private const string STR_SystemDateTime = "System.DateTime";

        /// <summary>
        /// Matches one outermost brace block not preceded by a backslash. The number group counts
        /// inner braces as they open and close, and the match fails while any is unclosed, so
        /// "{a{b}c}" is one match with expression "a{b}c".
        /// </summary>
        private const string ExpressionRegexPattern = @"(?<!\\)\{(?<expression>(?>[^{}]+|\{(?<number>)|\}(?<-number>))*(?(number)(?!)))\}";
        /// <summary>
        /// The condition runs to the first '?'. The true part balances nested '?' against ':', so
        /// an inner conditional stays inside it. The false part takes the rest. Spaces before '?'
        /// and ':' remain in the captured text.
        /// </summary>
        private const string ConditionalExpressionPattern = @"(?<condition>[^?]+)\s*\?\s*(?<trueValue>(?>[^?:]+|\?(?<number>)|:(?<-number>))*(?(number)(?!)))\s*:\s*(?<falseValue>.*)\s*";
        private static string[] _PrimitiveValueTypes = new string[] { "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Int16", "System.UInt16", "System.Char", "System.Single", "System.Double" };
        /// <summary>
        /// Captures the type argument of a whole-string Nullable name such as
        /// "System.Nullable[System.Int32]".
        /// </summary>
        private const string NullableTypePattern = "^System.Nullable\\[(?<type>.*)\\]$";
        /// <summary>
        /// Matches either a dotted name chain not followed by '(' or a single word followed by '('.
        /// Words right after a dot are skipped, so in "Foo().Bar" only the method "Foo" matches.
        /// </summary>
        private const string IdentifierPattern = @"(?<!\.)(\b((?<identifier>((\w+)(?!\())((\.\w+)(?!\())*)\b|(?<method>((\w+)(?=\()))\b))";
        #endregion

        #region Initializations
        private static Regex _ExpressionRegex;
        private static Regex _ConditionalRegex;
        private static Regex _NullableTypeRegex;
        private static Regex _IdentifierRegex;
        #endregion

        #region Regex properties
        public static Regex ExpressionRegex
        {
            get
            {
                if (_ExpressionRegex == null)
                    _ExpressionRegex = new Regex(ExpressionRegexPattern, RegexOptions.Compiled | RegexOptions.Singleline);

                return _ExpressionRegex;
            }
        }

        public static Regex ConditionalRegex
        {
            get
            {
                if (_ConditionalRegex == null)
                    _ConditionalRegex = new Regex(ConditionalExpressionPattern, RegexOptions.Compiled | RegexOptions.Singleline);

                return _ConditionalRegex;
            }
        }

        public static Regex NullableTypeRegex
        {
            get
            {
                if (_NullableTypeRegex == null)
                    _NullableTypeRegex = new Regex(NullableTypePattern, RegexOptions.Compiled);

                return _NullableTypeRegex;
            }
        }

        public static Regex IdentifierRegex
        {
            get
            {
                if (_IdentifierRegex == null)
                    _IdentifierRegex = new Regex(IdentifierPattern, RegexOptions.Compiled | RegexOptions.Singleline);

                return _IdentifierRegex;
            }
        }
        #endregion

        /// <summary>
        /// Matches come in order, so the scan returns false at the first block that starts at or
        /// after the offset. It returns true when the offset is past a block's opening brace but
        /// before its end. For "a{b}c", offsets 2 and 3 give true, while 1 and 4 give false.
        /// </summary>
        public static bool IsInsideExpression(string expression, int characterOffset)
        {
            MatchCollection matches = DynamicExpressionHelper.ExpressionRegex.Matches(expression);

            if (matches == null || matches.Count == 0)
                return false;

            foreach (Match match in matches)
            {
                if (match.Index >= characterOffset)
                    return false;
                if (match.Index + match.Length > characterOffset)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the text between the blocks of qualifiedExpression and puts each block's
        /// evaluated value in its place. If qualifiedExpression has no blocks, the unqualified
        /// expression is returned instead. The final unescaping of \{ and \} also applies to
        /// evaluated values.
        /// </summary>
        public static string ExpandExpression(string qualifiedExpression, string expression, RuntimeContext context, string clrTypeName)
        {
            MatchCollection matches = DynamicExpressionHelper.ExpressionRegex.Matches(qualifiedExpression);

            if (matches == null || matches.Count == 0)
                return expression;

            int previousIndex = 0;
            StringBuilder sb = new StringBuilder();

            foreach (Match match in matches)
            {
                if (match.Index > previousIndex)
                    sb.Append(qualifiedExpression.Substring(previousIndex, match.Index - previousIndex));

                sb.Append(EvaluateExpression(context, match.Result("${expression}"), clrTypeName));
                previousIndex = match.Index + match.Length;
            }

            if (previousIndex < qualifiedExpression.Length)
                sb.Append(qualifiedExpression.Substring(previousIndex));

            // Avoid double escape
            sb.Replace(@"\{", "{").Replace(@"\}", "}");
            return sb.ToString();
        }

        /// <summary>
        /// A failed evaluation yields the input text itself. For a conditional, the chosen branch
        /// goes through this method again, so branches may nest. A condition that is neither true
        /// nor false yields its own value.
        /// </summary>
        private static string EvaluateExpression(RuntimeContext context, string expression, string clrTypeName)
        {
            Match match = DynamicExpressionHelper.ConditionalRegex.Match(expression);

            if (match == null || !match.Success)
            {
                IRuntimeValue directValue = EvaluateCore(context, expression, clrTypeName);

                if (directValue == null)
                    return expression;

                return directValue.Value;
            }

            string conditionExpression = match.Result("${condition}");
            IRuntimeValue conditionValue = EvaluateCore(context, conditionExpression, clrTypeName);

            if (conditionValue == null)
                return expression;

            if (conditionValue.IsBooleanTrue)
                return EvaluateExpression(context, match.Result("${trueValue}"), clrTypeName);

            if (conditionValue.IsBooleanFalse)
                return EvaluateExpression(context, match.Result("${falseValue}"), clrTypeName);

            return conditionValue.Value;
        }

        /// <summary>
        /// The bare text "{original}" or "original" returns the value without asking the debugger.
        /// Otherwise {this} becomes a cast of the value's name and {original} becomes its quoted
        /// display text, in that order, and then the debugger evaluates the result. In C#, with
        /// type "Foo" and name "x", "{this}.Name" becomes "((Foo)(x)).Name".
        /// </summary>
        private static IRuntimeValue EvaluateCore(RuntimeContext context, string expression, string clrTypeName)
        {
            if (expression == STR_OriginalExpression || expression == STR_Original)
            {
                return context.RuntimeValue;
            }

            if (expression.Contains(STR_This))
            {
                expression = expression.Replace(STR_This, CastRuntimeValue(context, clrTypeName));
            }

            if (expression.Contains(STR_OriginalExpression))
            {
                expression = expression.Replace(STR_OriginalExpression, QuoteOriginalValue(context));
            }

            return EvaluateCore(context, expression);
        }

        /// <summary>
        /// Returns null for no result or an error, and callers read null as a failed evaluation.
        /// </summary>
        private static IRuntimeValue EvaluateCore(RuntimeContext context, string expression)
        {
            IEvaluationResult evalResult = context.EvaluateExpression(expression, true, true);

            if (evalResult == null || evalResult.IsError)
                return null;

            return evalResult.Value;
        }

        /// <summary>
        /// Languages other than "CSharp" and "Basic" get no cast, just the name in parentheses.
        /// </summary>
        private static string CastRuntimeValue(RuntimeContext context, string clrTypeName)
        {
            switch (context.Language)
            {
                case "CSharp": return "((" + clrTypeName + ")("  + context.RuntimeValue.Name + "))";
                case "Basic":  return "CType((" + context.RuntimeValue.Name + "), " + clrTypeName + ")";
                default:  return "(" + context.RuntimeValue.Name + ")";
            }
        }

        /// <summary>
        /// All three branches give the same text: the display value in double quotes.
        /// </summary>
        private static string QuoteOriginalValue(RuntimeContext context)
        {
            switch (context.Language)
            {
                case "CSharp": return "\"" + context.RuntimeValue.Value + "\"";
                case "Basic":  return "\"" + context.RuntimeValue.Value + "\"";
                default: return "\"" + context.RuntimeValue.Value + "\"";
            }
        }

        /// <summary>
        /// Null becomes an empty string, and a whole-name Nullable wrapper is removed, so
        /// "System.Nullable[System.Int32]" gives "System.Int32". Other names are returned
        /// unchanged.
        /// </summary>
        public static string GetBaseClrType(string clrType)
        {
            string baseClrType = clrType ?? string.Empty;

            for (Match match = NullableTypeRegex.Match(baseClrType); match != null && match.Success; match = match.NextMatch())
            {
                baseClrType = match.Result("${type}");
            }

            return baseClrType;
        }

        /// <summary>
        /// Visual Basic date literals use '#' on both sides; other languages and a null context get
        /// braces.
        /// </summary>
        private static void GetDateTimeEncloseChar(RuntimeContext context, out string start, out string end)
        {
            start = "{";
            end = "}";

            if (context != null && CodeRush.Language.IsBasicLanguage(context.Language))
            {
                start = end = "#";
            }
        }

        private static bool IsDateTime(string clrType)
        {
            return clrType == STR_SystemDateTime;
        }

        private static bool IsPrimitiveValueType(string clrType)
        {
            return _PrimitiveValueTypes.Contains(clrType);
        }

        /// <summary>
        /// A template that already holds {this} is returned as is, so no name is prefixed twice. In
        /// each other block, except one reading exactly "original", names inside quotes are left
        /// alone. So are names that evaluate on their own, such as locals and literals. For
        /// "{Name}" where Name evaluates only as a member, the result is "{{this}.Name}".
        /// </summary>
        public static string QualifyExpression(RuntimeContext context, string clrType, string expression)
        {
            if (expression.Contains(STR_This))
            {
                return expression;
            }

            MatchCollection matches = ExpressionRegex.Matches(expression);

            if (matches == null || matches.Count == 0)
                return expression;

            int previousIndex = 0;
            StringBuilder sb = new StringBuilder();

            foreach (Match match in matches)
            {
                if (match.Index > previousIndex)
                    sb.Append(expression.Substring(previousIndex, match.Index - previousIndex));

                sb.Append("{");
                string nestedExpression = match.Result("${expression}");

                if (nestedExpression == STR_Original)
                {
                    sb.Append(STR_Original);
                }
                else
                {
                    MatchCollection identifiers = IdentifierRegex.Matches(nestedExpression);
                    int processed = 0;

                    foreach (Match identifierMatch in identifiers)
                    {
                        // Quotes are counted from the block's start up to the name; an odd count
                        // of either kind means the name is inside a string.
                        bool isInsideQuotes = (identifierMatch.Index > 0 && (HasUnbalancedQuotes(nestedExpression, identifierMatch.Index) || HasUnbalancedDoubleQuotes(nestedExpression, identifierMatch.Index)));

                        if (identifierMatch.Index > processed)
                            sb.Append(nestedExpression.Substring(processed, identifierMatch.Index - processed));

                        string identifier = identifierMatch.Result("${identifier}");
                        string method = identifierMatch.Result("${method}");

                        if (!isInsideQuotes && NeedsImplicitThis(context, identifier, method))
                            sb.Append(STR_ThisDot);

                        if (!String.IsNullOrEmpty(identifier))
                            sb.Append(identifier);

                        if (!String.IsNullOrEmpty(method))
                            sb.Append(method);

                        processed = identifierMatch.Index + identifierMatch.Length;
                    }

                    if (processed < nestedExpression.Length)
                        sb.Append(nestedExpression.Substring(processed));
                }

                sb.Append("}");
                previousIndex = match.Index + match.Length;
            }

            if (previousIndex < expression.Length)
                sb.Append(expression.Substring(previousIndex));

            return sb.ToString();
        }

        /// <summary>
        /// Method calls always get the prefix, while each name costs one debugger evaluation here.
        /// </summary>
        private static bool NeedsImplicitThis(RuntimeContext context, string identifier, string method)
        {
            if (!String.IsNullOrEmpty(method))
                return true;

            if (EvaluateCore(context, identifier) == null)
                return true;

            return false;
        }

        /// <summary>
        /// The flag flips on each occurrence before endIndex, so true means an odd count: for "'a'
        /// b" with endIndex 4, two quotes give false. The shrinking IndexOf count keeps the search
        /// short of endIndex.
        /// </summary>
        private static bool HasUnbalanced(string template, int endIndex, string pattern)
        {
            bool isBalanced = false;
            int index = 0;

            do
            {
                index = template.IndexOf(pattern, index, endIndex - index);

                if (index != -1)
                {
                    isBalanced = !isBalanced;
                    ++index;
                }
            }
            while (index != -1);

            return isBalanced;
        }

        private static bool HasUnbalancedQuotes(string template, int endIndex)
        {
            return HasUnbalanced(template, endIndex, @"'");
        }

        private static bool HasUnbalancedDoubleQuotes(string template, int endIndex)
        {
            return HasUnbalanced(template, endIndex, @"""");
        }
    }
}
