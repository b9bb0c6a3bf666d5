/*
 * Shortens a brace-enclosed default display value by removing namespace qualifiers from each type
 * name inside it. Apply cuts the text between the braces into segments that end at a terminator
 * character. It keeps only what follows the last dot in each segment, plus the terminator, and
 * puts the braces back around the result.
 */
using System;
using System.Linq;
using System.Text;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;

namespace CR_DebuggerVisualizer
{
    internal class StripNamespace
    {
        public StripNamespace(ExpressionDisplayValueProvider provider)
        {
            provider.ProviderName = "StripNamespace";
            provider.Description = "Strips namespace from default evaluation value, which is fully qualified type name enclosed within { }.";
            provider.Register = true;
            provider.Priority = 200;

            provider.Apply += Apply;
            provider.CheckAvailability += CheckAvailability;
        }

        private void Apply(GetExpressionDisplayValueEventArgs ea)
        {
            string value = ea.DisplayText;

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // Needs an opening and a closing brace with at least one character between them.
            if (value.Length < 3 || value[0] != '{' || value[value.Length - 1] != '}')
            {
                return;
            }

            StringBuilder castResult = new StringBuilder(value.Length);
            castResult.Append("{");

            int start = 1;
            while (start < value.Length - 1)
            {
                int end = value.IndexOfAny(_TerminatorCharacters, start);

                int localPlusMinus = 0;
                if (end == -1)
                {
                    end = value.Length - 1;
                }
                else
                {
                    localPlusMinus = 1;
                }

                // Example: {System.Collections.Generic.List`1[System.Int32]} gives the segments
                // List`, 1[ and Int32], so the result is {List`1[Int32]}.
                int lastDot = value.LastIndexOf('.', end, end - start) + 1;

                castResult.Append(value.Substring(Math.Max(start, lastDot), end - Math.Max(start, lastDot) + localPlusMinus));

                start = end + localPlusMinus;
            }

            castResult.Append("}");

            ea.DisplayText = castResult.ToString();
            ea.Handled = true;
        }

        /// <summary>
        /// Comma, bracket and parenthesis terminators let each generic argument or parameter type
        /// be stripped on its own.
        /// </summary>
        private readonly char[] _TerminatorCharacters = new char[] { '`', ',', '[', '<', '(' };

        private void CheckAvailability(CheckExpressionPreviewAvailabilityEventArgs ea)
        {
            // When the value is meaningful, Available is left as it is rather than set to false.
            if (!ea.Context.RuntimeValue.IsMeaningful)
            {
                ea.Available = true;
            }
        }
    }
}
