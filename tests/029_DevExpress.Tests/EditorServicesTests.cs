using DevExpress.CodeRush.Core;
using EnvDTE;
using Xunit;
using Assert = Xunit.Assert;
using Document = EnvDTE.Document;

namespace CoreTests {
	public class EditorServicesTests {
		[Fact]
		public void ActivatesTheCodeWindowThatFollowsADesigner() {
			Core.Start();
			InterfaceDouble designer = new InterfaceDouble(typeof(Window));
			designer.Answers["get_Object"] = new object();
			InterfaceDouble code = new InterfaceDouble(typeof(Window));
			code.Answers["get_Object"] = new InterfaceDouble(typeof(TextWindow)).GetTransparentProxy();
			InterfaceDouble windows = new InterfaceDouble(typeof(EnvDTE.Windows));
			windows.Answers["GetEnumerator"] = new[] { designer.Get<Window>(), code.Get<Window>() }.GetEnumerator();
			InterfaceDouble document = new InterfaceDouble(typeof(Document));
			document.Answers["get_Windows"] = windows.Get<EnvDTE.Windows>();

			Assert.True(CodeRush.Editor.Activate(document.Get<Document>(), true));
			Assert.Contains("Activate", code.Calls);
		}
	}
}
