/*
 * A C++ code generator that keeps its base behaviour except for three factory overrides. These
 * return the CppMe member, expression and type declaration generators, and each is handed this
 * generator.
 */
using DevExpress.CodeRush.StructuralParser;
namespace TelraTro {
	public class CppMeCodeGen : CppCodeGen {
		public CppMeCodeGen()
			: base() {
		}
		public CppMeCodeGen( CodeGenOptions options )
			: base( options ) {
		}
		protected override MemberCodeGenBase CreateMemberGen() {
			return new CppMeMemberCodeGen( this );
		}
		protected override ExpressionCodeGenBase CreateExpressionGen() {
			return new CppMeExpressionCodeGen( this );
		}
		protected override TypeDeclarationCodeGenBase CreateTypeDeclarationGen() {
			return new CppMeTypeDeclarationCodeGen( this );
		}
	}
}
