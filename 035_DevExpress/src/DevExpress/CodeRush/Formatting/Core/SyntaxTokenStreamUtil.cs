/*
 * Formatting text helpers: they detect line ends and tabs in character sequences, turn text
 * containing tabs into visual widths, and map tokens to their list positions. GetTextColumn and
 * getColumnFromLineOffset both use tabToSpace for the width arithmetic.
 */
namespace DevExpress.CodeRush.Formatting.Core
{
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Text;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static partial class SyntaxTokenStreamUtil
    {
        public static FSharpFunc<FSharpFunc<T, bool>, FSharpFunc<IEnumerable<T>, bool>> hasChar<T>()
        {
            return FSharpFunc<FSharpFunc<T, bool>, FSharpFunc<IEnumerable<T>, bool>>.FromConverter(
                predicate => FSharpFunc<IEnumerable<T>, bool>.FromConverter(items => SeqModule.Exists<T>(predicate, items)));
        }

        public static bool hasEol(IEnumerable<char> text)
        {
            return Enumerable.Any<char>(text, ch => isEol(ch));
        }

        public static bool hasTab(IEnumerable<char> text)
        {
            return Enumerable.Any<char>(text, ch => ch == '\t');
        }

        public static int tabToSpace(string text, int tabSize, int column, int pos)
        {
            IEnumerable<char> source = Enumerable.Take<char>(text, pos);
            // A tab advances to the next multiple of tabSize and every other char adds 1, counting
            // from column. Subtracting column leaves only the added width. Example: tabSize 4,
            // column 2 and "a\tb" step 3, 4, 5, giving 3. A tabSize of 0 throws
            // DivideByZeroException once a tab is met.
            return (Enumerable.Aggregate<char, int>(source, column, (acc, elem) => elem == '\t' ? acc + (tabSize - (acc % tabSize)) : acc + 1) - column);
        }

        public static int GetTextColumn(string text, int tabSize, int column)
        {
            string lastLine = GetLastLine(text);
            // When GetLastLine returns the whole text, the text is taken as one line that
            // continues from column. Otherwise only the last line is measured, restarting at 0.
            if (string.Equals(lastLine, text))
            {
                return (tabToSpace(text, tabSize, column, text.Length) + column);
            }
            return tabToSpace(lastLine, tabSize, 0, lastLine.Length);
        }

        public static int getColumnFromLineOffset(TextLine line, int offset, int tabSize)
        {
            string text = line.ToString();
            return tabToSpace(text, tabSize, 0, offset);
        }

        public static Dictionary<SyntaxToken, int> createTokenIndexMap(List<SyntaxToken> tokens)
        {
            Dictionary<SyntaxToken, int> dictionary = new Dictionary<SyntaxToken, int>(tokens.Count);
            for (int idx = 0; idx < tokens.Count; idx++)
            {
                // Add throws ArgumentException if the same token appears twice in the list.
                dictionary.Add(tokens[idx], idx);
            }
            return dictionary;
        }
    }
}
