/*
 * Filters characters typed into a linked field, accepting those that can appear in JavaScript
 * identifiers.
 */
using System;
using DevExpress.CodeRush.Core;

namespace DX_JavaScriptLanguage {
    public class JavaScriptLinkClient : DefaultLinkClient {
        public JavaScriptLinkClient() {
        }
        /// <summary>
        /// '_', '$' and backslash pass before the category test, which would otherwise reject them
        /// as punctuation or symbols.
        /// </summary>
        public override bool IsValidInsert(char ch, string typeName, int position) {
            switch (ch) {
                case '_':
                case '$':
                case '\\':
                    return true;
            }
            return !(Char.IsControl(ch) || Char.IsPunctuation(ch) || Char.IsSeparator(ch) || Char.IsSymbol(ch) || Char.IsWhiteSpace(ch));
        }
    }
}
