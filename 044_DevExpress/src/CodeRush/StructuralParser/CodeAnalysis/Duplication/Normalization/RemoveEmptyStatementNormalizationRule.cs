/*
 * Deletes empty statements from a subtree. It collects every statement that IsEmptyStatement
 * accepts and removes each one from its parent. A null element returns null, and a subtree with no
 * empty statements is returned untouched.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public class RemoveEmptyStatementNormalizationRule : NormalizationRule {
		private const string STR_Semicolon = ";";
		public override IElement Execute(IElement element) {
			if (element == null)
				return null;
			IElementCollection emptyStatements = ElementCollector.Collect(element, new PredicateElementFilter(
				delegate(IElement node) {
					if (node == null)
						return false;
					IStatement nodeAsStatement = node as IStatement;
					if (nodeAsStatement == null || !IsEmptyStatement(nodeAsStatement)) {
						return false;
					}
					return true;

				} ));
			if (emptyStatements == null || emptyStatements.Count <= 0)
				return element;
			foreach (IStatement emptyStatement in emptyStatements) {
				NormalizationUtils.RemoveChildElement(emptyStatement);
			}
			return element;
		}
		/// <summary>
		/// All three tests must pass: element type EmptyStatement, a name that is ";" or empty, and
		/// no children. An EmptyStatement with any other name or with a child is kept.
		/// </summary>
		bool IsEmptyStatement(IStatement stmt) {
			if (stmt.ElementType == LanguageElementType.EmptyStatement) {
				if (stmt.Name == STR_Semicolon || string.IsNullOrEmpty(stmt.Name)) {
					return stmt.Children == null || stmt.Children.Count <= 0;
				}
			}
			return false;
		}
		public override SourceTreeEnumerationMode EnumerationMode {
			get {
				return SourceTreeEnumerationMode.SinglePass;
			}
		}
	}
}
