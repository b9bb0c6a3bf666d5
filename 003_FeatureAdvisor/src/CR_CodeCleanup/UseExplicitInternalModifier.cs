/*
 * Writes an implied internal modifier explicitly on classes, enums, structs, interfaces and
 * delegates. Supports accepts such an element only when its visibility is internal by default, not
 * fixed and not partial. Execute clears the default flag and attaches a space to the internal
 * token when that token has none.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace CR_CodeCleanup
{
    /// <summary>
    /// Makes an element's visiblity internal explicit.
    /// </summary>
    class UseExplicitInternalModifier : CodeCleanupRuleBase
    {
        public override SourceTreeEnumerationMode EnumerationMode
        {
            get { return SourceTreeEnumerationMode.LeavesOnly; }
        }
        public override LanguageElement Execute(LanguageElement element)
        {
            ((AccessSpecifiedElement)element).IsDefaultVisibility = false;
            if (!element.Tokens.HasElement(FormattingTokenType.Internal))
                element.Tokens.AddElements(FormattingTokenType.Internal, new List<IFormattingElement>() { new FormattingElement(FormattingElementType.Space) });
            return element;
        }
        public override bool Supports(LanguageElement element)
        {
            if (element == null)
                return false;
            switch (element.ElementType)
            {
                case LanguageElementType.Class:
                case LanguageElementType.Enumeration:
                case LanguageElementType.Struct:
                case LanguageElementType.Interface:
                case LanguageElementType.Delegate:
                    break;
                default:
                    return false;
            }
            AccessSpecifiedElement ase = element as AccessSpecifiedElement;
            if (ase == null || ase.VisibilityIsFixed || ase.IsPartial)
                return false;
            // An element that already states internal has IsDefaultVisibility false and is
            // skipped, so running the rule twice changes nothing more.
            return ase.IsDefaultVisibility && ase.Visibility == MemberVisibility.Internal;
        }
        public override string Name
        {
            get { return "Use explicit internal modifier"; }
        }
    }
}
