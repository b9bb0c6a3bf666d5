/*
 * Classifies where a caret sits in a line of C# source by scanning only the text to its left and
 * returning a CodeRush CaretLocation. GetCaretLocation trims that text, hands lines starting with
 * '#' to HandleDirective, and otherwise walks the characters once. As it goes it keeps flags for
 * an open block comment, an open string or char literal and a pending escape. The result is the
 * location set by the last opening token that was not closed.
 */
using DevExpress.CodeRush.Core;

namespace RallaTo
{
    public class CSharpLanguageExtensionHelper
    {
        public static CaretLocation GetCaretLocation(string leftText, string rightText)
        {
            // Ignore rightText at first.

            var location = CaretLocation.Unknown;

            // Because of the trim, leading whitespace never hides a '#' directive, and
            // whitespace-only text counts as empty and yields Unknown.
            string textLeftStripped = leftText.Trim();

            char previousPreviousChar = '-';
            char previousChar = '-';
            char currentChar = '-';
            bool isEscapeCharacter = false;
            // isVerbatimStringLiteral is set by any opening double quote; the flag after it
            // records an '@' prefix, which turns off backslash escapes inside that string.
            bool isVerbatimStringLiteral = false;
            bool isEscapeCharacterUsedForStringLiteral = false;
            bool isEscapeCharacterUsedForChar = false;
            bool isBlockComment = false;

            if (textLeftStripped.Length == 0)
                return location;

            if (textLeftStripped[0] == '#')
                return HandleDirective(textLeftStripped);

            for (int i = 0; i < textLeftStripped.Length; i++)
            {
                currentChar = textLeftStripped[i];

                if (isBlockComment)
                {
                    if (('*' == previousChar) && ('/' == currentChar))
                    {
                        isBlockComment = false;
                        location = CaretLocation.Unknown;
                        // Clearing currentChar stops the closing '/' from pairing with a following
                        // '/' or '*' as a new comment start.
                        currentChar = '-';
                    }
                }
                else if (isEscapeCharacter)
                {
                    // The escaped character is skipped, and continue also leaves previousChar
                    // unchanged, so an escaped quote neither closes the literal nor opens a new
                    // one.
                    isEscapeCharacter = false;
                    continue;
                }
                else if (isVerbatimStringLiteral)
                {
                    if ('"' == currentChar)
                    {
                        isVerbatimStringLiteral = false;
                        location = CaretLocation.Unknown;
                    }
                    else if (('\\' == currentChar) && (false == isEscapeCharacterUsedForStringLiteral))
                    {
                        isEscapeCharacter = true;
                    }
                }
                else if (isEscapeCharacterUsedForChar)
                {
                    if ('\'' == currentChar)
                    {
                        isEscapeCharacterUsedForChar = false;
                        location = CaretLocation.Unknown;
                    }
                    else if ('\\' == currentChar)
                    {
                        isEscapeCharacter = true;
                    }
                }
                else if ('/' == currentChar)
                {
                    if ('/' == previousChar)
                    {
                        // Two slashes mark a line comment; a third makes it a doc comment and
                        // stops the scan, so "x; /// a" gives InDocComment.
                        location = CaretLocation.InSingleLineComment;

                        if ('/' == previousPreviousChar)
                        {
                            location = CaretLocation.InDocComment;
                            break;
                        }
                    }
                }
                else
                {
                    // After a line comment, the first non-slash character ends the scan because
                    // everything to its right is comment text; for "a; // b" the space breaks out
                    // with InSingleLineComment.
                    if (CaretLocation.InSingleLineComment == location)
                        break;

                    switch (currentChar)
                    {
                    case '\"':
                        if (false == char.IsLetter(previousChar))
                        {
                            isVerbatimStringLiteral = true;

                            isEscapeCharacterUsedForStringLiteral = ('@' == previousChar);

                            location = CaretLocation.InStringQuotes;
                        }

                        break;

                    case '\'':
                        if (false == char.IsLetter(previousChar))
                        {
                            isEscapeCharacterUsedForChar = true;

                            location = CaretLocation.InCharQuotes;
                        }

                        break;

                    default:
                        if ((currentChar == '*') && (previousChar == '/'))
                        {
                            location = CaretLocation.InEmbeddedComment1;

                            currentChar = '-';
                            isBlockComment = true;
                        }

                        break;
                    }
                }

                previousPreviousChar = previousChar;
                previousChar = currentChar;
            }

            return location;
        }

        private static CaretLocation HandleDirective(string leftText)
        {
            // "#region" followed by a space, a tab or nothing is a region declaration; "#regionX"
            // or "#if" fall through to InDirective.
            if (leftText.StartsWith("#region"))
            {
                var c = ' ';
                if (7 < leftText.Length)
                    c = leftText[7];

                if ((' ' == c) || ('\t' == c))
                    return CaretLocation.InRegionDeclaration;
            }

            return CaretLocation.InDirective;
        }
    }
}
