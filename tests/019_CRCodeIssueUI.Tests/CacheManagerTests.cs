using System.Collections.Generic;
using System.IO;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class CacheManagerTests
	{
		// A project's cache written by SerializeCache is read back: an unchanged file comes back under its full path with
		// the bytes stored for it.
		[Fact]
		public void SerializedCache_IsLoadedBack() {
			string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Shop");
			string storage = Path.Combine(root, "cache");
			string file = Path.Combine(root, "Cart.cs");
			Directory.CreateDirectory(root);
			try {
				System.IO.File.WriteAllText(file, "class Cart { }\n");
				byte[] nodes = { 1, 2, 3 };
				CacheManager manager = new CacheManager();
				manager.SerializeCache(new Dictionary<string, object> { { file, nodes } }, root, storage);
				Dictionary<string, byte[]> loaded = manager.LoadUnchangedItems(root, storage);
				Assert.Equal(nodes, Assert.Contains(file, loaded));
			}
			finally {
				Directory.Delete(Path.GetDirectoryName(root), true);
			}
		}

		// The solution's issues cache skips the issues of a file changed since they were written, and still reads the
		// files stored after it.
		[Fact]
		public void IssuesCache_SkipsAChangedFile_AndLoadsTheNextOne() {
			string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Shop");
			string storage = Path.Combine(root, "cache");
			string changed = Path.Combine(root, "Cart.cs");
			string kept = Path.Combine(root, "Order.cs");
			Directory.CreateDirectory(root);
			try {
				System.IO.File.WriteAllText(changed, "class Cart { }\n");
				System.IO.File.WriteAllText(kept, "class Order { }\n");
				CodeIssuesCacheManager manager = new CodeIssuesCacheManager();
				manager.SerializeCache(new Dictionary<string, List<CodeIssue>> {
					{ changed, new List<CodeIssue> { new CodeIssue(null, new SourceRange(1, 7, 1, 11), CodeIssueType.Hint, "Cart is unused") } },
					{ kept, new List<CodeIssue> { new CodeIssue(null, new SourceRange(1, 7, 1, 12), CodeIssueType.Hint, "Order is unused") } }
				}, root, storage);
				System.IO.File.AppendAllText(changed, "class Line { }\n");

				Dictionary<string, List<CodeIssue>> loaded = manager.DeserializeCache(root, storage, new CodeIssueProvider[0]);
				Assert.DoesNotContain(changed, loaded.Keys);
				Assert.Equal("Order is unused", Assert.Single(Assert.Contains(kept, loaded)).Message);
			}
			finally {
				Directory.Delete(Path.GetDirectoryName(root), true);
			}
		}
	}
}
