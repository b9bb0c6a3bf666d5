using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.PlugInCore;
using DX_MessageLog;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class MessageLogTests {
		[Fact]
		public void ShownWindowListsTheMessagesTheLogsSend() {
			Core.Start();
			MasterLog.EnableLoggingMessages = true;
			MasterLog.Items.Clear();
			InterfaceDouble frame = new InterfaceDouble(typeof(IVsWindowFrame));
			InterfaceDouble window = new InterfaceDouble(typeof(Window));
			using (MessageWindow messages = new MessageWindow()) {
				// The IDE sets a tool window up with its window and frame; the frame then reports its state.
				System.Type setUp = typeof(ToolWindowPlugIn).Assembly.GetType("DevExpress.CodeRush.Core.IToolWindowPlugInSetUp");
				setUp.GetMethod("Initialize").Invoke(messages, new object[] { window.Get<Window>(), frame.Get<IVsWindowFrame>() });
				messages.CreateControl();
				IVsWindowFrameNotify notify = (IVsWindowFrameNotify)frame.CallArgs[frame.Calls.IndexOf("SetProperty:-3011")][1];
				notify.OnShow((int)__FRAMESHOW.FRAMESHOW_WinShown);

				DevExpress.CodeRush.Diagnostics.UserInterface.Log.SendMsgData("Report", "line one\nline two");
				DevExpress.CodeRush.Diagnostics.UserInterface.Log.SendError("Went wrong: {0}", 42);
				Assert.Equal(2, MasterLog.Items.Count);
				LogItem report = MasterLog.Items[0];
				Assert.Equal("Report", report.Message);
				Assert.Equal(new[] { "line one", "line two" }, report.Data);
				Assert.Equal(ImageType.Error, MasterLog.Items[1].ImageType);
				Assert.Equal("Went wrong: 42", MasterLog.Items[1].Message);

				DataGridView grid = (DataGridView)messages.Controls.Find("gridLogItems", true)[0];
				Assert.Equal(2, grid.Rows.Count);
				// A saved log reads back as it was.
				string file = Path.GetTempFileName();
				MasterLog.Items.SaveToXmlFile(file);
				LogItemList read = LogItemList.FromXml(file);
				Assert.Equal("Went wrong: 42", read[1].Message);
				Assert.Equal(report.Data, read[0].Data);
				File.Delete(file);
				// Hidden, the window lets go of the log.
				notify.OnShow((int)__FRAMESHOW.FRAMESHOW_WinHidden);
				Assert.Null(grid.DataSource);
				setUp.GetMethod("CleanUp").Invoke(messages, null);
			}
		}

		[Fact]
		public void MasterLogKeepsOnlyTheNewestUpToItsCapacity() {
			MasterLog.EnableLoggingMessages = true;
			MasterLog.Items.Clear();
			MasterLog.SetCapacity(2);
			try {
				for (int i = 0; i < 3; i++)
					DevExpress.CodeRush.Diagnostics.UserInterface.Log.SendMsg("message {0}", i);
				Assert.Equal(new[] { "message 1", "message 2" }, new[] { MasterLog.Items[0].Message, MasterLog.Items[1].Message });
				MasterLog.EnableLoggingMessages = false;
				DevExpress.CodeRush.Diagnostics.UserInterface.Log.SendMsg("not kept");
				Assert.Equal("message 2", MasterLog.Items[1].Message);
			}
			finally {
				MasterLog.EnableLoggingMessages = true;
				MasterLog.SetCapacity(MasterLog.DefaultCapacity);
			}
		}
	}
}
