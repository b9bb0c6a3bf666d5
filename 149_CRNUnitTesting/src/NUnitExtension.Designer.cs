namespace CR_NUnitTesting {
	// The plug-in's designer part: its five NUnit test providers (one per runner version), each
	// registered with the core and wired to the handlers of NUnitExtension.cs.
	partial class NUnitExtension {
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.nUnitProvider22 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
			this.nUnitProvider24 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
			this.nUnitProvider25 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
			this.nUnitProvider30 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
			this.nUnitProvider34 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider22)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider24)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider25)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider30)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider34)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// nUnitProvider22
			// 
			this.nUnitProvider22.Description = "";
			this.nUnitProvider22.ProviderName = "NUnit22";
			this.nUnitProvider22.Register = true;
			this.nUnitProvider22.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.nUnitProvider22_IsProjectSupported);
			this.nUnitProvider22.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.nUnitProvider_IsTestFixture);
			this.nUnitProvider22.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.nUnitProvider22_CheckTestMethod);
			this.nUnitProvider22.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.nUnitProvider22_CanExecuteNative);
			this.nUnitProvider22.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.nUnitProvider22_FindFrameworkPath);
			// 
			// nUnitProvider24
			// 
			this.nUnitProvider24.Description = "";
			this.nUnitProvider24.ProviderName = "NUnit24";
			this.nUnitProvider24.Register = true;
			this.nUnitProvider24.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.nUnitProvider24_IsProjectSupported);
			this.nUnitProvider24.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.nUnitProvider_IsTestFixture);
			this.nUnitProvider24.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.nUnitProvider_CheckTestMethod);
			this.nUnitProvider24.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.nUnitProvider24_CanExecuteNative);
			this.nUnitProvider24.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.nUnitProvider24_FindFrameworkPath);
			// 
			// nUnitProvider25 (2.5 and 2.6: fixtures need no attribute)
			// 
			this.nUnitProvider25.Description = "";
			this.nUnitProvider25.ProviderName = "NUnit25";
			this.nUnitProvider25.Register = true;
			this.nUnitProvider25.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.nUnitProvider25_IsProjectSupported);
			this.nUnitProvider25.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.nUnitProvider25_IsTestFixture);
			this.nUnitProvider25.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.nUnitProvider25_CheckTestMethod);
			this.nUnitProvider25.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.nUnitProvider25_CanExecuteNative);
			this.nUnitProvider25.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.nUnitProvider25_FindFrameworkPath);
			// 
			// nUnitProvider30 (3.0 to 3.3)
			// 
			this.nUnitProvider30.Description = "";
			this.nUnitProvider30.ProviderName = "NUnit30";
			this.nUnitProvider30.Need4Framework = true;
			this.nUnitProvider30.Register = true;
			this.nUnitProvider30.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.nUnitProvider30_IsProjectSupported);
			this.nUnitProvider30.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.nUnitProvider25_IsTestFixture);
			this.nUnitProvider30.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.nUnitProvider_CheckTestMethod);
			this.nUnitProvider30.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.nUnitProvider30_CanExecute);
			this.nUnitProvider30.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.nUnitProvider30_FindFrameworkPath);
			// 
			// nUnitProvider34 (3.4 and later)
			// 
			this.nUnitProvider34.Description = "";
			this.nUnitProvider34.ProviderName = "NUnit34";
			this.nUnitProvider34.Need4Framework = true;
			this.nUnitProvider34.Register = true;
			this.nUnitProvider34.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.nUnitProvider34_IsProjectSupported);
			this.nUnitProvider34.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.nUnitProvider25_IsTestFixture);
			this.nUnitProvider34.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.nUnitProvider_CheckTestMethod);
			this.nUnitProvider34.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.nUnitProvider30_CanExecute);
			this.nUnitProvider34.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.nUnitProvider34_FindFrameworkPath);
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider22)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider24)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider25)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider30)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUnitProvider34)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
	}
}
