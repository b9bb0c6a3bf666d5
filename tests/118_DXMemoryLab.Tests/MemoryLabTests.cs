using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DX_MemoryLab;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class MemoryLabTests {
		[Fact]
		public void ShownWindowListsMemoryAndCollectionsAndPollsUntilHidden() {
			Core.Start();
			InterfaceDouble frame = new InterfaceDouble(typeof(IVsWindowFrame));
			InterfaceDouble window = new InterfaceDouble(typeof(Window));
			using (MemoryLabWindow lab = new MemoryLabWindow()) {
				// The IDE sets a tool window up with its window and frame; the frame then reports its state.
				System.Type setUp = typeof(ToolWindowPlugIn).Assembly.GetType("DevExpress.CodeRush.Core.IToolWindowPlugInSetUp");
				setUp.GetMethod("Initialize").Invoke(lab, new object[] { window.Get<Window>(), frame.Get<IVsWindowFrame>() });
				IVsWindowFrameNotify notify = (IVsWindowFrameNotify)frame.CallArgs[frame.Calls.IndexOf("SetProperty:-3011")][1];
				notify.OnShow((int)__FRAMESHOW.FRAMESHOW_WinShown);
				Label size = (Label)lab.Controls.Find("lblTotalMemorySize", true)[0];
				Assert.Matches(@"^[\d,.]+ (bytes|KB|MB|GB)$", size.Text);
				Assert.Matches(@"^generation 2 - [\d,]+$", lab.Controls.Find("lblGeneration2", true)[0].Text);
				Timer timer = (Timer)typeof(MemoryLabWindow).GetField("tmrCheckMemory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(lab);
				Assert.True(timer.Enabled);
				notify.OnShow((int)__FRAMESHOW.FRAMESHOW_WinHidden);
				Assert.False(timer.Enabled);
				setUp.GetMethod("CleanUp").Invoke(lab, null);
			}
		}
	}
}
