namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Writes the elements of markup: HTML, XML and XAML elements, attributes and text.</summary>
	public abstract class HtmlXmlCodeGenBase : LanguageElementCodeGenBase
	{
		protected HtmlXmlCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			if (element is HtmlElement)
				GenerateHtmlElement((HtmlElement)element);
			else if (element is XmlAttribute)
				GenerateXmlAttribute((XmlAttribute)element);
			else if (element is XmlText)
				GenerateXmlText((XmlText)element);
			else if (element is XmlNode)
				GenerateXmlNode((XmlNode)element);
			else
				return false;
			return true;
		}

		protected abstract void GenerateHtmlElement(HtmlElement element);
		protected abstract void GenerateXmlAttribute(XmlAttribute attribute);
		protected abstract void GenerateXmlText(XmlText text);
		/// <summary>Any other markup node (processing instructions, declarations, ...).</summary>
		protected abstract void GenerateXmlNode(XmlNode node);
	}
}
