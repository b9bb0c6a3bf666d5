using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Tags
{
    public static partial class TagHelper
    {
        /// <summary>
        /// The tag the element belongs to: the element itself when it is a tag, else the nearest
        /// tag around it (an attribute's or a text's tag). Directives and server code blocks are
        /// not tags; null when there is none.
        /// </summary>
        public static HtmlElement GetHtmlElement(LanguageElement element)
        {
            for (LanguageElement current = element; current != null; current = current.Parent)
            {
                HtmlElement tag = current as HtmlElement;
                if (tag != null && !(tag is AspDirective) && !(tag is AspCodeEmbedding))
                    return tag;
            }
            return null;
        }
    }
}
