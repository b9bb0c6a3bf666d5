namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>The IDE's PrivateAssemblies folder, where its own test framework assemblies are found.</summary>
	public interface IPrivateAssembliesPathProvider {
		string GetPrivateAssembliesPath();
	}
}
