namespace DevExpress.CodeRush.Platform.Utils {
	/// <summary>What the user chose in the trial welcome: go on with the trial, or register.</summary>
	public enum TrialWindowResult {
		ContinueTrial,
		Register
	}
}
