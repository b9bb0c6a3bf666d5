namespace DevExpress.CodeRush.StructuralParser
{
	public partial class XmlElement
	{
		/// <summary>The element's attributes: its detail nodes (decompose parameters reads a param tag's name).</summary>
		public NodeList XmlAttributes { get { return DetailNodes; } }
	}
}
