/*
 * Bridges resource-editing features to Visual Studio: it finds projects and project items through
 * the automation model (EnvDTE) and reads project facts from the Roslyn solution of the active
 * project. A project is identified by name, and a file by a case-insensitive path match. Text of a
 * resource file goes through the open editor buffer when the file is open in that project, and
 * through the disk otherwise. New resource file paths are chosen from the project folder plus a
 * language- or web-specific subfolder. Existing resource files are found by scanning project
 * documents for generated designer classes and pairing each with a sibling .resx.
 */
using DevExpress.CodeAnalysis.Resources;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio;
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;
using DevExpress.CodeRush.VisualStudio.Utils;
using Microsoft.CodeAnalysis.Text;
namespace DevExpress.CodeAnalysis.Resources
{
	[Export(typeof(IResourcesProjectHelper))]
	[Shared]
	sealed class ResourceProjectHelper : IResourcesProjectHelper
	{
		/// <summary>
		/// Subfolders used for new resource files in C# and Visual Basic projects, and the default
		/// file name that GetUniqueResourceFileName numbers when it is already taken.
		/// </summary>
		const string STR_CSPropertiesFolder = "Properties";
		const string STR_VBPropertiesFolder = "My Project";
		const string STR_ResourceFileName = "Resources.resx";
		EnvDTE.ProjectItem FindProjectItem(EnvDTE.Project project, string resourceFilePath)
		{
			return FindProjectItem(project.ProjectItems, resourceFilePath);
		}
		/// <summary>
		/// Depth-first search through items and their nested items, comparing only the first file
		/// name of each item case-insensitively; returns the first match in tree order, or null.
		/// </summary>
		EnvDTE.ProjectItem FindProjectItem(EnvDTE.ProjectItems items, string resourceFilePath)
		{
			foreach (EnvDTE.ProjectItem item in items)
				if(string.Equals(item.FileNames[0], resourceFilePath, StringComparison.OrdinalIgnoreCase))
					return item;
				else
				{
					EnvDTE.ProjectItem result = FindProjectItem(item.ProjectItems, resourceFilePath);
					if(result != null)
						return result;
				}
			return null;
		}
		/// <summary>
		/// Returns null when no solution is open or no project matches; the visited set is shared
		/// across the whole search so each project is examined at most once.
		/// </summary>
		EnvDTE.Project GetProject(string projectName)
		{
			var solution = VsService.DTE.Solution;
			if(solution == null)
				return null;
			HashSet<EnvDTE.Project> visited = new HashSet<EnvDTE.Project>();
			return GetProject(projectName, solution.Projects, visited);
		}
		EnvDTE.Project GetProject(string projectName, EnvDTE.Projects projects, HashSet<EnvDTE.Project> visited)
		{
			if(projects == null)
				return null;
			foreach (EnvDTE.Project p in projects)
				if(visited.Add(p))
				{
					// The name must match exactly (ordinal, case-sensitive), and a matching entry
					// with an empty FileName is not returned, but its children are still searched.
					if(p.Name == projectName && !string.IsNullOrEmpty(p.FileName))
						return p;
					EnvDTE.Project result = GetSubProject(projectName, p, visited);
					if(result != null)
						return result;
				}
			return null;
		}
		/// <summary>
		/// Looks only at the SubProject of each direct item of the parent, then recurses into that
		/// sub-project, so projects nested below plain folders are not reached here.
		/// </summary>
		EnvDTE.Project GetSubProject(string projectName, EnvDTE.Project parent, HashSet<EnvDTE.Project> visited)
		{
			if(parent.ProjectItems == null)
				return null;
			foreach (EnvDTE.ProjectItem item in parent.ProjectItems)
			{
				EnvDTE.Project sub = item.SubProject;
				if(sub == null || !visited.Add(sub))
					continue;
				if(sub.Name == projectName && !string.IsNullOrEmpty(sub.FileName))
					return sub;
				EnvDTE.Project result = GetSubProject(projectName, sub, visited);
				if(result != null)
					return result;
			}
			return null;
		}
		[Import]
		IVsServices VsService { get; set; }
		[Import]
		internal IActiveContextServices ActiveContextService { get; set; }
		[Import]
		ITextDocumentServices TextDocumentServices { get; set; }
		/// <summary>
		/// Sets the item's custom tool property and runs it through the late-bound item object; any
		/// failure, including an unknown project or file, ends in the empty catch and is ignored.
		/// </summary>
		public void RunCustomTool(string filePath, string projectName)
		{
			EnvDTE.Project project = GetProject(projectName);
			try
			{
				EnvDTE.ProjectItem projectItem = FindProjectItem(project, filePath);
				projectItem.Properties.Item("CustomTool").Value = "ResXFileCodeGenerator";
				dynamic vsproject = projectItem.Object;
				vsproject.RunCustomTool();
			}
			catch { }
		}
		/// <summary>
		/// An open editor buffer wins over the file on disk, so unsaved edits are returned; null is
		/// returned only when the file is not open and cannot be read.
		/// </summary>
		public string GetResourceFileText(string filePath, string projectName)
		{
			foreach (ITextDocument document in TextDocumentServices.GetAllOpenedDocuments())
				if(document.GetProject()?.Name == projectName && string.Equals(document.FilePath, filePath, StringComparison.OrdinalIgnoreCase))
					return document.TextBuffer.GetText();
			try
			{
				return File.ReadAllText(filePath);
			}
			catch { }
			return null;
		}
		public void SetResourceFileText(string text, string filePath, string projectName)
		{
			foreach (ITextDocument document in TextDocumentServices.GetAllOpenedDocuments())
				if(document.GetProject()?.Name == projectName && string.Equals(document.FilePath, filePath, StringComparison.OrdinalIgnoreCase))
				{
					// The whole current length is replaced in one edit, so the buffer ends up
					// holding exactly the new text while staying open in the editor.
					int length = document.TextBuffer.GetText().Length;
					using (ITextEdit edit = document.TextBuffer.CreateEdit(this))
					{
						edit.Replace(0, length, text);
						edit.Apply();
					}
					return;
				}
			// Reached only when no open document matches the project and path, so the file is
			// written to disk directly.
			File.WriteAllText(filePath, text);
		}
		public bool IsOpenedDocument(string documentPath, string projectName)
		{
			foreach (ITextDocument document in TextDocumentServices.GetAllOpenedDocuments())
				if(document.GetProject()?.Name == projectName && string.Equals(document.FilePath, documentPath, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
		/// <summary>
		/// Uses the Roslyn solution of the active project, not EnvDTE; returns an empty string when
		/// there is no active project or no project with that name.
		/// </summary>
		string GetProjectFilePath(string projectName)
		{
			var project = ActiveContextService.GetActiveProject()?.Solution.Projects.FirstOrDefault(p => p.Name == projectName);
			if(project != null)
				return project.FilePath;
			return string.Empty;
		}
		/// <summary>
		/// Roslyn reports "Visual Basic", which is mapped to "VisualBasic"; every other language
		/// string, such as "C#", passes through unchanged.
		/// </summary>
		public string GetProjectLanguage(string projectName)
		{
			var project = ActiveContextService.GetActiveProject()?.Solution.Projects.FirstOrDefault(p => p.Name == projectName);
			if(project == null)
				return string.Empty;
			string language = project.Language;
			if(language == "Visual Basic")
				return "VisualBasic";
			return language;
		}
		static string GetGlobalResourcesFolderPath(EnvDTE.Project project)
		{
			if(project == null)
				return string.Empty;
			string folder;
			if(EnvDTEUtils.IsWebProject(project))
				folder = project.FileName;
			else
				folder = Path.GetDirectoryName(project.FileName);
			return Path.Combine(folder, "App_GlobalResources");
		}
		string GetRoslynProjectLanguage(string projectName)
		{
			var solution = ActiveContextService.GetActiveProject()?.Solution;
			if(solution == null)
				return string.Empty;
			var project = solution.Projects.FirstOrDefault(p => p.Name == projectName);
			if(project == null)
				return string.Empty;
			return project.Language;
		}
		/// <summary>
		/// The EnvDTE lookup must succeed first, and the file path then comes from Roslyn; folder
		/// receives the subfolder name relative to the project directory, or stays empty when the
		/// resource is placed in the project directory itself.
		/// </summary>
		public string GetNewResourceFilePath(string projectName, out string folder)
		{
			folder = string.Empty;
			EnvDTE.Project project = GetProject(projectName);
			if(project == null)
				return null;
			string projectFilePath = GetProjectFilePath(project.Name);
			if(string.IsNullOrEmpty(projectFilePath))
				return null;
			string directoryName = Path.GetDirectoryName(projectFilePath);
			// Web projects use App_GlobalResources only if that folder already exists; otherwise
			// the project directory is used.
			if(EnvDTEUtils.IsWebProject(project))
			{
				string resourcesPath = Path.Combine(directoryName, "App_GlobalResources");
				if(Directory.Exists(resourcesPath))
				{
					directoryName = resourcesPath;
					folder = "App_GlobalResources";
				}
			}
			else
			{
				// Languages other than C# and Visual Basic leave subFolder empty, so resourcesPath
				// equals the project directory and the file goes there.
				string language = GetRoslynProjectLanguage(projectName);
				string subFolder = string.Empty;
				if (language == "C#")
					subFolder = STR_CSPropertiesFolder;
				else if (language == "Visual Basic")
					subFolder = STR_VBPropertiesFolder;
				string resourcesPath = Path.Combine(directoryName, subFolder);
				if(Directory.Exists(resourcesPath))
				{
					directoryName = resourcesPath;
					folder = subFolder;
				}
			}
			return Path.Combine(directoryName, GetUniqueResourceFileName(STR_ResourceFileName, directoryName));
		}
		/// <summary>
		/// Returns a full path, not just a name. Example: if Resources.resx exists but
		/// Resources1.resx does not, it returns directoryName\Resources1.resx.
		/// </summary>
		string GetUniqueResourceFileName(string baseName, string directoryName)
		{
			string path = Path.Combine(directoryName, baseName);
			if(!File.Exists(path))
				return path;
			string extension = Path.GetExtension(baseName);
			string baseWithoutExt = Path.GetFileNameWithoutExtension(baseName);
			// Tries the suffixes 1 through 999; if every one is taken, an empty string is
			// returned.
			for(int i = 1; i < 1000; i++)
			{
				path = Path.Combine(directoryName, baseWithoutExt + i + extension);
				if(!File.Exists(path))
					return path;
			}
			return string.Empty;
		}
		/// <summary>
		/// Returns the file of the first item nested under the resource file's project item, or an
		/// empty string when the project or item is missing or has no nested items.
		/// </summary>
		public string GetDesignerFilePath(string resourceFilePath, string projectName)
		{
			EnvDTE.Project project = GetProject(projectName);
			if(project == null)
				return string.Empty;
			EnvDTE.ProjectItem projectItem = FindProjectItemByPath(project, resourceFilePath);
			if (projectItem != null && projectItem.ProjectItems.Count != 0)
				return projectItem?.ProjectItems?.Item(1)?.FileNames[0];
			return string.Empty;
		}
		EnvDTE.ProjectItem FindProjectItemByPath(EnvDTE.Project project, string resourceFilePath)
		{
			return FindProjectItemByPath(project.ProjectItems, resourceFilePath);
		}
		EnvDTE.ProjectItem FindProjectItemByPath(EnvDTE.ProjectItems items, string resourceFilePath)
		{
			foreach (EnvDTE.ProjectItem item in items)
				if(string.Equals(item.FileNames[0], resourceFilePath, StringComparison.OrdinalIgnoreCase))
					return item;
				else
				{
					EnvDTE.ProjectItem result = FindProjectItemByPath(item.ProjectItems, resourceFilePath);
					if(result != null)
						return result;
				}
			return null;
		}
		Project GetRoslynProject(string projectName)
		{
			IActiveContextServices contextService = ActiveContextService;
			if(contextService == null)
				return null;
			Project project = contextService.GetActiveProject();
			if(project == null)
				return null;
			return project.Solution.Projects.FirstOrDefault(p => p.Name == projectName);
		}
		/// <summary>
		/// Only documents whose name without extension ends in ".Designer" are parsed, and only
		/// those that pass IsDesignerDocument and have a .resx beside them are reported.
		/// </summary>
		public async System.Threading.Tasks.Task<IReadOnlyList<ResourceInfo>> GetResourceFiles(string projectName, CancellationToken token)
		{
			List<ResourceInfo> result = new List<ResourceInfo>();
			Microsoft.CodeAnalysis.Project proj = GetRoslynProject(projectName);
			if(proj == null)
				return await System.Threading.Tasks.Task.FromResult(result.AsReadOnly()).ConfigureAwait(false);
			var documents = proj.Documents;
			foreach (Document doc in documents)
			{
				string designerFilePath = doc.FilePath;
				string designerFileName = Path.GetFileName(designerFilePath);
				string folder = Path.GetDirectoryName(designerFilePath);
				string fileNameWithoutExt = Path.GetFileNameWithoutExtension(designerFileName);
				if(fileNameWithoutExt.EndsWith(".Designer", StringComparison.OrdinalIgnoreCase))
				{
					var root = await doc.GetSyntaxRootAsync(token).ConfigureAwait(false);
					var semantic = await doc.GetSemanticModelAsync(token).ConfigureAwait(false);
					if(IsDesignerDocument(root, semantic, token))
					{
						// Example: "Strings.Designer.cs" gives fileNameWithoutExt
						// "Strings.Designer", which becomes "Strings" and then "Strings.resx" in
						// the same folder.
						string resxFileName = fileNameWithoutExt.Remove(fileNameWithoutExt.Length - ".Designer".Length, ".Designer".Length) + ".resx";
						string resxPath = Path.Combine(folder, resxFileName);
						if(File.Exists(resxPath))
							result.Add(new ResourceInfo(resxFileName, resxPath, designerFilePath));
					}
				}
			}
			return result.AsReadOnly();
		}
		/// <summary>
		/// Only the first class or module declared in the tree, in document order, is checked; a
		/// module is how Visual Basic declares such a type.
		/// </summary>
		bool IsDesignerDocument(SyntaxNode node, SemanticModel semantic, CancellationToken token)
		{
			if(node == null || semantic == null)
				return false;
			INamedTypeSymbol designerSymbol = null;
			var nodes = node.DescendantNodes();
			foreach (SyntaxNode n in nodes)
			{
				ISymbol symbol = semantic.GetDeclaredSymbol(n, token);
				if(symbol != null && symbol.Kind == SymbolKind.NamedType)
				{
					INamedTypeSymbol namedTypeSymbol = symbol as INamedTypeSymbol;
					if(namedTypeSymbol.TypeKind == TypeKind.Class || namedTypeSymbol.TypeKind == TypeKind.Module)
					{
						designerSymbol = namedTypeSymbol;
						break;
					}
				}
			}
			if(designerSymbol == null)
				return false;
			// The type must carry a CompilerGenerated attribute, and the first GeneratedCode
			// attribute with a non-empty first argument decides the result by exact comparison
			// with the strongly typed resource builder's name.
			var attributes = designerSymbol.GetAttributes();
			if(!attributes.Any(a => a.AttributeClass?.Name == "CompilerGeneratedAttribute"))
				return false;
			for(int i = 0; i < attributes.Length; i++)
			{
				var attr = attributes[i];
				if(attr.AttributeClass?.Name != "GeneratedCodeAttribute")
					continue;
				if(attr.ConstructorArguments.Length == 0)
					continue;
				string attrArgValue = attr.ConstructorArguments[0].Value?.ToString();
				if(string.IsNullOrEmpty(attrArgValue))
					continue;
				return "System.Resources.Tools.StronglyTypedResourceBuilder" == attrArgValue;
			}
			return false;
		}
	}
}
