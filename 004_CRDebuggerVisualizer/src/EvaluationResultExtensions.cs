/*
 * Decides whether a debugger's displayed value says more than the value's type name. Text of the
 * form "{TypeName}" that matches either the ClrType or the Type of the runtime value is not
 * meaningful. The private overload compares the two strings character by character. It matches
 * array ranks, skips generic arity markers and, when the value has no dot, skips the type's
 * namespace.
 */
using System;

using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
    internal static class EvaluationResultExtensions
    {
        /// <summary>
        /// Throws for a null runtime value, and returns false as soon as either type name matches.
        /// </summary>
        public static bool IsMeaningful(this IRuntimeValue evaluationResult, string evaluatedValue)
        {
            if (evaluationResult == null)
                throw new ArgumentNullException("evaluationResult");

            if (!IsMeaningful(evaluatedValue, evaluationResult.ClrType) || !IsMeaningful(evaluatedValue, evaluationResult.Type))
                return false;

            return true;
        }

        /// <summary>
        /// Empty inputs, values not wrapped in braces, and "{}" all count as meaningful. For value
        /// "{Foo}" and type "System.Foo", the namespace is skipped so t starts at 7. The three
        /// letters then match, both strings are used up, and the result is false.
        /// </summary>
        private static bool IsMeaningful(string evaluatedValue, string evaluatedType)
        {
            if (string.IsNullOrEmpty(evaluatedValue) || string.IsNullOrEmpty(evaluatedType)) return true;

            if (!evaluatedValue.StartsWith("{") || !evaluatedValue.EndsWith("}") || evaluatedValue.Length == 2)
                return true;

            bool containsQualifiedType = evaluatedValue.Contains(".");
            int t = 0, v = 1;

            for (; t < evaluatedType.Length && v < evaluatedValue.Length - 1; t++, v++)
            {
                bool valueIsArray = evaluatedValue[v] == '[';
                bool typeIsArray = evaluatedType[t] == '[';

                // When both sides open an array suffix, each jumps to its first ']' or ',' and the
                // commas are counted; different ranks make the value meaningful.
                if (valueIsArray && typeIsArray)
                {
                    v = evaluatedValue.IndexOfAny(new char[] { ']', ',' }, v);
                    t = evaluatedType.IndexOfAny(new char[] { ']', ',' }, t);
                    int valueRank = 0;
                    int typeRank = 0;

                    for (; evaluatedValue[v] == ','; v = evaluatedValue.IndexOfAny(new char[] { ']', ',' }, v + 1))
                    {
                        ++valueRank;
                    }

                    for (; evaluatedType[t] == ','; t = evaluatedType.IndexOfAny(new char[] { ']', ',' }, t + 1))
                    {
                        ++typeRank;
                    }

                    if (valueRank != typeRank)
                        return true;
                }

                if (evaluatedValue[v] == '`')
                {
                    v = evaluatedValue.IndexOf('[', v);
                }

                if (evaluatedType[t] == '`')
                {
                    // HACK: handle generic types
                    t = evaluatedType.IndexOf('[', t);
                }

                if (!containsQualifiedType)
                {
                    int dot = evaluatedType.IndexOfAny(new[] { '`', '.', '[', ',', '<' }, t);
                    while (dot != -1 && evaluatedType[dot] == '.')
                    {
                        t = dot + 1;
                        dot = evaluatedType.IndexOfAny(new[] { '`', '.', '[', ',', '<' }, t);
                    }
                }

                if (evaluatedType[t] != evaluatedValue[v])
                    return true;
            }

            // Leftover value text, or a type that goes on with an identifier character as in
            // "System.FooBar", means the value is not just this type's name.
            if (v < evaluatedValue.Length - 1)
                return true;

            if (t < evaluatedType.Length && IsValidIdentifierChar(evaluatedType[t]))
                return true;

            return false;
        }

        private static bool IsValidIdentifierChar(char character)
        {
            return character == '_' || Char.IsLetterOrDigit(character);
        }
    }
}
