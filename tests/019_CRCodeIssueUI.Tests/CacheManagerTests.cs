using System.Collections.Generic;
using System.IO;
using CR_CodeIssueUI;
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
	}
}
