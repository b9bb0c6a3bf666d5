namespace DevExpress.CodeRush.Common {
	/// <summary>
	/// What a demand asks the loader for.
	/// </summary>
	public enum DemandType {
		Auto,
		Action,
		ApplicationStartup,
		Event,
		OptionsPage,
		PlugInExtension,
		Service,
		TextCommand,
		ToolWindow,
		ViewPane,
	}

	/// <summary>
	/// The answer of the loader to a demand.
	/// </summary>
	public enum DemandResult {
		/// <summary>No plug-in registered the demanded item.</summary>
		Missing,
		NotPresent = Missing,
		/// <summary>The plug-in that holds the item may not load here.</summary>
		Restricted,
		/// <summary>The plug-in that holds the item is not loaded by this demand.</summary>
		NotLoaded,
		/// <summary>The item does not cause its plug-in to load.</summary>
		NoDemandObjects,
		/// <summary>The plug-in loaded, but for another target framework.</summary>
		TargetFrameworkMismatch,
		/// <summary>The item can be used.</summary>
		Available,
	}

	/// <summary>
	/// Loads plug-ins on demand: a plug-in registers the items it holds, and a demand for one of
	/// them loads the plug-in.
	/// </summary>
	public interface ILoaderService {
		DemandResult Demand(DemandType type, string name);
		void RegisterDemandableItem(DemandType type, string name);
	}

	/// <summary>
	/// A profiled piece of work, from its start to End.
	/// </summary>
	public interface IProfilingTask {
		void End();
	}

	/// <summary>
	/// One page of settings, read and written by section and key.
	/// </summary>
	public interface IDecoupledStorage {
		bool ReadBoolean(string section, string key, bool defaultValue);
		string ReadString(string section, string key);
		void WriteBoolean(string section, string key, bool value);
	}
}
