using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace BriteLio
{
	/// <summary>
	/// The user guide's options page (Tool Windows\User Guide): the guide's settings (link prompts,
	/// layout, links and members shown, edit menus, logging) in a property grid, read from the
	/// page's storage when the page opens and written back when the options dialog commits.
	/// </summary>
	[UserLevel(UserLevel.NewUser)]
	public class OptUserGuide : OptionsPage
	{
		readonly PropertyGrid grdSettings;
		UserGuideSettings _Settings;

		public OptUserGuide()
		{
			grdSettings = new PropertyGrid();
			grdSettings.Dock = DockStyle.Fill;
			grdSettings.Name = "grdSettings";
			grdSettings.ToolbarVisible = false;
			Controls.Add(grdSettings);
			Name = "OptUserGuide";
			Title = "User Guide";
		}
		public static string GetCategory()
		{
			return "Tool Windows";
		}
		public static string GetPageName()
		{
			return "User Guide";
		}
		public override string Category
		{
			get { return GetCategory(); }
		}
		public override string PageName
		{
			get { return GetPageName(); }
		}
		public static DecoupledStorage Storage
		{
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override void OnPreparePage(string languageID)
		{
			base.OnPreparePage(languageID);
			_Settings = new UserGuideSettings();
			using (DecoupledStorage storage = Storage)
				_Settings.LoadFrom(storage);
			grdSettings.SelectedObject = _Settings;
		}
		public override void OnCommitChanges(ref bool closeAfterCommitChanges)
		{
			if (_Settings != null)
				using (DecoupledStorage storage = Storage)
					_Settings.SaveTo(storage);
			base.OnCommitChanges(ref closeAfterCommitChanges);
		}
		public override void OnRestoreDefaults()
		{
			if (_Settings != null)
			{
				_Settings.ResetToDefaults();
				grdSettings.Refresh();
			}
			base.OnRestoreDefaults();
		}
	}
}
