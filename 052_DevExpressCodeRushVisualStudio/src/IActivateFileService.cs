namespace DevExpress.CodeRush.VisualStudio {
	/// <summary>Brings a file's editor to the front, opening the file when it isn't open.</summary>
	public interface IActivateFileService {
		void ActivateFile(string filePath);
	}
}
