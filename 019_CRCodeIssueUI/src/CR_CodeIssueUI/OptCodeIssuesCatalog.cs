/*
 * Options page that hosts the code issues catalog control at Editor\Code Analysis\Catalog.
 * Preparing the page or a change of options reads saved provider options from the storage in the
 * event args, applies SetDefaultsFrom with the registered issue providers, and loads the control.
 * Committing writes the control's options to the page's own storage. Restoring defaults loads the
 * control with options built from the providers alone.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using CR_CodeIssueUI;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid;
using DevExpress.ZenmeRix.Controls.Utils;
using System.Xml.Serialization;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace CR_CodeIssueUI
{
	[UserLevel(UserLevel.NewUser)]
	public partial class OptCodeIssuesCatalog : OptionsPage
	{
		#region "Constructors"
		public OptCodeIssuesCatalog()
		  : base()
		{
			InitializeComponent();
		}
		#endregion

		#region "Methods"
		protected override void Initialize()
		{
			base.Initialize();
		}
		#endregion

		#region "Static Members"
		public static string GetCategory()
		{
			return "Editor\\Code Analysis";
		}

		public static string GetPageName()
		{
			return "Catalog";
		}

		void Reload(DecoupledStorage decoupleStorage)
		{
			CodeIssueProviderOptions opt = null;
			// The storage handed in is disposed once the options are read, so callers must not use
			// it after Reload returns.
			using (DecoupledStorage storage = decoupleStorage)
			{
				opt = CodeIssueProviderOptions.Load(storage);
			}
			opt.SetDefaultsFrom(CodeRush.Issues.Providers);
			codeIssuesCatalog1.Load(opt, CodeRush.Issues.Providers);
		}
		#endregion

		#region "Handlers"
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Storage);
		}

		private void OptNewCodeIssuesCatalog_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			CodeIssueProviderOptions opt = codeIssuesCatalog1.Options;
			if (opt == null)
				return;
			// A fresh storage object is taken for each commit and disposed after saving.
			using (DecoupledStorage storage = GetStorage())
			{
				opt.Save(storage);
			}
		}
		private void OptNewCodeIssuesCatalog_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Storage);
		}

		private void OptNewCodeIssuesCatalog_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// Unlike Reload, this reads no storage, so the control shows provider defaults only;
			// they reach storage only if the page is then committed.
			CodeIssueProviderOptions opt = CodeIssueProviderOptions.BuildDefault(CodeRush.Issues.Providers);
			codeIssuesCatalog1.Load(opt, CodeRush.Issues.Providers);
		}
		#endregion
	}

}
