namespace DevExpress.CodeRush.VSCore {
	/// <summary>
	/// A project file loaded by an IBuildEngine; only the engine that returned it knows what it holds.
	/// </summary>
	public interface IBuildProject {
	}
}
