using CR_ImportNamespace.Caching;
using Xunit;

namespace ImportNamespaceTests {
	public class StorageHeaderTests {
		[Fact]
		public void IsEmpty_HoldsForTheDefaultHeaderOnly() {
			Assert.True(new StorageHeader().IsEmpty);
			Assert.False(new StorageHeader(0, string.Empty).IsEmpty);
		}
	}
}
