/*
 * Provides the parser's Visual Studio settings service with a version fixed when the object is
 * built. Each constructor stores a ZenmeRix version, and the CodeRush overload first converts its
 * argument through Convert. The four Version* methods compare that stored value with their
 * argument. The remaining members return constant values.
 */
using System;
using DevExpress.ZenmeRix.Common;

namespace DevExpress.ZenmeRix.StandAlone
{
	public class TestVSSettingsService : DevExpress.CodeRush.StructuralParser.IVSSettingsService
	{
		/// <summary>
		/// Assigned only by a constructor and read by the four comparison methods.
		/// </summary>
		private DevExpress.ZenmeRix.Common.VisualStudioVersion Version;
		public TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion version)
		{
			Version = version;
		}
		/// <summary>
		/// Accepts the CodeRush enum and maps it onto the ZenmeRix enum, so both version types give
		/// the same comparisons.
		/// </summary>
		public TestVSSettingsService(DevExpress.CodeRush.Core.VisualStudioVersion version)
		{
			Version = Convert(version);
		}
		/// <summary>
		/// Maps each CodeRush version from 2002 to 2015 onto the ZenmeRix member of the same name.
		/// Any other value, such as a later release or a cast integer, becomes vsDevEnvUnknown, so
		/// the comparison results then depend on where vsDevEnvUnknown sits in the enum's order.
		/// </summary>
		private DevExpress.ZenmeRix.Common.VisualStudioVersion Convert(DevExpress.CodeRush.Core.VisualStudioVersion version)
		{
			switch (version)
			{
				case DevExpress.CodeRush.Core.VisualStudioVersion.vsDevEnv2002:
					return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnv2002;
				case DevExpress.CodeRush.Core.VisualStudioVersion.vsDevEnv2003:
					return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnv2003;
				case DevExpress.CodeRush.Core.VisualStudioVersion.vsDevEnv2005:
					return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnv2005;
				case DevExpress.CodeRush.Core.VisualStudioVersion.vsDevEnv2008:
					return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnv2008;
				case DevExpress.CodeRush.Core.VisualStudioVersion.vsDevEnv2010:
					return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnv2010;
				case DevExpress.CodeRush.Core.VisualStudioVersion.vsDevEnv2012:
					return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnv2012;
				case DevExpress.CodeRush.Core.VisualStudioVersion.vsDevEnv2013:
					return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnv2013;
				case DevExpress.CodeRush.Core.VisualStudioVersion.vsDevEnv2015:
					return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnv2015;
				default:
					return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnvUnknown;
			}
		}
		/// <summary>
		/// All four comparisons rely on the ordering of the ZenmeRix enum's underlying values.
		/// </summary>
		public bool VersionAtLeast(DevExpress.ZenmeRix.Common.VisualStudioVersion version)
		{
			return Version >= version;
		}
		/// <summary>
		/// Inclusive at both ends, so an equal version gives true here and in VersionAtLeast.
		/// </summary>
		public bool VersionAtMost(DevExpress.ZenmeRix.Common.VisualStudioVersion version)
		{
			return Version <= version;
		}
		/// <summary>
		/// Strict comparison: a stored 2010 tested against 2010 gives false here, while
		/// VersionAtLeast gives true.
		/// </summary>
		public bool VersionGreaterThan(DevExpress.ZenmeRix.Common.VisualStudioVersion version)
		{
			return Version > version;
		}
		public bool VersionLessThan(DevExpress.ZenmeRix.Common.VisualStudioVersion version)
		{
			return Version < version;
		}
		public DevExpress.ZenmeRix.Common.VisualStudioVersion GetVersion()
		{
			return DevExpress.ZenmeRix.Common.VisualStudioVersion.vsDevEnvUnknown;
		}
		/// <summary>
		/// The tag name is a constant and does not depend on the stored version.
		/// </summary>
		public string GetXMLTagName()
		{
			return "XML Doc Tag";
		}
		/// <summary>
		/// The language argument is ignored, and each call returns a new DefaultTabSettings
		/// instance.
		/// </summary>
		public DevExpress.CodeRush.StructuralParser.ITabSettings GetTabSettings(DevExpress.CodeRush.StructuralParser.ParserLanguageID language)
		{
			return new DevExpress.CodeRush.StructuralParser.DefaultTabSettings();
		}
	}
}
