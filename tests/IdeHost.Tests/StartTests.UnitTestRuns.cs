using System;
using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Unit tests run from the start: 018's runner hands a built NUnit project to 149's plug-in and its runner (014).</summary>
	public partial class StartTests
	{
		/// <summary>tests/IdeHost.Ut: a solution of one NUnit project (built with this test project), a test that passes and one that fails.</summary>
		static string UtSolution
		{
			get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../IdeHost.Ut/Ut.sln")); }
		}

		[Fact]
		public void UnitTestsRunSolution_BuildsTheProject_AndReportsEachTestsOutcome()
		{
			Directory.CreateDirectory(_Home);

			string output = Run(UtSolution, "UnitTestsRunSolution").Replace("\r\n", "\n");

			Assert.Contains("Build of Ut.csproj: succeeded", output);
			Assert.Contains("Status bar: Passed: 1, Failed: 1, Ignored: 0", output);
			Assert.Contains("  Ut.Fixture.Passes: Passed\n", output);
			Assert.Contains("  Ut.Fixture.Fails: Failed (one and one\n  Expected: 3\n  But was:  2)", output);
		}

		[Fact]
		public void UnitTestsRunAtCursor_InATest_RunsThatTestAlone()
		{
			Directory.CreateDirectory(_Home);

			string output = Run(UtSolution, "UnitTestsRunAtCursor", "Ut/Fixture.cs:12:17").Replace("\r\n", "\n");

			Assert.Contains("Status bar: Passed: 0, Failed: 1, Ignored: 0", output);
			Assert.Contains("  Ut.Fixture.Fails: Failed (one and one", output);
			Assert.DoesNotContain("Ut.Fixture.Passes:", output);
		}
	}
}
