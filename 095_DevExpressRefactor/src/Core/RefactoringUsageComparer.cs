/*
 * Converts refactoring providers to their refactoring context before usage comparison, so
 * comparisons use that context instead of the provider object.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;

namespace DevExpress.Refactor.Core {
	public class RefactoringUsageComparer : ObjectUsageComparer {

		public RefactoringUsageComparer(ObjectUsageHistoryWithContext history, string context) : base(history, context) { }

		public override object ToComparableItem(object obj) {
			// Anything that is not a RefactoringProviderBase, including null, falls back to the
			// base conversion.
			if (!(obj is RefactoringProviderBase)) return base.ToComparableItem(obj);
			RefactoringProviderBase refactoringProvider = (RefactoringProviderBase)obj;
			return RefactoringHistory.GetRefactoringContext(refactoringProvider);
		}

	}
}
