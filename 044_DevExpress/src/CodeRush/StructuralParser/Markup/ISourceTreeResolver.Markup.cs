namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The types the markup elements and Visual Basic's XML expressions stand for.</summary>
	public partial interface ISourceTreeResolver
	{
		/// <summary>An XML node as System.Xml.Linq.XElement.</summary>
		IElement Resolve(IXmlNode expression);
		/// <summary>An XML literal as XDocument (opening with a processing instruction) or XElement.</summary>
		IElement Resolve(IXmlExpression expression);
		IElement Resolve(IXmlElementReferenceExpression expression);
		IElement Resolve(IXmlAttributeReferenceExpression expression);
		IElement Resolve(IGetXmlNamespaceOperator expression);
		IElement Resolve(IMarkupExtensionExpression expression);
	}
}
