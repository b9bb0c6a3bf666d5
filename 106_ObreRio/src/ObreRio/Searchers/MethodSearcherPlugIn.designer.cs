using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
namespace ObreRio.Searchers {
	partial class MethodSearcherPlugIn  {
		private IContainer components = null;
		private SearchProvider spMethod;

		public MethodSearcherPlugIn() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.spMethod = new SearchProvider();
			((System.ComponentModel.ISupportInitialize)(this.spMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// spMethod
			// 
			this.spMethod.Description = "";
			this.spMethod.ProviderName = "Method References Searcher";
			this.spMethod.Register = true;
			this.spMethod.UseForNavigation = true;
			this.spMethod.UseForRenaming = true;
			this.spMethod.GetRangeToSelect += new GetRangeToSelectEventHandler(this.spMethod_GetRangeToSelect);
			this.spMethod.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(this.spMethod_SearchPreviewReferences);
			this.spMethod.LanguageSupported += new LanguageSupportedEventHandler(this.spMethod_LanguageSupported);
			this.spMethod.CheckAvailability += new CheckSearchAvailabilityEventHandler(this.spMethod_CheckAvailability);
			this.spMethod.SearchReferences += new SearchReferencesEventHandler(this.spMethod_SearchReferences);
			((System.ComponentModel.ISupportInitialize)(this.spMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
	}
}
