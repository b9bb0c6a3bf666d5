namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The shared empty lists of the lite markup elements (see EmptyLiteElements).</summary>
	static partial class EmptyLiteElements
	{
		public static readonly IHtmlAttributeCollection EmptyIHtmlAttributeCollection = new LiteHtmlAttributeCollection();
		public static readonly IXmlAttributeDeclarationCollection EmptyIXmlAttributeDeclarationCollection = new LiteXmlAttributeDeclarationCollection();
		public static readonly IXmlContentParticleCollection EmptyIXmlContentParticleCollection = new LiteXmlContentParticleCollection();
	}
}
