using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
namespace TelraTro {
	/// <summary>
	/// Expression writer for the older managed syntax: null is written as 0 and managed creation as
	/// "__gc new".
	/// </summary>
	public class CppMeExpressionCodeGen : CppExpressionCodeGen {
		public CppMeExpressionCodeGen( CodeGen codeGen )
			: base( codeGen ) {
		}
		protected override void GenerateNullLiteral() {
			Code.Write( "0" );
		}
		protected override void GenerateManagedObjectCreationExpression( ManagedObjectCreationExpression expression ) {
			Code.Write( "__gc new " );
			// When Arguments is null, only "__gc new " is written, without the type.
			if ( expression.Arguments != null ) {
				this.GenerateExpression( expression.ObjectType as Expression );
				Code.Write( "(" );
				this.GenerateExpressionList( expression.Arguments );
				Code.Write( ")" );
			}
		}
	}
}
