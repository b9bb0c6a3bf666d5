/*
 * Test list listener: adds, removals, clearing, and status changes with the old status.
 */
namespace DevExpress.CodeRush.Core.Testing {
	public interface ITestListListener {
		void Added(TestMethod test);
		void Removed(TestMethod test);
		void Changed(TestMethod test, TestStatus oldStatus);
		void Cleared();
	}
}
