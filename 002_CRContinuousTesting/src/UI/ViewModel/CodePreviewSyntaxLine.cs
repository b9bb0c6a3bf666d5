/*
 * Holds one tokenized preview line: its 0-based number, its length in characters and one
 * classified span per token, carrying the token text, its position range and its category.
 */
using System;
using System.Collections.Generic;
using CR_ContinuousTesting.UI.View.CodeView;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_ContinuousTesting.UI.ViewModel
{
    public class CodePreviewSyntaxLine : ISyntaxLine
    {
        readonly int number;
        readonly int length;
        readonly List<ClassifiedSpan> spans;

        /// <summary>
        /// Token positions are used as given; the category comes from the language service for the
        /// given language and is lower-cased only when non-empty, so a null category stays null.
        /// </summary>
        public CodePreviewSyntaxLine(int number, int length, TokenCollection tokens, string language)
        {
            this.number = number;
            this.length = length;
            this.spans = new List<ClassifiedSpan>();
            foreach (Token token in tokens)
            {
                TextSpan span = TextSpan.FromBounds(token.StartPosition, token.EndPosition);
                string tokenCategory = CodeRush.Language.GetTokenCategory(token, language);
                if (!string.IsNullOrEmpty(tokenCategory))
                    tokenCategory = tokenCategory.ToLower();
                spans.Add(new ClassifiedSpan(token.Value, span, tokenCategory));
            }
        }

        public int Number
        {
            get
            {
                return number;
            }
        }

        public int Length
        {
            get
            {
                return length;
            }
        }

        public IEnumerable<ClassifiedSpan> Spans
        {
            get
            {
                return spans;
            }
        }
    }
}
