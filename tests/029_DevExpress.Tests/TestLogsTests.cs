using DevExpress.CodeRush.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	/// <summary>The test runner's logs: each test's output goes to the log named for the running test.</summary>
	public class TestLogsTests {
		[Fact]
		public void ARerunTestWritesToItsOwnLog() {
			TestLogs logs = new TestLogs();
			logs.ActiveLogName = "First";
			logs.ActiveLogName = "Second";
			logs.ActiveLogName = "First";
			logs.Write("output");

			Assert.Equal("output", logs["First"]);
			Assert.Equal("", logs["Second"]);
		}
	}
}
