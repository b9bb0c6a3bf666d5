/*
 * Provides fixed Visual Studio settings built around one version value chosen at construction.
 * That value is either passed in directly or mapped from the CodeRush core version enum. The four
 * comparison methods compare the stored value by enum order. The XML tag name and tab settings are
 * constants that do not depend on any input.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Common;

namespace DevExpress.ZenmeRix.StandAlone {
	public class TestVSSettingsService : IVSSettingsService {
		VisualStudioVersion Version;
		public TestVSSettingsService(VisualStudioVersion version) {
			Version = version;
		}
		public TestVSSettingsService(DevExpress.CodeRush.Core.VisualStudioVersion version) {
			Version = Convert(version);
		}
		/// <summary>
		/// Maps each named version from VS2005 through VS2015 to the same-named value. Any other
		/// value becomes Unknown.
		/// </summary>
		VisualStudioVersion Convert(DevExpress.CodeRush.Core.VisualStudioVersion version)
		{
			switch(version)
			{
			case CodeRush.Core.VisualStudioVersion.VS2005:
				return VisualStudioVersion.VS2005;
			case CodeRush.Core.VisualStudioVersion.VS2008:
				return VisualStudioVersion.VS2008;
			case CodeRush.Core.VisualStudioVersion.VS2010:
				return VisualStudioVersion.VS2010;
			case CodeRush.Core.VisualStudioVersion.VS2012:
				return VisualStudioVersion.VS2012;
			case CodeRush.Core.VisualStudioVersion.VS2013:
				return VisualStudioVersion.VS2013;
			case CodeRush.Core.VisualStudioVersion.VS2015:
				return VisualStudioVersion.VS2015;
			default:
				return VisualStudioVersion.Unknown;
			}
		}

		#region IVSSettingsService Members

		/// <summary>
		/// Comparisons rely on the enum's declared order.
		/// </summary>
		public bool VersionAtLeast(VisualStudioVersion version) {
			return this.Version >= version;
		}

		public bool VersionAtMost(VisualStudioVersion version) {
			return this.Version <= version;
		}

		/// <summary>
		/// The strict comparisons exclude equality. If the stored value is VS2010, then
		/// VersionAtLeast and VersionAtMost with VS2010 return true, while VersionGreaterThan and
		/// VersionLessThan with VS2010 return false.
		/// </summary>
		public bool VersionGreaterThan(VisualStudioVersion version) {
			return this.Version > version;
		}

		public bool VersionLessThan(VisualStudioVersion version) {
			return this.Version < version;
		}

		public VisualStudioVersion GetVersion() {
			return VisualStudioVersion.Unknown;
		}

		public string GetXMLTagName() {
			return "XML Doc Tag";
		}

		/// <summary>
		/// Ignores the language and returns a new DefaultTabSettings on every call.
		/// </summary>
		public ITabSettings GetTabSettings(ParserLanguageID language) {
			return new DefaultTabSettings();
		}
		#endregion
	}
}
