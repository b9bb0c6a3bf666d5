using System.Reflection;

namespace DevExpress.CodeRush.Foundation {
	/// <summary>The installed engine's version, as its assemblies carry it.</summary>
	public class DefaultCodeRushVersionService {
		/// <summary>The version as major.minor.build ("17.1.7"); empty when the assembly carries none.</summary>
		public string GetRealVersion() {
			System.Version version = typeof(DefaultCodeRushVersionService).Assembly.GetName().Version;
			if (version == null)
				return string.Empty;
			return version.ToString(3);
		}
	}
}
