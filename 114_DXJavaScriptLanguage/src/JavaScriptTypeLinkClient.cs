/*
 * Filters characters typed into a linked type-name field, using a looser rule than the identifier
 * filter.
 */
using System;
using DevExpress.CodeRush.Core;

namespace DX_JavaScriptLanguage {
    public class JavaScriptTypeLinkClient : DefaultTypeLinkClient {
        public JavaScriptTypeLinkClient() {
        }
        /// <summary>
        /// Besides '_', '$' and backslash, this lets dots, commas, square brackets and spaces
        /// through, so dotted, bracketed and comma-separated names can be entered.
        /// </summary>
        public override bool IsValidInsert(char ch, string typeName, int position) {
            switch (ch) {
                case '_':
                case '$':
                case '.':
                case '\\':
                case ',':
                case '[':
                case ']':
                case ' ':
                    return true;
            }
            return !(Char.IsControl(ch) || Char.IsPunctuation(ch) || Char.IsSeparator(ch) || Char.IsSymbol(ch) || Char.IsWhiteSpace(ch));
        }
    }
}
