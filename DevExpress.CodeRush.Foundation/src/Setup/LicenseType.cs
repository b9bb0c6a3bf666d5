namespace DevExpress.CodeRush.Platform.Setup {
	/// <summary>
	/// The product's licence as the setup reports it: never activated, free, on trial, a preview
	/// build, registered or activated.
	/// </summary>
	public enum LicenseType {
		NonActivated,
		Free,
		Trial,
		Preview,
		Registered,
		Activated
	}

	/// <summary>Whether the trial period is still running.</summary>
	public enum TrialStatus {
		Expired,
		NotExpired
	}

	/// <summary>Whether a preview build may still run.</summary>
	public enum PreviewStatus {
		Expired,
		NotExpired
	}
}
