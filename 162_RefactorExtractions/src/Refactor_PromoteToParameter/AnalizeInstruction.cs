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
		/// <summary>
		/// A caller (the target) will pass the promoted expression, which reads the member: it must
		/// see the member from where it stands. A private member is seen inside its type, a protected
		/// one also in the types descending from it, any other everywhere.
		/// </summary>
		public bool AnalyzeTarget(SourceTreeResolver resolver, IElement declaration, IElement target) {
			if (target == null || _Declaration == null || _ExprDeclarationParentType == null)
				return true;
			MemberVisibility visibility = _Declaration.Visibility;
			if (visibility != MemberVisibility.Private && visibility != MemberVisibility.Protected)
				return true;
			for (ITypeElement type = target as ITypeElement ?? target.ParentType; type != null; type = type.ParentType) {
				if (type.Is(_ExprDeclarationParentType))
					return true;
				if (visibility == MemberVisibility.Protected && type.DescendsFrom(resolver, _ExprDeclarationParentType))
					return true;
			}
			return false;
		}

	}
}
