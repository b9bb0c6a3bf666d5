namespace DevExpress.CodeRush.Core.Replacement {
	using System.Collections.Generic;
	using DevExpress.CodeRush.StructuralParser;

	/// <summary>
	/// Shared by the changes of one pass over a document, so that each sees what earlier ones did:
	/// a statement that one change has already wrapped in a block is not wrapped again.
	/// </summary>
	public class DocChangeContext {
		readonly HashSet<LanguageElement> _Statements = new HashSet<LanguageElement>();

		public void AddStatement(LanguageElement statement) {
			if (statement != null)
				_Statements.Add(statement);
		}
		public bool HasStatement(LanguageElement statement) {
			return statement != null && _Statements.Contains(statement);
		}
	}
}
