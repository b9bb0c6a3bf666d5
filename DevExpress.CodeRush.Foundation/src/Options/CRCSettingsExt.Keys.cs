namespace DevExpress.CodeRush.Platform.Options {
	public static partial class CRCSettingsExt {
		/// <summary>A classic settings key that starts with the feature's name (name.Combine(language, section, option)).</summary>
		public static string Combine(this string first, params string[] parts) {
			return first + "\\" + string.Join("\\", parts);
		}
	}
}
