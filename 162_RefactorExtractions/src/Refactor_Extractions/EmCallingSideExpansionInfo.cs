/*
 * Carries the five values that BuildCallingSideExpansion needs to produce calling-side text
 * without a full ExtractMethodInfo; each property is a plain get/set over its field.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Extractions
{
    public class EmCallingSideExpansionInfo
    {
        private LanguageElementCollection _CallingSide;
        private LanguageElement _InvokeExpressionElement;
        /// <summary>
        /// Read only when CallingSide is null or empty; then the generated invoke expression is
        /// passed through ExtractionUtils.AddXmlEmbedding.
        /// </summary>
        private bool _InvokeNeedsXmlEmbedding;
        /// <summary>
        /// Prepended to the calling-side text when non-empty; _BlockEndTag is appended in the same
        /// way.
        /// </summary>
        private string _BlockStartTag;
        private string _BlockEndTag;

        public LanguageElementCollection CallingSide
        {
            get { return _CallingSide; }
            set { _CallingSide = value; }
        }

        public LanguageElement InvokeExpressionElement
        {
            get { return _InvokeExpressionElement; }
            set { _InvokeExpressionElement = value; }
        }

        public bool InvokeNeedsXmlEmbedding
        {
            get { return _InvokeNeedsXmlEmbedding; }
            set { _InvokeNeedsXmlEmbedding = value; }
        }

        public string BlockStartTag
        {
            get { return _BlockStartTag; }
            set { _BlockStartTag = value; }
        }

        public string BlockEndTag
        {
            get { return _BlockEndTag; }
            set { _BlockEndTag = value; }
        }

    }
}
