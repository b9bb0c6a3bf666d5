/*
 * Recognises debugger evaluation error texts by matching them against fixed English patterns,
 * pulls out the failed expression and exception type, and can splice source code in place of the
 * reported expression. IsExceptionMessageDuringExpressionEvaluation tries the thrown-exception
 * regex, then the null-qualifier regex, then exact out-of-bounds texts.
 * ReplaceFaultedExpressionWithSourceCode uses the same two regexes in the same order.
 */
using System;
using System.Text.RegularExpressions;

namespace CR_DebuggerVisualizer
{
    static class VisualStudioMessagesHelper
    {
        /// <summary>
        /// ExplicitCapture keeps only the named expression and type groups, and anchored
        /// alternatives mean the whole message must match. These regexes join the pattern strings
        /// declared below as alternatives.
        /// </summary>
        private static Regex _ExceptionThrownRegex = new Regex(@"(^'(?<expression>.*)' threw an exception of type '(?<type>[\w\d.`]*)'$)|(^'([^']*)' does not contain a definition for '(?<expression>[^']*)' and no extension method '([^']*)' accepting a first argument of type '([^']*)' could be found \(are you missing a using directive or an assembly reference\?\)$)", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        /// <summary>
        /// The third alternative has an empty expression group, so a matching message yields an
        /// empty failed expression.
        /// </summary>
        private static Regex _NullQualifierRegex = new Regex(@"(^'\(\([^\(\)]*\)\(\(\(System\.Windows\.Data\.Debugging\.BindingDebugState\)\(BindingState\)\)\.FinalSource\)\)\.(?<expression>[^']*)' is null$)|(^'(?<expression>.*)' is null$)|(^(?<expression>)Referenced object has a value of 'Nothing'\.$)", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        private static Regex _NameOutOfScopeRegex = new Regex(@"(^The name '\S+' does not exist in the current context$)", RegexOptions.ExplicitCapture | RegexOptions.Compiled);

        private const string STR_SystemIndexOutOfRangeException = "System.IndexOutOfRangeException";
        private const string STR_NullReferenceException = "System.NullReferenceException";

        private const string STR_ThrewAnExceptionOfType = @"(^'(?<expression>.*)' threw an exception of type '(?<type>[\w\d.`]*)'$)";
        private const string STR_IdentifierIsNullCS = @"(^'(?<expression>.*)' is null$)";
        private const string STR_IdentifierIsNullVB = @"(^(?<expression>)Referenced object has a value of 'Nothing'\.$)";
        private const string SL5_MissingProperty = @"(^'([^']*)' does not contain a definition for '(?<expression>[^']*)' and no extension method '([^']*)' accepting a first argument of type '([^']*)' could be found \(are you missing a using directive or an assembly reference\?\)$)";
        private const string SL5_NullQualifier = @"(^'\(\([^\(\)]*\)\(\(\(System\.Windows\.Data\.Debugging\.BindingDebugState\)\(BindingState\)\)\.FinalSource\)\)\.(?<expression>[^']*)' is null$)";
        private const string STR_NameOutOfScopeCS = @"(^The name '\S+' does not exist in the current context$)";

        private const string CS_OutOfBoundsArrayIndex = "Out of bounds array index";
        private const string VB_OutOfBoundsArrayIndex = "Index is out of range.";

        private const string VB_SideEffectsMessage = "Because this evaluation could cause side effects, it will not be executed until enabled by user.";

        /// <summary>
        /// Example: "'a.b' threw an exception of type 'System.NullReferenceException'" gives
        /// expression a.b and that type, and "'a.b' is null" gives a.b with
        /// System.NullReferenceException. Both out values are empty strings whenever false is
        /// returned.
        /// </summary>
        public static bool IsExceptionMessageDuringExpressionEvaluation(string message, bool isExpressionEvalutionError, out string failedExpression, out string exceptionType)
        {
            failedExpression = String.Empty;
            exceptionType = String.Empty;

            if (String.IsNullOrEmpty(message))
            {
                return false;
            }

            // For the missing-definition alternative the type group does not take part, so
            // exceptionType comes back empty and failedExpression holds the missing member's name.
            Match match = _ExceptionThrownRegex.Match(message);

            if (match != null && match.Success)
            {
                exceptionType = match.Result(@"${type}");
                failedExpression = match.Result(@"${expression}");
                return true;
            }

            match = _NullQualifierRegex.Match(message);

            if (match != null && match.Success)
            {
                exceptionType = STR_NullReferenceException;
                failedExpression = match.Result(@"${expression}");
                return true;
            }

            // The exact out-of-bounds texts count only for expression evaluation errors, and they
            // return true with an empty failed expression.
            if (isExpressionEvalutionError)
            {
                if (message == CS_OutOfBoundsArrayIndex || message == VB_OutOfBoundsArrayIndex)
                {
                    exceptionType = STR_SystemIndexOutOfRangeException;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the message unchanged when it is null, empty, or matches neither regex.
        /// </summary>
        public static string ReplaceFaultedExpressionWithSourceCode(string message, string sourceCode)
        {
            if (String.IsNullOrEmpty(message))
            {
                return message;
            }

            Match match = _ExceptionThrownRegex.Match(message);

            if (match != null && match.Success)
            {
                return ReplaceFaultedExpressionWithSourceCode(message, sourceCode, match);
            }

            match = _NullQualifierRegex.Match(message);

            if (match != null && match.Success)
            {
                return ReplaceFaultedExpressionWithSourceCode(message, sourceCode, match);
            }

            return message;
        }

        /// <summary>
        /// Swaps out only the expression group: "'a.b' is null" with source x.y becomes "'x.y' is
        /// null". An empty group, as in the VB Nothing message, leaves the message unchanged.
        /// </summary>
        private static string ReplaceFaultedExpressionWithSourceCode(string message, string sourceCode, Match match)
        {
            var expressionGroup = match.Groups["expression"];

            if (expressionGroup == null || expressionGroup.Length == 0)
            {
                return message;
            }

            string beforeExpression = expressionGroup.Index == 0 ? String.Empty : message.Substring(0, expressionGroup.Index);
            string afterExpression = expressionGroup.Index + expressionGroup.Length == message.Length ? String.Empty : message.Substring(expressionGroup.Index + expressionGroup.Length);

            return beforeExpression + sourceCode + afterExpression;
        }

        /// <summary>
        /// Both flags must be true and the message must be the VB side-effects message.
        /// </summary>
        public static bool IsVBSideEffectMessage(string message, bool isExpressionEvalutionError, bool isVB)
        {
            return isExpressionEvalutionError & isVB && message == VB_SideEffectsMessage;
        }

        /// <summary>
        /// When the flag is set, the message must not be null, because Regex.Match throws
        /// ArgumentNullException on null input.
        /// </summary>
        public static bool IsNameOutOfScopeMessage(string message, bool isExpressionEvaluationError)
        {
            if (!isExpressionEvaluationError)
            {
                return false;
            }

            Match match = _NameOutOfScopeRegex.Match(message);

            return match != null && match.Success;
        }
    }
}
