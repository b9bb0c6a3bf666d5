/*
 * Classifies source text and scanner type codes for a C++-style language by running the TelraTro
 * scanner over strings, as an override set of LanguageTokensBase. GetTokensForText is the one
 * scanning path: it reads tokens until the scanner returns type 0 and hands back the comments the
 * scanner gathered. Word checks such as IsIdentifier and IsKeyword scan the word and look at the
 * resulting token types, while the type-code checks compare against fixed integer sets. Each call
 * makes a new scanner, so no scanning state is shared between calls.
 */
#region  Using Directives

using System;
using System.Collections.Specialized;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppParser;
using TelraTro.CppScanner;

#endregion

namespace TelraTro
{
    public class CppTokens : LanguageTokensBase
    {
        #region Helpers

        /// <summary>
        /// Returns null, with comments also null, for null or empty text; otherwise returns every
        /// token before the first one whose Type is 0, which ends the scan and is not stored.
        /// </summary>
        private Token[] GetTokensForText(string text, out CommentCollection comments)
        {
            // The out parameter must be set before the early return, so null is assigned first.
            comments = null;

            if (text == null || text.Length == 0)
                return null;

            ISourceReader sourceReader = new SourceStringReader(text, 1, 1);
            Scanner scanner = new Scanner(sourceReader);
            System.Collections.ArrayList tokens = new System.Collections.ArrayList();

            Token token = scanner.Scan();

            while (token.Type != 0)
            {
                tokens.Add(token);
                token = scanner.Scan();
            }

            // Read only after the loop, since the scanner fills its comment list while scanning.
            comments = scanner.Comments;

            Token[] returnTokens = new Token[tokens.Count];
            tokens.CopyTo(returnTokens);

            return returnTokens;
        }

        /// <summary>
        /// Runs a full scan and keeps only the first token, dropping the comments and every later
        /// token.
        /// </summary>
        private Token GetFirstTokenForText(string text)
        {
            if (text == null || text.Length == 0)
                return null;

            CommentCollection comments;
            Token[] tokens = GetTokensForText(text, out comments);

            if (tokens == null || tokens.Length == 0)
                return null;

            return tokens[0];
        }

        #endregion

        protected StringCollection CreateKeywords()
        {
            return new StringCollection();
        }

        public override bool IsComment(int type)
        {
            return (type == 167 || type == 168);
        }

        public override bool IsDirective(int type)
        {
            return false;
        }

        /// <summary>
        /// Only the first token decides, so trailing text is ignored: any word whose first scanned
        /// token has type 6 passes, whatever follows it.
        /// </summary>
        public override bool IsIdentifier(string word)
        {
            Token token = GetFirstTokenForText(word);
            if (token == null)
                return false;
            return token.Type == 6;
        }

        /// <summary>
        /// Linear search of Tokens.Keywords comparing the token's integer type, not its text.
        /// </summary>
        private bool TokenIsKeyword(Token token)
        {
            for (int i = 0; i < Tokens.Keywords.Length; i++)
                if (Tokens.Keywords[i] == token.Type)
                    return true;
            return false;
        }

        /// <summary>
        /// True only when word begins with the token's text followed directly by one space, e.g.
        /// tokenValue "unsigned" and word "unsigned int" give "unsigned " found at index 0.
        /// </summary>
        private bool IsWhiteSpaceAfterFirstToken(string tokenValue, string word)
        {
            if (tokenValue == null)
                return false;

            if (word == null)
                return false;

            if (tokenValue.Length == 0)
                return false;

            if (word.Length == 0)
                return false;

            string stringToCompare = tokenValue + " ";
            return word.IndexOf(stringToCompare) == 0;
        }

        /// <summary>
        /// With one token, or a first token followed by a space, the result rests on the first
        /// token alone, so "unsigned int" is judged by "unsigned"; otherwise every token must be a
        /// keyword and the first non-keyword returns false.
        /// </summary>
        public override bool IsKeyword(string word)
        {
            CommentCollection comments;
            Token[] tokens = GetTokensForText(word, out comments);
            if (tokens == null || tokens.Length == 0)
                return false;

            if (tokens.Length == 1 || IsWhiteSpaceAfterFirstToken(tokens[0].Value, word))
                return TokenIsKeyword(tokens[0]);

            Token foundToken = null;
            for (int i = 0; i < tokens.Length; i++)
            {
                foundToken = tokens[i];
                if (!TokenIsKeyword(foundToken))
                    return false;
            }
            return true;
        }

        public override bool IsNumber(int type)
        {
            return (type == 2
                || type == 3);
        }

        /// <summary>
        /// Any type code outside these listed values falls through to false.
        /// </summary>
        public override bool IsOperator(int type)
        {
            switch (type)
            {
                case 7:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 29:
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                case 35:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 46:
                case 47:
                case 48:
                case 51:
                case 52:
                case 53:
                case 66:
                case 121:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the text before the first space is compared, case-sensitively: "unsigned long"
        /// checks "unsigned" and passes, while " int" with a leading space gives an empty name and
        /// fails.
        /// </summary>
        public bool IsStandardType(string word)
        {
            if (word == null || word.Length == 0)
                return false;

            string typeName = word;
            int index = word.IndexOf(" ");
            if (index != -1)
                typeName = typeName.Substring(0, index);

            switch (typeName)
            {
                case "void":
                case "int":
                case "char":
                case "bool":
                case "long":
                case "short":
                case "float":
                case "double":
                case "wchar":
                case "wchar_t":
                case "unsigned":
                case "signed":
                    return true;
            }
            return false;
        }

        public override bool IsStringLiteral(int type)
        {
            return (type == 5);
        }

        public override bool IsXmlDocComment(int type)
        {
            return false;
        }

        public int ToTokenType(string token)
        {
            return 1;
        }

        /// <summary>
        /// Same scan as GetTokensForText but drops tokens of type 1; null or empty text yields
        /// null, and an empty collection results when every token is dropped.
        /// </summary>
        public TokenCollection GetTokenCollection(string text, out CommentCollection comments)
        {
            Token[] rawtokens = GetTokensForText(text, out comments);
            if (rawtokens == null)
                return null;

            TokenCollection tkc = new TokenCollection();
            for (int i = 0; i < rawtokens.Length; i++)
            {
                if (rawtokens[i].Type == 1)
                    continue;
                tkc.Add(rawtokens[i]);
            }
            return tkc;
        }
    }
}
