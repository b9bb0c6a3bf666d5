/*
 * Describes the C# expression evaluator to the debugger layer: its language name, its null
 * literal, its string delimiter and exception pseudo-variable, and a set of fixed capability
 * flags. It also maps C# keyword types to CLR type names. All of the values are constants, so one
 * instance is as good as another.
 */
using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeRush.VisualStudio.Debugger.VsDebuggerEngines
{
    class CSharpDebugger : IDebuggerEngineInfo
    {
        public CSharpDebugger()
        {
            
        }

        public string Language { get { return "C#"; } }
        public string DebuggerLanguage { get { return Language; } }

        /// <summary>
        /// Exact, case-sensitive comparison with the C# null literal. Text such as "Null" or "
        /// null" does not count.
        /// </summary>
        public bool IsNullValue(string value)
        {
            return value == "null";
        }

        /// <summary>
        /// These characters start an array rank, a generic arity, a generic argument list or a
        /// pointer suffix. The type name ends where any of them first appears.
        /// </summary>
        static char[] typeDecoratorCharacters = new char[] { '[', '`', '<', '*' };
        /// <summary>
        /// Splits at the first decorator and translates only the name before it. For example,
        /// "int[]" becomes "System.Int32[]" and "char*" becomes "System.Char*". "List&lt;int&gt;"
        /// stays unchanged, because only "List" is looked up and the generic arguments are never
        /// translated.
        /// </summary>
        public string TranslateToClrTypeName(string type)
        {
            int decoratorIndex = type.IndexOfAny(typeDecoratorCharacters);
            if (decoratorIndex >= 0)
            {
                string leftValue = type.Substring(0, decoratorIndex);
                string rightValue = type.Substring(decoratorIndex);

                leftValue = TranslateToClrTypeNameCore(leftValue);

                return leftValue + rightValue;
            }

            return TranslateToClrTypeNameCore(type);
        }

        /// <summary>
        /// Maps exactly the fifteen C# keyword aliases. Any other text, such as an
        /// already-qualified name, is returned unchanged.
        /// </summary>
        private string TranslateToClrTypeNameCore(string type)
        {
            switch (type)
            {
                case "bool":
                    return "System.Boolean";
                case "short":
                    return "System.Int16";
                case "ushort":
                    return "System.UInt16";
                case "int":
                    return "System.Int32";
                case "uint":
                    return "System.UInt32";
                case "long":
                    return "System.Int64";
                case "ulong":
                    return "System.UInt64";
                case "byte":
                    return "System.Byte";
                case "sbyte":
                    return "System.SByte";
                case "float":
                    return "System.Single";
                case "double":
                    return "System.Double";
                case "decimal":
                    return "System.Decimal";
                case "string":
                    return "System.String";
                case "char":
                    return "System.Char";
                case "object":
                    return "System.Object";
                default:
                    return type;
            }
        }

        public bool SupportsExceptionVariable { get { return true; } }
        /// <summary>
        /// Pseudo-variable through which the C# evaluator exposes the exception currently being
        /// thrown.
        /// </summary>
        public string ExceptionVariableName { get { return "$exception"; } }

        public bool SupportsNestedExceptionVariable { get { return true; } }
        public bool UnwindsCallStackOnCatch { get { return true; } }

        public bool SupportsSideEffectsEvaluationFlag { get { return true; } }

        public bool SupportsEvaluationOfAnonymousMethods { get { return true; } }

        /// <summary>
        /// The only capability reported as unsupported: await expressions cannot be evaluated.
        /// </summary>
        public bool SupportsEvaluationOfAwaitExpressions { get { return false; } }

        public bool SupportsGlobalQualifier { get { return true; } }

        /// <summary>
        /// Used by StackFrame when UnquoteValue is requested, to strip this character from
        /// evaluated string values.
        /// </summary>
        public char StringEnclosingCharacter { get { return '\"'; } }
    }
}
