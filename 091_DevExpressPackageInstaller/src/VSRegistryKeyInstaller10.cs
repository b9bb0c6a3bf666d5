/*
 * Per-IDE-version installers built on the shared registry-key installer, each supplying its
 * configuration object, an IdeVersion property and an experimental-version property. The VS8 and
 * VS9 variants replace installation with repeated calls to UnInstallRegistryDocuments and make
 * uninstall a no-op. VS8 also refuses to install when the supplied setup version is above
 * 11.1.999.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace DevExpress.Package.Installer {
    /// <summary>
    /// RunInstaller(true) marks this class for discovery by installer tooling, unlike the base
    /// class, which is marked false.
    /// </summary>
    [RunInstaller(true)]
    public class VS10RegistryKeyInstaller : VSRegistryKeyInstaller {
        protected override void AddProperties() {
            base.AddProperties();
            AddProperty("IdeVersion", "10.0");
            // IdeExpVersion holds the bracketed name of IdeVersion followed by Exp, not a literal
            // version.
            AddProperty("IdeExpVersion", "[IdeVersion]Exp");
        }
        protected override VSConfiguration Configuration {
            get {
                return new VSConfiguration100();
            }
        }
    }

    [RunInstaller(true)]
    public class VS11RegistryKeyInstaller : VSRegistryKeyInstaller {
        protected override void AddProperties() {
            base.AddProperties();
            AddProperty("IdeVersion", "11.0");
            AddProperty("IdeExpVersion", "[IdeVersion]Exp");
        }
        protected override VSConfiguration Configuration {
            get {
                return new VSConfiguration110();
            }
        }
    }

    [RunInstaller(true)]
    public class VS12RegistryKeyInstaller : VSRegistryKeyInstaller {
        protected override void AddProperties() {
            base.AddProperties();
            AddProperty("IdeVersion", "12.0");
            AddProperty("IdeExpVersion", "[IdeVersion]Exp");
        }
        protected override VSConfiguration Configuration {
            get {
                return new VSConfiguration120();
            }
        }
    }

    [RunInstaller(true)]
    public class VS14RegistryKeyInstaller : VSRegistryKeyInstaller {
        protected override void AddProperties() {
            base.AddProperties();
            AddProperty("IdeVersion", "14.0");
            AddProperty("IdeExpVersion", "[IdeVersion]Exp");
        }
        protected override VSConfiguration Configuration {
            get {
                return new VSConfiguration140();
            }
        }
    }

    [RunInstaller(true)]
	public class VS8RegistryKeyInstaller : VSRegistryKeyInstaller {
		bool CheckSetupVersion() {
			LogMessage("Checking vs8 support...");
			var actualString = GetPropertyValue("version");
			LogMessage("Version from arguments: {0}", actualString);
			Version version;
			// A value that Version cannot parse makes the check pass, so installation proceeds.
			try {
				version = new Version(actualString);
			}
			catch {
				LogMessage("Can't parse version argument...");
				return true;
			}
			if (version == null) return true;
			// Example: 11.2.0 exceeds the limit and skips registration, while 11.1.5 passes, and
			// so does 11.1, whose unset build of -1 compares lower.
			var achievedMax = new Version(11, 1, 999);
			LogMessage("Max supported version: {0}", achievedMax.ToString());
			if (version > achievedMax)
			{
				LogMessage("Skipping vs8 registration...");
				return false;
			}
			return true;
		}
		protected override bool CanInstall() {
			// Short-circuit: the version check and its logging run only when the base allows
			// installing.
			return base.CanInstall() && CheckSetupVersion();
		}
		protected override void AddProperties() {
			base.AddProperties();
			AddProperty("IdeVersion", "8.0");
			AddProperty("IdeExpVersion", "[IdeVersion]Exp");
		}
		protected override VSConfiguration Configuration {
			get {
				return new VSConfiguration80();
			}
		}
		protected override void InternalInstall(IDictionary stateSaver) {
			LogEntry();
			try {
				// Calls UnInstallRegistryDocuments once per entry in Configurations; the first
				// exception is logged and ends the loop, and LogExit still runs afterwards.
				foreach(var config in Configurations) {
					UnInstallRegistryDocuments();
				}
			}
			catch(Exception ex) {
				LogException(ex);
			}
			LogExit();
		}
		/// <summary>
		/// Empty override: uninstalling through this installer does nothing.
		/// </summary>
		public override void Uninstall(IDictionary savedState) {
		}
	}

	[RunInstaller(true)]
	public class VS9RegistryKeyInstaller : VSRegistryKeyInstaller {
		protected override void AddProperties() {
			base.AddProperties();
			AddProperty("IdeVersion", "9.0");
			AddProperty("IdeExpVersion", "[IdeVersion]Exp");
		}
		protected override VSConfiguration Configuration {
			get {
				return new VSConfiguration90();
			}
		}
		protected override void InternalInstall(IDictionary stateSaver) {
			LogEntry();
			try {
				// Same as VS8: each configuration entry triggers UnInstallRegistryDocuments, with
				// failures logged and LogExit run after.
				foreach(var config in Configurations) {
					UnInstallRegistryDocuments();
				}
			}
			catch(Exception ex) {
				LogException(ex);
			}
			LogExit();
		}
		/// <summary>
		/// Empty override, so uninstall performs no work for this installer.
		/// </summary>
		public override void Uninstall(IDictionary savedState) {
		}
	}
}
