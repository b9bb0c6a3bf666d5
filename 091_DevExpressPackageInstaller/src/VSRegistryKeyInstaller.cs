/*
 * Base installer that prepares registry-key documents and install properties for one IDE
 * configuration, and wraps base install and uninstall with logging. The constructor registers the
 * configuration from the virtual Configuration property, then loads the embedded registry document
 * and fills properties, which subclasses extend per version. Install and uninstall failures are
 * logged rather than propagated.
 */
using System;
using DevExpress.ZenmeRix.Installer;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using DevExpress.Package.Installer.CommonFiles;

namespace DevExpress.Package.Installer {
	[RunInstaller(false)]
	public class VSRegistryKeyInstaller : BaseRegistryKeysInstaller {
		const string STR_RegistryDocumentResourceName = "DevExpress.Package.Installer.RegistryKeys.RegistryKeys.xml";
		const string PackageDllName = "DevExpress.Menu.Package.dll";
		protected List<RegistryKeysDocument> _RegistryKeyDocumentsList;
		/// <summary>
		/// The same array instance is handed out by AssemblyFileNames and
		/// GetInstalledAssemblyFileNames, so a change made through either is seen by both.
		/// </summary>
		string[] installedAssemblies = new string[] {
		    "DevExpress.Menu.Package.dll",
		    "DevExpress.Notifications.dll",
		    "DevExpress.Notifications.Client.dll",
		    "DevExpress.Notifications.Client2015.dll",
		    "DevExpress.About.exe",
		};
		/// <summary>
		/// Configuration is virtual, so a subclass's override is used here even though the subclass
		/// constructor has not run yet; with preInit false the document list stays null and no
		/// properties are added.
		/// </summary>
		protected VSRegistryKeyInstaller(bool preInit) {
			this.AddConfiguration(Configuration);
			if(preInit) {
				this.AddProperties();
				this._RegistryKeyDocumentsList = new List<RegistryKeysDocument>();
				string content = ResourceUtils.GetResourceFileAsString(STR_RegistryDocumentResourceName);
				RegistryKeysDocument registryKeyDocument = RegistryKeysDocument.DeserializeString(content);
				this._RegistryKeyDocumentsList.Add(registryKeyDocument);
			}
		}
		public VSRegistryKeyInstaller()
			: this(true) {
		}   
		protected virtual void AddProperties() {
            // With Common Files at C:\Program Files\Common Files, CodeBase becomes C:\Program
            // Files\Common Files\DevExpress\DXMenu\DevExpress.Menu.Package.dll.
            AddProperty("CodeBase", Path.Combine(DestinationFolderPath, PackageDllName));
            AddProperty("PackageFolder", DestinationFolderPath);
            foreach (KeyValuePair<string, string> pair in PackageProperties.Properties) {
                AddProperty(pair.Key, pair.Value);
            }
		}
		internal override RegistryKeysDocument[] RegistryKeysDocuments {
			get {
				return _RegistryKeyDocumentsList.ToArray();
			}
		}
		protected override string[] AssemblyFileNames {
			get { return installedAssemblies; }
		}
        public string[] GetInstalledAssemblyFileNames() {
            return installedAssemblies;
        }
		protected virtual VSConfiguration Configuration {
			get {
				return new VSConfigurationCommon();
			}
		}		
		protected override string RegistryProductName {
            get { return "DXMenu"; }
		}
		protected override string InstallationFolderName {
            get { return @"DevExpress\DXMenu\"; }
		}
		protected override bool EnableCompatibilityWithVersion_10_1_Or_10_2 {
			get { return true; }
		}
		protected override string DestinationFolderPath {
			get {
				string commonFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
				return Path.Combine(commonFolder, this.InstallationFolderName);
			}
		}
		protected override string MainAssemblyPartialName {
            get { return "DevExpress.Menu.Package"; }
		}
		protected override void InstallCore(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			LogMessage(this.GetType().Name);
			// Any exception from the base install is logged and swallowed, so the caller sees
			// success; LogExit runs in every case.
			try { 
				LogMessage("Calling base InstallCore");
				base.InstallCore(cfg, stateSaver);
			}
			catch(Exception ex) {
				LogException(ex);
			}
			finally {
				LogExit();
			}
		}
		protected override void Uninstall(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			LogMessage(this.GetType().Name);
			// Same pattern as InstallCore: base uninstall failures are logged, not rethrown.
			try {
				LogMessage("Calling base Uninstall");
				base.Uninstall(cfg, stateSaver);
			}
			catch(Exception ex) {
				LogException(ex);
			}
			finally  {
				LogExit();
			}
		}
	}
}
