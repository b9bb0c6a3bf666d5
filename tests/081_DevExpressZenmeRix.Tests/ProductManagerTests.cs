using System;
using System.IO;
using DevExpress.CodeRush.Common;
using Xunit;

namespace DevExpressZenmeRix.Tests {
	public class ProductManagerTests {
		class LicensedProduct : ProductModule {
			protected override void BuildDefenition() {
				DefinePlugIn(Path.GetFileName(typeof(LicensedProduct).Assembly.Location));
				DefineRestrictedFeature("Licensed Feature");
			}
			public override Guid ID { get { return new Guid("0b9a3a52-1d7e-4c53-9a0f-6f7d2a0c1e11"); } }
			public override string Name { get { return "Licensed"; } }
		}
		class Extension {
		}

		[Fact]
		public void AnExtensionAProductClaimsIsRefusedWithoutItsLicence() {
			Assert.Contains(ProductManager.ProductModules, m => m is LicensedProduct);
			Assert.False(ProductManager.CanLoadExtension(typeof(Extension).Assembly, null, "Any"));
			Assert.False(ProductManager.CanLoadExtension(null, new Extension(), "Any"));
			Assert.False(ProductManager.CanLoadExtension(typeof(object).Assembly, null, "Licensed Feature"));
			Assert.True(ProductManager.CanLoadExtension(typeof(object).Assembly, null, "Free Feature"));
		}
	}
}
