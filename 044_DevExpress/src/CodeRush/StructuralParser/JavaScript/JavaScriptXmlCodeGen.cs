namespace DevExpress.CodeRush.StructuralParser.JavaScript
{
	/// <summary>Writes doc comments with the /// prefix that JavaScript's doc comments use.</summary>
	public class JavaScriptXmlCodeGen : XmlCodeGenBase
	{
		public JavaScriptXmlCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateXmlPrefix()
		{
			Code.Write("///");
		}
	}
}
