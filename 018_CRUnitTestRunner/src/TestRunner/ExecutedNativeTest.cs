using DevExpress.CodeRush.Core.Testing;

namespace CR_UnitTestRunner
{
	/// <summary>A result a runner reported: the test it ran (as the runner names it), its result and its project.</summary>
	public class ExecutedNativeTest
	{
		public ExecutedNativeTest(NativeTestMethod test, TestResult result, string project)
		{
			Test = test;
			Result = result;
			Project = project;
		}
		public NativeTestMethod Test { get; private set; }
		public TestResult Result { get; private set; }
		public string Project { get; private set; }
	}
}
