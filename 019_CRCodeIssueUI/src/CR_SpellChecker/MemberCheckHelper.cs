/*
 * Picks out declarations whose names get spell-checked and turns each name into per-word spell
 * items. IsMemberForCheck filters by element type; GetSpellItems takes the element's name range,
 * splits the name at case changes and non-letters, drops one-letter pieces, and yields one item
 * per remaining word with its exact range, the full text of the lines the name spans as context,
 * and the member-name flag set.
 */
namespace CR_SpellChecker
{
    using System;
    using System.Collections.Generic;

    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.TextBuffers;

    internal class MemberCheckHelper
    {
        /// <summary>
        /// Only access-specified elements and namespaces get a name range here; anything else gets
        /// an empty range, which makes GetSpellItems yield nothing.
        /// </summary>
        private static SourceRange GetRangeForCheck(LanguageElement element)
        {
            AccessSpecifiedElement aspec = element as AccessSpecifiedElement;
            if (aspec != null)
            {
                return aspec.NameRange;
            }

            Namespace ns = element as Namespace;
            if (ns != null)
            {
                return ns.NameRange;
            }

            return SourceRange.Empty;
        }

        public static bool IsMemberForCheck(LanguageElement element)
        {
            switch (element.ElementType)
            {
                // A method element counts only when neither its constructor nor its destructor
                // flag is set.
                case LanguageElementType.Method:
                    {
                        return !((Method)element).IsConstructor && !((Method)element).IsDestructor;
                    }

                case LanguageElementType.Class:
                case LanguageElementType.Constructor:
                case LanguageElementType.Destructor:
                case LanguageElementType.Enum:
                case LanguageElementType.Event:
                case LanguageElementType.EventHandler:
                case LanguageElementType.Interface:
                case LanguageElementType.Namespace:
                case LanguageElementType.Property:
                case LanguageElementType.Struct:
                    return true;
                default:
                    return false;
            }
        }

        private class SplittedWord
        {
            public SplittedWord(string text, int position)
            {
                this.Text = text;
                this.Position = position;
            }

            public string Text { get; set; }
            public int Position { get; set; }
        }

        /// <summary>
        /// Splits at non-letters and case changes and records each piece's index in the text. A run
        /// of capitals stays whole until a lowercase letter follows, and then its last capital
        /// starts the next word: getHTTPResponse gives get at 0, HTTP at 3 and Response at 7, and
        /// my_var2x gives my at 0, var at 3 and x at 7.
        /// </summary>
        private static IEnumerable<SplittedWord> SplitByCamelcase(string text)
        {
            var word = string.Empty;
            bool inword = false;
            bool inwordposition = false;
            int position = 0;
            for (int i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                if (Char.IsLetter(ch))
                {
                    if (inword)
                    {
                        if (char.IsUpper(ch))
                        {
                            if (!inwordposition)
                            {
                                if (word.Length > 0)
                                {
                                    yield return new SplittedWord(word, position - word.Length);
                                }
                                word = string.Empty;
                                inwordposition = true;
                            }
                        }
                        else
                        {
                            // A lowercase letter after two or more capitals: all but the last
                            // capital form one word, starting at position minus the run's length,
                            // and the last capital carries over into the new word.
                            if (inwordposition && word.Length > 1)
                            {
                                yield return new SplittedWord(word.Remove(word.Length - 1), position - word.Length);
                                word = word.Substring(word.Length - 1);
                            }
                            inwordposition = false;
                        }
                    }
                    else
                    {
                        if (word.Length > 0)
                        {
                            word = string.Empty;
                        }
                        inword = true;
                    }

                    word += ch.ToString();
                }
                else
                {
                    if (word.Length > 0)
                    {
                        yield return new SplittedWord(word, position - word.Length);
                    }

                    word = string.Empty;
                    inword = false;
                }

                // At each yield, position equals i, so position minus the word's length is the
                // index of the word's first letter.
                position++;
            }

            if (word.Length > 0)
            {
                yield return new SplittedWord(word, position - word.Length);
            }
        }

        public static IEnumerable<SpellcheckerBackgroundWorker.SpellItem> GetSpellItems(LanguageElement element, string file, string shortFileName, ITextBuffer buffer)
        {
            SourceRange range = GetRangeForCheck(element);

            if (range.IsEmpty)
            {
                yield break;
            }
            
            var currentLineText = buffer.GetText(range);
            // Context text runs from column 1 of the name's first line to past the end of its last
            // line.
            var wholeCheckedText = buffer.GetText(range.Start.Line, 1, range.End.Line, buffer.GetLineLength(range.End.Line) + 1);


            foreach (var splittedWord in SplitByCamelcase(currentLineText))
            {
                // Single letters, such as the x in my_var2x, are never checked.
                if (splittedWord.Text.Length <= 1)
                {
                    continue;
                }

                // The word's range uses only the name's start line, shifted by the word's index:
                // for a name at offset 10, HTTP in getHTTPResponse spans 13 through 17.
                SpellcheckerBackgroundWorker.SpellItem item = new SpellcheckerBackgroundWorker.SpellItem(
                    file,
                    shortFileName,
                    new SourceRange(range.Start.Line, range.Start.Offset + splittedWord.Position, range.Start.Line, range.Start.Offset + splittedWord.Position + splittedWord.Text.Length),
                    splittedWord.Text,
                    wholeCheckedText);

                item.IsMemberName = true;
                yield return item;
            }
        }
    }
}
