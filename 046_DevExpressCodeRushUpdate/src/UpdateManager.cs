namespace DevExpress.CodeRush.Update {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Media;
    using DevExpress.CodeRush.Update.ServiceReference1;

    /// <summary>
    /// Starts the updater that fits the running IDE and holds what the update server sent: the
    /// versions of the tool the user may install and whether the licence covers each.
    /// </summary>
    public static class UpdateManager {
        const string StrExtensionId = "DevExpress.ZenmeRix.MefComponents";
        static IUpdater updater;
        static List<UpdateRepository> serverVersions;

        /// <summary>
        /// The update server. Null means none is set up, and then no version data is fetched.
        /// </summary>
        public static VSNotificationsSoap Service { get; set; }
        /// <summary>
        /// Set once the tool's own update has been installed from the extension manager.
        /// </summary>
        public static bool WasInstalled { get; set; }
        public static bool HasWebData { get { return serverVersions != null; } }

        /// <summary>
        /// The updater's assembly and class for each IDE major version; each sits beside this
        /// assembly.
        /// </summary>
        static string[] GetUpdaterName(int ideMajorVersion) {
            switch (ideMajorVersion) {
                case 10: return new[] { "DevExpressCodeRushUpdate10", "DevExpress.CodeRush.Update.Updater10" };
                case 11: return new[] { "DevExpressCodeRushUpdate11", "DevExpress.CodeRush.Update.Updater11" };
                case 12: return new[] { "DevExpressSolriNexUpdate", "DevExpress.CodeRush.Update.Updater12" };
                case 14: return new[] { "DevExpressCodeRushUpdate14", "DevExpress.CodeRush.Update.Updater14" };
            }
            return null;
        }
        static IUpdater CreateUpdater(int ideMajorVersion) {
            string[] name = GetUpdaterName(ideMajorVersion);
            if (name == null)
                return null;
            try {
                string path = Path.Combine(Path.GetDirectoryName(typeof(UpdateManager).Assembly.Location), name[0] + ".dll");
                if (!File.Exists(path))
                    return null;
                Type type = Assembly.LoadFrom(path).GetType(name[1]);
                return type == null ? null : Activator.CreateInstance(type) as IUpdater;
            }
            catch {
                return null;
            }
        }
        static int GetIdeMajorVersion() {
            try {
                return Process.GetCurrentProcess().MainModule.FileVersionInfo.FileMajorPart;
            }
            catch {
                return 0;
            }
        }

        public static void InitializeUpdater() {
            if (updater != null)
                return;
            updater = CreateUpdater(GetIdeMajorVersion());
            if (updater != null)
                updater.InitializeUpdater();
        }
        public static void FinalizeUpdater() {
            if (updater == null)
                return;
            updater.FinalizeUpdater();
            updater = null;
        }

        static List<UpdateRepository> RequestServerVersions() {
            VSNotificationsSoap service = Service;
            if (service == null)
                return null;
            CheckUpdateRequest request = new CheckUpdateRequest(new CheckUpdateRequestBody { extensionId = StrExtensionId });
            CheckUpdateResponseBody answer = service.CheckUpdate(request).Body;
            if (answer == null || answer.CheckUpdateResult != UpdateCheckResultCode.Ok || answer.Versions == null)
                return null;
            List<UpdateRepository> result = new List<UpdateRepository>();
            foreach (UpdateVersionInfo info in answer.Versions) {
                Version version;
                if (info == null || !Version.TryParse(info.Version, out version))
                    continue;
                result.Add(new UpdateRepository(version, info.Url) {
                    IsLicensed = info.IsLicensed,
                    LicensedText = info.LicensedText ?? string.Empty,
                    ReleaseNotes = info.ReleaseNotes ?? string.Empty
                });
            }
            return result;
        }
        /// <summary>
        /// Fetches the version data off the calling thread. The callback always runs, also when the
        /// server can't be reached; HasWebData then tells whether data came.
        /// </summary>
        public static void WebRequest(Action callback) {
            ThreadPool.QueueUserWorkItem(state => {
                try {
                    serverVersions = RequestServerVersions();
                }
                catch {
                    serverVersions = null;
                }
                finally {
                    callback();
                }
            });
        }

        internal static IEnumerable<UpdateRepository> GetServerVersions() {
            return serverVersions ?? new List<UpdateRepository>();
        }
        internal static UpdateRepository FindServerVersion(Version version) {
            foreach (UpdateRepository rep in GetServerVersions())
                if (rep.Version == version)
                    return rep;
            return null;
        }
        /// <summary>
        /// The server's versions newer than the installed one, besides the main one, newest first.
        /// </summary>
        internal static List<UpdateRepository> GetOtherNewVersions(UpdateMainRepository mainRep, Version currentVersion) {
            List<UpdateRepository> result = new List<UpdateRepository>();
            foreach (UpdateRepository rep in GetServerVersions())
                if (rep.Version > currentVersion && rep.Version != mainRep.Version)
                    result.Add(rep);
            result.Sort((x, y) => y.Version.CompareTo(x.Version));
            return result;
        }
        public static bool HasOnlyMainVersion(UpdateMainRepository mainRep, Version currentVersion) {
            return GetOtherNewVersions(mainRep, currentVersion).Count == 0;
        }
        public static Brush GetBrush(bool isLicensed) {
            return isLicensed ? Brushes.Green : Brushes.Red;
        }
    }
}
