using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Resources {
	/// <summary>
	/// A project's resource files (.resx) as the refactorings that move strings to resources use them: adding an entry
	/// (in a new file when the project has none), unique entry names, an entry's place in the file, the files a project
	/// holds (implemented over the IDE's projects by 052).
	/// </summary>
	public interface IResourceServices {
		bool AddResource(string resourceName, string value, string filePath, Project project);
		void AddResource(ref string name, string value, ref string filePath, Project project);
		Task<IReadOnlyList<ResourceInfo>> GetResourceFileInfos(string projectName, CancellationToken token);
		string GetDesignerFilePath(string resourceFilePath, string projectName);
		TextSpan GetResourceNameSpan(string filePath, string projectName, string resourceName);
		string GetResourceNameFromValue(string value);
		string GetUniqueResourceName(string baseName, string filePath, string projectName);
		bool IsUniqueResourceName(string name, string filePath, string projectName);
		string GetNewResourceFileName(string projectName, out string folder);
	}

	/// <summary>
	/// What the resource services ask of the IDE's project system about a project's resource files: their text (an open
	/// editor's first), the designer file that the resource generator writes, running that generator, and where a new
	/// resource file goes.
	/// </summary>
	public interface IResourcesProjectHelper {
		void RunCustomTool(string filePath, string projectName);
		string GetResourceFileText(string filePath, string projectName);
		void SetResourceFileText(string text, string filePath, string projectName);
		bool IsOpenedDocument(string documentPath, string projectName);
		string GetProjectLanguage(string projectName);
		string GetNewResourceFilePath(string projectName, out string folder);
		string GetDesignerFilePath(string resourceFilePath, string projectName);
		Task<IReadOnlyList<ResourceInfo>> GetResourceFiles(string projectName, CancellationToken token);
	}

	/// <summary>A resource file of a project: its name, its path and the path of its designer (generated code) file.</summary>
	public class ResourceInfo {
		public ResourceInfo(string fileName, string filePath, string designerFilePath) {
			FileName = fileName;
			FilePath = filePath;
			DesignerFilePath = designerFilePath;
		}
		public string FileName { get; }
		public string FilePath { get; }
		public string DesignerFilePath { get; }
	}
}
