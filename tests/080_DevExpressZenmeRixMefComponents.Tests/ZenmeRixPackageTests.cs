using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Xunit;

namespace DevExpress.ZenmeRix.MefComponents.Tests {
	/// <summary>
	/// The package as the IDE asks it: the status of a command of its own group, and the marker
	/// service it proffers.
	/// </summary>
	public class ZenmeRixPackageTests {
		[Fact]
		public void OptionSchemeCommand_StatusIsSetInTheCommandAndTheCallSucceeds() {
			IOleCommandTarget package = new Shell.ZenmeRixPackage();
			Guid group = Shell.Constants.CommandGroup;
			OLECMD[] commands = { new OLECMD { cmdID = 263 } };
			Assert.Equal(0, package.QueryStatus(ref group, 1, commands, IntPtr.Zero));
			Assert.NotEqual(0u, commands[0].cmdf & (uint)OLECMDF.OLECMDF_SUPPORTED);
		}

		[Fact]
		public void MarkerService_AskedForAnInterfaceThePackageLacks_Fails() {
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider package = new Shell.ZenmeRixPackage();
			Guid service = Shell.Constants.IID_MarkerServiceId;
			Guid iid = typeof(IVsTextLines).GUID;
			IntPtr pointer;
			Assert.Equal(unchecked((int)0x80004002), package.QueryService(ref service, ref iid, out pointer));
			Assert.Equal(IntPtr.Zero, pointer);
		}
	}
}
