/*
 * Runs the .NET Framework ngen tool to queue native-image generation for an assembly or to remove
 * one. The tool's path is found once by searching the Windows Framework folder and cached in a
 * static field for later calls. Install requests run without waiting, while uninstall blocks until
 * the tool exits.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
    class NgenHelper {
        static string ngenPath;

        /// <summary>
        /// Searches every subfolder of the Framework directory and keeps the ngen.exe whose
        /// ProductVersion string sorts highest; the comparison is on text, not numeric versions.
        /// Throws when no copy exists.
        /// </summary>
        static string DiscoverNgenEXE() {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"Microsoft.NET\Framework"));
            FileInfo[] files = dir.GetFiles("ngen.exe", SearchOption.AllDirectories);
            if (files == null || files.Length < 1)
                throw new FileNotFoundException("Could not find ngen.exe");

            FileInfo ngenInfo = files[0];
            string productVersion = FileVersionInfo.GetVersionInfo(ngenInfo.FullName).ProductVersion;

            foreach(FileInfo fileInfo in files) {
                if (FileVersionInfo.GetVersionInfo(fileInfo.FullName).ProductVersion.CompareTo(productVersion) > 0) {
                    ngenInfo = fileInfo;
                    productVersion = FileVersionInfo.GetVersionInfo(fileInfo.FullName).ProductVersion;
                }
            }

            return ngenInfo.FullName;
        }

        /// <summary>
        /// Always returns 0 once the process starts; the tool's own exit code is not read.
        /// </summary>
        private static int Run(string arguments, bool waitForExit) {
            if (ngenPath == null)
                ngenPath = DiscoverNgenEXE();

            if (ngenPath == null)
                return -1;
            Process process = new Process();
            process.StartInfo.FileName = ngenPath;
            process.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.Arguments = arguments;
            process.StartInfo.UseShellExecute = false;
            process.Start();
            // Without waiting, Dispose only releases this handle; the started ngen process keeps
            // running on its own.
            if (waitForExit)
                process.WaitForExit();
            process.Dispose();
            return 0;

        }

        public static void NgenAssembly(string assemblyPath) {
            // When the restorer executable sits beside the assembly, its configuration is passed
            // via /ExeConfig so ngen resolves dependencies the way that executable would;
            // otherwise the default binding is used.
            string exeName = Path.GetDirectoryName(assemblyPath) + "\\DevExpress.CodeRush.Package.Restorer.exe";

            if (File.Exists(exeName))
                Run(string.Format(" install \"{0}\" /NoDependencies /queue:1 /ExeConfig:\"{1}\"", assemblyPath,exeName),false);
            else
                Run(string.Format(" install \"{0}\" /NoDependencies /queue:1", assemblyPath),false);

            CodeRush.Platform.Diagnostics.Log.SendInfo(string.Format("geterating native image for {0}",assemblyPath));
        }

        public static void UninstallNgenedAssembly(string assemblyPath) {
             string assemblyName = Path.GetFileNameWithoutExtension(assemblyPath);
             // Uninstall is given the bare file name without directory or extension, unlike
             // install, which gets the full path.
             Run(string.Format("uninstall \"{0}\"",assemblyName),true);
             CodeRush.Platform.Diagnostics.Log.SendInfo(string.Format("deleting native {0}",assemblyName));

        }
    }
}
