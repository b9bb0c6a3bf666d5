using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Parser.StructuralParser;

namespace DevExpress.ZenmeRix.StandAlone {
	/// <summary>
	/// Stub settings service for running outside the IDE: version checks use the version given to
	/// the constructor, tab settings are always defaults.
	/// </summary>
	public class TestVSSettingsService : IVSSettingsService {
		VisualStudioVersion Version;
		public TestVSSettingsService(VisualStudioVersion version) {
			Version = version;
		}
		public TestVSSettingsService(DevExpress.CodeRush.Core.VisualStudioVersion version) {
			Version = Convert(version);
		}
		/// <summary>
		/// Maps the core version enum onto the parser one; any value not listed here becomes
		/// Unknown.
		/// </summary>
		VisualStudioVersion Convert(DevExpress.CodeRush.Core.VisualStudioVersion version)
		{
			switch(version)
			{
			case CodeRush.Core.VisualStudioVersion.VS_2005:
				return VisualStudioVersion.VS_2005;
			case CodeRush.Core.VisualStudioVersion.VS_2008:
				return VisualStudioVersion.VS_2008;
			case CodeRush.Core.VisualStudioVersion.VS_2010:
				return VisualStudioVersion.VS_2010;
			case CodeRush.Core.VisualStudioVersion.VS_2012:
				return VisualStudioVersion.VS_2012;
			case CodeRush.Core.VisualStudioVersion.VS_2013:
				return VisualStudioVersion.VS_2013;
			case CodeRush.Core.VisualStudioVersion.VS_2015:
				return VisualStudioVersion.VS_2015;
			case CodeRush.Core.VisualStudioVersion.VS_2017:
				return VisualStudioVersion.VS_2017;
			case CodeRush.Core.VisualStudioVersion.VS_14:
				return VisualStudioVersion.VS_14;
			default:
				return VisualStudioVersion.Unknown;
			}
		}

		#region IVSSettingsService Members

		/// <summary>
		/// Comparisons rely on the enum's declared order, so VS_14 compares by its position in that
		/// order, not by its name.
		/// </summary>
		public bool VersionAtLeast(VisualStudioVersion version) {
			return this.Version >= version;
		}

		public bool VersionAtMost(VisualStudioVersion version) {
			return this.Version <= version;
		}

		public bool VersionGreaterThan(VisualStudioVersion version) {
			return this.Version > version;
		}

		public bool VersionLessThan(VisualStudioVersion version) {
			return this.Version < version;
		}

		/// <summary>
		/// Always reports Unknown, even though the Version* checks use the stored version.
		/// </summary>
		public VisualStudioVersion GetVersion() {
			return VisualStudioVersion.Unknown;
		}

		public string GetXMLTagName() {
			return "XML Doc Tag";
		}

		public ITabSettings GetTabSettings(ParserLanguageID language) {
			return new DefaultTabSettings();
		}
		#endregion
	}
}
