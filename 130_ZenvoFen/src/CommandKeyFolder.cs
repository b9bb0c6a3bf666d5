using System.Collections;
using DevExpress.CodeRush.Core;

namespace ZenvoFen
{
	/// <summary>
	/// A folder of the shortcuts options: its bindings and its subfolders, each folder on a
	/// settings page of its own in the IDE category ("Shortcuts", then "Shortcuts_Navigation",
	/// "Shortcuts_Navigation_Markers", ...). A page holds the section "Header" (Count, Description,
	/// Enabled), the section "Folders" (the subfolders' names) and the bindings' sections
	/// Command0 to Command&lt;Count - 1&gt;. A folder that is disabled disables all it holds.
	/// </summary>
	public class CommandKeyFolder
	{
		const string STR_Header = "Header";
		const string STR_Folders = "Folders";
		const string STR_Command = "Command";
		string _Name = string.Empty;
		string _Description = string.Empty;
		bool _Enabled = true;
		CommandKeyFolder _Parent;
		ArrayList _Folders = new ArrayList();
		CommandKeyBindingCollection _CommandBindings = new CommandKeyBindingCollection();

		public CommandKeyFolder()
		{
		}
		CommandKeyFolder(CommandKeyFolder parent, string name)
		{
			_Parent = parent;
			_Name = name;
		}

		/// <summary>
		/// Reads the folder from its page and its subfolders from theirs; gives the binding read
		/// last (null when the folders hold none).
		/// </summary>
		public CommandKeyBinding Load(string category, string pageName)
		{
			if (_Parent == null)
				_Name = pageName;
			CommandKeyBinding last = null;
			string[] folders;
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(category, pageName))
			{
				_Description = storage.ReadString(STR_Header, "Description", string.Empty);
				_Enabled = storage.ReadBoolean(STR_Header, "Enabled", true);
				int count = storage.ReadInt32(STR_Header, "Count", 0);
				for (int i = 0; i < count; i++)
				{
					CommandKeyBinding binding = new CommandKeyBinding(this);
					binding.Load(storage, STR_Command + i);
					_CommandBindings.Add(binding);
					last = binding;
				}
				folders = storage.ReadStrings(STR_Folders, "Names");
			}
			foreach (string name in folders)
			{
				CommandKeyFolder folder = new CommandKeyFolder(this, name);
				_Folders.Add(folder);
				CommandKeyBinding binding = folder.Load(category, pageName + "_" + name);
				if (binding != null)
					last = binding;
			}
			return last;
		}
		/// <summary>
		/// The bindings of this folder and of all folders below it, folder by folder.
		/// </summary>
		public CommandKeyBindingCollection ToPlainCollection()
		{
			CommandKeyBindingCollection result = new CommandKeyBindingCollection();
			AddBindingsTo(result);
			return result;
		}
		void AddBindingsTo(CommandKeyBindingCollection bindings)
		{
			bindings.AddRange(_CommandBindings);
			foreach (CommandKeyFolder folder in _Folders)
				folder.AddBindingsTo(bindings);
		}
		/// <summary>
		/// The folder names from the top folder down to this one, separated by backslashes;
		/// the top folder's own name only when includeRoot is set.
		/// </summary>
		public string GetTreePath(bool includeRoot)
		{
			if (_Parent == null)
				return includeRoot ? _Name : string.Empty;
			string parentPath = _Parent.GetTreePath(includeRoot);
			return parentPath.Length == 0 ? _Name : parentPath + "\\" + _Name;
		}
		/// <summary>
		/// The folder at a path of GetTreePath (with or without this folder's name first); null
		/// when there is none.
		/// </summary>
		public CommandKeyFolder FindFolderByPath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return this;
			string[] names = path.Split('\\');
			CommandKeyFolder folder = this;
			for (int i = names[0] == _Name ? 1 : 0; i < names.Length && folder != null; i++)
			{
				CommandKeyFolder child = null;
				foreach (CommandKeyFolder subFolder in folder._Folders)
					if (subFolder._Name == names[i])
						child = subFolder;
				folder = child;
			}
			return folder;
		}

		public string Name { get { return _Name; } }
		public string Description { get { return _Description; } }
		public bool Enabled { get { return _Enabled; } }
		public bool IsCompletelyEnabled
		{
			get { return _Enabled && (_Parent == null || _Parent.IsCompletelyEnabled); }
		}
		public ArrayList Folders { get { return _Folders; } }
		public CommandKeyBindingCollection CommandBindings { get { return _CommandBindings; } }
	}
}
