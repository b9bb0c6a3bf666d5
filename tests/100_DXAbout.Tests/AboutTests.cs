using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DX_About;
using Microsoft.Win32;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class AboutTests {
		[Fact]
		public void AboutActionShowsTheUnlicensedProductAsAnExpiredTrial() {
			Core.Start();
			// The CodeRush product module is installed; its licence provider grants nothing.
			System.GC.KeepAlive(typeof(CR_ProductModule.CodeRushProductModule));
			ProductManager.Initialize();
			AboutPlugIn plugIn = new AboutPlugIn();
			string title = null, license = null;
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate {
				foreach (Form form in Application.OpenForms)
					if (form is About2012) {
						timer.Stop();
						title = form.Text;
						license = form.Controls.Find("lblLicense", true)[0].Text;
						form.Close();
						return;
					}
			};
			timer.Start();
			try {
				CodeRush.Actions.Get("About").DoExecute();
			}
			finally {
				timer.Dispose();
				plugIn.FinalizePlugIn();
			}
			Assert.Equal("About DevExpress", title);
			Assert.Equal("Trial version: the evaluation period has expired", license);
		}

		[Fact]
		public void OnLoadTheDefaultCommunityFolderIsMadeWithItsPlugInAndSystemFolders() {
			Core.Start();
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			// A path another run stored (the program's start stores one) is not the default.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(paths.RegistryRoot))
				key.DeleteValue("CommunityPath", false);
			// The designer's EndInit initializes the plug-in, which waits for the core's load.
			AboutPlugIn plugIn = new AboutPlugIn();
			try {
				EventNexus.OnZenmeRixLoaded(new ZenmeRixLoadedEventArgs());
				Assert.Equal(paths.GetDefaultCommunityPath(), paths.GetCommunityPath());
				Assert.True(Directory.Exists(paths.CommunityPlugInsPath));
				Assert.True(Directory.Exists(paths.CommunitySystemPath));
			}
			finally {
				plugIn.FinalizePlugIn();
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(paths.RegistryRoot, true))
					key.DeleteValue("CommunityPath", false);
			}
		}
	}
}
