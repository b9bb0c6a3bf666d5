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
	/// The answer of the loader to a demand. Callers test it as bit flags: every answer that means
	/// the demand could not be met carries Failed (also named Error, Failure, DemandFailed, Denied,
	/// LoadTimerStarted and PluginCanNotBeLoaded), and one that was met with a reservation carries
	/// Warning.
	/// </summary>
	[System.Flags]
	public enum DemandResult {
		Failed = 0x100,
		Error = Failed,
		Failure = Failed,
		DemandFailed = Failed,
		Denied = Failed,
		LoadTimerStarted = Failed,
		PluginCanNotBeLoaded = Failed,
		Warning = 0x200,
		/// <summary>No plug-in registered the demanded item.</summary>
		Missing = 0x01 | Failed,
		NotPresent = Missing,
		/// <summary>The plug-in that holds the item may not load here.</summary>
		Restricted = 0x02 | Failed,
		/// <summary>The plug-in that holds the item is not loaded by this demand.</summary>
		NotLoaded = 0x04,
		/// <summary>The item does not cause its plug-in to load.</summary>
		NoDemandObjects = 0x08,
		/// <summary>The plug-in loaded, but for another target framework.</summary>
		TargetFrameworkMismatch = 0x10 | Warning,
		/// <summary>The item can be used.</summary>
		Available = 0x20,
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
		/// <summary>Ends the task; logData says whether its report is written.</summary>
		void End(bool logData);
	}

	/// <summary>
	/// One page of settings, read and written by section and key.
	/// </summary>
	public interface IDecoupledStorage {
		bool ReadBoolean(string section, string key, bool defaultValue);
		string ReadString(string section, string key);
		void WriteString(string section, string key, string value);
		void WriteBoolean(string section, string key, bool value);
		string[] ReadStrings(string section, string key);
		void WriteStrings(string section, string key, string[] value);
	}
}
