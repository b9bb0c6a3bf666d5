/*
 * Keeps native images of the plugin's assemblies current. After each finished build, and only when
 * the user is an administrator, it compares versions stored in the current user's registry with
 * the running plugin assembly and the loaded Microsoft.CodeAnalysis assembly. A missing or changed
 * plugin version triggers an uninstall-then-regenerate pass. A new code analysis version only
 * triggers regeneration. Both versions are written back afterwards, so the next build with the
 * same binaries does no native work.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Principal;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
    public class NgenPlugin : StandardPlugIn {

        private System.ComponentModel.IContainer components;

        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors")]
        public NgenPlugin()
            : base() {
            InitializeComponent();
        }

        private const string versionPersistsConst = "1";
        private const string STR_Profiler = "CodeRush.Profiler";
        [Import]
        internal IOptionsStorageService OptionsService { get; set; }
        [Import]
        internal IVSEvents VSEvents { get; set; }

        static bool IsElevated() {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        void NgenDlls() {
            var ngenedVersion = string.Empty;
            // Two registry entries drive the decision. NgenedVer holds the plugin's assembly
            // version. The second entry is named after the code analysis version and holds
            // versionPersistsConst as its data.
            var curVersion = this.GetType().Assembly.GetName().Version.ToString();
            var codeAnalysisVersion = typeof(AssemblyIdentity).Assembly.GetName().Version.ToString();
            try {
                RegistrySystem.ReadStringValue(Path.Combine("HKEY_CURRENT_USER", @"Software\DevExpress\CodeRush\CRR1.1\Ngen"), "NgenedVer", out ngenedVersion);
            } catch (Exception ex) {
                Log.SendException(ex);
            }
            // No recorded plugin version means any existing images are uninstalled first and every
            // assembly is regenerated.
            if (string.IsNullOrEmpty(ngenedVersion))
                NgenDllsCore(true);
            else
                if (curVersion != ngenedVersion) {
                    NgenDllsCore(true);
                    // After regenerating for a different plugin version, DeleteValues is called on
                    // the parent key with the Ngen name, before the fresh values are written
                    // below.
                    RegistrySystem.DeleteValues(Path.Combine("HKEY_CURRENT_USER", @"Software\DevExpress\CodeRush\CRR1.1"), "Ngen");
                } else {
                    var needNgen = false;
                    string valueStr = null;
                    try {
                        RegistrySystem.ReadStringValue(Path.Combine("HKEY_CURRENT_USER", @"Software\DevExpress\CodeRush\CRR1.1\Ngen"), codeAnalysisVersion, out valueStr);
                    } catch (Exception ex) {
                        Log.SendException(ex);
                    }
                    // The plugin version matches, but there is no marker for this code analysis
                    // version, so the assemblies are regenerated without the uninstall pass.
                    needNgen = valueStr != versionPersistsConst;
                    if (needNgen)
                        NgenDllsCore(false);
                }
            // Reached on every path, including after logged read failures, so a later build with
            // unchanged versions skips NgenDllsCore entirely.
            try {
                RegistrySystem.SetValues("HKEY_CURRENT_USER", @"Software\DevExpress\CodeRush\CRR1.1\Ngen", new string[] { "NgenedVer" }, new string[] { curVersion });
                RegistrySystem.SetValues("HKEY_CURRENT_USER", @"Software\DevExpress\CodeRush\CRR1.1\Ngen", new string[] { codeAnalysisVersion }, new string[] { versionPersistsConst });
            } catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        protected void NgenDllsCore(bool cleanNgen) {
            var assemblyDirectory = Path.GetDirectoryName(this.GetType().Assembly.Location);
            // The file list is taken once, from the plugin assembly's folder, and is used for both
            // the uninstall and the install loops.
            var files = Directory.GetFiles(assemblyDirectory, "DevExpress*.dll");
            // With cleanNgen, every matched file is uninstalled, profiler assemblies included,
            // although the install loop skips them.
            if (cleanNgen) {
                foreach (var file in files) {
                    NgenHelper.UninstallNgenedAssembly(file);
                }
            }
            var generator = new AppConfigGenerator();
            // The Restorer config is deleted and rewritten from AppConfigGenerator on every pass,
            // before any assembly is compiled.
            var configFile = assemblyDirectory + "\\DevExpress.CodeRush.Package.Restorer.exe.config";
            if (File.Exists(configFile)) {
                File.Delete(configFile);
            }
            File.WriteAllText(configFile, generator.GenerateConfig());
            foreach (var file in files) {
                // The test runs against the full path, so any matched file whose path contains
                // CodeRush.Profiler gets no native image.
                if (file.Contains(STR_Profiler))
                    continue;
                NgenHelper.NgenAssembly(file);
            }
        }
        protected bool ShouldNgenDlls() {
            return IsElevated();
        }

        public override void FinalizePlugIn() {
            // Removing a newly created delegate detaches the handler added in InitializePlugIn,
            // because delegate equality compares method and target.
            VSEvents.BuildDone -= new BuildEventHandler(VSEvents_BuildDone);
            base.FinalizePlugIn();
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
            VSEvents.BuildDone += new BuildEventHandler(VSEvents_BuildDone);
        }        


        private void SubscribeBuildEvents() {
            VSEvents.BuildDone += new BuildEventHandler(VSEvents_BuildDone);
        }

        private void UnsubscribeBuildEvents() {
            VSEvents.BuildDone -= new BuildEventHandler(VSEvents_BuildDone);
        }

        void VSEvents_BuildDone(BuildEventArgs ea) {
            if (ShouldNgenDlls())
                NgenDlls();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
        }
    }
}
