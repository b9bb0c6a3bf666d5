using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic {
	/// <summary>What a reference's place in Visual Basic code does with it.</summary>
	public static class ReferenceLocationClassifier {
		/// <summary>An assignment of any kind (=, +=, -=, &amp;=, ...); false for null.</summary>
		public static bool IsAnyAssignStatement(AssignmentStatementSyntax statement) {
			return statement != null && SyntaxFacts.IsAssignmentStatement(statement.Kind());
		}
	}
}
