using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DX_SourceTreeResolver;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class SourceTreeResolverTests {
		[Fact]
		public void PlugInGivesTheParserAResolverWithTheStoredOptionsUntilFinalized() {
			Core.Start();
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Core", "Source Tree Resolver")) {
				storage.WriteBoolean("General", "ResolveAliases", true);
				storage.WriteBoolean("General", "SearchInAssemblies", false);
			}
			SourceTreeResolverPlugIn plugIn = new SourceTreeResolverPlugIn();
			try {
				SourceTreeResolver resolver = Assert.IsType<SourceTreeResolver>(ParserServices.SourceTreeResolver);
				Assert.True(resolver.Options.ResolveAliases);
				Assert.False(resolver.Options.SearchInAssemblies);
				Assert.True(resolver.Options.CacheElementsFromAssemblies);
			}
			finally {
				plugIn.FinalizePlugIn();
			}
			Assert.False(ParserServices.HasSourceTreeResolver);
		}
	}
}
