/*
 * Reports the host's version by parsing the DTE Version string, and picks the imported per-version
 * options service that matches it. Any missing object or parse failure makes GetVersion return
 * null.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DevExpress.CodeRush.VisualStudio
{
    [Export(typeof(IVSVersionService))]
    [Platform.Composition.RecomposablePart]
    public class VSVersionService : IVSVersionService, Platform.Composition.IRecomposablePart {
        [Import]
        internal IApplicationObjectProvider ApplicationObjectProvider { get; set; }

        [ImportMany]
        internal List<IVSVersionOptionsService> Options { get; set; }

        public Version GetVersion() {
            try {
                if (ApplicationObjectProvider == null)
                    return null;

                var dte = ApplicationObjectProvider.ApplicationObject;
                if (dte == null)
                    return null;
                var versionString = dte.Version;
                if (string.IsNullOrEmpty(versionString))
                    return null;

                // Version.Parse("16.0") gives major 16 and minor 0 with Build and Revision
                // undefined.
                return Version.Parse(versionString);
            } catch { }
            return null;
        }

        public IVSVersionOptionsService GetVSVersionOptions() {
            var options = Options;
            if (options == null)
                return null;
            // GetVersion runs again for every option checked. Version equality compares all four
            // parts, so an option declared as 16.0.0 does not match a parsed "16.0". When the
            // version is null, only an option whose VSVersion is also null matches.
            return options.FirstOrDefault(o => o.VSVersion == GetVersion());
        }
    }
}
