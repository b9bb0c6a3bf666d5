/*
 * Models a CSS pseudo-selector: a selector that adds a pseudo-class kind and reports its own
 * element type.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    internal class LiteCssPseudoSelector : LiteCssSelector, ICssPseudoSelector
    {
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteCssPseudoSelector pseudoSelector = new LiteCssPseudoSelector();
            // Clone creates a new instance, and CloneDataFrom copies the base selector data and
            // then PseudoClassType.
            pseudoSelector.CloneDataFrom((LiteElement)this, options);
            return (LiteElement)pseudoSelector;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            base.CloneDataFrom(source, options);
            // The source must be a non-null LiteCssPseudoSelector, because the next line uses the
            // result of the as cast directly.
            LiteCssPseudoSelector liteCssPseudoSelector = source as LiteCssPseudoSelector;
            this.PseudoClassType = liteCssPseudoSelector.PseudoClassType;
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.CssPseudoSelector;
            }
        }

        public CssPseudoClassType PseudoClassType { get; set; }
    }
}
