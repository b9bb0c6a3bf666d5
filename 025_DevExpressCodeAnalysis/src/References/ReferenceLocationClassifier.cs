using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Operations;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// Tells how the reference at a token uses its symbol, from the semantic model: the name a declaration
	/// declares, the target of an assignment, of an increment or of a ref/out argument, or a read. A language
	/// feature (C# and Visual Basic), read through <c>GetFeature&lt;ReferenceLocationClassifier&gt;</c>.
	/// </summary>
	public class ReferenceLocationClassifier {
		/// <summary>A Visual Basic assignment of any kind (=, +=, -=, &amp;=, ...); false for null.</summary>
		public static bool IsAnyAssignStatement(Microsoft.CodeAnalysis.VisualBasic.Syntax.AssignmentStatementSyntax statement) {
			return statement != null && Microsoft.CodeAnalysis.VisualBasic.SyntaxFacts.IsAssignmentStatement(Microsoft.CodeAnalysis.VisualBasic.VisualBasicExtensions.Kind(statement));
		}
		public virtual UsageType GetUsageType(SemanticModel model, SyntaxToken token) {
			SyntaxNode node = token.Parent;
			if (model == null || node == null)
				return UsageType.Unknown;
			ISymbol declared = model.GetDeclaredSymbol(node);
			if (declared != null && declared.Locations.Length > 0 && declared.Locations[0].SourceSpan == token.Span)
				return UsageType.Declaration;
			IOperation operation = null;
			for (SyntaxNode current = node; current != null && operation == null; current = current.Parent) {
				operation = model.GetOperation(current);
				if (current.Span != token.Span && current != node)
					break;
			}
			if (operation == null)
				return UsageType.Read;
			// A member access reaches its instance first: climb to the reference the token names.
			IOperation parent = operation.Parent;
			while (parent is IConversionOperation || parent is IParenthesizedOperation) {
				operation = parent;
				parent = parent.Parent;
			}
			if (parent is IAssignmentOperation assignment && assignment.Target == operation)
				return assignment is ISimpleAssignmentOperation ? UsageType.Write : UsageType.ReadWrite;
			if (parent is IIncrementOrDecrementOperation)
				return UsageType.ReadWrite;
			if (parent is IArgumentOperation argument && argument.Parameter != null) {
				if (argument.Parameter.RefKind == RefKind.Out)
					return UsageType.Write;
				if (argument.Parameter.RefKind == RefKind.Ref)
					return UsageType.ReadWrite;
			}
			return UsageType.Read;
		}
	}
}
