/*
 * Finds plugin DLLs shipped alongside VSIX extensions. Derived classes supply the extension
 * objects, and each one's folder is taken from the assembly that defines its runtime type.
 * GetVsixPluginPaths collects *.dll files from that folder and from its Plugins subfolder, while
 * GetVsixSystemPluginPaths uses only the System subfolder. Failures are written to Trace and the
 * affected extension is skipped.
 */
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.Diagnostics.General;
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.Collections;

namespace DevExpress.CodeRush.VSCore {

    public abstract class VsixPluginExtensionService : Common.IVsixPluginExtensionService {
        const string StrPlugins = "Plugins";
        const string StrSystem = "System";
        const string StrDllPattern = "*.dll";


        public abstract IEnumerable<Common.IVsixPluginExtension> VsixExtensions { get; }

        void Log(string msg, params object[] args) {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, msg, args));
        }

        /// <summary>
        /// Recurses through InnerException so that the message and stack trace of every nested
        /// exception are traced, outermost first.
        /// </summary>
        void Log(Exception ex) {
            Log("Exception: {0}", ex.Message);
            Log("StackTrace: {0}", ex.StackTrace);
            if (ex.InnerException != null) {
                Log(ex.InnerException);
            }
        }

        /// <summary>
        /// Directory.GetFiles searches only the top level of the folder. A missing subfolder
        /// throws, and that is logged and drops only that extension's files, so the other
        /// extensions' files are still collected.
        /// </summary>
        IEnumerable<string> GetPluginPaths(IEnumerable<Common.IVsixPluginExtension> extensions, string subFolder) {
            List<string> pluginPaths = new List<string>();
            if (extensions == null)
                return pluginPaths;
            foreach (Common.IVsixPluginExtension extension in extensions) {
                try {
                    Type type = extension.GetType();
                    string location = type.Assembly.Location;
                    string folder = Path.GetDirectoryName(location);
                    string path = folder;
                    if (!string.IsNullOrEmpty(subFolder)) {
                        path = Path.Combine(folder, subFolder);
                    }
                    string[] files = Directory.GetFiles(path, StrDllPattern);
                    pluginPaths.AddRange(files);
                } catch (Exception ex) {
                    Log(ex);
                    continue;
                }
            }
            return pluginPaths;
        }
        #region Common.IVsixPluginExtensionService Members

        public IEnumerable<string> GetVsixPluginPaths() {
            List<string> plugins = new List<string>();
            // VsixExtensions is read separately for each of the two passes, first for the
            // extension folders themselves and then for their Plugins subfolders.
            IEnumerable<string> paths = GetPluginPaths(VsixExtensions, null);
            if (paths != null) {
                plugins.AddRange(paths);
            }
            paths = GetPluginPaths(VsixExtensions, StrPlugins);
            if (paths != null) {
                plugins.AddRange(paths);
            }
            return plugins;
        }

        public IEnumerable<string> GetVsixSystemPluginPaths() {
            List<string> plugins = new List<string>();
            IEnumerable<string> paths = GetPluginPaths(VsixExtensions, StrSystem);
            if (paths != null) {
                plugins.AddRange(paths);
            }
            return plugins;
        }

        #endregion
    }
}
