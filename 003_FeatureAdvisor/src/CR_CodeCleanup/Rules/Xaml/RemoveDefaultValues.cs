/*
 * Checks each XAML attribute leaf with the default-value helper. It returns null for an attribute
 * that holds its default, which drops that attribute, and returns every other attribute unchanged.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup.Rules.Xaml
{
    /// <summary>
    /// Remove tags with default value. For example Alignment="Left" or Margin="0".
    /// </summary>
    class RemoveDefaultValues : XamlCleanupRuleBase
    {
        public override LanguageElement Execute(LanguageElement element)
        {
            if (XamlAttrDefaultValueHelper.IsDefaultValueAttribute(element as IHtmlAttribute))
                return null;
            return element;
        }
        public override bool Supports(LanguageElement element)
        {
            // Only HtmlAttribute elements reach Execute, which then casts them to IHtmlAttribute.
            return element.ElementType == LanguageElementType.HtmlAttribute;
        }
        public override string Name
        {
            get { return "Remove Default Values"; }
        }
        public override SourceTreeEnumerationMode EnumerationMode
        {
            get { return SourceTreeEnumerationMode.LeavesOnly; }
        }
    }
}
