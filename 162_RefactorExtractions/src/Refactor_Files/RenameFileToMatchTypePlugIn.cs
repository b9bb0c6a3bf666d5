/*
 * Offers a refactoring that renames the file holding a type to the file name suggested for that
 * type. The provider's CheckAvailability handler asks GetAvailability, which turns the refactoring
 * down unless the element is a type in an unshared, unlinked file whose base name differs from the
 * suggested one and whose target path is free. The Apply handler works out the paths with
 * GetFilePaths and then runs RenameFile inside one multi-file compound action. RenameFile renames
 * the file, rewrites matching #include directives in C++ code, renames other files of a partial
 * type and renames the paired .h/.cpp file. Every rename goes through DoRename, which pushes its
 * own undo unit.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.Collections.Generic;
using EnvDTE;
using System.IO;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Files
{
	public class RenameFileToMatchTypePlugIn : StandardPlugIn
	{
		/// <summary>
		/// Its DisplayName also names the compound action that groups all renames of one apply.
		/// </summary>
		private RefactoringProvider rpRenameFile;
		private IContainer components;

		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// InitializeComponent must run first because LoadUserInterfaceText writes to rpRenameFile.
		/// The UI texts then replace the "$"-prefixed Description and ActionHintText set there.
		/// </summary>
		public RenameFileToMatchTypePlugIn()
			: base()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		#region InitializeComponent
		/// <summary>
		/// AutoUndo is off here, and DoRename records an undo unit for each rename itself.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			rpRenameFile = new RefactoringProvider(components);
			((ISupportInitialize)rpRenameFile).BeginInit();
			((ISupportInitialize)this).BeginInit();
			rpRenameFile.ActionHintText = "$Rename File";
			rpRenameFile.AutoActivate = true;
			rpRenameFile.AutoUndo = false;
			rpRenameFile.Description = "$Renames the file and updates the project appropriately.";
			rpRenameFile.ProviderName = "Rename File to Match Type";
			rpRenameFile.Register = true;
			rpRenameFile.CheckAvailability += new CheckAvailabilityEventHandler(rpRenameFile_CheckAvailability);
			rpRenameFile.Apply += new ApplyRefactoringEventHandler(rpRenameFile_Apply);
			((ISupportInitialize)rpRenameFile).EndInit();
			((ISupportInitialize)this).EndInit();
		}
		#endregion

		public void LoadUserInterfaceText()
		{
			// Provider Hint Text:
			rpRenameFile.Description = UI.RenameFileToMatchType.Description;
			rpRenameFile.DisplayName = UI.RenameFileToMatchType.Name;
			rpRenameFile.ActionHintText = UI.RenameFileToMatchType.ActionHintText;
			// Code Issue:
			rpRenameFile.CodeIssueMessage = "Type name does not correspond to file name";
		}

		/// <summary>
		/// Reads the project item's "IsLink" property. Any exception, including a Value that is not
		/// a bool, is logged and treated as "not linked".
		/// </summary>
		private bool IsLinkedFile(ProjectItem projectItem)
		{
			if (projectItem == null)
				return false;

			try
			{
				EnvDTE.Property property = EnvDTEUtils.GetProperty(projectItem.Properties, "IsLink");
				return((property != null)&& ((bool)property.Value));
			}
			catch(Exception e)
			{
				Log.SendException(e);
			}
			return false;
		}
		
		/// <summary>
		/// The checks run in order and the first one that fails returns NotAvailable. Only a type
		/// passing every check and allowed by FileCanBeRenamed is Available.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if (ea == null)
				return RefactoringAvailability.NotAvailable;

			ITypeElement namedDeclaration = ea.Element as ITypeElement;
			if (namedDeclaration == null)
				return RefactoringAvailability.NotAvailable;
			
			if (namedDeclaration.Project == null)
				return RefactoringAvailability.NotAvailable;

			if (namedDeclaration.FirstFile == null)
				return RefactoringAvailability.NotAvailable;

			SourceFile file = namedDeclaration.FirstFile as SourceFile;
			// A file with a non-empty SharedProjectName belongs to a shared project and is
			// rejected.
			if (file == null || !string.IsNullOrEmpty(file.SharedProjectName))
				return RefactoringAvailability.NotAvailable;

			if (CodeRush.Language.IsCPlusPlus && CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2008))
				return RefactoringAvailability.NotAvailable;
			
			AccessSpecifiedElement typeDeclaration = namedDeclaration.ToLanguageElement() as AccessSpecifiedElement;
			if (typeDeclaration == null)
				return RefactoringAvailability.NotAvailable;

			string baseFileName = TypeUtils.GetBaseFileNameOfType(typeDeclaration);
			string suggestedFileName = TypeUtils.GetSuggestedFileName(namedDeclaration);
			if (baseFileName == suggestedFileName)
				return RefactoringAvailability.NotAvailable;
			// A base name with a dot after its first character, such as "Form1.Designer", is
			// rejected. A dot at index 0 does not trigger this check.
			if (baseFileName.IndexOf(".") > 0)
				return RefactoringAvailability.NotAvailable;

			if(!TypeUtils.IsValidSelection(typeDeclaration, ea.SelectionRange, ea.Caret))
				return RefactoringAvailability.NotAvailable;
			
			if(TypeUtils.IsSourceFileLinkOrHasLinked(typeDeclaration))
				return RefactoringAvailability.NotAvailable;
			
			string sourceFullPath, newFileName, newFilePath;
			GetFilePaths(typeDeclaration, out sourceFullPath, out newFileName, out newFilePath);
			// When the names differ only in case, such as "customer" and "Customer", the existence
			// check is skipped. On a case-insensitive file system it would find the source file
			// itself.
			if (baseFileName.ToUpper() != suggestedFileName.ToUpper())
			{
				if (File.Exists(newFilePath))
					return RefactoringAvailability.NotAvailable;
			}
			if (TypeUtils.FileCanBeRenamed(typeDeclaration))
				return RefactoringAvailability.Available;

			return RefactoringAvailability.NotAvailable;
		}
		/// <summary>
		/// The undo unit is added only after RenameFileInProject returns, so a rename that throws
		/// leaves no undo entry.
		/// </summary>
		private void DoRename(string projectName, string sourceFullPath, string newFileName)
		{
			CodeRush.Solution.RenameFileInProject(projectName, sourceFullPath, newFileName);
			RenamedFileInProjectUndoUnit undoUnit = new RenamedFileInProjectUndoUnit(projectName, sourceFullPath, newFileName);
			CodeRush.UndoStack.Add(undoUnit);
		}
		/// <summary>
		/// Finds the first #include whose name equals the old base name plus ".h", ignoring case,
		/// and returns one FileChange that replaces it. For example, "C:\src\Foo.cpp" renamed to
		/// "Bar.cpp" replaces an include of "Foo.h" with one of "Bar.h". An include written with a
		/// folder, such as "sub/Foo.h", does not match.
		/// </summary>
		private FileChange GetCompilerDirectiveChange(SourceFile sourceFile, string sourceFullPath, string newFileName)
		{
			if (sourceFile == null)
				return null;

			string headerFileName = Path.GetFileNameWithoutExtension(sourceFullPath);
			headerFileName = Path.ChangeExtension(headerFileName, ".h");
			CompilerDirective compilerDirectiveRootNode = sourceFile.CompilerDirectiveRootNode;
			// A file no view has parsed holds only its symbols: its directives are read from disk.
			if (compilerDirectiveRootNode == null && CodeRush.Language.Parse(sourceFile.Name) is SourceFile parsedFile)
				compilerDirectiveRootNode = parsedFile.CompilerDirectiveRootNode;
			if (compilerDirectiveRootNode == null)
				return null;
			foreach (object node in compilerDirectiveRootNode.Nodes)
			{
				IncludeDirective includeDirective = node as IncludeDirective;
				if (includeDirective != null && string.Compare(includeDirective.Name, headerFileName, true) == 0)
				{
					IncludeDirective newIncludeDirective = new IncludeDirective();
					newIncludeDirective.IsSystemFile = false;
					newIncludeDirective.Name = Path.GetFileName(Path.ChangeExtension(newFileName, ".h"));
					string newCode = CodeRush.Language.GenerateElement(newIncludeDirective);
					// The generated directive ends with a line break, which is dropped so that
					// replacing the old directive's range adds no blank line.
					newCode = CodeRush.StrUtil.RemoveLastLineTerminator(newCode);
					SourceRange range = includeDirective.Range.Clone();
					return new FileChange(sourceFile.Name, range, newCode);
				}
			}
			return null;
		}
		/// <summary>
		/// All three outputs stay empty when the type has no FileNode. For "C:\src\Old.cs" and a
		/// suggested name "Customer", newFileName is "Customer.cs" and newFilePath is
		/// "C:\src\Customer.cs".
		/// </summary>
		private void GetFilePaths(AccessSpecifiedElement typeDeclaration, out string sourceFullPath, out string newFileName, out string newFilePath)
		{
			sourceFullPath = string.Empty;
			newFileName = string.Empty;
			newFilePath = string.Empty;

			if (typeDeclaration == null || typeDeclaration.FileNode == null) 
				return;

			sourceFullPath = typeDeclaration.FileNode.FilePath;
			string newFolder = Path.GetDirectoryName(sourceFullPath);
			string extension = Path.GetExtension(Path.GetFileName(sourceFullPath));
			string suggestedFileName = TypeUtils.GetSuggestedFileName(typeDeclaration);
			newFileName = Path.ChangeExtension(suggestedFileName, extension);
			newFilePath = Path.Combine(newFolder, newFileName);
		}
		/// <summary>
		/// Receives the original path and swaps its extension to find the partner file. .cpp and .c
		/// pair with .h, and .h and .hpp pair with .cpp. The extension test is case-sensitive, so
		/// ".CPP" renames no partner.
		/// </summary>
		private void RenameAssociativeFile(string projectName, string sourceFullPath, string newFileName)
		{
			if (!CodeRush.Language.IsCPlusPlus)
				return;

			string extension = Path.GetExtension(sourceFullPath);

			if (extension == ".cpp" || extension == ".c")
			{
				sourceFullPath = Path.ChangeExtension(sourceFullPath, ".h");
				newFileName = Path.ChangeExtension(newFileName, ".h");
				if (File.Exists(sourceFullPath))
					DoRename(projectName, sourceFullPath, newFileName);
			}
			else if (extension == ".h" || extension == ".hpp")
			{
				sourceFullPath = Path.ChangeExtension(sourceFullPath, ".cpp");
				newFileName = Path.ChangeExtension(newFileName, ".cpp");
				if (File.Exists(sourceFullPath))
					DoRename(projectName, sourceFullPath, newFileName);
			}
		}
		/// <summary>
		/// Closing the compound action in finally ends the group even when one of the renames
		/// throws.
		/// </summary>
		private void RenameFile(string projectName, AccessSpecifiedElement type, string sourceFullPath, string newFileName)
		{
			ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpRenameFile.DisplayName, true);
			try
			{
				DoRename(projectName, sourceFullPath, newFileName);
				RenameIncludeDirectives(sourceFullPath, newFileName);
				RenameDependantFiles(projectName, type, sourceFullPath, newFileName);

				RenameAssociativeFile(projectName, sourceFullPath, newFileName);
			}
			finally
			{
				compoundAction.Close();
			}
		}
		/// <summary>
		/// Only partial types are handled here. A part whose name starts with the old base name
		/// keeps its suffix: with "Form1.cs" renamed to "Customer.cs", "Form1.Designer.cs" becomes
		/// "Customer.Designer.cs". The StartsWith test is case-sensitive.
		/// </summary>
		private void RenameDependantFiles(string projectName, AccessSpecifiedElement type, string sourceFullPath, string newFileName)
		{
			if (string.IsNullOrEmpty(projectName) || type == null || string.IsNullOrEmpty(sourceFullPath) || string.IsNullOrEmpty(newFileName))
				return;

			if (!type.IsPartial)
				return;

			string typeName = (type as ITypeElement).FullName;
			ITypeElement td = CodeRush.Source.FindType(typeName);

			if (td == null)
				return;

			string oldFileNameBase = Path.GetFileNameWithoutExtension(sourceFullPath);
			string newFileNameBase = Path.GetFileNameWithoutExtension(newFileName);

			foreach (ISourceFile sourceFile in td.Files)
			{
				string fileName = sourceFile.Name;
				string justFileName = Path.GetFileName(fileName);
				// A part already named newFileName is left alone.
				if (justFileName == newFileName)
					continue;
					
				if (justFileName.StartsWith(oldFileNameBase))
				{
					string newSourceFilePath = newFileNameBase + justFileName.Remove(0, oldFileNameBase.Length);
					DoRename(projectName, fileName, newSourceFilePath);
				}
			}
		}
		/// <summary>
		/// Collects one change per file of the active project, which may differ from the type's
		/// project, and applies them all in one batch.
		/// </summary>
		private void RenameIncludeDirectives(string sourceFullPath, string newFileName)
		{
			if (!CodeRush.Language.IsCPlusPlus)
				return;

			ProjectElement project = CodeRush.Source.ActiveProject;
			if (project == null)
				return;

			FileChangeCollection fileChanges = new FileChangeCollection();
			foreach (SourceFile sourceFile in project.AllFiles)
			{
				FileChange compilerDirectiveChange = GetCompilerDirectiveChange(sourceFile, sourceFullPath, newFileName);
				if (compilerDirectiveChange != null)
					fileChanges.Add(compilerDirectiveChange);
			}

			CodeRush.File.ApplyChanges(fileChanges);
		}

		private void ApplyRefactoring(AccessSpecifiedElement typeDeclaration)
		{
			if (typeDeclaration == null || typeDeclaration.FileNode == null)
				return;

			// A type without a ProjectElement is logged and nothing is renamed.
			ProjectElement project = typeDeclaration.Project as ProjectElement;
			if (project == null)
			{
				Log.SendErrorWithStackTrace("Cannot rename file because \"ProjectElement\" is null.");
				return;
			}

			string sourceFullPath, newFileName, newFilePath;
			GetFilePaths(typeDeclaration, out sourceFullPath, out newFileName, out newFilePath);
			RenameFile(project.Name, typeDeclaration, sourceFullPath, newFileName);
			// The "Type name does not correspond to file name" issue is recomputed for the active
			// document after the rename.
			CodeRush.Issues.RefreshActiveDocumentIssues();
			return;
		}

		private void rpRenameFile_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetAvailability(ea);
		}

		private void rpRenameFile_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// An element that is not an AccessSpecifiedElement arrives as null and
			// ApplyRefactoring returns without change.
			ApplyRefactoring(ea.Element as AccessSpecifiedElement);
		}
	}
}
