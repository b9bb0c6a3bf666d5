using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace ZenvoFen
{
	/// <summary>
	/// The shortcuts options page (IDE\Shortcuts), whose settings pages hold the shortcut folders
	/// and their bindings (see CommandKeyFolder). It shows the folders as a tree, each with its
	/// bindings: the shortcut, the command and the context.
	/// </summary>
	[UserLevel(UserLevel.NewUser)]
	public class OptShortcuts : OptionsPage
	{
		TreeView trvShortcuts;

		public OptShortcuts()
		{
			trvShortcuts = new TreeView();
			trvShortcuts.Dock = DockStyle.Fill;
			trvShortcuts.Name = "trvShortcuts";
			Controls.Add(trvShortcuts);
			Name = "OptShortcuts";
			Title = "Shortcuts";
		}
		public static string GetCategory()
		{
			return "IDE";
		}
		public static string GetPageName()
		{
			return "Shortcuts";
		}
		public static DecoupledStorage Storage
		{
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category
		{
			get { return GetCategory(); }
		}
		public override string PageName
		{
			get { return GetPageName(); }
		}

		static TreeNode CreateNode(CommandKeyFolder folder)
		{
			TreeNode node = new TreeNode(folder.Name);
			foreach (CommandKeyFolder subFolder in folder.Folders)
				node.Nodes.Add(CreateNode(subFolder));
			foreach (CommandKeyBinding binding in folder.CommandBindings)
				node.Nodes.Add(binding.DisplayShortcut + "    " + binding.DisplayCommand + "    " + binding.ReadableContext);
			return node;
		}
		public override void OnPreparePage(string languageID)
		{
			base.OnPreparePage(languageID);
			CommandKeyFolder root = new CommandKeyFolder();
			root.Load(GetCategory(), GetPageName());
			trvShortcuts.Nodes.Clear();
			trvShortcuts.Nodes.Add(CreateNode(root));
		}
	}
}
