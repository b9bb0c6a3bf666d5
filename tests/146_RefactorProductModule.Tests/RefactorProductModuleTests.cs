using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.CodeRush.Common;
using Refactor_ProductModule;
using Xunit;
using Assert = Xunit.Assert;

namespace ProductModuleTests {
	public class RefactorProductModuleTests {
		[Fact]
		public void ModuleIsFoundAndWhatItClaimsIsRefusedWithoutItsLicence() {
			System.Type moduleType = typeof(RefactorProductModule);
			ProductModule module = ProductManager.ProductModules.Single(m => m.GetType() == moduleType);
			Assert.Equal(ProductIds.Refactor, module.ID);

			Assert.Same(module, ProductManager.GetProductModule("/opt/plugins/Refactor_All.dll"));
			Assert.False(ProductManager.CanLoadPlugIn(null, "/opt/plugins/refactor_aspnet_all.dll"));
			Assert.Equal(EvaluationStatus.Expired, ProductManager.GetEvaluationStatus("/opt/plugins/Refactor_All.dll"));
			Assert.False(ProductManager.CanLoadExtension(null, null, "Combine Like Statements"));
			Assert.False(ProductManager.CanLoadExtension("Consolidate Conditional Blocks", null));
			// What no product claims belongs to the engine and loads.
			Assert.True(ProductManager.CanLoadExtension(null, null, "Rename"));
			Assert.True(ProductManager.CanLoadPlugIn(null, "/opt/plugins/DX_Other.dll"));
			// The module's licence provider grants no licence.
			Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(RefactorProductModule)));
		}
	}
}
