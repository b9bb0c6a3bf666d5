namespace DevExpress.CodeRush.Update {
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// One installable version: its download URL and the licence line shown under it.
    /// </summary>
    public class UpdateRepository {
        public UpdateRepository(Version version, string url) {
            Version = version;
            Url = url;
            LicensedText = string.Empty;
            ReleaseNotes = string.Empty;
        }
        public Version Version { get; private set; }
        public string Url { get; private set; }
        public bool IsLicensed { get; set; }
        public string LicensedText { get; set; }
        public string ReleaseNotes { get; set; }
        /// <summary>
        /// The notes of every version the server offers after the installed one up to this one,
        /// newest first; this version's own notes when the server sent none.
        /// </summary>
        public string GetReleaseNotes(Version currentVersion) {
            StringBuilder notes = new StringBuilder();
            foreach (UpdateRepository rep in UpdateManager.GetServerVersions()) {
                if (rep.Version > currentVersion && rep.Version <= Version && !string.IsNullOrEmpty(rep.ReleaseNotes)) {
                    if (notes.Length > 0)
                        notes.AppendLine();
                    notes.Append(rep.ReleaseNotes);
                }
            }
            return notes.Length > 0 ? notes.ToString() : ReleaseNotes;
        }
        public override string ToString() {
            return Version.ToString();
        }
    }

    /// <summary>
    /// The version the IDE's gallery offers. Its licence line comes from the server's entry for
    /// the same version; without one it counts as not licensed.
    /// </summary>
    public class UpdateMainRepository : UpdateRepository {
        public UpdateMainRepository(Version version, string url)
            : base(version, url) {
            UpdateRepository serverRep = UpdateManager.FindServerVersion(version);
            if (serverRep == null)
                return;
            IsLicensed = serverRep.IsLicensed;
            LicensedText = serverRep.LicensedText;
            ReleaseNotes = serverRep.ReleaseNotes;
        }
    }
}
