namespace CR_MSpecTesting
{
  // The plug-in's designer part: its three Machine.Specifications test providers (0.4, 0.5-0.6,
  // 0.7 and later), each registered with the core and wired to the handlers of MSpecExtension.cs.
  // Specifications are fields (It and Behaves_like), so the providers list fields as their members,
  // and the handlers check the fields' visibility themselves.
  partial class MSpecExtension
  {
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.mSpecProvider04 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
      this.mSpecProvider05 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
      this.mSpecProvider07 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
      ((System.ComponentModel.ISupportInitialize)(this.mSpecProvider04)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.mSpecProvider05)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.mSpecProvider07)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // mSpecProvider04
      // 
      this.mSpecProvider04.Description = "";
      this.mSpecProvider04.ProviderName = "MSpec04";
      this.mSpecProvider04.MemberTypes = new DevExpress.CodeRush.StructuralParser.LanguageElementType[] {
        DevExpress.CodeRush.StructuralParser.LanguageElementType.Variable,
        DevExpress.CodeRush.StructuralParser.LanguageElementType.InitializedVariable};
      this.mSpecProvider04.SupportsVisibleMethodsOnly = false;
      this.mSpecProvider04.Register = true;
      this.mSpecProvider04.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.mSpecProvider_IsProjectSupported04);
      this.mSpecProvider04.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.mSpecProvider_IsTestFixture);
      this.mSpecProvider04.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.mSpecProvider_CheckTestMethod);
      this.mSpecProvider04.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.mSpecProvider_CanExecute04);
      this.mSpecProvider04.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.mSpecProvider_FindFrameworkPath04);
      // 
      // mSpecProvider05
      // 
      this.mSpecProvider05.Description = "";
      this.mSpecProvider05.ProviderName = "MSpec05";
      this.mSpecProvider05.MemberTypes = new DevExpress.CodeRush.StructuralParser.LanguageElementType[] {
        DevExpress.CodeRush.StructuralParser.LanguageElementType.Variable,
        DevExpress.CodeRush.StructuralParser.LanguageElementType.InitializedVariable};
      this.mSpecProvider05.SupportsVisibleMethodsOnly = false;
      this.mSpecProvider05.Register = true;
      this.mSpecProvider05.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.mSpecProvider_IsProjectSupported05);
      this.mSpecProvider05.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.mSpecProvider_IsTestFixture);
      this.mSpecProvider05.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.mSpecProvider_CheckTestMethod);
      this.mSpecProvider05.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.mSpecProvider_CanExecute05);
      this.mSpecProvider05.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.mSpecProvider_FindFrameworkPath05);
      // 
      // mSpecProvider07
      // 
      this.mSpecProvider07.Description = "";
      this.mSpecProvider07.ProviderName = "MSpec07";
      this.mSpecProvider07.MemberTypes = new DevExpress.CodeRush.StructuralParser.LanguageElementType[] {
        DevExpress.CodeRush.StructuralParser.LanguageElementType.Variable,
        DevExpress.CodeRush.StructuralParser.LanguageElementType.InitializedVariable};
      this.mSpecProvider07.SupportsVisibleMethodsOnly = false;
      this.mSpecProvider07.Register = true;
      this.mSpecProvider07.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.mSpecProvider_IsProjectSupported07);
      this.mSpecProvider07.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.mSpecProvider_IsTestFixture);
      this.mSpecProvider07.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.mSpecProvider_CheckTestMethod);
      this.mSpecProvider07.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.mSpecProvider_CanExecute07);
      this.mSpecProvider07.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.mSpecProvider_FindFrameworkPath07);
      ((System.ComponentModel.ISupportInitialize)(this.mSpecProvider04)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.mSpecProvider05)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.mSpecProvider07)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
  }
}
