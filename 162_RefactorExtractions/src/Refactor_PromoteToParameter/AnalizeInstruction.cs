using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using System.Windows.Forms;
namespace Refactor_PromoteToParameter {
	/// <summary>
	/// Analysis instruction for promoting an expression to a parameter. It keeps the parent type
	/// and the member declaration, and turns on reference processing.
	/// </summary>
	public class AnalizeInstruction : ElementInstruction, IElementAnalyzeInstruction {
		private ITypeElement _ExprDeclarationParentType;
		private IMemberElement _Declaration;
		public AnalizeInstruction(ITypeElement exprDeclarationParentType, IMemberElement declaration) {
			ProcessReferences = true;
			_ExprDeclarationParentType = exprDeclarationParentType;
			_Declaration = declaration;
		}
		
	}
}
