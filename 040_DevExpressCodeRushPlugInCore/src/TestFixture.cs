/*
 * Abstract plug-in base for test fixtures: InitializePlugIn creates a TestProvider named by the
 * subclass's TestFixtureName, registered and targeting this fixture, and only then runs the base
 * initialization.
 */
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;

namespace DevExpress.CodeRush.PlugInCore{
	public abstract class TestFixture : StandardPlugIn{
		public abstract string TestFixtureName{get;}

		// declarations ==============================
		private System.ComponentModel.Container components = null;

		// vars --------------------------------------
		private TestProvider _TestProvider;

		public TestFixture(){
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		private void CreateTestProvider(string fixtureName) {
			// The provider is placed in the components container created by InitializeComponent,
			// so the constructor must have run first.
			this._TestProvider = new TestProvider(components);
			// 
			// TestProvider
			// 
			((ISupportInitialize)(_TestProvider)).BeginInit();
			_TestProvider.ProviderName = fixtureName;
			_TestProvider.Register = true;
			_TestProvider.Target = this;
			((ISupportInitialize)(_TestProvider)).EndInit();
		}
		public override void InitializePlugIn() {
			CreateTestProvider(TestFixtureName);
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		private void InitializeComponent(){
			components = new Container();
			((ISupportInitialize)(this)).BeginInit();
			((ISupportInitialize)(this)).EndInit();
		}
		#region Non-CodePass Providers
		/// <summary>
		/// Stays null until InitializePlugIn has run.
		/// </summary>
		public TestProvider TestProvider{
			get{return this._TestProvider;}
		}
		#endregion
	}
}
