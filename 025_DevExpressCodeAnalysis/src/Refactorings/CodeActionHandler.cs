using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.TextFields;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>
	/// Applies the result of a refactoring or code action to the workspace of its solution (in the IDE, the open
	/// documents change with it). With <c>bindFields</c>, the text fields of the result's binder are then bound to
	/// their spans in the applied solution, for the editor to show.
	/// </summary>
	public static class CodeActionHandler {
		public static bool Apply(RefactoringResult result, string description, bool bindFields = false, CancellationToken cancellationToken = default(CancellationToken)) {
			Solution solution = result?.Solution;
			Workspace workspace = solution?.Workspace;
			if(workspace == null || cancellationToken.IsCancellationRequested)
				return false;
			if(solution == workspace.CurrentSolution)
				return true;
			solution = ChangeManager.CodeManager.CompleteChangedDocuments(solution, workspace.CurrentSolution, cancellationToken).WaitForResult();
			if(!workspace.TryApplyChanges(solution)) {
				Log.SendWarning("{0}: the workspace did not take the changes.", description);
				return false;
			}
			if(bindFields && result.Binder != null)
				BoundFields = result.Binder.Bind(workspace.CurrentSolution);
			return true;
		}

		public static Task<bool> ApplyAsync(RefactoringResult result, string description, bool bindFields = false, CancellationToken cancellationToken = default(CancellationToken)) {
			return Task.Run(() => Apply(result, description, bindFields, cancellationToken), cancellationToken);
		}

		/// <summary>The text fields of the last change applied with its fields bound.</summary>
		public static IReadOnlyList<FieldInfo> BoundFields { get; private set; }
	}
}
