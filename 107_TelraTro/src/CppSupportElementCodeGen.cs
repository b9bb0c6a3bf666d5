/*
 * Writes C++ attribute sections in square brackets: an optional target prefix such as assembly:,
 * then the attributes separated by commas. A section attached to a parameter is followed by a
 * space, so the parameter stays on the same line. Any other section is followed by a line break.
 * Attribute qualifiers are written in front of the name with :: between them.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
	public class CppSupportElementCodeGen : CSupportElementCodeGen {
		public CppSupportElementCodeGen(CodeGen codeGen) : base(codeGen) {
		}
		protected override void GenerateCppAttribute(CppAttributeSection element) {              
			if (element == null)
				return;
			Code.Write("[");
			GenerateAttributeTargetType(element);
			GenerateElementCollection(element.AttributeCollection, ", ");			
			Code.Write("]");
			LanguageElement TargetNode = element.TargetNode;
			if (TargetNode != null && TargetNode is Param)
				Code.Write(" ");
			else
				Code.WriteLine();
		}

		/// <summary>
		/// The delimiter argument is not used, and :: is always written, so a qualifier System
		/// gives System::.
		/// </summary>
		protected override void GenerateAttributeQualifier(Attribute attr, string delimiter) {
			if (attr.Qualifier == null)
				return;
			CodeGen.GenerateElement(attr.Qualifier);
			Code.Write("::");
		}
		private void GenerateAttributeTargetType(CppAttributeSection element) {
			if (element == null)
				return;
			// When no target was given, nothing is written, not even the colon. Otherwise the
			// keyword is followed by a colon, as in [assembly:...].
			if (element.TargetType == AttributeTargetType.SectionNotProvided)
				return;
			switch (element.TargetType) {
				case AttributeTargetType.Assembly:
					Code.Write(("assembly"));
					break;
				case AttributeTargetType.Field:
					Code.Write(("field"));
					break;
				case AttributeTargetType.Event:
					Code.Write(("event"));
					break;
				case AttributeTargetType.Method:
					Code.Write(("method"));
					break;
				case AttributeTargetType.Module:
					Code.Write(("module"));
					break;
				case AttributeTargetType.Param:
					Code.Write(("param"));
					break;
				case AttributeTargetType.Property:
					Code.Write(("property"));
					break;
				case AttributeTargetType.Return:
					Code.Write(("return"));
					break;
				case AttributeTargetType.Type:
					Code.Write(("type"));
					break;
				case AttributeTargetType.TypeClass:
					Code.Write(("class"));
					break;
				case AttributeTargetType.TypeConstructor:
					Code.Write(("constructor"));
					break;
				case AttributeTargetType.TypeDelegate:
					Code.Write(("delegate"));
					break;
				case AttributeTargetType.TypeEnum:
					Code.Write(("enum"));
					break;
				case AttributeTargetType.TypeInterface:
					Code.Write(("interface"));
					break;
				case AttributeTargetType.TypeStruct:
					Code.Write(("struct"));
					break;
			}
			Code.Write((":"));
		}
	}
}
