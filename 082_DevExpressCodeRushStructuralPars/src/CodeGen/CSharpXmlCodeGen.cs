namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>Writes XML doc comments with the C# "///" prefix; one on its own (not in a list of nodes) ends its line.</summary>
	public class CSharpXmlCodeGen : XmlCodeGenBase
	{
		public CSharpXmlCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateXmlPrefix()
		{
			Code.Write("///");
		}
		protected override void GenerateXmlDocComment(XmlDocComment xmlComment)
		{
			base.GenerateXmlDocComment(xmlComment);
			if (xmlComment.Parent == null)
				Code.WriteLine();
		}
	}
}
