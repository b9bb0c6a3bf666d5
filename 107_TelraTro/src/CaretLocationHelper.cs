using System;
using DevExpress.CodeRush.Core;

namespace TelraTro
{
    public class CaretLocationHelper
    {
        /// <summary>
        /// The answer depends only on leftText. A null leftText throws at Trim, and text that is
        /// empty after trimming returns Unknown.
        /// </summary>
        public static CaretLocation GetCaretLocation(string leftText, string rightText)
        {
            // Return Reasonable Default for an empty file
            CaretLocation resultantLocation = CaretLocation.Unknown;

            // Trimming both ends lets an indented line whose first real character is '#' still
            // count as a directive.
            string leftTextTrim = leftText.Trim();
            // characterA is the current character, characterB the one before it and characterC the
            // one before that; '-' is a neutral placeholder that matches none of the symbols
            // tested below.
            char characterA = '-';
            char characterB = '-';
            char characterC = '-';
            // enableEscape is set when a string opens right after '@', and a backslash in such a
            // string does not escape the next character. For @"a""b" the first quote opens with
            // enableEscape true, the second quote closes the string, and the third reopens it with
            // enableEscape still true because characterB is '"'.
            bool enableEscape = false;
            bool skipNextChar = false;
            bool isInsideLiteralChar = false;
            bool isInsideLiteralString = false;
            bool isInsideComment = false;
            if (leftTextTrim.Length == 0)
            {
                return resultantLocation;
            }
            if (leftTextTrim[0] == '#')
            {
                return CaretLocation.InDirective;
            }

            for (int i = 0; i < leftTextTrim.Length; i++)
            {
                characterA = leftTextTrim[i];
                if (isInsideComment)
                {
                    if ((characterB == '*' && characterA == '/'))
                    {
                        isInsideComment = false;
                        resultantLocation = CaretLocation.Unknown;
                        characterA = '-';
                    }

                }
                else
                {
                    // The escaped character is dropped before the history shift at the bottom of
                    // the loop, so it never becomes characterB. In "a\"b" the quote after the
                    // backslash does not close the string.
                    if (skipNextChar)
                    {
                        skipNextChar = false;
                        continue;
                    }
                    if (isInsideLiteralString)
                    {
                        if (characterA == '\"')
                        {
                            isInsideLiteralString = false;
                            resultantLocation = CaretLocation.Unknown;
                        }
                        else if (characterA == '\\' && !enableEscape)
                            skipNextChar = true;
                    }
                    else if (isInsideLiteralChar) // now not check escape
                    {
                        if (characterA == '\'')
                        {
                            isInsideLiteralChar = false;
                            resultantLocation = CaretLocation.Unknown;
                        }
                        else if (characterA == '\\')
                            skipNextChar = true;
                    }
                    else
                    {
                        // A second slash in a row gives "//", a line comment. A third slash,
                        // "///", gives a doc comment and ends the scan at once.
                        if (characterA == '/')
                        {
                            if (characterB == '/')
                            {
                                resultantLocation = CaretLocation.InSingleLineComment;
                                if (characterC == '/')
                                {
                                    resultantLocation = CaretLocation.InDocComment;
                                    break;
                                }
                            }
                        }
                        else if (resultantLocation == CaretLocation.InSingleLineComment)
                        {
                            break;
                        }
                        switch (characterA)
                        {
                            case '\"':
                                isInsideLiteralString = true;
                                enableEscape = characterB == '@' || (characterB == '\"' && enableEscape);
                                resultantLocation = CaretLocation.InStringQuotes;
                                break;
                            case '\'':
                                isInsideLiteralChar = true;
                                resultantLocation = CaretLocation.InCharQuotes;
                                break;
                            case '*':
                                if (characterB == '/')
                                {
                                    resultantLocation = CaretLocation.InEmbeddedComment1;
                                    // To void incorrect activation comment on '/' + '*' +'/'
                                    characterA = '-';
                                    isInsideComment = true;
                                }
                                break;
                        }
                    }
                }
                // The history shifts only for characters that were processed, and the '-' resets
                // above feed into it.
                characterC = characterB;
                characterB = characterA;
            }

            // An unterminated literal or comment keeps its location here, while closed ones have
            // already been set back to Unknown.
            return resultantLocation;
        }
    }
}
