/*
 * Writes a template prefix. It puts template <, the template parameters from the modifier's detail
 * nodes joined by commas, and > first, then each child node in order. GenerateTemplate always
 * returns true.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
	public class CppTemplateCodeGen : TemplateCodeGenBase {
		public CppTemplateCodeGen(CodeGen codeGen) : base(codeGen) {
		}
		
		public override bool GenerateTemplate(TemplateModifier modifier) {
			Code.Write("template <");
			GenerateParametersTemplateModifier(modifier);
			int nodesCout = modifier.Nodes.Count;			
			Code.Write("> ");			
			for (int i = 0; i < nodesCout; i++)
				CodeGen.GenerateElement((LanguageElement)modifier.Nodes[i]);					
			return true;
		}		
		public void GenerateParametersTemplateModifier(TemplateModifier modifier) {
			int count = modifier.DetailNodes.Count;
			bool isFirstArgument = true;
			for (int i = 0; i < count; i++) {						
				if (isFirstArgument)
					isFirstArgument = false;
				else
					Code.Write(", ");
				CodeGen.GenerateElement((LanguageElement)modifier.DetailNodes[i]);
			}				
		}
	}
}
