/*
 * Resolves, browses and saves folder locations for packages by package id.
 */
namespace DevExpress.CodeRush.VisualStudio
{
    public interface IFolderLocationProvider
    {
        void Browse(string packageId);
        bool CanBrowsePackage(string packageId);
        string GetUrl(string packageId);
        void SavePackageFolder(string packageId, string folder);
        /// <summary>
        /// The project file path and file name are optional and default to null.
        /// </summary>
        string GetPathToPackage(string packageId, string projectFilePath = null, string fileName = null);
    }
}
