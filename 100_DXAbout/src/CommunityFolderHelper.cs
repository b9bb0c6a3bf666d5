/*
 * Chooses, creates and registers the community plug-in folder, which must hold System and PlugIns
 * subfolders. For a path change, SetCommunityOptions asks for confirmation when the new path lies
 * under the install folder. It then falls back to the default location if the requested one cannot
 * be created, registers the result with ZenmeRixPaths, and offers to copy top-level DLLs from the
 * old subfolders. IsFolderDefined and SetDefaultPath cover startup, when no usable folder is
 * registered. Checks go through IsValidPath and CreateDirectoryIfNeeded, which turn failures into
 * false rather than exceptions.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;

namespace DX_About {
    class CommunityFolderHelper {
        const string STR_System = "System";
        const string STR_PlugIns = "PlugIns";
        const string STR_AssemblyPattern = "*.dll";


        /// <summary>
        /// Assigns an empty array first so the out value is not null on an early false return. Only
        /// DLLs directly in path count, not those in its subfolders.
        /// </summary>
        private static bool ContainsPlugins(string path, out string[] files) {
            files = new string[] { };
            if (!CheckDirectoryAccess(path))
                return false;
            files = Directory.GetFiles(path, STR_AssemblyPattern);
            if (files.Length == 0)
                return false;
            return true;
        }

        private static bool MustCopyFiles(string folder) {
            string message = string.Format("The folder {0} contains plug-ins. Do you want to copy these plug-ins to the new destination folder?", folder);
            string mboxTitle = "Warning!";
            return MessageBox.Show(message, mboxTitle, MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        private static bool InInstallFolder(string path) {
            if (string.IsNullOrEmpty(path))
                return false;
            string installDir = ZenmeRixPaths.GetInstance().InstallPath;
            // This is a plain prefix test that ignores case, so install path C:\Inst and path
            // C:\Inst\Community give true.
            return path.StartsWith(installDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true when the user answers No, meaning the install-folder location is rejected.
        /// Empty paths return false without asking.
        /// </summary>
        private static bool NotToRemoveWhileUninstall(string path) {
            if (string.IsNullOrEmpty(path))
                return false;
            string message = "The selected folder is located in the installation directory and will be removed during uninstall. Are you sure you want to install plugins to this folder?";
            string mboxTitle = "Warning!";
            return MessageBox.Show(message, mboxTitle, MessageBoxButtons.YesNo) != DialogResult.Yes;
        }


        /// <summary>
        /// Any exception from building or demanding read permission for the path counts as invalid.
        /// </summary>
        internal static bool IsValidPath(string path) {
            if (string.IsNullOrEmpty(path))
                return false;
            try {
                FileIOPermission fileIOPermission = new FileIOPermission(FileIOPermissionAccess.Read, path);
                fileIOPermission.Demand();
            }
            catch {
                return false;
            }
            return true;
        }

        internal static bool CheckDirectoryAccess(string path) {
            return IsValidPath(path) && Directory.Exists(path);
        }

        /// <summary>
        /// An existing directory returns true at once. Creation errors are logged and reported as
        /// false.
        /// </summary>
        internal static bool CreateDirectoryIfNeeded(string path) {
            if (string.IsNullOrEmpty(path))
                return false;
            if (!IsValidPath(path))
                return false;
            if (Directory.Exists(path))
                return true;
            try {
                DirectoryInfo di = Directory.CreateDirectory(path);
                if (!di.Exists)
                    return false;
            }
            catch (Exception e) {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(string.Format("Exception while creating folder: {0}", path), e);
                return false;
            }
            return true;

        }


        /// <summary>
        /// If the requested folder cannot be created, the default community path is tried. The path
        /// that worked is the one registered, so callers must read the registered path back to
        /// learn which it was.
        /// </summary>
        internal static bool SetCommunityPath(string path) {
            string p = path;
            if (!CreateDirectoryIfNeeded(p)) {
                p = DevExpress.CodeRush.Common.ZenmeRixPaths.GetInstance().GetDefaultCommunityPath();
                if (!CreateDirectoryIfNeeded(p))
                    return false;
            }
            return SetPath(p);
        }

        /// <summary>
        /// Both subfolders must exist before the path is registered with ZenmeRixPaths.
        /// </summary>
        static bool SetPath(string path) {
            string p = Path.Combine(path, STR_PlugIns);
            string s = Path.Combine(path, STR_System);
            if (!CreateDirectoryIfNeeded(p))
                return false;
            if (!CreateDirectoryIfNeeded(s))
                return false;
            DevExpress.CodeRush.Common.ZenmeRixPaths.GetInstance().SetCommunityPath(path);
            return true;
        }

        /// <summary>
        /// Does nothing for an empty list, identical paths or an inaccessible target, and never
        /// creates the target.
        /// </summary>
        internal static void CopyFilesIfNeeded(string sourcePath, string targetPath, string[] files) {
            if (files == null || files.Length == 0)
                return;
            if (PathEquals(sourcePath, targetPath))
                return;
            if (!CheckDirectoryAccess(targetPath))
                return;
            CopyFilesTo(files, targetPath);
        }

        /// <summary>
        /// Empty or null paths never compare equal, and paths are not normalised, so C:\a and C:\a\
        /// differ.
        /// </summary>
        internal static bool PathEquals(string path1, string path2) {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
                return false;
            return string.Equals(path1, path2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Existing target files are overwritten. The first failure stops the remaining copies and
        /// is logged.
        /// </summary>
        internal static void CopyFilesTo(string[] files, string targetPath) {
            try {
                for (int ix = 0; ix < files.Length; ix++) {
                    string filename = Path.GetFileName(files[ix]);
                    if (string.IsNullOrEmpty(filename))
                        continue;
                    filename = Path.Combine(targetPath, filename);
                    File.Copy(files[ix], filename, true);
                }
            }
            catch (Exception e) {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(e);
            }
        }

        /// <summary>
        /// Returns the path to display: userPath when unchanged or aborted, otherwise what
        /// ZenmeRixPaths now holds, which may be the default fallback. closeOptionsPage is false only
        /// when the user rejects an install-folder location.
        /// </summary>
        internal static string SetCommunityOptions(out bool closeOptionsPage, string userPath, string oldPath) {
            closeOptionsPage = true;
            // An unchanged path whose two subfolders both exist needs no work, so it is returned
            // untouched.
            if (PathEquals(userPath, oldPath)) {
                string tempUserPatjSystemDir = Path.Combine(userPath, STR_System);
                string tempUserPatjPatsPlugInsDir = Path.Combine(userPath, STR_PlugIns);
                if (CheckDirectoryAccess(tempUserPatjSystemDir) && CheckDirectoryAccess(tempUserPatjPatsPlugInsDir))
                    return userPath;
            }
            // The prompt appears only for paths inside the install folder, and answering No keeps
            // the options page open.
            if (InInstallFolder(userPath) && NotToRemoveWhileUninstall(userPath)) {
                closeOptionsPage = false;
                return userPath;
            }
            // On failure, closeOptionsPage stays true and the requested path comes back.
            if (!SetCommunityPath(userPath))
                return userPath;

            string oldUserPatjSystemDir = Path.Combine(oldPath, STR_System);
            string oldUserPatjPatsPlugInsDir = Path.Combine(oldPath, STR_PlugIns);

            string newUserPatjSystemDir = Path.Combine(userPath, STR_System);
            string newUserPatjPatsPlugInsDir = Path.Combine(userPath, STR_PlugIns);

            string[] systemFiles = null;
            string[] plugInFiles = null;
            // A subfolder qualifies only if the old one holds DLLs and differs from the new one.
            // For example, old D:\Old\PlugIns with a.dll and new D:\New qualifies. One prompt then
            // covers both subfolders.
            bool containsSystemFiles = ContainsPlugins(oldUserPatjSystemDir, out systemFiles) && !PathEquals(oldUserPatjSystemDir, newUserPatjSystemDir);
            bool containsPatsPlugInsFiles = ContainsPlugins(oldUserPatjPatsPlugInsDir, out plugInFiles) && !PathEquals(oldUserPatjPatsPlugInsDir, newUserPatjPatsPlugInsDir);
            if ((containsPatsPlugInsFiles || containsSystemFiles) && MustCopyFiles(oldPath)) {
                if (containsSystemFiles)
                    CopyFilesIfNeeded(oldUserPatjSystemDir, newUserPatjSystemDir, systemFiles);
                if (containsPatsPlugInsFiles)
                    CopyFilesIfNeeded(oldUserPatjPatsPlugInsDir, newUserPatjPatsPlugInsDir, plugInFiles);
            }
            // The path is read back because SetCommunityPath may have registered the default path
            // instead of userPath.
            return ZenmeRixPaths.GetInstance().CommunityPath;
        }

        internal static bool IsFolderDefined() {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            string mainPathCand = paths.GetCommunityPath();
            return CheckDirectoryAccess(mainPathCand);
        }
        /// <summary>
        /// Creates the default folder and both subfolders before registering it; any failure leaves
        /// the registration unchanged.
        /// </summary>
        internal static bool SetDefaultPath() {
            string mainDefaultPathCand = ZenmeRixPaths.GetInstance().GetDefaultCommunityPath();
            if (!CreateDirectoryIfNeeded(mainDefaultPathCand))
                return false;
            return SetPath(mainDefaultPathCand);
        }

        internal static void SetSettingsPath(string path) {
            ZenmeRixPaths.GetInstance().UpdateUserPath(path);
            // The settings manager is pointed at SettingsPreferredPath as it stands after
            // UpdateUserPath, so this order matters.
            DevExpress.CodeRush.Core.Settings.SettingsManager.SettingsPath = ZenmeRixPaths.GetInstance().SettingsPreferredPath;
        }
    }
}
