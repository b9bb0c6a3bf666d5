/*
 * Removes region directives from the source tree. When Execute reaches the source file it calls
 * RemoveRegionDirectivesFrom on it, and for every visited element it drops both region and
 * end-region directive tokens from that element's Tokens. Supports accepts any non-null element,
 * and children are visited before their parents.
 */
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    class RemoveAllRegions : CodeCleanupRuleBase
    {
        #region Overrides
        public override StructuralParser.LanguageElement Execute(StructuralParser.LanguageElement element)
        {
            if (element.ElementType == StructuralParser.LanguageElementType.SourceFile)
            {
                StructuralParser.SourceFile file = element as StructuralParser.SourceFile;
                if (file != null)
                    file.RemoveRegionDirectivesFrom(0);
            }

            StructuralParser.LanguageElementTokens tokens = element.Tokens;
            if (tokens != null)
                RemoveRegions(tokens);
            return element;
        }

        /// <summary>
        /// Both directive kinds are removed together, so no opening or closing directive token is
        /// left without its partner.
        /// </summary>
        void RemoveRegions(StructuralParser.LanguageElementTokens tokens)
        {
            tokens.RemoveAll(typeof(StructuralParser.RegionDirective));
            tokens.RemoveAll(typeof(StructuralParser.EndRegionDirective));
        }

        public override bool Supports(StructuralParser.LanguageElement element)
        {
            return element != null;
        }

        public override string Name
        {
            get { return "Remove all regions"; }
        }

        public override StructuralParser.SourceTreeEnumerationMode EnumerationMode
        {
            get { return StructuralParser.SourceTreeEnumerationMode.Postorder; }
        }
        #endregion

    }
}
