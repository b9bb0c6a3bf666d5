/*
 * Changes two outputs of the C++ expression generator. A null literal is written as 0. A managed
 * object creation is written as "__gc new", then the object type, then the argument list in
 * parentheses when arguments are present.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
namespace TelraTro {
	public class CppMeExpressionCodeGen : CppExpressionCodeGen {
		public CppMeExpressionCodeGen( CodeGen codeGen )
			: base( codeGen ) {
		}
		protected override void GenerateNullLiteral() {
			Code.Write( "0" );
		}
		protected override void GenerateManagedObjectCreationExpression( ManagedObjectCreationExpression expression ) {
			Code.Write( "__gc new " );
			this.GenerateExpression( expression.ObjectType as Expression );
			// When Arguments is null, the type is written without an argument list.
			if ( expression.Arguments != null ) {
				Code.Write( "(" );
				this.GenerateExpressionList( expression.Arguments );
				Code.Write( ")" );
			}
		}
	}
}
