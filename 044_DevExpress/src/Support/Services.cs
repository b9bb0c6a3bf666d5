using System;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Runs calls on the thread that owns the IDE's windows.
	/// </summary>
	public interface ISynchronizationService {
		bool InvokeRequired { get; }
		IAsyncResult BeginInvoke(Delegate method, params object[] args);
	}

	/// <summary>
	/// The host's registry of reference searchers; the parser only checks that one is registered.
	/// </summary>
	public interface ISearcherService {
	}

	/// <summary>
	/// Keeps the files of a project that are not open, and parses them on demand.
	/// </summary>
	public interface ISourceFileManager {
		ISourceFile GetParsedFile(ISourceFile proxy, bool bindComments);
		ISourceFile GetParsedFile(ISourceFile proxy, ParsingMode mode);

		SourceFile AddDiskFile(SourceFile file);
		SourceFile AddDiskFile(string path);
		SourceFile[] AddDiskFiles(string[] files);
		void RemoveDiskFile(string path);
		void RenameDiskFile(string oldPath, string newPath);
		SourceFile FindDiskFile(string path);
		SourceFile FindDiskFile(SourceFile file);
		bool ContainsFile(string path);
		SourceFile AddDiscFile(string path);
		SourceFile[] AddDiscFiles(string[] files);
		SourceFile FindDiscFile(string path);
		SourceFile FindDiscFile(SourceFile file);
		void RemoveDiscFile(string path);
		void RenameDiscFile(string oldPath, string newPath);
		NodeList DiscFiles { get; }
		ILanguageService LanguageService { get; }
		NodeList DiskFiles { get; }
	}
}
