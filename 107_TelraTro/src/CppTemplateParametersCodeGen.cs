/*
 * Writes each kind of template parameter in C++ form. Class and typename parameters are written as
 * class Name or typename Name, each with an optional = default. A nested template parameter is
 * written as template<...> class Name, with its inner list produced by
 * CppHelperCodeGen.GenerateParameterList.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
	public class CppTemplateParametersCodeGen : TemplateParameterCodeGenBase {
		public CppTemplateParametersCodeGen(CodeGen codeGen) : base(codeGen) {
		}
		protected override void GenerateClassTemplateParameter(ClassTemplateParameter parameter) {
			Code.Write("class ");
			Code.Write(parameter.Name);
			LanguageElement defaultValue = parameter.DefaultValue;
			GenerateParameterDefaultValue(defaultValue);
		}
		protected override void GenerateNamedTemplateParameter(NamedTemplateParameter parameter) {
			Code.Write("typename ");
			Code.Write(parameter.Name);
			LanguageElement defaultValue = parameter.DefaultValue;
			GenerateParameterDefaultValue(defaultValue);
		}
		/// <summary>
		/// Nested template parameters never write a default value.
		/// </summary>
		protected override void GenerateNestedTemplateParameter(NestedTemplateParameter parameter) {
			Code.Write("template<");
			NodeList parameters = parameter.DetailNodes;
			CppHelperCodeGen.GenerateParameterList(parameters, Code, CodeGen);
			Code.Write("> class ");
			Code.Write(parameter.Name);
		}
		
		/// <summary>
		/// A null default writes nothing, so a parameter without one ends right after its name.
		/// </summary>
		void GenerateParameterDefaultValue(LanguageElement element) {
			if (element == null)
				return;
			Code.Write(" = ");
			CodeGen.GenerateElement(element);				
		}
	}
}
