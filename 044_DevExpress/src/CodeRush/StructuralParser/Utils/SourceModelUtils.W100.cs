namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>Whether the documentation comment holds a &lt;summary&gt; element (create overload copies such a comment only).</summary>
		public static bool ContainsSummary(XmlDocComment comment)
		{
			return comment != null && HoldsXmlElement(comment, "summary");
		}
		static bool HoldsXmlElement(LanguageElement parent, string name)
		{
			foreach (LanguageElement node in parent.Nodes)
			{
				XmlElement element = node as XmlElement;
				if (element != null && string.Equals(element.Name, name, System.StringComparison.OrdinalIgnoreCase))
					return true;
				if (HoldsXmlElement(node, name))
					return true;
			}
			return false;
		}
	}
}
