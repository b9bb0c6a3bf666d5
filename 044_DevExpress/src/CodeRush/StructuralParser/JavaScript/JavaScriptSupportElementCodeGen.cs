namespace DevExpress.CodeRush.StructuralParser.JavaScript
{
	/// <summary>Writes comments (// and /* */); JavaScript has no attributes.</summary>
	public class JavaScriptSupportElementCodeGen : CSupportElementCodeGen
	{
		public JavaScriptSupportElementCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateAttributeSection(AttributeSection section)
		{
			throw JavaScriptCodegen.NotInJavaScript(section);
		}
		protected override void GenerateAttribute(Attribute attribute)
		{
			throw JavaScriptCodegen.NotInJavaScript(attribute);
		}
	}
}
