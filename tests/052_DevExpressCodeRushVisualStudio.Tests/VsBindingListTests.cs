using DevExpress.CodeRush.VisualStudio.Helpers;
using Xunit;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	/// <summary>The IDE's key bindings of commands, as the list of clashing bindings gathers them.</summary>
	public class VsBindingListTests {
		[Fact]
		public void TheSameBindingReadTwiceIsListedOnce() {
			const string guid = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
			var list = new VsBindingList();
			list.AddIfNeeded(new VsShortcut("Text Editor::Ctrl+K, Ctrl+C", "Edit.CommentSelection", guid, 136));
			list.AddIfNeeded(new VsShortcut("Text Editor::Ctrl+K, Ctrl+C", "Edit.CommentSelection", guid, 136));
			list.AddIfNeeded(new VsShortcut("Text Editor::Ctrl+E, Ctrl+C", "Edit.CommentSelection", guid, 136));

			Assert.Equal(new[] { "Ctrl+K, Ctrl+C", "Ctrl+E, Ctrl+C" }, list.ConvertAll(b => b.ToString()));
		}
	}
}
