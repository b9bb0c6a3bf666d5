/*
 * A catalog page that lists refactorings so each can be enabled or disabled. It derives from
 * OptProviderCatalogBase and overrides its protected hooks with refactoring-specific calls. The
 * list is read from storage and set through ProvidersListOptions, and it is saved there too. Each
 * description is looked up by provider name in CodeRush.Refactoring.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_Engine {
	[UserLevel(UserLevel.NewUser)]
	public class OptRefactoringsList : OptProviderCatalogBase {
		private IContainer components = null;
		private const string STR_Description = "This page lists all available refactorings and allows you to enable/disable availability of the specified refactoring.";

		protected override void Initialize() {
			base.Initialize();
		}

		public static string GetCategory() { return "Editor\\Refactoring"; }
		public static string GetPageName() { return "Catalog"; }
		public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The count comes from the tree list's current nodes, so it matches the rows shown.
		/// Arguments are placed out of order: with 42 nodes, the result is the fixed description, a
		/// newline, then "Total refactorings count: 42."
		/// </summary>
		protected override string GetPageDescription() {
			return String.Format("{0}{2}Total refactorings count: {1}.", STR_Description,
													tlstProvidersList.Nodes.Count, System.Environment.NewLine);
		}

		/// <summary>
		/// Returns the refactorings list that ProvidersListOptions reads from the given storage.
		/// </summary>
		protected override List<ProvidersListItem> GetPrividersHash(DecoupledStorage storage) {
			return ProvidersListOptions.GetRefactoringsList(storage);
		}

		/// <summary>
		/// A name that CodeRush.Refactoring cannot resolve yields an empty description instead of
		/// null.
		/// </summary>
		protected override string GetProviderDescription(string providerName) {
			RefactoringProviderBase provider = CodeRush.Refactoring.Get(providerName);

			if (provider == null)
				return string.Empty;

			return provider.Description;
		}

		/// <summary>
		/// The name column takes 30 percent of the list width.
		/// </summary>
		protected override int NameColumnWidthPercent { get { return 30; } }

		/// <summary>
		/// Persists the refactorings list through ProvidersListOptions to the given storage.
		/// </summary>
		protected override void SaveProvidersListOptrions(DecoupledStorage storage) {
			ProvidersListOptions.SaveRefactorings(storage);
		}

		protected override void SetProvidersList(List<ProvidersListItem> providers) {
			ProvidersListOptions.SetRefactoringsList(providers);
		}
	}
}
