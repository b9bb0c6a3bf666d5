namespace DevExpress.ZenmeRix.VersionTool
{
	/// <summary>
	/// The state a run brings a version's installers to.
	/// </summary>
	public enum ZenmeRixVersionState
	{
		Installed,
		Uninstalled
	}
}
