using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using DevExpress.ZenmeRix.Installer;
using Microsoft.Win32;
using Xunit;

namespace DevExpress.ZenmeRix.Installer.Tests
{
    public class InstallerTests
    {
        [Fact]
        public void InstallAndUninstallRunForTheInstalledIde()
        {
            // the installer looks for the IDE by its DTE ProgID in HKEY_CLASSES_ROOT
            Registry.ClassesRoot.CreateSubKey("VisualStudio.DTE.14.0").Close();
            var log = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(log);
            // Mono keeps a leading '/' in parameter names, so the parameters are given without it
            string[] args = { "LogToConsole=true", "InstallDir=" + Path.GetTempPath(), "Version=14.0.25420.1", "ProductMainVersion=14.0" };
            var installer = new CodeRushGenericInstaller();
            installer.Context = new InstallContext(null, args);
            installer.Install(new Hashtable());
            installer = new CodeRushGenericInstaller();
            installer.Context = new InstallContext(null, args);
            installer.Uninstall(new Hashtable());
            Console.SetOut(old);
            string text = log.ToString();
            Assert.Contains("currentConfiguration=14.0", text);
            Assert.Contains("Generic installer: installing CodeRush", text);
            Assert.Contains("Generic installer: uninstalling CodeRush", text);
            // the version tool is started with the uninstall switch first
            Assert.Contains("Parameters:  /u /InstallerPath=", text);
            Assert.DoesNotContain("Key: SETUPDIR", text);
        }

        [Fact]
        public void RollbackAfterInstallUninstallsWithTheSameInstaller()
        {
            Registry.ClassesRoot.CreateSubKey("VisualStudio.DTE.14.0").Close();
            var log = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(log);
            string[] args = { "LogToConsole=true", "InstallDir=" + Path.GetTempPath(), "Version=14.0.25420.1", "ProductMainVersion=14.0" };
            // as the install framework does when a later installer fails: the state the install saved goes to its rollback
            var installer = new CodeRushGenericInstaller();
            installer.Context = new InstallContext(null, args);
            var state = new Hashtable();
            installer.Install(state);
            installer.Rollback(state);
            Console.SetOut(old);
            Assert.Contains("Generic installer: uninstalling CodeRush", log.ToString());
        }
    }
}
