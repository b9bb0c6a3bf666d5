namespace DevExpress.CodeRush.VisualStudio.Utils {
	/// <summary>What is added to a project: a file or a directory.</summary>
	enum AddItemType {
		File,
		Directory
	}

	/// <summary>How an item leaves a project: deleted from the disk too, or only excluded from the project.</summary>
	enum ProjectItemOperation {
		Delete,
		Exclude
	}
}
