namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Property
	{
		/// <summary>Visual Basic: the property is written with parentheses after its name though it has no parameters (Property P() As Integer), w101.</summary>
		public bool GenerateParens { get; set; }
		/// <summary>The property has a modifier written besides its visibility (static, abstract, extern, ...), w101.</summary>
		public bool HasAccessSpecifiers { get { return AccessSpecifiers.Flags != 0; } }
	}
}
