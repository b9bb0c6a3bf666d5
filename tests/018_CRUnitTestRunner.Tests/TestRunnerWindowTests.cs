using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using CR_NUnitTesting;
using CR_UnitTestRunner;
using CR_UnitTestRunner.UI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using UnitTestPlugIns.Tests;
using Xunit;
using Assert = Xunit.Assert;

namespace CR_UnitTestRunner.Tests
{
	public partial class TestRunnerWindowTests
	{
		const string Code =
			"using NUnit.Framework;\n" +
			"namespace NUnit.Framework {\n" +
			"  public class TestFixtureAttribute : System.Attribute { }\n" +
			"  public class TestAttribute : System.Attribute { }\n" +
			"}\n" +
			"namespace Shop.Tests {\n" +
			"  [TestFixture]\n" +
			"  public class CartTests {\n" +
			"    [Test] public void Adds() { }\n" +
			"    [Test] public void Counts() { }\n" +
			"    public void Helper() { }\n" +
			"  }\n" +
			"}\n";

		// The IDE, which answers every call with the default value: nothing here asks it more.
		class IdeDouble<T> : RealProxy
		{
			IdeDouble() : base(typeof(T)) { }
			public static T Make() { return (T)new IdeDouble<T>().GetTransparentProxy(); }
			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				Type type = ((MethodInfo)call.MethodBase).ReturnType;
				object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		// The IDE's thread: the service hands its results to it through the synchronization context.
		static void PumpUntil(Func<bool> done, string what)
		{
			for (DateTime end = DateTime.Now.AddSeconds(30); !done() && DateTime.Now < end; Thread.Sleep(20))
				Application.DoEvents();
			Assert.True(done(), what);
		}

		[Fact]
		public void Window_ListsTheTestsAPlugInFound_AndShowsARunsResults()
		{
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			using (ParsedProject project = new ParsedProject(Code, "nunit.framework, Version=2.6.4.0, Culture=neutral"))
			{
				// the core's event hub and the loader the plug-ins register with, as at the start
				EventNexus.Start(IdeDouble<EnvDTE.DTE>.Make());
				CodeRush.RegisterLoaderEngine(new DevExpress.ZenmeRix.Loader.LoaderEngine(new Feedback(IDEState.Loading)));
				NUnitExtension nunit = new NUnitExtension();
				UnitTestService service = new UnitTestService();
				try
				{
					using (TestRunnerWindowModel model = new TestRunnerWindowModel(service, TestRunnerWindow.Options))
					{
						// the solution is parsed, then the loader parses the project's file: the service searches it
						CodeRush.Source.OnSolutionParsed();
						CodeRush.Source.OnProjectItemParsed(project.Project, project.File.Name);
						PumpUntil(() => model.Groups.Count > 0, "the tests found");
						TestGroup group = model.Groups.Single();
						Assert.Equal("Shop.Tests.csproj", System.IO.Path.GetFileName(group.Name));
						Assert.Equal(new[] { "Shop.Tests.CartTests.Adds", "Shop.Tests.CartTests.Counts" }, group.Tests.Select(t => t.FullName).ToArray());
						Assert.Equal("2 tests: 0 passed, 0 failed, 0 ignored, 2 not run", model.Summary);

						// a run: the framework's runner reports each test's result to the service as it finishes
						TestMethod adds = group.Tests[0], counts = group.Tests[1];
						service.TestExecuteFinished(adds.ToNativeTestMethod(), new TestResult(TestStatus.Passed, string.Empty), adds.ProjectName);
						PumpUntil(() => model.Count(TestStatus.Passed) == 1, "the first result");
						service.TestExecuteFinished(counts.ToNativeTestMethod(), new TestResult(TestStatus.Failed, "Expected: 1\r\n  But was:  2"), counts.ProjectName);
						PumpUntil(() => model.Count(TestStatus.Failed) == 1, "the second result");
						Assert.Equal("2 tests: 1 passed, 1 failed, 0 ignored, 0 not run", model.Summary);
						model.StatusFilter = new TestStatusFilter(TestStatus.Failed);
						Assert.Equal(new[] { counts }, model.Groups.Single().Tests.ToArray());
					}
				}
				finally
				{
					service.FinalizePlugIn();
					nunit.Dispose();
					CodeRush.UnregisterLoaderEngine();
					EventNexus.Stop();
				}
			}
		}
	}
}
