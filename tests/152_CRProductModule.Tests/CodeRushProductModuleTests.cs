using System.ComponentModel;
using System.Linq;
using CR_ProductModule;
using DevExpress.CodeRush.Common;
using Xunit;
using Assert = Xunit.Assert;

namespace ProductModuleTests {
	public class CodeRushProductModuleTests {
		[Fact]
		public void ModuleIsFoundAndItsPlugInsAreRefusedWithoutItsLicence() {
			System.Type moduleType = typeof(CodeRushProductModule);
			ProductModule module = ProductManager.ProductModules.Single(m => m.GetType() == moduleType);
			Assert.Equal(ProductIds.CodeRush, module.ID);

			Assert.Same(module, ProductManager.GetProductModule("/opt/plugins/CR_Navigate_All.dll"));
			Assert.False(ProductManager.CanLoadPlugIn(null, "/opt/plugins/CR_DuplicateCodeUI.dll"));
			Assert.True(ProductManager.CanLoadPlugIn(null, "/opt/plugins/CR_ProductModule.dll"));
			Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(CodeRushProductModule)));
		}
	}
}
