using System.Collections.Generic;

namespace DevExpress.CodeRush.Foundation.Navigation.QuickFileNav {
	/// <summary>A file of a project that quick file navigation offers: its name, path, project and the folders it is in.</summary>
	public class FileNavigationLocationInfo {
		string[] folders = new string[0];

		public FileNavigationLocationInfo(string name, string filePath, string projectName, string projectFileName) {
			Name = name;
			FilePath = filePath;
			ProjectName = projectName;
			ProjectFileName = projectFileName;
		}
		public string Name { get; }
		public string FilePath { get; }
		public string ProjectName { get; }
		public string ProjectFileName { get; }
		/// <summary>The folders of the project that hold the item, outermost first.</summary>
		public IReadOnlyList<string> Folders => folders;
		public void SetFolders(IEnumerable<string> parentFolders) {
			folders = new List<string>(parentFolders).ToArray();
		}
	}

	/// <summary>A folder of a project, as quick file navigation offers it.</summary>
	public class FileNavigationFolderLocationInfo : FileNavigationLocationInfo {
		public FileNavigationFolderLocationInfo(string name, string filePath, string projectName, string projectFileName)
			: base(name, filePath, projectName, projectFileName) {
		}
	}

	/// <summary>A project file, as quick file navigation offers it.</summary>
	public class FileNavigationProjectLocationInfo : FileNavigationLocationInfo {
		public FileNavigationProjectLocationInfo(string name, string filePath, string projectName, string projectFileName)
			: base(name, filePath, projectName, projectFileName) {
		}
	}
}
