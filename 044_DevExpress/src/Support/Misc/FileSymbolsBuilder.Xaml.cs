namespace DevExpress.CodeRush.StructuralParser
{
	public partial class FileSymbolsBuilder
	{
		/// <summary>
		/// The root element's x:ClassModifier attribute, or null when there is none (the class
		/// then keeps its visibility). A C# "internal" or VB "Friend" modifier makes the
		/// generated class internal; any other value leaves it public.
		/// </summary>
		HtmlAttribute PrepareClassModifierAttributeValue(HtmlElement element, string alias, out MemberVisibility visibility)
		{
			visibility = MemberVisibility.Public;
			if (element == null || string.IsNullOrEmpty(alias))
				return null;
			HtmlAttribute result = element.GetAttribute(alias + STR_AliasSeparator + STR_ClassModifier) as HtmlAttribute;
			if (result == null)
				return null;
			if (IsNotPublicClassModifier(result.Value))
				visibility = MemberVisibility.Internal;
			return result;
		}
	}
}
