using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
namespace ObreRio.Searchers {
	partial class MacroSearcherPlugIn  {
		private IContainer components = null;
		private SearchProvider spMacro;

		public MacroSearcherPlugIn() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.spMacro = new SearchProvider();
			((System.ComponentModel.ISupportInitialize)(this.spMacro)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// spMacro
			// 
			this.spMacro.Description = "";
			this.spMacro.ProviderName = "Macro References Searcher";
			this.spMacro.Register = true;
			this.spMacro.UseForNavigation = true;
			this.spMacro.UseForRenaming = true;
			this.spMacro.GetRangeToSelect += new GetRangeToSelectEventHandler(this.spMacro_GetRangeToSelect);
			this.spMacro.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(this.spMacro_SearchPreviewReferences);
			this.spMacro.LanguageSupported += new LanguageSupportedEventHandler(this.spMacro_LanguageSupported);
			this.spMacro.CheckAvailability += new CheckSearchAvailabilityEventHandler(this.spMacro_CheckAvailability);
			this.spMacro.SearchReferences += new SearchReferencesEventHandler(this.spMacro_SearchReferences);
			((System.ComponentModel.ISupportInitialize)(this.spMacro)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
	}
}
