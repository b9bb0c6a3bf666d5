/*
 * Turns namespace references into C++ form. An alias becomes namespace Alias = Name; and any other
 * reference becomes using namespace Name;. Extern alias directives produce no output.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
	public class CppNamespaceReferenceGen : NamespaceReferenceGenBase {
		public CppNamespaceReferenceGen(CodeGen codeGen) : base(codeGen) {
		}
		
		protected override void GenerateExternAlias(ExternAlias element) {			
		}
		protected override void GenerateNamespaceReference(NamespaceReference element) {
			if (element.IsAlias) {
				Code.Write("namespace ");
				Code.Write(element.AliasName);
				Code.Write(" = ");
			}
			else
				Code.Write("using namespace ");
			Code.Write(element.Name);
			Code.Write(";");
		}
	}
}
