/*
 * A test method's description: name, full name, fixture, file, project, assembly and provider,
 * with settable category, description and timeout.
 */
namespace DevExpress.CodeRush.Core.Testing {
	public interface ITestMethod {
		string Category { get; set; }
		string Description { get; set; }
		string File { get; }
		string FixtureFullName { get; }
		string FullName { get; }
		string Name { get; }
		string ProjectAssembly { get; }
		string ProjectName { get; }
		string ProviderName { get; }
		int Timeout { get; set; }
	}
}
