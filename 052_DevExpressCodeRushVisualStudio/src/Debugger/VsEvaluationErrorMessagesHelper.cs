/*
 * Classifies debugger evaluation error messages by matching their text against fixed patterns and
 * exact strings. One group of methods reports whether a message describes an exception raised
 * while evaluating. These methods extract the failing expression and the exception type, or imply
 * the type for null and index errors. ReplaceFaultedExpressionWithSourceCode splices
 * caller-supplied source text over the expression quoted in such a message. Smaller predicates
 * recognize out-of-scope names, compiler errors and internal evaluator errors.
 */
using System.Text.RegularExpressions;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{
    static class VsEvaluationErrorMessagesHelper
    {
        /// <summary>
        /// Exact texts that are checked only when the caller says the message is an evaluation
        /// error. A match implies IndexOutOfRangeException.
        /// </summary>
        private const string
            CS_OutOfBoundsArrayIndex = "Out of bounds array index",
            VB_OutOfBoundsArrayIndex = "Index is out of range.";
        private const string
            STR_SystemIndexOutOfRangeException = "System.IndexOutOfRangeException",
            STR_NullReferenceException = "System.NullReferenceException";
        /// <summary>
        /// Every pattern names the failing text with an "expression" group. In the Visual Basic
        /// null pattern that group is empty, so its matches report an empty expression and are
        /// never rewritten.
        /// </summary>
        private const string
            STR_ThrewAnExceptionOfType = @"(^'(?<expression>.*)' threw an exception of type '(?<type>[\w\d.`]*)'$)",
            STR_IdentifierIsNullCS = @"(^'(?<expression>.*)' is null$)",
            STR_IdentifierIsNullVB = "(^(?<expression>)Referenced object has a value of 'Nothing'\\.$)",
            SL5_MissingProperty = @"(^'([^']*)' does not contain a definition for '(?<expression>[^']*)' and no extension method '([^']*)' accepting a first argument of type '([^']*)' could be found \(are you missing a using directive or an assembly reference\?\)$)",
            SL5_NullQualifier = @"(^'\(\([^\(\)]*\)\(\(\(System\.Windows\.Data\.Debugging\.BindingDebugState\)\(BindingState\)\)\.FinalSource\)\)\.(?<expression>[^']*)' is null$)";
        /// <summary>
        /// Matches any message that contains CS0103 anywhere, or the whole "The name '…' does not
        /// exist in the current context" sentence.
        /// </summary>
        private const string
            STR_NameOutOfScopeCS = @"(.*CS0103.*)|(^The name '\S+' does not exist in the current context$)";
        private const string
            STR_CompilerErrorCS = @"^[E|e]rror CS\d+.*$",
            STR_CompilerErrorVB = @"^[E|e]rror BC\d+.*$";
        private const string
            STR_EvaluationEngineError = "Internal error in the expression evaluator";

        /// <summary>
        /// ExplicitCapture keeps only the named groups. Joining the patterns with "|" lets one
        /// Match try every alternative.
        /// </summary>
        private static Regex _ExceptionThrownRegex = new Regex(STR_ThrewAnExceptionOfType + "|" + SL5_MissingProperty, RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        private static Regex _NullQualifierRegex = new Regex(SL5_NullQualifier + "|" + STR_IdentifierIsNullCS + "|" + STR_IdentifierIsNullVB, RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        private static Regex _NameOutOfScopeRegex = new Regex(STR_NameOutOfScopeCS, RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        private static Regex _CompilerErrorRegex = new Regex(STR_CompilerErrorCS + "|" + STR_CompilerErrorVB, RegexOptions.ExplicitCapture | RegexOptions.Compiled);

        /// <summary>
        /// Checks in a fixed order: exception-thrown patterns, then null-qualifier patterns, then,
        /// when flagged, the exact out-of-bounds texts. For example, "'a.b' threw an exception of
        /// type 'System.InvalidOperationException'" gives expression "a.b" and type
        /// "System.InvalidOperationException". Both outputs are empty strings whenever the method
        /// returns false.
        /// </summary>
        public static bool IsExceptionMessageDuringExpressionEvaluation(string message, bool isExpressionEvalutionError, out string failedExpression, out string exceptionType)
        {
            failedExpression = string.Empty;
            exceptionType = string.Empty;

            if (string.IsNullOrEmpty(message))
                return false;

            Match match = _ExceptionThrownRegex.Match(message);
            if (match != null && match.Success)
            {
                // A missing-property match has no "type" group, so it reports an empty exception
                // type along with the property name as the expression.
                exceptionType = match.Result("${type}");
                failedExpression = match.Result("${expression}");
                return true;
            }

            match = _NullQualifierRegex.Match(message);
            if (match != null && match.Success)
            {
                exceptionType = STR_NullReferenceException;
                failedExpression = match.Result("${expression}");
                return true;
            }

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
        /// Tries the same two pattern sets in the same order as the check above and returns the
        /// message unchanged when neither matches. For example, "'x.y' is null" with source
        /// "customer.Name" becomes "'customer.Name' is null".
        /// </summary>
        public static string ReplaceFaultedExpressionWithSourceCode(string message, string sourceCode)
        {
            if (string.IsNullOrEmpty(message))
                return message;

            Match match = _ExceptionThrownRegex.Match(message);
            if (match != null && match.Success)
                return ReplaceFaultedExpressionWithSourceCode(message, sourceCode, match);

            match = _NullQualifierRegex.Match(message);
            if (match != null && match.Success)
                return ReplaceFaultedExpressionWithSourceCode(message, sourceCode, match);

            return message;
        }

        /// <summary>
        /// Rebuilds the message as the text before the group, then the source code, then the text
        /// after it. An empty expression group leaves the message as it was.
        /// </summary>
        private static string ReplaceFaultedExpressionWithSourceCode(string message, string sourceCode, Match match)
        {
            Group exprGroup = match.Groups["expression"];

            if (exprGroup == null || exprGroup.Length == 0)
                return message;

            string substr1 = exprGroup.Index == 0 ? string.Empty : message.Substring(0, exprGroup.Index);
            string substr2 = (exprGroup.Index + exprGroup.Length) == message.Length ? string.Empty : message.Substring(exprGroup.Index + exprGroup.Length);

            return substr1 + sourceCode + substr2;
        }

        /// <summary>
        /// The message must not be null, because unlike the methods above this one does no empty
        /// check before matching.
        /// </summary>
        public static bool IsNameOutOfScopeMessage(string message)
        {
            Match match = _NameOutOfScopeRegex.Match(message);
            return match != null && match.Success;
        }

        public static bool IsCompilerErrorMessage(string message)
        {
            Match match = _CompilerErrorRegex.Match(message);
            return match != null && match.Success;
        }

        /// <summary>
        /// Recognized only by exact, case-sensitive equality with the evaluator's internal-error
        /// text.
        /// </summary>
        public static bool IsEvaluationEngineError(string message)
        {
            return message == STR_EvaluationEngineError;
        }
    }
}
