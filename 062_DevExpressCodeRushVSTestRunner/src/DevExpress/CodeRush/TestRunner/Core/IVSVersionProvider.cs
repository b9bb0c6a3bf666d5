using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>The version of the IDE the engine runs in.</summary>
	public interface IVSVersionProvider {
		VisualStudioVersions GetActiveHostVersion();
	}
}
