namespace DevExpress.CodeAnalysis {
	/// <summary>Adds files to the solution's projects and takes them out, each as one step the user can undo when asked.</summary>
	public interface ISolutionOperationsService {
		bool AddFileToProject(string projectFilePath, string filePath, bool withUndo = false);
		/// <summary>Adds the file to the project that holds a file of a shared project.</summary>
		bool AddFileToSharedProject(string projectFilePath, string fileFromSharedProject, string fileToAdd, bool withUndo = false);
		bool RemoveFileFromProject(string projectFilePath, string filePath, bool withUndo = false);
	}
}
