/*
 * Reports the product version in several forms, all read from ZenmeRixProductModule. The integer
 * properties pass the module's numbers through unchanged, and the string properties format them.
 * MajorDotMinor, FullName and Version are built from those parts each time they are read.
 */
using System;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    public sealed class VersionServices : Service
    {
        /// <summary>
        /// The constant and the static Classification property both give ReleaseType.Release.
        /// </summary>
        public const ReleaseType VERSION_Classification = DevExpress.CodeRush.Common.ReleaseType.Release;

        internal VersionServices() {}

        protected internal override string Name { get { return "Version"; } }

        /// <summary>
        /// Each string property formats the current integer value from ZenmeRixProductModule on every
        /// call.
        /// </summary>
        public string Major { get { return VERSION_Major.ToString(); } }
        public int VERSION_Major { get { return DevExpress.CodeRush.Common.ZenmeRixProductModule.Major; } }
        public string Minor { get { return VERSION_Minor.ToString(); } }
        public int VERSION_Minor { get { return DevExpress.CodeRush.Common.ZenmeRixProductModule.Minor; } }
        public string Build { get { return VERSION_Build.ToString(); } }
        public int VERSION_Build { get { return DevExpress.CodeRush.Common.ZenmeRixProductModule.Build; } }
        public string Revision { get { return VERSION_Revision.ToString(); } }
        public int VERSION_Revision { get { return DevExpress.CodeRush.Common.ZenmeRixProductModule.Revision; } }

        /// <summary>
        /// For example, Major 12 and Minor 1 give "12.1".
        /// </summary>
        public string MajorDotMinor { get { return Major + "." + Minor; } }

        /// <summary>
        /// Revision is left out. Major 12, Minor 1 and Build 7 give "12.1.7", followed by " (text)"
        /// only when the release-type text is not empty.
        /// </summary>
        public string FullName
        {
            get
            {
                string text = DevExpress.CodeRush.Common.Version.GetReleaseTypeText(Classification);
                if (text != string.Empty)
                    text = " (" + text + ")";
                return MajorDotMinor + "." + Build + text;
            }
        }

        /// <summary>
        /// Static, so FullName reads it without depending on instance state.
        /// </summary>
        public static ReleaseType Classification { get { return DevExpress.CodeRush.Common.ReleaseType.Release; } }

        public DevExpress.CodeRush.Common.Version Version
        {
            get
            {
                // Each read builds a new Version object from the four current numbers.
                return new DevExpress.CodeRush.Common.Version(VERSION_Major, VERSION_Minor, VERSION_Build, VERSION_Revision, DevExpress.CodeRush.Common.ReleaseType.Release);
            }
        }
    }
}
