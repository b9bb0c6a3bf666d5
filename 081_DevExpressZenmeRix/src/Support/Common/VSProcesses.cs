namespace DevExpress.ZenmeRix.Common {
	/// <summary>
	/// The version strings the IDE's automation object (DTE.Version) reports for its releases.
	/// </summary>
	public static class VSProcesses {
		public const string VS90 = "9.0";
	}
}
