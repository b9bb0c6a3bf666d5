using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic {
	/// <summary>The types Visual Basic declarations name in their As clauses.</summary>
	public static class VisualBasicDeclarationExt {
		/// <summary>The property's type (As T or As New T), or null when it has no As clause.</summary>
		public static TypeSyntax GetReturnType(this PropertyStatementSyntax property) {
			return GetType(property?.AsClause);
		}

		/// <summary>The declarator's type (As T or As New T), or null when it has no As clause.</summary>
		public static TypeSyntax GetAsClauseType(this VariableDeclaratorSyntax declarator) {
			return GetType(declarator?.AsClause);
		}

		static TypeSyntax GetType(AsClauseSyntax asClause) {
			if (asClause is SimpleAsClauseSyntax simple)
				return simple.Type;
			if (asClause is AsNewClauseSyntax asNew)
				return (asNew.NewExpression as ObjectCreationExpressionSyntax)?.Type;
			return null;
		}
	}
}
