namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>The kinds of the IDE's windows.</summary>
	public enum WindowType {
		Unknown,
		Autos,
		Browser,
		CallStack,
		CodeWindow,
		ColorPalette,
		Designer,
		Document,
		DocumentOutline,
		Find,
		FindReplace,
		Immediate,
		LinkedWindowFrame,
		Locals,
		MainWindow,
		Output,
		Preview,
		Properties,
		RunningDocuments,
		SolutionExplorer,
		TaskList,
		Threads,
		Toolbox,
		ToolWindow,
		Watch,
		Other
	}
}
