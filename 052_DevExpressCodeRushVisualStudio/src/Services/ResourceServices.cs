/*
 * Implements the resource service exported through MEF as a shared instance. It adds string
 * entries to .resx files of a Roslyn project, creating a new resource file when none exists, and
 * keeps the generated designer code and the workspace in sync. Each change registers an undo unit.
 * AddResourceFileUndoUnit and RemoveResourceFileUndoUnit produce each other as their reverse, and
 * ModifyResourceFileUndoUnit swaps its old and new text. File text is read and written through
 * projectHelper, which can reflect an editor buffer rather than the disk. The remaining methods
 * look up names, spans and uniqueness against the parsed resource entries.
 */
using System.Collections;
using DevExpress.CodeAnalysis.Resources;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Composition;
using System.IO;
using System.Linq;
using System.Resources;
using System.Resources.Tools;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Undo;
using DevExpress.CodeRush.Foundation.Undo;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.VisualStudio.Services {
	[Export(typeof(IResourceServices)), Shared]
	sealed class ResourceServices : IResourceServices {
		[Import]
		IResourcesProjectHelper projectHelper { get; set; }
		[Import]
		ISolutionOperationsService solutionOperationsService { get; set; }
		[Import]
		IRefactoringUndoUnitFactory UndoUnitFactory { get; set; }

		/// <summary>
		/// Disposes the reader itself, so callers must not reuse it. Keys go through ToString, and
		/// a repeated key makes Dictionary.Add throw.
		/// </summary>
		Dictionary<string, object> ReadResourceMap(ResXResourceReader reader) {
			using(reader) {
				Dictionary<string, object> result = new Dictionary<string, object>();
				foreach(DictionaryEntry item in reader) {
					result.Add(item.Key.ToString(), item.Value);
				}
				return result;
			}
		}
		/// <summary>
		/// Uses the indexer, so an existing entry with the same name is overwritten rather than
		/// rejected. Output is complete only after the writer is disposed at the end of the using
		/// block.
		/// </summary>
		void WriteResourceMap(ResXResourceWriter writer, Dictionary<string, object> resourceMap, ref string name, string value) {
			resourceMap[name] = value;
			using(writer) {
				foreach(var kv in resourceMap) {
					writer.AddResource(kv.Key, kv.Value);
				}
			}
		}
		/// <summary>
		/// Writes every entry exactly as read; the caller's StringWriter holds the final resx text
		/// only after this method returns.
		/// </summary>
		void WriteResourceMap(ResXResourceWriter writer, Dictionary<string, object> resourceMap) {
			using(writer) {
				foreach(var kv in resourceMap) {
					writer.AddResource(kv.Key, kv.Value);
				}
			}
		}
		/// <summary>
		/// Returns false without touching anything when the project is null, the value or project
		/// name is empty, or no new file path can be obtained. It returns true after the resource
		/// is written and an undo unit is registered.
		/// </summary>
		public bool AddResource(string resourceName, string value, string filePath, Project project) {
			if(project == null)
				return false;
			var solution = project.Solution;
			string projectName = project.Name;
			if(string.IsNullOrEmpty(value) || string.IsNullOrEmpty(projectName)) {
				return false;
			}
			bool isNewFile = false;
			string folder = null;
			if(filePath == null || !File.Exists(filePath)) {
				filePath = projectHelper.GetNewResourceFilePath(projectName, out folder);
				if(string.IsNullOrEmpty(filePath)) {
					return false;
				}
				isNewFile = true;
			}
			string fileName = Path.GetFileName(filePath);
			// For a new file, the document is first registered with the workspace as an additional
			// document, optionally in the helper-provided folder, before the resx content is
			// written to disk.
			if(isNewFile) {
				var newDocumentId = DocumentId.CreateNewId(project.Id);
				string[] folders = null;
				if(!string.IsNullOrEmpty(folder)) {
					folders = new string[] { folder };
				}
				var newDocument = DocumentInfo.Create(newDocumentId, fileName, folders);
				solution = solution.AddAdditionalDocument(newDocument);
				solution.Workspace.TryApplyChanges(solution);
				// No document is passed, so the name is only cleaned, not made unique; a fresh
				// file has no other entries to clash with.
				resourceName = ResXHelper.ProcessResourceName(resourceName);
				using(ResXResourceWriter writer = new ResXResourceWriter(filePath)) {
					writer.AddResource(resourceName, value);
				}
				// The custom tool is run after the writer is closed so that it sees the finished
				// file and can generate the designer code.
				projectHelper.RunCustomTool(filePath, projectName);
				// The undo unit captures the file text in its constructor, which here is the
				// just-written content used later for redo.
				var unit = new AddResourceFileUndoUnit(projectHelper, solutionOperationsService, filePath, project);
				UndoUnitFactory.RegisterUndoUnit(unit);
				return true;
			} else {
				string oldResourceFileText = projectHelper.GetResourceFileText(filePath, projectName);
				using(ResXResourceReader reader = new ResXResourceReader(new StringReader(oldResourceFileText))) {
					reader.BasePath = Path.GetDirectoryName(filePath);
					Dictionary<string, object> resourceMap = ReadResourceMap(reader);
					// resourceName is used as given, and Dictionary.Add throws if it already
					// exists, so callers need a unique name, for example from
					// GetUniqueResourceName.
					resourceMap.Add(resourceName, value);
					using(StringWriter stringWriter = new StringWriter()) {
						WriteResourceMap(new ResXResourceWriter(stringWriter), resourceMap);
						string resourceFileText = stringWriter.ToString();
						projectHelper.SetResourceFileText(resourceFileText, filePath, projectName);
						projectHelper.RunCustomTool(filePath, projectName);
						// The new text is re-read after the custom tool runs, so the undo unit
						// records what the helper actually holds rather than the locally built
						// string.
						string newText = projectHelper.GetResourceFileText(filePath, projectName);
						var unit = new ModifyResourceFileUndoUnit(projectHelper, filePath, oldResourceFileText, newText, project);
						UndoUnitFactory.RegisterUndoUnit(unit);
						return true;
					}
				}
			}
		}
		/// <summary>
		/// Requires a non-null project. Both ref parameters can change: filePath becomes the new
		/// file's path when none existed, and name becomes its cleaned form in that case. Unlike
		/// the bool overload, an existing name is overwritten, and for existing files the designer
		/// code is generated here instead of by the custom tool.
		/// </summary>
		public void AddResource(ref string name, string value, ref string filePath, Project project) {
			string projectName = project.Name;
			if(string.IsNullOrEmpty(value) || string.IsNullOrEmpty(projectName)) {
				return;
			}
			var workspace = project.Solution.Workspace;
			bool isNewFile = false;
			string folder = null;
			if(filePath == null || !File.Exists(filePath)) {
				filePath = projectHelper.GetNewResourceFilePath(projectName, out folder);
				if(string.IsNullOrEmpty(filePath)) {
					return;
				}
				isNewFile = true;
			}
			string fileName = Path.GetFileName(filePath);
			string[] warnings;
			if(isNewFile) {
				var newDocumentId = DocumentId.CreateNewId(project.Id);
				string[] folders = null;
				if(!string.IsNullOrEmpty(folder)) {
					folders = new string[] { folder };
				}
				var newDocument = DocumentInfo.Create(newDocumentId, fileName, folders);
				project.Solution.Workspace.TryApplyChanges(project.Solution.AddAdditionalDocument(newDocument));
				name = ResXHelper.ProcessResourceName(name);
				using(ResXResourceWriter writer = new ResXResourceWriter(filePath)) {
					writer.AddResource(name, value);
				}
				projectHelper.RunCustomTool(filePath, projectName);
				string newDesFilePath = GetDesignerFilePath(filePath, projectName);
				// The designer document is looked up in the workspace's current solution,
				// comparing paths case-insensitively, and its text is replaced with the file the
				// custom tool wrote, so the workspace matches the disk.
				var designerDocument = project.Solution.Workspace.CurrentSolution.Projects.FirstOrDefault(p => p.Name == projectName)
					.Documents.FirstOrDefault(d => d.FilePath.Equals(newDesFilePath, StringComparison.OrdinalIgnoreCase));
				var newSolution = workspace.CurrentSolution.WithDocumentText(designerDocument.Id, 
					SourceText.From(File.ReadAllText(newDesFilePath)));
				string desFilePath = projectHelper.GetDesignerFilePath(filePath, projectName);
				// The undo unit is registered before the updated designer text is applied to the
				// workspace.
				var unit = new AddResourceFileUndoUnit(projectHelper, solutionOperationsService, filePath, project);
				UndoUnitFactory.RegisterUndoUnit(unit);
				newSolution.Workspace.TryApplyChanges(newSolution);
				return;
			}
			string oldText = projectHelper.GetResourceFileText(filePath, projectName);
			// An open document is edited through the helper so the editor buffer receives the
			// change; otherwise the resx file is read from and rewritten on disk directly.
			if(projectHelper.IsOpenedDocument(filePath, projectName)) {
				ResXResourceReader reader = new ResXResourceReader(new StringReader(oldText));
				reader.BasePath = Path.GetDirectoryName(filePath);
				Dictionary<string, object> resourceMap = ReadResourceMap(reader);
				StringWriter stringWriter = new StringWriter();
				WriteResourceMap(new ResXResourceWriter(stringWriter), resourceMap, ref name, value);
				string resourceFileText = stringWriter.ToString();
				projectHelper.SetResourceFileText(resourceFileText, filePath, projectName);
			} else {
				ResXResourceReader reader = new ResXResourceReader(filePath);
				reader.BasePath = Path.GetDirectoryName(filePath);
				Dictionary<string, object> resourceMap = ReadResourceMap(reader);
				WriteResourceMap(new ResXResourceWriter(filePath), resourceMap, ref name, value);
			}
			// Reading the text back through the helper after either branch makes the undo unit's
			// new text agree with whichever copy was changed.
			string newText = projectHelper.GetResourceFileText(filePath, projectName);
			var textUnit = new ModifyResourceFileUndoUnit(projectHelper, filePath, oldText, newText, project);
			UndoUnitFactory.RegisterUndoUnit(textUnit);
			string projLanguage = projectHelper.GetProjectLanguage(projectName);
			var codeProvider = System.CodeDom.Compiler.CodeDomProvider.CreateProvider(projLanguage);
			string nameSpace = GetNamespaceName(filePath, project);
			// For Visual Basic, the designer namespace found in the file is replaced by
			// "My.Resources" whenever one was found.
			if(projLanguage == "VisualBasic" && !string.IsNullOrEmpty(nameSpace)) {
				nameSpace = "My.Resources";
			}
			string className = GetClassName(filePath, project);
			// The resource text is re-read after the write so the generated class includes the
			// entry just added.
			ResXResourceReader resReader = new ResXResourceReader(new StringReader(projectHelper.GetResourceFileText(filePath, projectName)));
			resReader.BasePath = Path.GetDirectoryName(filePath);
			// The true argument requests an internal class; warnings from the builder are
			// collected but not examined.
			var compileUnit = StronglyTypedResourceBuilder.Create(ReadResourceMap(resReader), className, nameSpace, codeProvider, true, out warnings);
			string designerFilePath = GetDesignerFilePath(filePath, projectName);
			// The designer file is overwritten as UTF-8, and its text is then pushed into the
			// workspace so the open solution reflects the regenerated code.
			using(var writer = new StreamWriter(designerFilePath, false, Encoding.UTF8)) {
				codeProvider.GenerateCodeFromCompileUnit(compileUnit, writer, new System.CodeDom.Compiler.CodeGeneratorOptions());
			}
			Document doc = project.Documents.FirstOrDefault(d => d.FilePath.Equals(designerFilePath, StringComparison.OrdinalIgnoreCase));
			Solution updatedSolution = workspace.CurrentSolution.WithDocumentText(doc.Id, 
				SourceText.From(File.ReadAllText(designerFilePath)));
			updatedSolution.Workspace.TryApplyChanges(updatedSolution);
		}
		/// <summary>
		/// Finds the designer document by exact, case-sensitive path equality and blocks on the
		/// async syntax and semantic calls. It returns the full name of the first namespace
		/// declared in document order, or an empty string when there is no document or namespace.
		/// </summary>
		string GetNamespaceName(string filePath, Project project) {
			string designerFilePath = GetDesignerFilePath(filePath, project.Name);
			var document = project.Documents.FirstOrDefault(d => string.Equals(d.FilePath, designerFilePath));
			if(document == null) {
				return string.Empty;
			}
			var rootNode = document.GetSyntaxRootAsync().GetAwaiter().GetResult();
			var model = document.GetSemanticModelAsync().GetAwaiter().GetResult();
			foreach(var syntaxnode in rootNode.DescendantNodes()) {
				ISymbol symbol = model.GetDeclaredSymbol(syntaxnode);
				if(symbol != null && symbol.Kind == SymbolKind.Namespace) {
					return symbol.GetFullName(false, false);
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Returns the simple name of the first type declared in the designer document in document
		/// order, normally the outermost resource class, or an empty string.
		/// </summary>
		string GetClassName(string filePath, Project project) {
			string designerFilePath = GetDesignerFilePath(filePath, project.Name);
			Document document = project.Documents.FirstOrDefault(d => string.Equals(d.FilePath, designerFilePath));
			if(document == null) {
				return string.Empty;
			}
			var rootNode = document.GetSyntaxRootAsync().GetAwaiter().GetResult();
			var model = document.GetSemanticModelAsync().GetAwaiter().GetResult();
			foreach(var syntaxnode in rootNode.DescendantNodes()) {
				ISymbol symbol = model.GetDeclaredSymbol(syntaxnode);
				if(symbol != null && symbol.Kind == SymbolKind.NamedType) {
					return symbol.Name;
				}
			}
			return string.Empty;
		}
		public Task<IReadOnlyList<ResourceInfo>> GetResourceFileInfos(string projectName, CancellationToken token) {
			return projectHelper.GetResourceFiles(projectName, token);
		}

		public string GetDesignerFilePath(string resourceFilePath, string projectName) {
			return projectHelper.GetDesignerFilePath(resourceFilePath, projectName);
		}
		/// <summary>
		/// Parses the resx text as a Visual Basic XML literal and finds the "data" start tag whose
		/// "name" attribute text equals resourceName. It returns the span of that text within the
		/// resource file, or an empty span at 0 when the text is empty or no entry matches.
		/// </summary>
		public TextSpan GetResourceNameSpan(string filePath, string projectName, string resourceName) {
			string resourceText = projectHelper.GetResourceFileText(filePath, projectName);
			if(string.IsNullOrEmpty(resourceText))
				return new TextSpan();
			var node = SyntaxFactory.ParseExpression(resourceText, 0, true);
			foreach(var n in node.DescendantNodes()) {
				if(n.IsKind(SyntaxKind.XmlElementStartTag)) {
					XmlElementStartTagSyntax xmlNode = n as XmlElementStartTagSyntax;
					if(xmlNode.Name.ToString() != "data") {
						continue;
					}
					for(int i = 0; i < xmlNode.Attributes.Count; ++i) {
						XmlAttributeSyntax attribute = xmlNode.Attributes[i] as XmlAttributeSyntax;
						if(attribute.Name.ToString() != "name") {
							continue;
						}
						// Attribute values that are not quoted strings, such as embedded
						// expressions, cannot hold a resource name and are skipped.
						XmlStringSyntax stringValue = attribute.Value as XmlStringSyntax;
						if(stringValue == null) {
							continue;
						}
						if(stringValue.TextTokens.ToString() == resourceName) {
							return stringValue.TextTokens.Span;
						}
					}
				}
			}
			return new TextSpan();
		}
		/// <summary>
		/// Cleans the value into a name without any uniqueness check, since no document is passed.
		/// </summary>
		public string GetResourceNameFromValue(string value) {
			return ResXHelper.ProcessResourceName(value);
		}
		/// <summary>
		/// Returns baseName unchanged when any argument is empty or the file is not on disk.
		/// Otherwise the current text is read through the helper, so unsaved editor changes count,
		/// and the first free numeric suffix is appended, giving "Title2" when "Title" and "Title1"
		/// exist.
		/// </summary>
		public string GetUniqueResourceName(string baseName, string filePath, string projectName) {
			if(string.IsNullOrEmpty(baseName) || string.IsNullOrEmpty(projectName) || string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) {
				return baseName;
			}
			ResXResourceReader reader = new ResXResourceReader(new StringReader(projectHelper.GetResourceFileText(filePath, projectName)));
			reader.BasePath = Path.GetDirectoryName(filePath);
			Dictionary<string, object> resourceMap = ReadResourceMap(reader);
			return ResXHelper.GetUniqueName(baseName, resourceMap.Keys.ToList());
		}
		/// <summary>
		/// An empty name is never unique, and a missing file or project counts as unique. Names are
		/// compared ordinally, so "title" and "Title" are treated as different.
		/// </summary>
		public bool IsUniqueResourceName(string name, string filePath, string projectName) {
			if(string.IsNullOrEmpty(name)) {
				return false;
			}
			if(string.IsNullOrEmpty(projectName) || string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) {
				return true;
			}
			ResXResourceReader reader = new ResXResourceReader(new StringReader(projectHelper.GetResourceFileText(filePath, projectName)));
			reader.BasePath = Path.GetDirectoryName(filePath);
			Dictionary<string, object> resourceMap = ReadResourceMap(reader);
			foreach(string key in resourceMap.Keys) {
				if(string.CompareOrdinal(name, key) == 0) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// folder is empty unless the helper sets it, and a null path from the helper becomes an
		/// empty string.
		/// </summary>
		public string GetNewResourceFileName(string projectName, out string folder) {
			folder = string.Empty;
			if(string.IsNullOrEmpty(projectName)) {
				return string.Empty;
			}
			return projectHelper.GetNewResourceFilePath(projectName, out folder) ?? string.Empty;
		}

		/// <summary>
		/// Undoes the creation of a resource file by removing the designer and resx files from the
		/// project and deleting both from disk. The text captured at construction lets the reverse
		/// unit recreate the file.
		/// </summary>
		sealed class AddResourceFileUndoUnit : UndoUnit {
			readonly IResourcesProjectHelper resourcesProjectHelper;
			readonly ISolutionOperationsService solutionOperationsService;
			readonly string filePath;
			readonly string text;
			readonly Project project;
			public AddResourceFileUndoUnit(IResourcesProjectHelper resourcesProjectHelper, ISolutionOperationsService solutionOperationsService, string filePath, Project project) {
				this.filePath = filePath;
				this.resourcesProjectHelper = resourcesProjectHelper;
				this.solutionOperationsService = solutionOperationsService;
				// The text is read when the unit is constructed, so it must be created after the
				// new file's content has been written.
				this.text = resourcesProjectHelper.GetResourceFileText(filePath, project.Name);
				this.project = project;
			}
			protected override string Description {
				get { return "Add resource file"; }
			}
			protected override void Execute() {
				string desFilePath = resourcesProjectHelper.GetDesignerFilePath(filePath, project.Name);
				solutionOperationsService.RemoveFileFromProject(project.FilePath, desFilePath, false);
				solutionOperationsService.RemoveFileFromProject(project.FilePath, filePath, false);
				if(File.Exists(filePath)) {
					File.Delete(filePath);
				}
				if(File.Exists(desFilePath)) {
					File.Delete(desFilePath);
				}
			}
			protected override UndoUnit ReverseUnit() {
				return new RemoveResourceFileUndoUnit(resourcesProjectHelper, solutionOperationsService, filePath, text, project);
			}
		}
		/// <summary>
		/// Redoes a file addition by rewriting the captured text, adding the file back to the
		/// project and rerunning the custom tool to regenerate the designer code.
		/// </summary>
		sealed class RemoveResourceFileUndoUnit : UndoUnit {
			readonly IResourcesProjectHelper resourcesProjectHelper;
			readonly ISolutionOperationsService solutionOperationsService;
			readonly string filePath;
			readonly string text;
			readonly Project project;
			public RemoveResourceFileUndoUnit(IResourcesProjectHelper resourcesProjectHelper, ISolutionOperationsService solutionOperationsService, string filePath, string text, Project project) {
				this.filePath = filePath;
				this.resourcesProjectHelper = resourcesProjectHelper;
				this.solutionOperationsService = solutionOperationsService;
				this.project = project;
				this.text = text;
			}
			protected override string Description {
				get { return "Remove resource file"; }
			}
			protected override void Execute() {
				File.WriteAllText(filePath, text);
				solutionOperationsService.AddFileToProject(project.FilePath, filePath, false);
				resourcesProjectHelper.RunCustomTool(filePath, project.Name);
			}
			protected override UndoUnit ReverseUnit() {
				// The reverse unit recaptures the file text from the helper at this point rather
				// than reusing the stored text.
				return new AddResourceFileUndoUnit(resourcesProjectHelper, solutionOperationsService, filePath, project);
			}
		}
		/// <summary>
		/// Undoes an edit by restoring oldText and regenerating the designer code. ReverseUnit
		/// swaps the two texts, so repeated undo and redo alternate between the same two versions.
		/// </summary>
		sealed class ModifyResourceFileUndoUnit : UndoUnit {
			readonly IResourcesProjectHelper resourcesProjectHelper;
			readonly string filePath;
			readonly string oldText;
			readonly string newText;
			readonly Project project;
			public ModifyResourceFileUndoUnit(IResourcesProjectHelper resourcesProjectHelper, string filePath, string oldText, string newText, Project project) {
				this.filePath = filePath;
				this.resourcesProjectHelper = resourcesProjectHelper;
				this.project = project;
				this.oldText = oldText;
				this.newText = newText;
			}
			protected override string Description {
				get { return "Modify resource file"; }
			}
			protected override void Execute() {
				resourcesProjectHelper.SetResourceFileText(oldText, filePath, project.Name);
				resourcesProjectHelper.RunCustomTool(filePath, project.Name);
			}
			protected override UndoUnit ReverseUnit() {
				return new ModifyResourceFileUndoUnit(resourcesProjectHelper, filePath, newText, oldText, project);
			}
		}
	}
}
