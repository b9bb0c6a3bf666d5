using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>
	/// Base of the test runner's and continuous testing's actions. They run their work in DoExecute, which they
	/// override (asynchronously, tracking the run themselves), so the base's run step has nothing of its own to do.
	/// </summary>
	public abstract class TestRunnerActionBase : ActionBase {
		protected override void ExecuteAction(ActionExecuteInfo info) {
		}
	}
}
