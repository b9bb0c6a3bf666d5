/*
 * Maps each managed type kind to the keyword prefix passed to the shared
 * GenerateManagedTypeDeclaration routine. Reference classes and structs get __gc class or __gc
 * struct, value types get __value class or __value struct, and both interface kinds get __gc
 * __interface.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
	public class CppMeTypeDeclarationCodeGen : CppTypeDeclarationCodeGen {
		public CppMeTypeDeclarationCodeGen(CodeGen codeGen) : base(codeGen) {
		}
		protected override void GenerateManagedClassDeclaration(ManagedClass type) {
			GenerateManagedTypeDeclaration(type, "__gc class");
		}
		protected override void GenerateManagedStructDeclaration(ManagedStruct type) {
			GenerateManagedTypeDeclaration(type, "__gc struct");
		}		
		protected override void GenerateInterfaceClassDeclaration(InterfaceClass type) {
			GenerateManagedTypeDeclaration(type, "__gc __interface");
		}
		/// <summary>
		/// Interface structs get the same prefix as interface classes, so the output does not tell
		/// the two apart.
		/// </summary>
		protected override void GenerateInterfaceStructDeclaration(InterfaceStruct type) {
			GenerateManagedTypeDeclaration(type, "__gc __interface");
		}		
		protected override void GenerateValueClassDeclaration(ValueClass type) {
			GenerateManagedTypeDeclaration(type, "__value class");
		}
		protected override void GenerateValueStructDeclaration(ValueStruct type) {
			GenerateManagedTypeDeclaration(type, "__value struct");
		}
	}
}
