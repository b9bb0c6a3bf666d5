using System;
using System.Globalization;
using DevExpress.ZenmeRix.Common;

namespace DevExpress.CodeRush.Common {
	/// <summary>
	/// Knows which version of the IDE hosts the extension: Start reads it from the IDE's
	/// automation object, Stop forgets it. Before Start the version is Unknown.
	/// </summary>
	public static class VisualStudioManager {
		static VisualStudioVersion _Version = VisualStudioVersion.Unknown;

		public static void Start(EnvDTE.DTE dte) {
			_Version = dte == null ? VisualStudioVersion.Unknown : FromVersionString(dte.Version);
		}
		public static void Stop() {
			_Version = VisualStudioVersion.Unknown;
		}

		/// <summary>
		/// The release of an IDE version number such as "14.0".
		/// </summary>
		static VisualStudioVersion FromVersionString(string version) {
			double number;
			if (string.IsNullOrEmpty(version) || !double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return VisualStudioVersion.Unknown;
			if (number >= 18) return VisualStudioVersion.Dev18;
			if (number >= 17) return VisualStudioVersion.Dev17;
			if (number >= 16) return VisualStudioVersion.Dev16;
			if (number >= 15) return VisualStudioVersion.Dev15;
			if (number >= 14) return VisualStudioVersion.VS2015;
			if (number >= 12) return VisualStudioVersion.VS2013;
			if (number >= 11) return VisualStudioVersion.VS2012;
			if (number >= 10) return VisualStudioVersion.VS2010;
			if (number >= 9) return VisualStudioVersion.VS2008;
			if (number >= 8) return VisualStudioVersion.VS2005;
			if (number >= 7.1) return VisualStudioVersion.VS2003;
			if (number >= 7) return VisualStudioVersion.VS2002;
			return VisualStudioVersion.Unknown;
		}

		public static bool VersionIs(VisualStudioVersion version) {
			return _Version == version;
		}
		public static bool VersionAtLeast(VisualStudioVersion version) {
			return _Version >= version;
		}
		public static bool VersionAtMost(VisualStudioVersion version) {
			return _Version <= version;
		}
		public static bool VersionLessThan(VisualStudioVersion version) {
			return _Version < version;
		}
		public static bool VersionGreaterThan(VisualStudioVersion version) {
			return _Version > version;
		}
		/// <summary>
		/// The product name of a version, such as "Visual Studio 2015".
		/// </summary>
		public static string GetVisualStudioVersionText(VisualStudioVersion version) {
			switch (version) {
				case VisualStudioVersion.VS2002: return "Visual Studio .NET 2002";
				case VisualStudioVersion.VS2003: return "Visual Studio .NET 2003";
				case VisualStudioVersion.VS2005: return "Visual Studio 2005";
				case VisualStudioVersion.VS2008: return "Visual Studio 2008";
				case VisualStudioVersion.VS2010: return "Visual Studio 2010";
				case VisualStudioVersion.VS2012: return "Visual Studio 2012";
				case VisualStudioVersion.VS2013: return "Visual Studio 2013";
				case VisualStudioVersion.VS2015: return "Visual Studio 2015";
				case VisualStudioVersion.Dev15: return "Visual Studio 2017";
				case VisualStudioVersion.Dev16: return "Visual Studio 2019";
				case VisualStudioVersion.Dev17: return "Visual Studio 2022";
				case VisualStudioVersion.Dev18: return "Visual Studio 2026";
				default: return "Unknown Visual Studio version";
			}
		}

		public static VisualStudioVersion Version { get { return _Version; } }
	}
}
