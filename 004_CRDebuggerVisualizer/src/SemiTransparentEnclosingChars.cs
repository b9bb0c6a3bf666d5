/*
 * Registers a display-format provider that draws a displayed value's decorating characters, such
 * as a string's quotes, at half opacity. CheckAvailability enables it for char and nullable char
 * types, or for values whose first and last characters are both enclosing characters. Apply then
 * fades one leading character and either one trailing character or a two-character ending of a
 * double quote followed by c.
 */
using System;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;

namespace CR_DebuggerVisualizer
{
    internal class SemiTransparentEnclosingChars
    {
        public SemiTransparentEnclosingChars(ExpressionDisplayFormatProvider provider)
        {
            provider.ProviderName = "SemiTransparentEnclosingCharacters";
            provider.Description = "Blends away characters which just decorate actual value, e.g. enclosing double quotes for string value.";
            provider.Register = true;

            provider.Apply += Apply;
            provider.CheckAvailability += CheckAvailability;
        }

        private void CheckAvailability(CheckExpressionPreviewAvailabilityEventArgs ea)
        {
            IRuntimeValue runtimeValue = ea.Context.RuntimeValue;
            ea.Available = RequiresSemiTransparentRendering(runtimeValue.ClrType, runtimeValue.Value);
        }

        private void Apply(GetExpressionDisplayFormatEventArgs ea)
        {
            string expressionType = ea.Context.RuntimeValue.ClrType;
            string expressionValue = ea.DisplayText;

            int startIndex;
            int length;

            // First character
            ExtractFirstCharacter(expressionType, expressionValue, out startIndex, out length);
            if (length > 0)
            {
                ea.SetOpacity(0.5, startIndex, length);
            }

            // Last character
            ExtractLastCharacter(expressionType, expressionValue, out startIndex, out length);
            if (length > 0)
            {
                ea.SetOpacity(0.5, startIndex, length);
            }
        }

        private static bool RequiresSemiTransparentRendering(string expressionType, string expressionValue)
        {
            // Availability is judged on the raw runtime value, while Apply works on the display
            // text.
            return IsSystemChar(expressionType) || HasEnclosingCharacters(expressionValue);
        }

        private static bool IsSystemChar(string expressionType)
        {
            return expressionType == "System.Char" || expressionType == "System.Nullable[System.Char]";
        }

        private static bool HasEnclosingCharacters(string expressionValue)
        {
            // At least two characters are required, so a single quote alone does not count as both
            // ends.
            return !string.IsNullOrEmpty(expressionValue) && expressionValue.Length > 1 &&
                IsEnclosingCharacter(expressionValue[0]) &&
                IsEnclosingCharacter(expressionValue[expressionValue.Length - 1]);
        }

        private static bool IsEnclosingCharacter(char character)
        {
            switch (character)
            {
                case '"':
                case '\'':
                case '#':
                case '{':
                case '}':
                    return true;
                    
            }

            return false;
        }

        /// <summary>
        /// For char types the decoration starts at the first single quote, so text before it is
        /// skipped; for example, in 97 'a' the prefix length is 3.
        /// </summary>
        private int GetPrefixLength(string expressionType, string expressionValue)
        {
            if (!IsSystemChar(expressionType))
            {
                return 0;
            }

            int lastTick = expressionValue.IndexOf("'");
            if (lastTick == -1)
            {
                return 0;
            }

            return lastTick;
        }

        /// <summary>
        /// Returns 0 for every input, so the trailing check always looks at the final character.
        /// </summary>
        private int GetPostfixLength(string expressionType, string expressionValue)
        {
            return 0;
        }

        private void ExtractFirstCharacter(string expressionType, string expressionValue, out int startIndex, out int length)
        {
            startIndex = GetPrefixLength(expressionType, expressionValue);
            // Only the one character at the prefix end is faded. If it is not an enclosing
            // character, the length stays 0 and Apply skips it.
            length = IsEnclosingCharacter(expressionValue[startIndex]) ? 1 : 0;
        }

        private void ExtractLastCharacter(string expressionType, string expressionValue, out int startIndex, out int length)
        {
            // A char display ending in a double quote followed by c fades both of those
            // characters; in a 4-character text, indexes 2 and 3 are faded.
            if (IsSystemChar(expressionType) && expressionValue.EndsWith("\"c"))
            {
                startIndex = expressionValue.Length - 2;
                length = 2;
                return;
            }

            int postfixLength = GetPostfixLength(expressionType, expressionValue);
            if (IsEnclosingCharacter(expressionValue[expressionValue.Length - postfixLength - 1]))
            {
                startIndex = expressionValue.Length - postfixLength - 1;
                length = 1;
                return;
            }

            // No trailing decoration was found: a length of 0 tells Apply to skip this step.
            startIndex = expressionValue.Length - 1;
            length = 0;
        }
    }
}
