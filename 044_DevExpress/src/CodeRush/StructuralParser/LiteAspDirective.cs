/*
 * Represents an ASP directive found in HTML markup, as a lite HTML element whose element type is
 * HtmlAspDirective.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
    [Serializable]
    class LiteAspDirective : LiteHtmlElement, IAspDirective {
        public LiteAspDirective() { }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.HtmlAspDirective; }
        }
    }
}
