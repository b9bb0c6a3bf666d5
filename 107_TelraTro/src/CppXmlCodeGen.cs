/*
 * Writes XML documentation comments with the "///" prefix. After the base output, a top-level
 * comment, one with no parent, gets a closing line break; starting a comment line writes nothing
 * extra.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro
{
	public class CppXmlCodeGen : XmlCodeGenBase
	{
		const string STR_Prefix = "///";
		public CppXmlCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}

		protected override void GenerateXmlPrefix()
		{
			Code.Write(STR_Prefix);
		}

		protected override void GenerateXmlDocComment(XmlDocComment xmlComment)
		{
			base.GenerateXmlDocComment(xmlComment);
			if (xmlComment.Parent == null)
			{
				Code.WriteLine();
			}
		}

		protected override void StartXmlCommentLine(XmlDocComment xmlComment)
		{

		}

		protected override void GenerateXmlElementCloseTag(XmlElement xmlDocElement)
		{
			base.GenerateXmlElementCloseTag(xmlDocElement);
		}
	}
}
