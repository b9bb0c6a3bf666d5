/*
 * Inherits all statement output from the C++ statement generator except foreach, whose override
 * writes nothing.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
	public class CppMeStatementCodeGen : CppStatementCodeGen {
		public CppMeStatementCodeGen(CodeGen codeGen) : base(codeGen) {
		}
		protected override void GenerateForEachStatement(ForEach statement) {					
		}
	}
}
