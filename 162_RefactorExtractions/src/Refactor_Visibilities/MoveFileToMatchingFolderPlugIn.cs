/*
 * Offers a refactoring that moves a source file into a folder that matches its namespace.
 * CheckAvailability runs only after a solution has been parsed, and it accepts a caret on the name
 * of the file's single top-level namespace when that namespace holds no partial types. Apply
 * builds the target folder from the project folder plus the namespace, with the root or default
 * namespace prefix stripped and dots turned into directory separators. It then adds the folder to
 * the project if needed, and copies, re-registers and deletes the file inside one compound undo
 * action.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Visibilities
{
    /// <summary>
    /// Summary description for MoveFileToMatchingFolderPlugIn.
    /// </summary>
    public class MoveFileToMatchingFolderPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Provider whose CheckAvailability and Apply events are wired to the handlers below in
        /// InitializeComponent.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpMoveFileToMatchFolder;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set on SolutionParsed and cleared after the solution closes; while false,
        /// CheckAvailability leaves ea.Available untouched.
        /// </summary>
        private bool _CanStartRefactoring;

        public MoveFileToMatchingFolderPlugIn()
        {
            // InitializeComponent must run first, because LoadUserInterfaceText writes to
            // rpMoveFileToMatchFolder, which only InitializeComponent creates.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            // Subscribed here and removed in FinalizePlugIn, so the flag stops being set once the
            // plug-in is finalized.
            EventNexus.SolutionParsed += EventNexus_SolutionParsed;
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            EventNexus.SolutionParsed -= EventNexus_SolutionParsed;

            base.FinalizePlugIn();
        }
        #endregion

        #region UI Text Localization
        public void LoadUserInterfaceText() {
            // Replaces the texts set in InitializeComponent with those from the UI resource class,
            // including a CodeIssueMessage in place of the null set there.
            rpMoveFileToMatchFolder.DisplayName = DevExpress.Refactor.Core.UI.MoveFileToMatchingFolder.Name;
            rpMoveFileToMatchFolder.Description = DevExpress.Refactor.Core.UI.MoveFileToMatchingFolder.Description;
            rpMoveFileToMatchFolder.ActionHintText = DevExpress.Refactor.Core.UI.MoveFileToMatchingFolder.ActionHintText;
            rpMoveFileToMatchFolder.CodeIssueMessage = "Namespace name does not correspond to folder structure";
        }
        #endregion
        #region ZenmeRix-generated code...
        #region InitializeComponent
        private void InitializeComponent() 
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameNamespaceToMatchFolderStructurePlugIn)); //Resource for 16x16 px image, use this if your provider shows in multiple menus
            this.rpMoveFileToMatchFolder = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveFileToMatchFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // rpMoveFileToMatchFolder
            //
            this.rpMoveFileToMatchFolder.ActionHintText = "Move File to Matching Folder";
            this.rpMoveFileToMatchFolder.ApplicationSphere.CodeMoving = false;
            this.rpMoveFileToMatchFolder.ApplicationSphere.CodeSimplification = false;
            this.rpMoveFileToMatchFolder.ApplicationSphere.MemberSignature = false;
            this.rpMoveFileToMatchFolder.AutoActivate = true;
            this.rpMoveFileToMatchFolder.AutoUndo = false;
            this.rpMoveFileToMatchFolder.BeginGroup = false;
            this.rpMoveFileToMatchFolder.CodeIssueMessage = null;
            this.rpMoveFileToMatchFolder.Description = "Moves the file to the folder with the structure as the namespace";
            this.rpMoveFileToMatchFolder.Image = null;
            this.rpMoveFileToMatchFolder.NeedsSelection = false;
            this.rpMoveFileToMatchFolder.ParentMenu = null;
            this.rpMoveFileToMatchFolder.ProviderName = "Move File to Matching Folder";
            this.rpMoveFileToMatchFolder.Register = true;
            this.rpMoveFileToMatchFolder.RequiresSubMenuChoice = false;
            this.rpMoveFileToMatchFolder.SupportsAsyncMode = false;
            this.rpMoveFileToMatchFolder.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveFileToMatchFolder_CheckAvailability);
            this.rpMoveFileToMatchFolder.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveFileToMatchFolder_Apply);
            //
            // RenameNamespaceToMatchFolderStructurePlugIn
            //
            this.AfterClosingSolution += RenameNamespaceToMatchFolderStructurePlugIn_AfterClosingSolution;
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveFileToMatchFolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        #endregion

        #region bool IsValidSelection(...)
        /// <summary>
        /// False for a null namespace or selection, or whenever any text is selected; otherwise
        /// true only if the caret lies inside the namespace's name range.
        /// </summary>
        bool IsValidSelection(Namespace namespaceElement, TextViewSelection selection, SourcePoint caret) {
            if (namespaceElement == null || selection == null)
            {
                return false;
            }
            if (selection.Exists)
            {
                return false;
            }
            return namespaceElement.NameRange.Contains(caret);
        }
        #endregion
        #region bool IsAvailable(CheckAvailabilityEventArgs ea)
        /// <summary>
        /// A chain of guards, each returning false on the first failure: the element must be a
        /// namespace under the caret, the searcher must report a mismatch, and the file must hold
        /// no other top-level namespace, nested namespace or partial type.
        /// </summary>
        bool IsAvailable(CheckAvailabilityEventArgs ea) {
            if (ea == null)
            {
                return false;
            }
            Namespace namespaceElement = ea.Element as Namespace;
            if (namespaceElement == null)
            {
                return false;
            }

            if (!IsValidSelection(namespaceElement, ea.TextView.Selection, ea.Caret))
            {
                return false;
            }
            if (!NamespaceNameDoesNotCorrespondToFolderStructureSearcher.IsAvailable(namespaceElement, namespaceElement.FileNode))
            {
                return false;
            }
            SourceFile file = namespaceElement.Parent as SourceFile;
            if (file == null)
            {
                return false;
            }
            // A file with a second top-level namespace has no single matching folder, so it is
            // rejected.
            foreach (LanguageElement e in file.Nodes)
            {
                if (e is Namespace && e != namespaceElement)
                {
                    return false;
                }
            }
            if (namespaceElement.GetParentNamespace() != null)
            {
                return false;
            }
            foreach (TypeDeclaration typeDeclaration in namespaceElement.AllTypes)
            {
                if (typeDeclaration != null && typeDeclaration.IsPartial)
                {
                    return false;
                }
            }
            // The prefix test applies only to a project that lacks root-namespace support and has
            // a non-empty default namespace. For example, default "Company.App" accepts
            // "Company.App.Data" and rejects "Other.Data".
            ProjectElement project = namespaceElement.Project as ProjectElement;
            if (project == null)
            {
                return true;
            }
            if (project.SupportsRootNamespace)
            {
                return true;
            }
            string defaultNamespace = project.DefaultNamespace;
            if (string.IsNullOrEmpty(defaultNamespace))
            {
                return true;
            }
            return namespaceElement.FullName.StartsWith(defaultNamespace);
        }
        #endregion
        #region void MoveFileToFolder(...)
        /// <summary>
        /// Each missing piece (document, project, project name, disk file or file on disk) ends the
        /// method silently with nothing changed.
        /// </summary>
        void MoveFileToFolder(TextDocument document, Namespace namespaceElement, SourcePoint caret)
        {
            if (document == null || namespaceElement == null)
            {
                return;
            }
            ProjectElement project = namespaceElement.Project as ProjectElement;
            if (project == null)
            {
                return;
            }
            string projectName = project.Name;
            if (string.IsNullOrEmpty(projectName))
            {
                return;
            }
            SourceFile file = project.FindDiskFile(namespaceElement.FileNode);
            if (file == null)
            {
                return;
            }
            string filePath = file.FilePath;
            if (!File.Exists(filePath))
            {
                return;
            }

            string nameNs = namespaceElement.FullName;
            
            string defaultNamespace;
            // The prefix comes from RootNamespace when the project supports one and from
            // DefaultNamespace otherwise, unlike IsAvailable, which checks only DefaultNamespace.
            if (project.SupportsRootNamespace)
            {
                defaultNamespace = project.RootNamespace;
            }
            else
            {
                defaultNamespace = project.DefaultNamespace;
            }

            if (!string.IsNullOrEmpty(defaultNamespace))
            {
                // A namespace equal to the prefix becomes empty, so the target is the project
                // folder itself. Case is ignored when the language is not case-sensitive. A
                // namespace that matches neither branch is used whole as the relative path.
                if (string.Compare(nameNs, defaultNamespace, !CodeRush.Language.IsCaseSensitive) == 0)
                {
                    nameNs = string.Empty;
                }
                else if (nameNs.StartsWith(defaultNamespace + ".", CodeRush.Language.IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                {
                    // The +1 also drops the dot after the prefix. For example,
                    // "Company.App.Data.Sql" with prefix "Company.App" gives "Data.Sql", which
                    // becomes "Data\Sql". This applies only when the namespace starts with the
                    // prefix followed by a dot.
                    nameNs = nameNs.Substring(defaultNamespace.Length + 1);
                }
            }
            nameNs = nameNs.Replace('.', Path.DirectorySeparatorChar);

            // The path is relative to the folder of the project file, e.g. "C:\Proj\App.csproj"
            // with "Data\Sql" gives "C:\Proj\Data\Sql".
            string directoryPath = Path.Combine(Path.GetDirectoryName(project.FilePath), nameNs);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            string newFilePath = Path.Combine(directoryPath, Path.GetFileName(filePath));

            // AutoUndo is false, so undo units are pushed by hand inside this compound action,
            // which groups them into one undo step.
            CodeRush.UndoStack.RunInCompoundAction(DevExpress.Refactor.Core.UI.MoveFileToMatchingFolder.ActionHintText, true, delegate {
                // The folder is added to the project, and its undo unit recorded, only when the
                // project lacks it.
                if (!CodeRush.Solution.ProjectDirectoryIsExist(projectName, directoryPath))
                {
                    CodeRush.Solution.AddDirectoryToProject(projectName, directoryPath);
                    var uuFolderAdd = new AddedProjectDirUndoUnit(projectName, directoryPath);
                    CodeRush.UndoStack.Add(uuFolderAdd);
                }

                ReplaceFile(projectName, filePath, newFilePath, caret);

                var ruuFile = new ReplaceFileUndoUnit(projectName, filePath, newFilePath, caret);
                CodeRush.UndoStack.Add(ruuFile);
            });
        }
        /// <summary>
        /// Saves the active document if it has unsaved changes, so the copy holds current edits. It
        /// then copies, adds the new file to the project, removes the old one and deletes it.
        /// File.Copy throws if newFilePath already exists. Last, it opens the new file at the old
        /// caret.
        /// </summary>
        public static void ReplaceFile(string projectName, string oldFilePath, string newFilePath, SourcePoint caret)
        {
            TextDocument activeDoc = CodeRush.Documents.ActiveTextDocument;
            if (activeDoc != null && !activeDoc.Saved)
            {
                activeDoc.Save();
            }
            File.Copy(oldFilePath, newFilePath);
            CodeRush.Solution.AddFileToProject(projectName, newFilePath);
            CodeRush.Solution.RemoveFileFromProject(projectName, oldFilePath);
            File.Delete(oldFilePath);

            CodeRush.File.Activate(newFilePath);
            CodeRush.Caret.MoveTo(caret);
        }
        #endregion
        #region Event Handlers
        void rpMoveFileToMatchFolder_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            if (!_CanStartRefactoring)
            {
                return;
            }
            ea.Available = IsAvailable(ea);
        }
        /// <summary>
        /// A non-namespace element becomes null via "as", and MoveFileToFolder then returns without
        /// acting.
        /// </summary>
        void rpMoveFileToMatchFolder_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            SourcePoint caret = ea.Caret;
            MoveFileToFolder(ea.TextDocument, ea.Element as Namespace, caret);
        }
        #endregion

        void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            _CanStartRefactoring = true;
        }

        void RenameNamespaceToMatchFolderStructurePlugIn_AfterClosingSolution() {
            _CanStartRefactoring = false;
        }
    }
}
