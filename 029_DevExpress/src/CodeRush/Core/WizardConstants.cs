namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Values the IDE's project and item wizards are asked with.
	/// </summary>
	internal static class WizardConstants {
		/// <summary>
		/// The project kinds whose template folders the wizards read.
		/// </summary>
		internal static class GUIDValues {
			public const string CSharpProject = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
			public const string VBNetProject = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		}
	}
}
