using System.Collections;
using System.Configuration.Install;
using DevExpress.Package.Installer;
using Microsoft.Win32;
using Xunit;

namespace DevExpress.Package.Installer.Tests
{
    public class PackageInstallerTests
    {
        const string PackageKey = @"Software\Microsoft\VisualStudio\14.0\Packages\{8b0d07e8-bd3d-4c9a-b065-5378b0bb7c7d}";
        const string ProductKey = @"Software\DevExpress\DXMenu";

        static VS14RegistryKeyInstaller NewInstaller()
        {
            // the installer looks for the IDE by its DTE ProgID in HKEY_CLASSES_ROOT
            Registry.ClassesRoot.CreateSubKey("VisualStudio.DTE.14.0").Close();
            var installer = new VS14RegistryKeyInstaller();
            installer.Context = new InstallContext(null, new string[0]);
            return installer;
        }

        static string ValueOf(string key, string name)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                return k == null ? null : k.GetValue(name) as string;
        }

        [Fact]
        public void InstallRegistersThePackageAndUninstallRemovesIt()
        {
            NewInstaller().Install(new Hashtable());
            Assert.Equal("DevExpress Menu", ValueOf(PackageKey, ""));
            Assert.Equal("DevExpress.Menu.Package.VSPackage", ValueOf(PackageKey, "Class"));
            Assert.EndsWith("DevExpress.Menu.Package.dll", ValueOf(PackageKey, "CodeBase"));
            // the version of the package assembly, none here, is recorded under the product key
            Assert.Equal("0.0.0.0", ValueOf(ProductKey, "Version"));

            NewInstaller().Uninstall(new Hashtable());
            Assert.Null(Registry.LocalMachine.OpenSubKey(PackageKey));
            Assert.Null(Registry.LocalMachine.OpenSubKey(ProductKey));
        }

        [Fact]
        public void UninstallKeepsTheKeysWhileAnotherInstallerIsRegistered()
        {
            NewInstaller().Install(new Hashtable());
            string other = typeof(PackageInstallerTests).Assembly.Location;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductKey, true))
                key.SetValue("Installer_" + other, other);
            try
            {
                NewInstaller().Uninstall(new Hashtable());
                Assert.Equal("DevExpress Menu", ValueOf(PackageKey, ""));
                Assert.Equal("0.0.0.0", ValueOf(ProductKey, "Version"));
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductKey, true))
                    key.DeleteValue("Installer_" + other);
                NewInstaller().Uninstall(new Hashtable());
            }
            Assert.Null(Registry.LocalMachine.OpenSubKey(ProductKey));
        }
    }
}
