namespace DevExpress.CodeRush.Common {
	/// <summary>
	/// Marks a class exported by an installed extension; the plug-in folders are looked up beside
	/// the assembly that defines it.
	/// </summary>
	public interface IVsixPluginExtension {
	}

	/// <summary>
	/// Lists the plug-in folders of the installed extensions.
	/// </summary>
	public interface IVsixPluginExtensionService {
		System.Collections.Generic.IEnumerable<string> GetVsixPluginPaths();
		System.Collections.Generic.IEnumerable<string> GetVsixSystemPluginPaths();
	}
}
