using System.Threading.Tasks;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>The test runner service that finds the tests itself, in the engine's workspace (projects by assembly name).</summary>
	public interface IStandaloneTestRunnerService : ITestRunnerService {
		Task DiscoverAllTests();
		Task DiscoverProject(string assemblyName);
		/// <summary>Takes the tests that the analyzer found in the file as the file's tests.</summary>
		Task DiscoverDocument(string assemblyName, string filePath, DocumentChangesAnalyzer analyzer);
		void RemoveDocument(string assemblyName, string filePath);
		void RemoveProject(string assemblyName);
		/// <summary>Stops what is under way: a search started before keeps none of its results.</summary>
		void Abort();
	}
}
