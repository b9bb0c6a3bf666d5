using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ZenmeRix.VersionTool;
using Microsoft.Win32;
using Xunit;

namespace DevExpress.ZenmeRix.VersionTool.Tests
{
    public class VersionToolTests
    {
        const string RegistryRoot = @"Software\Developer Express\CodeRush for VS\";

        /// <summary>Lays out IDE Tools folder\System\ZenmeRix\Bin\SETUP with one product installer.</summary>
        static string MakeBinFolder(out string installer)
        {
            string bin = Path.Combine(Path.GetTempPath(), "vt" + Path.GetRandomFileName(), "System", "ZenmeRix", "Bin");
            Directory.CreateDirectory(Path.Combine(bin, "SETUP"));
            installer = Path.Combine(bin, "SETUP", "DevExpress.ZenmeRix.Installer.CodeRush.dll");
            File.WriteAllText(installer, "installer");
            return bin;
        }

        static int RunMain(out string output, params string[] args)
        {
            var text = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(text);
            try
            {
                return (int)typeof(frmMain).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(old);
                output = text.ToString();
            }
        }

        [Fact]
        public void StartedByTheInstallerFindsTheInstallersOfTheBinFolder()
        {
            string installer;
            MakeBinFolder(out installer);
            string output;
            int result = RunMain(out output, "/InstallerPath=" + installer, "/Version=77.1");
            Assert.Equal(1, result);
            // the installer was found beside the given one; Mono ships installutil.exe in lower
            // case, so the run stops at the look-up of InstallUtil.exe
            Assert.DoesNotContain("No product installres found!", output);
            Assert.Contains("Can't find InstallUtil!", output);
        }

        [Fact]
        public void UninstallOfAnInactiveVersionRunsNothing()
        {
            string installer;
            MakeBinFolder(out installer);
            string output;
            int result = RunMain(out output, "/u", "/InstallerPath=" + installer, "/Version=77.3");
            Assert.Equal(1, result);
            Assert.Equal(string.Empty, output);
        }

        [Fact]
        public void WindowListsTheRegisteredVersionAndItsInstallers()
        {
            string installer;
            string bin = MakeBinFolder(out installer);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryRoot + "77.2"))
                key.SetValue("InstallFolder", bin);
            try
            {
                using (var form = new frmMain())
                {
                    form.Show();
                    Application.DoEvents();
                    var versions = (ComboBox)form.Controls["cbVersion"];
                    Assert.Contains("77.2", versions.Items.Cast<object>());
                    versions.SelectedItem = "77.2";
                    string info = form.Controls["tbInfo"].Text;
                    Assert.Contains("Version: 77.2", info);
                    Assert.Contains("Installation path: " + bin, info);
                    Assert.Contains("  " + installer, info);
                    form.Close();
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(RegistryRoot + "77.2");
            }
        }
    }
}
