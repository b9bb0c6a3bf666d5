/*
 * Writes a namespace as the keyword and its name, followed by its child elements indented inside
 * braces. A line break before the closing brace is added only when the namespace has children.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
	public class CppNamespaceGen : NamespaceGenBase {
		public CppNamespaceGen(CodeGen codeGen) : base(codeGen) {
		}
		protected override void GenerateNamespace(Namespace element) {		
			Code.Write("namespace ");
			Code.WriteLine(element.Name);
			Code.WriteLine("{");
			Code.IncreaseIndent();
			GenerateElementCollection(element.Nodes, string.Empty, true);
			Code.DecreaseIndent();
			if (element.NodeCount > 0)
				Code.WriteLine();
			Code.Write("}");
		}
	}
}
