using System.IO;
using System.Reflection;
using DevExpress.ZenmeRix.Margins;
using Microsoft.Win32;
using Xunit;

namespace DevExpress.ZenmeRix.MefComponents.Tests {
	/// <summary>
	/// The package registers the Controls folder beside its assembly as an assembly folder, so the
	/// IDE's designers find the controls there.
	/// </summary>
	public class AssemblyFolderTests {
		const string ControlsKey = @"SOFTWARE\Microsoft\.NETFramework\v4.0.30319\AssemblyFoldersEx\CRControls";

		static void AddAssemblyFolder() {
			Assembly assembly = typeof(MarginConstants).Assembly;
			assembly.GetType("DevExpress.ZenmeRix.CRRegistry.RegistryWrapper").GetMethod("AddAssemblyFolder").Invoke(null, null);
		}

		[Fact]
		public void ControlsFolderBesideTheAssemblyIsWrittenOverAStaleValue() {
			string controls = Path.Combine(Path.GetDirectoryName(typeof(MarginConstants).Assembly.Location), "Controls");
			Directory.CreateDirectory(controls);
			try {
				using (RegistryKey stale = Registry.CurrentUser.CreateSubKey(ControlsKey))
					stale.SetValue("", "/old/place");
				AddAssemblyFolder();
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ControlsKey))
					Assert.Equal(controls, key.GetValue(""));
			} finally {
				Registry.CurrentUser.DeleteSubKeyTree(ControlsKey, false);
				Directory.Delete(controls);
			}
		}
	}
}
