/*
 * Options page at Editor\Navigation, Catalog, that lists navigation providers and lets each be
 * enabled or disabled. OptProviderCatalogBase drives the page. These overrides load the list
 * through ProvidersListOptions, look up descriptions in CodeRush.Navigation, and save through
 * ProvidersListOptions. The static category and page name build the storage key, FullPath and the
 * Show command, so the page can be opened or read without an instance.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using CR_Navigation.NavExt;

namespace CR_Navigation {
	[DevExpress.CodeRush.Core.UserLevel(DevExpress.CodeRush.Core.UserLevel.NewUser)]
	public class OptNavigationsCatalog : OptProviderCatalogBase {
		const string STR_Description = "This page lists all available navigations and allows you to enable/disable availability of the specified navigation.";

		protected override void Initialize() {
			base.Initialize();
		}

		protected override int NameColumnWidthPercent {
			get {
				// The name column takes 30 percent of the list width.
				return 30;
			}
		}
		protected override string GetPageDescription() {
			// Placeholder {2} is a CRLF, so with 12 nodes the description text is followed by a
			// new line reading "Total navigations count: 12.".
			return String.Format("{0}{2}Total navigations count: {1}.", STR_Description, tlstProvidersList.Nodes.Count, "\r\n");
		}
		protected override List<ProvidersListItem> GetPrividersHash(DecoupledStorage storage) {
			return ProvidersListOptions.GetNavigationsList(storage);
		}

		protected override string GetProviderDescription(string providerName) {
			var provider = CodeRush.Navigation.Get(providerName);
			// A name with no registered provider gets an empty description.
			if (provider == null)
				return string.Empty;
			return provider.Description;
		}
		protected override void SetProvidersList(List<ProvidersListItem> providers) {
			ProvidersListOptions.SetNavigationsList(providers);
		}

		protected override void SaveProvidersListOptrions(DecoupledStorage storage) {
			ProvidersListOptions.SaveNavigations(storage);
		}

		#region Options pages routine

		static public string GetCategory()
        {
            return "Editor\\Navigation";
        }

        static public string GetPageName()
        {
            return "Catalog";
        }

		public OptNavigationsCatalog()
		    : base() {
			InitializeComponent();
		}

		//Required by Windows.Forms Designer
		System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			// Components are disposed only on an explicit dispose, not from a finalizer.
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		//Required by Windows.Forms Designer
		private void InitializeComponent() {
			// 
			// OptNavigationsCatalog
			//
			this.components = new System.ComponentModel.Container();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		public static DecoupledStorage Storage {
			get {
				// Storage is keyed by the same category and page name as the page properties, so
				// it reads this page's settings.
				return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
			}
		}

		public override string Category {
			get {
				return GetCategory();
			}
		}

		public override string PageName {
			get {
				return GetPageName();
			}
		}

		public static string FullPath {
			get {
				// Yields "Editor\Navigation\Catalog", which Show passes to the Options command to
				// open this page.
				return GetCategory() + "\\" + GetPageName();
			}
		}

		static public void Show() {
			CodeRush.Command.Execute("Options", FullPath);
		}

		#endregion

	}
}
