/*
 * Helpers for the active editor view: they move the caret forward past characters found to its
 * right and close an open IntelliSense list or tip window. The class also holds display names and
 * descriptions for the Easy-delete and Smart semi-colon features.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace CR_SmartExpressions {
    internal class SmartExpressionHelper {
        /// <summary>
        /// Moves the caret just past the first occurrence of ch to its right, so for right text
        /// "a);" and ch ')' the match is at index 1 and the caret moves 2. Returns false when there
        /// is no active view, no text to the right, or no occurrence.
        /// </summary>
        internal static bool MoveCaretAfterChar(char ch) {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return false;
            String content = textView.Caret.RightText;
            if (String.IsNullOrEmpty(content))
                return false;
            for (int i = 0; i < content.Length; i++) {
                if (content[i] == ch) {
                    textView.Caret.MoveRight(i + 1);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Skips the leading run of characters from chs. Trailing spaces and tabs are trimmed
        /// first, so with right text ")) " and chs {')', ' '} the caret moves 2, not 3.
        /// </summary>
        internal static void MoveCaretAfterChars(char[] chs) {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null) return;
            int i = 0;
            String content = textView.Caret.RightText.TrimEnd(new char[] { ' ', '\t' });
            for (; i < content.Length; i++) {
                if (!CodeRush.StrUtil.CharIn(content[i], new string(chs))) break;
            }
            textView.Caret.MoveRight(i);
        }

        internal static void CloseIntellisense() {
            if (CodeRush.Windows.IsIntellisenseActive)
                CodeRush.Windows.CloseIntellisense(false);
        }

        internal static void CloseTipWindow() {
            // A tip window is dismissed by running the Edit.SelectionCancel command.
            if (CodeRush.Windows.IsTipWindowActive)
                CodeRush.Command.Execute("Edit.SelectionCancel");
        }

        internal static String STR_EasyDeleteName = "Easy-delete";
        internal static String STR_EasyDeleteDescription = "Deletes empty parens, brackets, curly brackets, quotes and double quotes.";

        internal static String STR_SmartSemiColonName = "Smart semi-colon";
        internal static String STR_SmartSemiColonDescription = "Places a semi-colon typed inside parens, brackets, curly brackets, quotes and double quotes at the end of a line.";
    }
}
