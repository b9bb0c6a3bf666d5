/*
 * Exposes a NuGet package's Visual Studio metadata through CodeRush's IPackageMetadata. Each
 * property forwards to the wrapped object on every read, so nothing is copied at construction.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.NuGet;
using NuGet.VisualStudio;

namespace JalbeRo
{

    public class PackageMetadata : IPackageMetadata
    {
        /// <summary>
        /// The argument is stored as given; with null, construction succeeds and the first property
        /// read throws NullReferenceException.
        /// </summary>
        public PackageMetadata(IVsPackageMetadata vsPackageMetadata)
        {
            this.vsPackageMetadata = vsPackageMetadata;
        }

        private IVsPackageMetadata vsPackageMetadata;

        #region IPackageMetadata Members

        /// <summary>
        /// Returns the wrapped sequence itself rather than a copy.
        /// </summary>
        public IEnumerable<string> Authors
        {
            get { return vsPackageMetadata.Authors; }
        }

        public string Description
        {
            get { return vsPackageMetadata.Description; }
        }

        public string Id
        {
            get { return vsPackageMetadata.Id; }
        }

        public string InstallPath
        {
            get { return vsPackageMetadata.InstallPath; }
        }

        public string Title
        {
            get { return vsPackageMetadata.Title; }
        }

        public string VersionString
        {
            get { return vsPackageMetadata.VersionString; }
        }

        #endregion
    }

}
