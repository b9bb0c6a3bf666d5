using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("IdeHost.Tests.StartTestCollections", "IdeHost.Tests")]

namespace IdeHost.Tests
{
	/// <summary>
	/// Puts each test of the start in a test collection of its own, so that xunit runs them side by side (each in a home
	/// of its own, up to xunit.runner.json's maxParallelThreads at once) rather than one after another as one class.
	/// </summary>
	public class StartTestCollections : XunitTestFramework
	{
		public StartTestCollections(IMessageSink messageSink) : base(messageSink) { }

		protected override ITestFrameworkDiscoverer CreateDiscoverer(IAssemblyInfo assemblyInfo)
		{
			return new Discoverer(assemblyInfo, SourceInformationProvider, DiagnosticMessageSink);
		}

		class Discoverer : XunitTestFrameworkDiscoverer
		{
			public Discoverer(IAssemblyInfo assemblyInfo, ISourceInformationProvider sourceProvider, IMessageSink diagnosticMessageSink)
				: base(assemblyInfo, sourceProvider, diagnosticMessageSink, null) { }

			protected override bool FindTestsForType(ITestClass testClass, bool includeSourceInformation, IMessageBus messageBus, ITestFrameworkDiscoveryOptions discoveryOptions)
			{
				foreach (IMethodInfo method in testClass.Class.GetMethods(true).Where(m => m.GetCustomAttributes(typeof(FactAttribute)).Any()))
				{
					TestCollection collection = new TestCollection(testClass.TestCollection.TestAssembly, null, testClass.Class.Name + "." + method.Name);
					TestMethod testMethod = new TestMethod(new TestClass(collection, testClass.Class), method);
					if (!FindTestsForMethod(testMethod, includeSourceInformation, messageBus, discoveryOptions))
						return false;
				}
				return true;
			}

			/// <summary>Writes each test case whole: the short form would take it back into its class's one collection.</summary>
			public override string Serialize(ITestCase testCase)
			{
				return SerializationHelper.Serialize(testCase);
			}
		}
	}
}
