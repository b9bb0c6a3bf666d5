/*
 * Writes an implied private modifier explicitly on any access-specified element whose private
 * visibility comes only from the default, is not fixed and is not partial. Execute clears the
 * default flag and attaches a space to the private token when that token has none.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.Core;

namespace CR_CodeCleanup
{
    /// <summary>
    /// Makes an element's visiblity private explicit.
    /// </summary>
    class UseExplicitPrivateModifier : CodeCleanupRuleBase, ISourceTreeModificationRule
    {
        public override SourceTreeEnumerationMode EnumerationMode
        {
            get { return SourceTreeEnumerationMode.LeavesOnly; }
        }
        public override LanguageElement Execute(LanguageElement element)
        {
            ((AccessSpecifiedElement)element).IsDefaultVisibility = false;
            if (!element.Tokens.HasElement(FormattingTokenType.Private))
                element.Tokens.AddElements(FormattingTokenType.Private, new List<IFormattingElement>() { new FormattingElement(FormattingElementType.Space) });
            return element;
        }
        public override bool Supports(LanguageElement element)
        {
            AccessSpecifiedElement ase = element as AccessSpecifiedElement;
            if (ase == null || ase.VisibilityIsFixed || ase.IsPartial)
                return false;
            return ase.IsDefaultVisibility && ase.Visibility == MemberVisibility.Private;
        }
        public override string Name
        {
            get { return "Use explicit private modifier"; }
        }
    }
}
