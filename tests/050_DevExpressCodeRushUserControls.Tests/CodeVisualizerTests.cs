using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Xunit;

namespace UserControls.Tests {
	public class CodeVisualizerTests {
		[Fact]
		public void NoNodeClearsTheCodeView() {
			using (CodeView view = new CodeView()) {
				view.ShowCode("int a;", "CSharp");
				CodeVisualizer visualizer = new CodeVisualizer();
				Assert.Null(visualizer.GetPreviewCodeInfo(view, null));
				visualizer.ShowNodeInCodeView(view, null, null, (TreeListNode)null);
				Assert.Equal("", view.Text);
			}
		}
	}
}
