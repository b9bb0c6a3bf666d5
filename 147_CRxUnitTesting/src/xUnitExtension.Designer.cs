namespace CR_xUnitTesting {
   // The plug-in's designer part: its six xUnit.net test providers (one per runner version), each
   // registered with the core and wired to the handlers of xUnitExtension.cs.
   partial class xUnitExtension {
      private void InitializeComponent() {
         this.components = new System.ComponentModel.Container();
         this.xUnitProvider15 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
         this.xUnitProvider16 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
         this.xUnitProvider18 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
         this.xUnitProvider19 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
         this.xUnitProvider2 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
         this.xUnitProvider21 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider15)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider16)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider18)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider19)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider2)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider21)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         // 
         // xUnitProvider15
         // 
         this.xUnitProvider15.Description = "";
         this.xUnitProvider15.ProviderName = "xUnit15";
         this.xUnitProvider15.Register = true;
         this.xUnitProvider15.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.xUnitProvider_IsProjectSupported15);
         this.xUnitProvider15.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.xUnitProvider_IsTestFixture);
         this.xUnitProvider15.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.xUnitProvider_CheckTestMethod);
         this.xUnitProvider15.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.xUnitProvider_CanExecute);
         // 
         // xUnitProvider16
         // 
         this.xUnitProvider16.Description = "";
         this.xUnitProvider16.ProviderName = "xUnit16";
         this.xUnitProvider16.Register = true;
         this.xUnitProvider16.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.xUnitProvider_IsProjectSupported16);
         this.xUnitProvider16.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.xUnitProvider_IsTestFixture);
         this.xUnitProvider16.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.xUnitProvider_CheckTestMethod);
         this.xUnitProvider16.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.xUnitProvider_CanExecute);
         // 
         // xUnitProvider18
         // 
         this.xUnitProvider18.Description = "";
         this.xUnitProvider18.ProviderName = "xUnit18";
         this.xUnitProvider18.Register = true;
         this.xUnitProvider18.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.xUnitProvider18_IsProjectSupported);
         this.xUnitProvider18.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.xUnitProvider_IsTestFixture);
         this.xUnitProvider18.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.xUnitProvider_CheckTestMethod);
         this.xUnitProvider18.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.xUnitProvider_CanExecute);
         // 
         // xUnitProvider19
         // 
         this.xUnitProvider19.Description = "";
         this.xUnitProvider19.ProviderName = "xUnit19";
         this.xUnitProvider19.Register = true;
         this.xUnitProvider19.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.xUnitProvider19_IsProjectSupported);
         this.xUnitProvider19.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.xUnitProvider_IsTestFixture);
         this.xUnitProvider19.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.xUnitProvider_CheckTestMethod);
         this.xUnitProvider19.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.xUnitProvider_CanExecute);
         // 
         // xUnitProvider2
         // 
         this.xUnitProvider2.Description = "";
         this.xUnitProvider2.ProviderName = "xUnit2";
         this.xUnitProvider2.Need4Framework = true;
         this.xUnitProvider2.Register = true;
         this.xUnitProvider2.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.xUnitProvider2_IsProjectSupported);
         this.xUnitProvider2.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.xUnitProvider_IsTestFixture);
         this.xUnitProvider2.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.xUnitProvider_CheckTestMethod);
         this.xUnitProvider2.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.xUnitProvider2_CanExecute);
         this.xUnitProvider2.SolutionDataFormed += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.SolutionDataFormedEventHandler(this.XUnitProvider2_SolutionDataFormed);
         // 
         // xUnitProvider21
         // 
         this.xUnitProvider21.Description = "";
         this.xUnitProvider21.ProviderName = "xUnit21";
         this.xUnitProvider21.Need4Framework = true;
         this.xUnitProvider21.Register = true;
         this.xUnitProvider21.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.xUnitProvider21_IsProjectSupported);
         this.xUnitProvider21.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.xUnitProvider_IsTestFixture);
         this.xUnitProvider21.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.xUnitProvider_CheckTestMethod);
         this.xUnitProvider21.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.xUnitProvider2_CanExecute);
         this.xUnitProvider21.SolutionDataFormed += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.SolutionDataFormedEventHandler(this.XUnitProvider2_SolutionDataFormed);
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider15)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider16)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider18)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider19)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider2)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.xUnitProvider21)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      }
   }
}
