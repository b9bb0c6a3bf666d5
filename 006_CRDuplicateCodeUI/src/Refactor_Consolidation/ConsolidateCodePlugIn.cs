using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using CR_DuplicateCodeUI.Consolidation;
using System.IO;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using System.Windows.Forms;
using CR_DuplicateCodeUI;
using DevExpress.CodeRush.StaticAnalysisTools;
#pragma warning disable 612

namespace Refactor_Consolidation {
    public partial class ConsolidateCodePlugIn : StandardPlugIn {
        /// <summary>
        /// Template passed to CodeRush.Solution.AddProject when a new class-library project is
        /// created; the same name is given to the AddedProjectUndoUnit that is pushed before the
        /// project exists.
        /// </summary>
        private const string STR_ProjectTemplateName = "ClassLibrary.zip";
        /// <summary>
        /// Set in cpConsolidateCode_PreparePreview from the prepared preview document, shown by
        /// ShowPreviewHint, and closed and set to null in cpConsolidateCode_HidePreview.
        /// </summary>
        private ConsolidationPreviewHint _PreviewHint;
        /// <summary>
        /// Window returned by bigHint1.ShowAt; it stays null when the preview document has no hint
        /// text, and HidePreview closes it only when it is set.
        /// </summary>
        private MessageHintBase _BigHint;
        /// <summary>
        /// Loaded on first use through the Options property and replaced by LoadOptions whenever
        /// the code-consolidation options page reports a change.
        /// </summary>
        private ConsolidationOptions _Options;
        /// <summary>
        /// Document of the view the consolidation started from; ConsolidateCode binds the marker
        /// point to it and drops a persistent marker there after the changes are applied.
        /// </summary>
        private TextDocument _StartDocument;
        /// <summary>
        /// Type enclosing the starting element, passed to every GetDeclarationCode call and to
        /// Helper.ConsolidateCodeDifferences.
        /// </summary>
        private TypeDeclaration _CurrentType;
        /// <summary>
        /// Location picked in the target picker; when it is not empty, AddNewMethodIntoCurrentClass
        /// and AddNewMethodIntoExistingClass insert there instead of at their default positions.
        /// GetPickerStartElement also sets it to the code block start of a type that has no
        /// members.
        /// </summary>
        private SourcePoint _PickerPoint;
        /// <summary>
        /// Start of the first child node of the member the run started in, computed by
        /// GetMarkerPoint and used by both the direct path and the target-picker path of
        /// ConsolidateCode.
        /// </summary>
        private SourcePoint _MarkerPoint;

        /// <summary>
        /// Set after a new project is created and cleared by the timer tick (interval 120000 ms, so
        /// two minutes); while set, EventNexus_TextFieldCommitted renames the new project after the
        /// class name typed into the text field.
        /// </summary>
        private bool _MonitoringTextFieldCommittedEvent = false;
        /// <summary>
        /// Full path of the most recently created project; RenameProjectAccordingToField renames
        /// only the project whose FullName equals this value.
        /// </summary>
        private string _LastProjectAddedPath = null;
        /// <summary>
        /// Declaration position of the current run, copied from the selected ConsolidationPosition
        /// and passed to GetDeclarationCode.
        /// </summary>
        private ConsolidatedDeclarationPosition _Position;

        /// <summary>
        /// Null unless the newly created project targets a different framework than the active one;
        /// SetValidProjectTargetFrameworkVersion writes it to the project only when it is
        /// non-empty, and CleanUpFields resets it for every run.
        /// </summary>
        private string _TargetFrameworkMoniker; // based on the active project

        #region Static methods and fields
        /// <summary>
        /// When set, EventNexus_UndoActionExecuted discards the redo history on the next undo whose
        /// description is "*" followed by the provider's display name, then clears the flag so this
        /// happens only once.
        /// </summary>
        internal static bool ClearRedoNeeded = false;
        #endregion

        #region Data members related to checking availability
        /// <summary>
        /// Result of the last successful availability check; cpConsolidateCode_Apply passes it to
        /// ApplyConsolidation, so Apply depends on CheckAvailability having run for the same caret.
        /// </summary>
        private ConsolidateCodeAvailabilityCheckResult _CheckResult;
        private ConsolidationFileChangeResult _ConsolidationResult;
        /// <summary>
        /// Index of the block the caret is in within _DuplicateBlocks, passed to
        /// Helper.ConsolidateCodeDifferences together with the block list.
        /// </summary>
        private int _SelectedBlockIndex;
        private List<DuplicateCodeBlock> _DuplicateBlocks;
        /// <summary>
        /// Both flags are passed by reference to Helper.ConsolidateCodeDifferences, which may set
        /// them; CleanUpFields resets them before each check and each apply.
        /// </summary>
        private bool _FieldParametersWereConsolidated;
        private bool _TypeParametersWereConsolidated;
        /// <summary>
        /// Callback of the current ApplyConsolidation call; DoneCallback runs it and clears it, and
        /// the target-picker path runs it later from the picker's event handlers.
        /// </summary>
        private SimpleAction _DoneCallback;
        #endregion

        #region Initialization and finalization
        /// <summary>
        /// Set in InitializePlugIn and cleared in FinalizePlugIn, so Instance returns null before
        /// initialization and after finalization.
        /// </summary>
        private static ConsolidateCodePlugIn _Instance;
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            _Instance = this;
            // FinalizePlugIn removes these handlers with new delegate instances; this works
            // because delegate removal in C# matches on target and method, not on instance
            // identity.
            EventNexus.LinkedIdentifierCommitted += new LinkedIdentifierCommittedEventHandler(EventNexus_LinkedIdentifierCommitted);
            EventNexus.TextFieldCommitted += new TextFieldEventHandler(EventNexus_TextFieldCommitted);
            EventNexus.UndoActionExecuted += new DevExpress.ZenmeRix.Undo.UndoRedoActionExecutedEventHandler(EventNexus_UndoActionExecuted);
        }
        public override void FinalizePlugIn() {
            EventNexus.TextFieldCommitted -= new TextFieldEventHandler(EventNexus_TextFieldCommitted);
            EventNexus.LinkedIdentifierCommitted -= new LinkedIdentifierCommittedEventHandler(EventNexus_LinkedIdentifierCommitted);
            EventNexus.UndoActionExecuted -= new DevExpress.ZenmeRix.Undo.UndoRedoActionExecutedEventHandler(EventNexus_UndoActionExecuted);
            _Instance = null;
            base.FinalizePlugIn();
        }
        public static ConsolidateCodePlugIn Instance {
            get { return _Instance; }
        }
        /// <summary>
        /// The designer leaves CodeIssueMessage null and RequiresSubMenuChoice false; both are
        /// overridden here after InitializeComponent, so the provider is tied to the "Duplicate
        /// code" issue and requires a submenu choice before applying.
        /// </summary>
        public ConsolidateCodePlugIn() {
            InitializeComponent();
            cpConsolidateCode.CodeIssueMessage = "Duplicate code";
            cpConsolidateCode.RequiresSubMenuChoice = true;
            cpConsolidateCode.HasOwnPreview = true;
        }
        #endregion
        /// <summary>
        /// Returns the first issue at the caret whose message equals "Duplicate code", the same
        /// text the constructor assigns to CodeIssueMessage; it returns null when the issue
        /// enumeration is null or no issue matches.
        /// </summary>
        private CodeIssue GetActiveDuplicateCodeIssue(SourcePoint caretPoint) {
            SourceFile activeSourceFile = CodeRush.Source.ActiveSourceFile;
            IEnumerable<CodeIssue> enumerator = CodeRush.Issues.GetIssuesAtPoint(activeSourceFile, caretPoint);
            if (enumerator == null) return null;
            CodeIssue duplicateCodeIssue = null;
            foreach (CodeIssue issue in enumerator) {
                if (issue.Message == "Duplicate code") {
                    duplicateCodeIssue = issue;
                    break;
                }
            }
            return duplicateCodeIssue;
        }
        /// <summary>
        /// Returns null without creating anything when there is no active project, because the
        /// framework comparison below needs it; on success it records the moniker to apply before
        /// wrapping the DTE project.
        /// </summary>
        private VSProjectWrapper AddClassLibraryProject(string projectName) {
            ProjectElement activeProject = CodeRush.Source.ActiveProject;
            if (activeProject == null) {
                return null;
            }
            EnvDTE.Project newProject = CodeRush.Solution.AddProject(STR_ProjectTemplateName, projectName);
            if (newProject != null) {
                _TargetFrameworkMoniker = GetTargetValidProjectTargetFrameworkVersion(activeProject, newProject);
                return new VSProjectWrapper(newProject);
            }
            return null;
        }
        /// <summary>
        /// Returns null when either project is missing, the new project has no ProjectElement, or
        /// both target the same framework; only a mismatch yields the active project's moniker,
        /// which is later pushed onto the new project.
        /// </summary>
        private string GetTargetValidProjectTargetFrameworkVersion(ProjectElement activeProject, EnvDTE.Project newProject) {
            if (activeProject == null || newProject == null) {
                return null;
            }
            ProjectElement newProjectElement = Helper.GetProjectElement(newProject);
            if (newProjectElement == null) {
                return null;
            }
            FrameworkVersion activeProjectTargetFramework = activeProject.TargetFramework;
            FrameworkVersion newProjectTargetFramework = newProjectElement.TargetFramework;
            if (activeProjectTargetFramework == newProjectTargetFramework) {
                return null;
            }
            return GetTargetFrameworkMoniker(activeProjectTargetFramework);
        }
        /// <summary>
        /// Writes the stored moniker into the project's "TargetFrameworkMoniker" property; a
        /// failure is logged as a warning plus the exception and does not stop the consolidation.
        /// </summary>
        private void SetValidProjectTargetFrameworkVersion(EnvDTE.Project project) {
            if (project == null) {
                return;
            }
            if (string.IsNullOrEmpty(_TargetFrameworkMoniker)) {
                return;
            }
            try {
                project.Properties.Item("TargetFrameworkMoniker").Value = _TargetFrameworkMoniker;
            }
            catch (Exception e) {
                LogBase<Log>.SendWarningWithStackTrace("Could not set a target Framework version for the new project: " + project.Name);
                LogBase<Log>.SendException(e);
            }
        }
        /// <summary>
        /// Appends the version to the fixed prefix, for example FrameworkVersion.v35 gives
        /// ".NETFramework,Version=v3.5".
        /// </summary>
        private string GetTargetFrameworkMoniker(FrameworkVersion FWversion) {
            string str = ".NETFramework,Version=v";
            switch (FWversion) {
                case FrameworkVersion.v10:
                    str += "1.0";
                    break;
                case FrameworkVersion.v11:
                    str += "1.1";
                    break;
                case FrameworkVersion.v20:
                    str += "2.0";
                    break;
                case FrameworkVersion.v30:
                    str += "3.0";
                    break;
                case FrameworkVersion.v35:
                    str += "3.5";
                    break;
                case FrameworkVersion.v40:
                    str += "4.0";
                    break;
            }
            return str;
        }
        /// <summary>
        /// Registers the declaration's full type name under the target project's path in the
        /// options, then builds the using block into a fresh SourceFile and generates the
        /// declaration code against that same file, joining both with CRLF. It returns an empty
        /// string when the result has no declaration.
        /// </summary>
        private string GenerateNewFileCode(ProjectElement targetProject) {
            ConsolidationDeclaration declaration = _ConsolidationResult.Declaration;
            if (declaration == null) {
                return String.Empty;
            }
            Options.AddClass(targetProject.FilePath, declaration.TypeFullName);
            SourceFile sourceFile = new SourceFile();
            string usingsCode = GetUsingsAndAliasesCode(targetProject.Language, sourceFile, declaration);
            string fileCode = _ConsolidationResult.GetDeclarationCode(sourceFile, SourcePoint.Empty, _CurrentType, _Position, true);
            string newCode = usingsCode + "\r\n" + fileCode;
            return newCode;
        }
        /// <summary>
        /// The using list gains the ancestor's namespace for a nested-class position, loses the
        /// declaration's own namespace, and is sorted; for example, {System.Text, Helpers, System}
        /// with namespace Helpers produces "System" and then "System.Text".
        /// </summary>
        private string GetUsingsAndAliasesCode(string targetProjectLanguage, SourceFile sourceFile, ConsolidationDeclaration conslidationDeclaration) {
            string usingsCode = String.Empty;
            // Check usings
            List<string> usingsList = conslidationDeclaration.UsingsList;
            if (_ConsolidationResult.Declaration.Position == ConsolidatedDeclarationPosition.CreateNestedClass) {
                string ancestorUsing = _ConsolidationResult.Declaration.AncestorUsing;
                if (!String.IsNullOrEmpty(ancestorUsing) && !usingsList.Contains(ancestorUsing))
                    usingsList.Add(ancestorUsing);
            }
            string declarationNamespaceName = _ConsolidationResult.Declaration.NamespaceName;
            if (usingsList.Contains(declarationNamespaceName))
                usingsList.Remove(declarationNamespaceName);
            usingsList.Sort();
            foreach (string usingNamespaceName in usingsList) {
                NamespaceReference import = new NamespaceReference(usingNamespaceName);
                // An empty language id means code is generated in the active language; otherwise
                // it is generated in the target project's language so that, for example, a Basic
                // project receives Basic imports.
                if (String.IsNullOrEmpty(targetProjectLanguage))
                    usingsCode += CodeRush.Language.GenerateElement(import);
                else
                    usingsCode += CodeRush.Language.GenerateElement(import, targetProjectLanguage);
                // Each import is also added to the scratch SourceFile and its UsingList, so
                // GetDeclarationCode, which receives that file, can take these namespaces as
                // already imported.
                if ((import != null) && (sourceFile != null)) {
                    sourceFile.AddNode(import);
                    sourceFile.UsingList.Add(usingNamespaceName, usingNamespaceName);
                }
            }
            // Check aliases
            foreach (KeyValuePair<string, string> pair in conslidationDeclaration.AliasList) {
                NamespaceReference alias = new NamespaceReference(pair.Value);
                alias.IsAlias = true;
                alias.AliasName = pair.Key;
                if (String.IsNullOrEmpty(targetProjectLanguage))
                    usingsCode += CodeRush.Language.GenerateElement(alias);
                else
                    usingsCode += CodeRush.Language.GenerateElement(alias, targetProjectLanguage);
            }
            return usingsCode;
        }
        private string GetFileExtensionForCurrentLanguage() {
            string language = CodeRush.Language.Active;
            return GetFileExtensionForLanguage(language);
        }
        /// <summary>
        /// Takes the first entry of the semicolon-separated extension list, so ".vb;.vbx" gives
        /// ".vb"; it returns an empty string when the language reports no extensions.
        /// </summary>
        private string GetFileExtensionForLanguage(string language) {
            string supportedFileExtensions = CodeRush.Language.GetSupportedFileExtensions(language);
            if (supportedFileExtensions == null) {
                return String.Empty;
            }
            string[] possibleFileExtensions = supportedFileExtensions.Split(';');
            if (possibleFileExtensions == null) {
                return String.Empty;
            }
            return possibleFileExtensions[0];
        }
        /// <summary>
        /// Delegates to the project's GenerateUniqueBaseFileName with the type name and the
        /// extension of the project's own language; it returns an empty string for a null project
        /// or an empty type name.
        /// </summary>
        private string GetUniqueFileName(ProjectElement activeProject, string typeName) {
            if (activeProject == null || String.IsNullOrEmpty(typeName)) {
                return String.Empty;
            }
            string fileExt = GetFileExtensionForLanguage(activeProject.Language);
            string userFriendlyBaseFileName = activeProject.GenerateUniqueBaseFileName(typeName, fileExt);
            return userFriendlyBaseFileName;
        }
        /// <summary>
        /// Creates the file, or truncates an existing one, as an empty file; fileCode is not
        /// written here. Any exception is only logged, and the path is returned either way so the
        /// caller continues.
        /// </summary>
        private string WriteNewFile(string filePath, string fileCode) {
            try {
                // 
                // We use this statement only for creation of a new file.
                // If we should use 'fileCode' to create a new file, the text expansions may not be inserted.
                // 
                using (StreamWriter sr = new StreamWriter(filePath)) {
                    sr.Write(String.Empty);
                    sr.Flush();
                }
            }
            catch (Exception e) {
                LogBase<Log>.SendException("Exception raised while creating new file.", e);
            }
            return filePath;
        }
        private string WriteNewFile(ProjectElement activeProject, string baseFileName, string fileCode) {
            string filePath = GetUniqueFileName(activeProject, baseFileName);
            return WriteNewFile(filePath, fileCode);
        }
        /// <summary>
        /// Adds the blocks' assembly references, then the ancestor's assembly for a nested-class
        /// position, then the blocks' project references; each helper skips empty or already
        /// present references.
        /// </summary>
        private void AddAssemblyReferencesFromBlocksToTheNewProject(VSProject project) {
            foreach (string r in _ConsolidationResult.Declaration.AssemblyReferences) {
                AddReference(project, r);
            }
            if (_ConsolidationResult.Declaration.Position == ConsolidatedDeclarationPosition.CreateNestedClass) {
                string ancestorAssemblyPath = _ConsolidationResult.Declaration.AncestorAssemblyPath;
                if (!String.IsNullOrEmpty(ancestorAssemblyPath)) {
                    AddReference(project, ancestorAssemblyPath);
                }
            }
            foreach (string r in _ConsolidationResult.Declaration.ProjectReferences) {
                AddProjectReference(project, r);
            }
        }
        /// <summary>
        /// Does nothing for a null project, an empty path or an existing reference; each reference
        /// that is actually added gets an undo unit, and a failure is logged as a warning instead
        /// of thrown.
        /// </summary>
        private void AddReference(VSProject project, string referencePath) {
            if (project == null) {
                return;
            }
            if (String.IsNullOrEmpty(referencePath)) {
                return;
            }
            if (project.HasReference(referencePath)) {
                return;
            }
            try {
                project.AddReference(referencePath);
                AddedAssemblyReferenceUndoUnit undoUnit = new AddedAssemblyReferenceUndoUnit(project.Name, referencePath);
                CodeRush.UndoStack.Add(undoUnit);
            }
            catch {
                LogBase<Log>.SendWarningWithStackTrace(String.Format("Could not add the {0} project reference.", referencePath));
            }
        }
        /// <summary>
        /// Same guards as AddReference, but for project-to-project references; a failure is logged
        /// as an error with the stack trace.
        /// </summary>
        private void AddProjectReference(VSProject project, string projectReferenceName) {
            if (project == null) {
                return;
            }
            if (String.IsNullOrEmpty(projectReferenceName)) {
                return;
            }
            if (project.HasReference(projectReferenceName)) {
                return;
            }
            try {
                project.AddProjectReference(projectReferenceName);
                AddedProjectReferenceUndoUnit undoUnit = new AddedProjectReferenceUndoUnit(project.Name, projectReferenceName); ;
                CodeRush.UndoStack.Add(undoUnit);
            }
            catch {
                LogBase<Log>.SendErrorWithStackTrace(String.Format("Could not add a {0} project reference to {1} project", projectReferenceName, project.Name));
            }
        }
        /// <summary>
        /// Makes every source project of the duplicates reference the target project by name, so
        /// the rewritten calling sides can reach the consolidated declaration; source projects that
        /// cannot be found are skipped.
        /// </summary>
        private void AddNewProjectReferenceToBlocksProjects(VSProjectWrapper newProject) {
            foreach (string projectPath in _ConsolidationResult.SourceProjects) {
                EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(projectPath);
                if (project != null) {
                    VSProjectWrapper vsProject = new VSProjectWrapper(project);
                    AddProjectReference(vsProject, newProject.Name);
                }
            }
        }
        /// <summary>
        /// These overloads all end in ConsolidationFileChangeResult.ChangeCallingSides, defaulting
        /// the target type and the existing method to null and createAncestor to false.
        /// </summary>
        private void ChangeCallingSides() {
            ChangeCallingSides(null, false);
        }
        private void ChangeCallingSides(TypeDeclaration targetType) {
            ChangeCallingSides(targetType, false);
        }
        private void ChangeCallingSides(bool createAncestor) {
            ChangeCallingSides(null, createAncestor);
        }
        private void ChangeCallingSides(TypeDeclaration targetType, bool createAncestor) {
            ChangeCallingSides(targetType, null as Method, createAncestor);
        }
        private void ChangeCallingSides(TypeDeclaration targetType, Method existingMethodDeclaration, bool createAncestor) {
            _ConsolidationResult.ChangeCallingSides(targetType, existingMethodDeclaration, createAncestor);
        }
        /// <summary>
        /// Order matters: unique name, undo unit, project creation, removal of the template's
        /// Class1 file, saving the project in options, references, calling sides, helper class
        /// file, framework fix, and only then the undo unit's project hash, as the CAUTION note
        /// requires.
        /// </summary>
        private void ConsolidateCodeIntoNewProject(ConsolidationPosition pos) {
            string projectName = pos.ProjectName;
            // Check project name
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution != null) {
                // Makes the requested name unique among the solution's projects; with no active
                // solution the name from the position is used unchanged.
                projectName = solution.GetUniqueProjectName(projectName);
            }

            // The undo unit is pushed before the project exists and only receives the project's
            // hash at the end through UpdateAddedProjectUndoUnit; UsePost is set only for Visual
            // Studio versions below VS2010.
            AddedProjectUndoUnit undoUnit = new AddedProjectUndoUnit(STR_ProjectTemplateName, 0);
            undoUnit.UsePost = CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010);
            CodeRush.UndoStack.Add(undoUnit);

            VSProjectWrapper newProject = AddClassLibraryProject(projectName);
            // If the project cannot be created, the method logs and returns, leaving the already
            // pushed undo unit without a project hash.
            if (newProject == null) {
                LogBase<Log>.SendErrorWithStackTrace("Could not create a new project named " + projectName);
                return;
            }

            RemoveRedundantFilesFromProject(newProject);

            Options.AddProjectAndSave(newProject.FileName);

            // project referenes
            AddAssemblyReferencesFromBlocksToTheNewProject(newProject);
            AddNewProjectReferenceToBlocksProjects(newProject);

            // Only the nested-class position asks ChangeCallingSides to create an ancestor; every
            // other declaration position in a new project passes false.
            bool createAncestor = (pos.DeclarationPos == ConsolidatedDeclarationPosition.CreateNestedClass);
            ChangeCallingSides(createAncestor);

            AddNewHelperClassIntoProject(newProject);

            _LastProjectAddedPath = newProject.FileName;
            SetValidProjectTargetFrameworkVersion(newProject.Project);

            // CAUTION: undoUnit should be modified after other changes that affect the project
            UpdateAddedProjectUndoUnit(undoUnit, _LastProjectAddedPath);

            // enable name renaming
            TextFieldCommittedTimer.Start();
            _MonitoringTextFieldCommittedEvent = true;
        }
        /// <summary>
        /// Looks the project up again by path and hands the hash of its automation object to the
        /// undo unit; it does nothing if the project or its object cannot be found.
        /// </summary>
        private void UpdateAddedProjectUndoUnit(AddedProjectUndoUnit undoUnit, string projectPath) {
            EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(projectPath);
            if (project == null || project.Object == null) {
                return;
            }
            int hash = project.Object.GetHashCode();
            undoUnit.SetProjectHashCode(hash);
        }
        /// <summary>
        /// Builds the template's default file path as "Class1" plus the active language's extension
        /// in the project folder, for example Class1.cs; only if the project contains that item is
        /// its open document closed with changes saved and then disposed.
        /// </summary>
        private void RemoveRedundantFilesFromProject(VSProjectWrapper project) {
            if (project == null) {
                return;
            }

            EnvDTE.Project envDTEProject = CodeRush.Solution.FindEnvDTEProject(project.Name);
            if (envDTEProject == null) {
                return;
            }

            // Find the duplicate Class1 file and close it
            string ext = GetFileExtensionForCurrentLanguage();
            string directory = Path.GetDirectoryName(project.FileName);
            string fileName = Path.ChangeExtension("Class1", ext);
            string file = Path.Combine(directory, fileName);

            // only is Class1 exists
            object o = CodeRush.Solution.FindProjectItemByName(envDTEProject, fileName);
            if (o == null) {
                return;
            }

            DevExpress.CodeRush.Core.Document doc = CodeRush.Documents.Find(file);
            if (doc != null) {
                doc.Close(EnvDTE.vsSaveChanges.vsSaveChangesYes);
                doc.Dispose();
            }
        }
        /// <summary>
        /// Returns the target project, or null after logging if the path cannot be resolved.
        /// Setting TargetProjectLanguageId first makes later code generation use that project's
        /// language.
        /// </summary>
        private ProjectElement ConsolidateCodeIntoReferencedProject(ConsolidationPosition pos) {
            ProjectElement targetProject = Helper.GetTargetProjectByPath(pos.ProjectPath);
            if (targetProject == null) {
                LogBase<Log>.SendErrorWithStackTrace("Could not find target project: " + pos.ProjectName);
                return null;
            }

            _ConsolidationResult.TargetProjectLanguageId = targetProject.Language;

            EnvDTE.Project envDTEproject = CodeRush.Solution.FindEnvDTEProject(targetProject.Name);
            // Both reference helpers receive wrappers around the same DTE project looked up by
            // name.
            AddAssemblyReferencesFromBlocksToTheNewProject(new VSProjectWrapper(envDTEproject));
            AddNewProjectReferenceToBlocksProjects(new VSProjectWrapper(envDTEproject));

            // For an existing method or property, nothing is added and only the calling sides are
            // rewritten to call that existing method; otherwise the helper class file is added
            // first and the calls are changed afterwards.
            if (pos.DeclarationPos != ConsolidatedDeclarationPosition.ExistingMethodOrProperty) {
                bool createAncestor = (pos.DeclarationPos == ConsolidatedDeclarationPosition.CreateNestedClass);
                AddNewHelperClassIntoProject(targetProject);
                ChangeCallingSides(createAncestor);
            }
            else {
                ChangeCallingSides(null, _ConsolidationResult.Declaration.ExistingDeclaration as Method, false); // add ref only
            }
            return targetProject;
        }
        /// <summary>
        /// Dispatches on where the declaration goes at project level; values not listed in the
        /// switch make no changes.
        /// </summary>
        private void ApplyCodeConsolidationIntoSelectedPosition(ConsolidationPosition pos) {
            switch (pos.ProjectPos) {
                case ConsolidatedDeclarationProjectPosition.NewProject:
                    ConsolidateCodeIntoNewProject(pos);
                    break;

                case ConsolidatedDeclarationProjectPosition.CurrentProject:
                    ConsolidateCodeIntoCurrentProject(pos);
                    break;

                case ConsolidatedDeclarationProjectPosition.ExistingProjectWithExistingRef:
                    ConsolidateCodeIntoReferencedProject(pos);
                    break;

                case ConsolidatedDeclarationProjectPosition.ExistingProject:
                    ConsolidateCodeIntoExisingProject(pos);
                    break;

                case ConsolidatedDeclarationProjectPosition.Other:
                    ConsolidateCodeIntoUnreferencedProject(pos);
                    break;
            }
        }
        /// <summary>
        /// Runs the "Introduce Parameter Object" provider as a nested provider on the last
        /// introducedParametersCount parameters of the consolidated method; it returns quietly if
        /// the range is empty, the provider or document is missing, or the provider reports
        /// Unavailable.
        /// </summary>
        private void IntroduceParameterObject(int introducedParametersCount) {
            SourceRange introducedParametersRange = GetIntroducedParametersRange(introducedParametersCount); // get the parameters range
            if (introducedParametersRange.IsEmpty) {
                return;
            }
            ContentProvider provider = CodeRush.Refactoring.Get("Introduce Parameter Object") as ContentProvider;
            if (provider == null) {
                return;
            }
            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
            if (activeDocument == null) {
                return;
            }
            // The provider must see the freshly parsed document and synchronized project symbols,
            // which PrepareProviderExecution arranges before the availability check.
            PrepareProviderExecution(activeDocument);
            provider.IsNestedProvider = true;
            try {
                SmartTagContext smartTagContext = new SmartTagContext(activeDocument.ActiveView, introducedParametersRange.Start, introducedParametersRange);
                if (provider.GetAvailability(smartTagContext) == RefactoringAvailability.Unavailable) {
                    return;
                }

                // Text fields left in the document are cleared only after availability is
                // confirmed, right before Execute; the finally block resets IsNestedProvider even
                // if Execute throws.
                ClearTextFields(activeDocument);
                provider.Execute(smartTagContext);
            }
            finally {
                provider.IsNestedProvider = false;
            }
        }
        private void ClearTextFields(TextDocument activeDocument) {
            if (activeDocument == null) {
                return;
            }
            TextFields fields = activeDocument.TextFields;
            if (fields == null) {
                return;
            }
            fields.Clear();
        }
        /// <summary>
        /// Spans from the first to the last of the trailing parameters; for example, 5 parameters
        /// and a count of 2 give the range from Parameters[3].Start to Parameters[4].End. It
        /// returns an empty range if there is no method or it has fewer parameters than requested.
        /// </summary>
        private SourceRange GetIntroducedParametersRange(int introducedParametersCount) {
            Method consolidatedMethod = GetConsolidatedResultMethod();
            if (consolidatedMethod == null) {
                return SourceRange.Empty;
            }
            int parameterCount = consolidatedMethod.ParameterCount;
            if (parameterCount < introducedParametersCount) {
                return SourceRange.Empty;
            }
            LanguageElement firstParameter = consolidatedMethod.Parameters[parameterCount - introducedParametersCount];
            LanguageElement lastParameter = consolidatedMethod.Parameters[parameterCount - 1];
            SourceRange range = new SourceRange(firstParameter.Range.Start, lastParameter.Range.End);
            return range;
        }
        /// <summary>
        /// Reparses the document if needed, resets the content updating state, releases the disk
        /// files of every source project and then synchronizes project symbols, so the nested
        /// provider works on current source.
        /// </summary>
        private void PrepareProviderExecution(TextDocument activeDocument) {
            CodeRush.Source.ParseIfTextChanged(activeDocument);
            CodeRush.Content.ResetIsUpdating();

            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null) {
                return;
            }
            foreach (string path in _ConsolidationResult.SourceProjects) {
                ProjectElement project = solution.GetProject(path);
                if (project != null) {
                    project.ReleaseAllDiskFiles();
                }
            }
            solution.SyncProjectSymbols();
        }
        /// <summary>
        /// Uses the active element directly when it is a method; when it is a class, it looks up a
        /// child named after the declaration's method name with text commands removed; any other
        /// element yields null.
        /// </summary>
        private Method GetConsolidatedResultMethod() {
            LanguageElement activeElement = CodeRush.Source.Active;
            if (activeElement == null) {
                return null;
            }
            if (activeElement is Method) {
                return activeElement as Method;
            }
            if (activeElement is Class) {
                string methodName = Helper.CleanUpNameFromTextCommands(_ConsolidationResult.Declaration.MethodName);
                return activeElement.FindChildByName(methodName) as Method;
            }
            return null;

        }
        /// <summary>
        /// Inserts the method into the named type of the resolved project and then adds the
        /// references to that project; nothing happens if the project cannot be resolved.
        /// </summary>
        private void ConsolidateCodeIntoUnreferencedProject(ConsolidationPosition pos) {
            ProjectElement targetProject = Helper.GetTargetProjectFromPos(pos);
            if (targetProject != null) {
                _ConsolidationResult.TargetProjectLanguageId = targetProject.Language;
                AddNewMethodIntoExistingClass(targetProject, pos.TypeName);
                EnvDTE.Project envDTEproject = CodeRush.Solution.FindEnvDTEProject(targetProject.Name);
                AddAssemblyReferencesFromBlocksToTheNewProject(new VSProjectWrapper(envDTEproject));
                AddNewProjectReferenceToBlocksProjects(new VSProjectWrapper(envDTEproject));
            }
        }
        private void AddNewMethodIntoExistingClass(ProjectElement targetProject, string typeName) {
            // Consolidate into a type
            ITypeElement typeElement = Helper.FindTypeElementInProject(targetProject, Helper.RemoveMultiLink(typeName));
            if (typeElement == null) {
                return;
            }
            TypeDeclaration typeDeclaration = typeElement.ToLanguageElement() as TypeDeclaration;
            if (typeDeclaration == null) {
                return;
            }

            ConsolidationDeclaration cd = _ConsolidationResult.Declaration;
            if (cd == null) {
                return;
            }

            // Insertion point priority: the picked location, then the start of the type's first
            // child node, then the start of the type's code block when the type is empty.
            SourcePoint pos;
            if (!_PickerPoint.IsEmpty) {
                pos = _PickerPoint;
            }
            else if (typeDeclaration.NodeCount > 0) {
                pos = ((typeDeclaration.Nodes[0] as LanguageElement).Range.Start);
            }
            else {
                pos = CodeRush.Language.GetCodeBlockStart(typeDeclaration);
            }
            string fileName = typeDeclaration.FileNode.Name;
            // The code is generated before the document is activated and the point is bound;
            // binding lets ChangeCallingSides edits in the same file carry pos along before the
            // text expansion is inserted there.
            string fileCode = _ConsolidationResult.GetDeclarationCode(typeDeclaration.FileNode, pos, _CurrentType, _Position);
            TextDocument document = CodeRush.File.Activate(fileName) as TextDocument;
            pos.BindToCode(document);
            ChangeCallingSides(typeDeclaration);
            CodeRush.TextExpansions.Insert(document, pos, fileCode, false, true);
            pos.RemoveBinding();
            // The namespaces the declaration needs are declared after the insertion, while the
            // target file is the activated document.
            foreach (string nsName in cd.UsingsList) {
                CodeRush.Source.DeclareNamespaceReference(nsName);
            }
        }
        /// <summary>
        /// Reuses ConsolidateCodeIntoReferencedProject and then repeats both reference steps for
        /// the same project; the HasReference checks skip references the first pass already added.
        /// </summary>
        private void ConsolidateCodeIntoExisingProject(ConsolidationPosition pos) {
            ProjectElement targetProject = ConsolidateCodeIntoReferencedProject(pos);
            if (targetProject != null) {
                EnvDTE.Project envDTEproject = CodeRush.Solution.FindEnvDTEProject(targetProject.Name);
                AddAssemblyReferencesFromBlocksToTheNewProject(new VSProjectWrapper(envDTEproject));
                AddNewProjectReferenceToBlocksProjects(new VSProjectWrapper(envDTEproject));
            }
        }
        /// <summary>
        /// Converts the Visual Studio project to its ProjectElement; the overload below returns at
        /// once if that conversion yields null.
        /// </summary>
        private void AddNewHelperClassIntoProject(VSProject project) {
            ProjectElement targetProject = Helper.GetProjectElement(project);
            AddNewHelperClassIntoProject(targetProject);
        }
        private void AddNewHelperClassIntoProject(ProjectElement targetProject) {
            if (targetProject == null) {
                return;
            }

            // Write the new file
            string code = GenerateNewFileCode(targetProject);
            string fileName = GetUniqueFileNameInsideProject(targetProject);
            WriteNewFile(fileName, code);
            bool usePost = CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010); // we have to avoid unregistrations in VS long time

            // add undo stuff
            CreatedFileUndoUnit createdFileUndoUnit = new CreatedFileUndoUnit(fileName, code);
            createdFileUndoUnit.UsePost = usePost;
            CodeRush.UndoStack.Add(createdFileUndoUnit);
            CodeRush.Solution.AddFileToProject(targetProject.Name, fileName);
            AddedProjectFileUndoUnit addedProjectFileUndoUnit = new AddedProjectFileUndoUnit(targetProject.Name, fileName);
            addedProjectFileUndoUnit.UsePost = usePost;
            CodeRush.UndoStack.Add(addedProjectFileUndoUnit);

            // An activation undo unit records the document that was active before the new file is
            // opened, so undo can return to it.
            TextDocument actuveDocument = CodeRush.Documents.ActiveTextDocument;
            if (actuveDocument != null) {
                FileActivateUndoUnit activateUndoUnit = new FileActivateUndoUnit(actuveDocument.FullName);
                CodeRush.UndoStack.Add(activateUndoUnit);
            }

            TextDocument document = CodeRush.File.Activate(fileName) as TextDocument;
            CodeRush.TextExpansions.Insert(document, new SourcePoint(1, 1), code, false, true);

            CodeRush.Source.ParseIfTextChanged(document);
            createdFileUndoUnit.SetFileText(document.Text);
            // The final text is captured first; only then is DiscardFrom(null) called on the new
            // document's own undo manager.
            document.UndoManager.DiscardFrom(null);
        }
        /// <summary>
        /// Combines the project's folder with a unique base name built from the cleaned type name,
        /// and then forces the target language's extension onto it.
        /// </summary>
        private string GetUniqueFileNameInsideProject(ProjectElement targetProject) {
            string dir = Path.GetDirectoryName(targetProject.FilePath);

            string typeName = Helper.RemoveMultiLink(_ConsolidationResult.Declaration.TypeName);
            typeName = RemoveInvalidFileNameCharacters(typeName);

            string fileExt = GetFileExtensionForTargetLanguage(targetProject);

            string fileNameWihoutExt = GetUniqueFileName(targetProject, typeName);
            return Path.Combine(dir, Path.ChangeExtension(fileNameWihoutExt, fileExt));
        }
        /// <summary>
        /// Keeps the characters up to the first one that is not a valid trailing identifier
        /// character; for example, "Helper&lt;T&gt;" becomes "Helper", and a name that starts with
        /// an invalid character becomes an empty string.
        /// </summary>
        private string RemoveInvalidFileNameCharacters(string typeName) {
            string correctName = String.Empty;
            if (String.IsNullOrEmpty(typeName)) {
                return correctName;
            }
            foreach (char c in typeName) {
                if (CodeRush.Language.IsTrailingIdentifierChar(c)) {
                    correctName += c;
                    continue;
                }
                else {
                    break; // all symbols till tha first invalid char
                }
            }
            return correctName;
        }
        /// <summary>
        /// Falls back to the active language's extension when no target project is given.
        /// </summary>
        private string GetFileExtensionForTargetLanguage(ProjectElement targetProject) {
            if (targetProject == null) {
                return GetFileExtensionForCurrentLanguage(); ;
            }
            string language = targetProject.Language;
            string fileExt = GetFileExtensionForLanguage(language);
            return fileExt;
        }
        /// <summary>
        /// Within the current project: a new class or nested class adds a helper file and then
        /// rewrites calls, with the nested case creating an ancestor; an existing class or another
        /// class in the namespace receives the method; an existing method or property only gets its
        /// calls rewritten.
        /// </summary>
        private void ConsolidateCodeIntoCurrentProject(ConsolidationPosition pos) {
            switch (pos.DeclarationPos) {
                case ConsolidatedDeclarationPosition.CreateNewClass:
                    AddNewHelperClassIntoProject(CodeRush.Source.ActiveProject);
                    ChangeCallingSides();
                    break;
                case ConsolidatedDeclarationPosition.ExistingClass:
                    AddNewMethodIntoCurrentClass(pos);
                    break;
                case ConsolidatedDeclarationPosition.ExistingNsOtherClass:
                    ProjectElement targetProject = Helper.GetTargetProjectFromPos(pos);
                    if (targetProject != null) {
                        AddNewMethodIntoExistingClass(targetProject, pos.TypeName);
                        // Only this branch records the class here; the current-class branch
                        // records it inside AddNewMethodIntoCurrentClass, and the new-file
                        // branches record it in GenerateNewFileCode.
                        Options.AddClass(pos.ProjectPath, _ConsolidationResult.Declaration.TypeFullName);
                    }
                    break;
                case ConsolidatedDeclarationPosition.Other:
                    ConsolidateCodeIntoUnreferencedProject(pos);
                    break;
                case ConsolidatedDeclarationPosition.CreateNestedClass:
                    AddNewHelperClassIntoProject(CodeRush.Source.ActiveProject);
                    ChangeCallingSides(true);
                    break;
                case ConsolidatedDeclarationPosition.ExistingMethodOrProperty:
                    ChangeCallingSides(null, _ConsolidationResult.Declaration.ExistingDeclaration as Method, false); // add ref only
                    break;
            }
        }
        /// <summary>
        /// Uses the picked location if there is one, otherwise the declaration's own insertion
        /// point; the point is bound before ChangeCallingSides, and the code is generated
        /// afterwards at the point's current position.
        /// </summary>
        private void AddNewMethodIntoCurrentClass(ConsolidationPosition pos) {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            SourcePoint point;
            if (!_PickerPoint.IsEmpty) {
                point = _PickerPoint;
            }
            else {
                point = _ConsolidationResult.Declaration.InsertionPoint;
            }
            point.BindToCode(document);
            ChangeCallingSides(false);
            string fileCode = _ConsolidationResult.GetDeclarationCode(document.FileNode as SourceFile, point, _CurrentType, _Position);
            Options.AddClass(pos.ProjectPath, _ConsolidationResult.Declaration.TypeFullName);
            CodeRush.TextExpansions.Insert(document, point, fileCode, false, true);
            point.RemoveAllBindings();
        }

        /// <summary>
        /// Returns the start of the member's first child node, or an empty point for a null member
        /// or a first node that is not a LanguageElement.
        /// </summary>
        private SourcePoint GetMarkerPoint(Member member) {
            if (member == null) {
                return SourcePoint.Empty;
            }
            LanguageElement node = member.Nodes[0] as LanguageElement;
            if (node == null) {
                return SourcePoint.Empty;
            }
            return node.Range.Start;

        }
        /// <summary>
        /// Everything runs inside one multi-file compound action named after the provider's display
        /// name and one linked-identifier container group; the finally block closes both and
        /// unbinds the marker point even if applying throws.
        /// </summary>
        private void ConsolidateCode(SourcePoint markerPoint, ConsolidationPosition pos) {
            markerPoint.BindToCode(_StartDocument);


            DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(cpConsolidateCode.DisplayName);
            IMultiLidContainerGroup group = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try {
                ApplyCodeConsolidationIntoSelectedPosition(pos);
                if (_StartDocument != null) {
                    // The persistent marker is dropped at the bound marker point, so it follows
                    // the edits the consolidation made in the start document.
                    CodeRush.Markers.Drop(_StartDocument, markerPoint, MarkerStyle.Persistent, 0, false, true);
                }
            }
            finally {
                if (group != null) {
                    group.Close();
                }
                if (compoundAction != null) {
                    compoundAction.Close();
                }
                markerPoint.RemoveAllBindings();
            }
        }
        /// <summary>
        /// Chooses where the picker starts in a target type: the first method, else the first
        /// member, else the first child node. For a type with no nodes it sets _PickerPoint to the
        /// code block start and returns null, so StartTargetPickerIfRequired returns false and
        /// consolidation proceeds at that point.
        /// </summary>
        private LanguageElement GetPickerStartElement(TypeDeclaration typeDeclaration) {
            LanguageElement startElement = null;
            if (typeDeclaration == null) {
                return startElement;
            }

            // If the type does not have any nodes, return type's start.
            if (typeDeclaration.NodeCount == 0) {
                _PickerPoint = CodeRush.Language.GetCodeBlockStart(typeDeclaration);
                return startElement;
            }

            // First, try to find any method
            foreach (Method method in typeDeclaration.AllMethods) {
                startElement = method;
                break;
            }
            if (startElement != null) {
                return startElement;
            }

            // otherwise, try to find any member
            foreach (Member member in typeDeclaration.AllMembers) {
                startElement = member;
                break;
            }
            if (startElement != null) {
                return startElement;
            }

            // otherwise, return the firts type member
            startElement = typeDeclaration.Nodes[0] as LanguageElement;
            return startElement;
        }
        /// <summary>
        /// Returns true only when the picker was started; the caller then leaves the work to
        /// targetPicker1_TargetSelected or targetPicker1_Canceled, and on false it consolidates
        /// immediately.
        /// </summary>
        private bool StartTargetPickerIfRequired(TextView textView, LanguageElement currentMemeber, ConsolidationPosition pos) {
            if (currentMemeber == null) {
                return false;
            }
            // An already active picker is stopped so that only one picker session uses the shared
            // state.
            if (targetPicker1.IsActive) {
                targetPicker1.Stop();
            }

            TextView pickerView = null;
            LanguageElement pickerStartElement = null;

            switch (pos.DeclarationPos) {
                // do not show target picker
                case ConsolidatedDeclarationPosition.CreateNewClass:
                case ConsolidatedDeclarationPosition.CreateNestedClass:
                    return false;

                // current type case
                case ConsolidatedDeclarationPosition.ExistingClass:
                    pickerView = textView;
                    pickerStartElement = currentMemeber;
                    break;

                // other type cases
                case ConsolidatedDeclarationPosition.ExistingNsOtherClass:
                case ConsolidatedDeclarationPosition.Other:
                    // get a type in which the code is to inserted
                    ProjectElement targetProject = Helper.GetTargetProjectFromPos(pos);
                    if (targetProject == null) {
                        return false;
                    }
                    ITypeElement typeElement = Helper.FindTypeElementInProject(targetProject, Helper.RemoveMultiLink(pos.TypeName));
                    if (typeElement == null) {
                        return false;
                    }
                    TypeDeclaration targetClassDeclaration = typeElement.ToLanguageElement() as TypeDeclaration;
                    if (targetClassDeclaration == null) {
                        return false;
                    }

                    ISourceFile sourceFile = targetClassDeclaration.FileNode;
                    if (sourceFile == null) {
                        return false;
                    }

                    TextDocument document = CodeRush.File.Activate(sourceFile.Name) as TextDocument;
                    if (document == null) {
                        return false;
                    }

                    pickerView = document.ActiveView;
                    pickerStartElement = GetPickerStartElement(targetClassDeclaration);
                    break;

                // There is no need to show target picker
                case ConsolidatedDeclarationPosition.ExistingMethodOrProperty:
                default:
                    return false;
            }

            // Advisable checks
            if ((pickerView == null) || (pickerStartElement == null)) {
                return false;
            }
            // end advisable

            string code = _ConsolidationResult.GetDeclarationCode(pickerView.FileNode as SourceFile, pickerStartElement.Range.Start, _CurrentType, _Position);
            CodeRush.StrUtil.RemoveTagsForPreview(ref code);

            // cut up a preview to 10 first lines
            var sourcePreviewLines = code.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            string previewCode = string.Empty;
            if (sourcePreviewLines != null && sourcePreviewLines.Length > 10) {
                for (var i = 0; i < 10; i++) {
                    previewCode += sourcePreviewLines[i] + "\r\n";
                }
                previewCode += "...";
            }
            else {
                previewCode = code;
            }

            // Hide End of line in a preview
            if (CodeRush.StrUtil.EndsWithLineTerminator(previewCode)) {
                previewCode = CodeRush.StrUtil.RemoveLastLineTerminator(previewCode);
            }

            targetPicker1.Code = previewCode;
            // The position is passed as the picker state and comes back as ea.State in
            // targetPicker1_TargetSelected.
            targetPicker1.Start(pickerView, pickerStartElement, pos);
            return true;
        }
        /// <summary>
        /// Resets only the per-run flags and the framework moniker; the cached check result, blocks
        /// and picker point are left as they are.
        /// </summary>
        private void CleanUpFields() {
            _FieldParametersWereConsolidated = false;
            _TypeParametersWereConsolidated = false;
            _TargetFrameworkMoniker = null;
        }
        /// <summary>
        /// Copies nothing when the result is null or unavailable, so the previously cached values
        /// remain in place.
        /// </summary>
        private void SetConsolidationFields(ConsolidateCodeAvailabilityCheckResult checkResult) {
            if (checkResult == null || !checkResult.Available) {
                return;
            }
            _CheckResult = checkResult;
            _ConsolidationResult = checkResult.ConsolidationResult;
            _SelectedBlockIndex = checkResult.SelectedBlockIndex;
            _DuplicateBlocks = checkResult.DuplicateBlocks;
        }
        public void ApplyConsolidation(DuplicateCodeCluster cluster, ConsolidateCodeAvailabilityCheckResult result, SubMenuItem selectedOption) {
            ApplyConsolidation(cluster, result, selectedOption, null);
        }
        /// <summary>
        /// Opens the first duplicate of the cluster and resolves its document and the element at
        /// its start; each failure logs, runs the callback and returns. It then delegates with the
        /// same callback, which that overload stores again.
        /// </summary>
        public void ApplyConsolidation(DuplicateCodeCluster cluster, ConsolidateCodeAvailabilityCheckResult result, SubMenuItem selectedOption, SimpleAction doneCallback) {
            _DoneCallback = doneCallback;
            TextDocument targetDocument;
            LanguageElement targetElement;
            try {
                if (cluster == null || cluster.DuplicatesCount == 0) {
                    LogBase<Log>.SendErrorWithStackTrace("Cluster is null or empty.");
                    DoneCallback();
                    return;
                }

                DuplicateCodeItem firstDuplicateItem = cluster.GetDuplicateItem(0);
                if (firstDuplicateItem == null) {
                    LogBase<Log>.SendErrorWithStackTrace("Cluster first item is null.");
                    DoneCallback();
                    return;
                }

                SolutionElement solution = CodeRush.Source.ActiveSolution;
                if (solution == null) {
                    LogBase<Log>.SendErrorWithStackTrace("Active solution is null.");
                    DoneCallback();
                    return;
                }

                SourceFile sourceFile = solution.FindSourceFile(firstDuplicateItem.FilePath);
                if (sourceFile == null) {
                    LogBase<Log>.SendErrorWithStackTrace("File node is null.");
                    DoneCallback();
                    return;
                }

                // ShowCode opens the file at the duplicate's range, which is what lets
                // Documents.Find return its document.
                CodeRush.Documents.ShowCode(sourceFile, firstDuplicateItem.Range);
                targetDocument = CodeRush.Documents.Find(firstDuplicateItem.FilePath) as TextDocument;
                if (targetDocument == null) {
                    LogBase<Log>.SendErrorWithStackTrace("Can not find document: {0}", firstDuplicateItem.FilePath);
                    DoneCallback();
                    return;
                }

                targetElement = CodeRush.Source.GetNodeAt(firstDuplicateItem.Range.Start);
                if (targetElement == null) {
                    LogBase<Log>.SendErrorWithStackTrace("Active element is null.");
                    DoneCallback();
                    return;
                }
            }
            catch (Exception ex) {
                DoneCallback();
                // The callback runs before the exception is rethrown, so callers waiting on it are
                // released even when resolution fails.
                throw (ex);
            }
            ApplyConsolidation(result, targetDocument.ActiveView, selectedOption, targetElement, doneCallback);
        }
        public void ApplyConsolidation(ConsolidateCodeAvailabilityCheckResult checkResult, TextView textView, SubMenuItem selectedOption, LanguageElement element) {
            ApplyConsolidation(checkResult, textView, selectedOption, element, null);
        }
        public void ApplyConsolidation(ConsolidateCodeAvailabilityCheckResult checkResult, TextView textView, SubMenuItem selectedOption, LanguageElement element, SimpleAction doneCallback) {
            _DoneCallback = doneCallback;
            try {
                if (checkResult == null) {
                    DoneCallback();
                    return;
                }
                // The flags are reset before the check result is cached, so values left by an
                // earlier preview do not carry into this run.
                CleanUpFields();
                SetConsolidationFields(checkResult);
                if (_ConsolidationResult == null) {
                    LogBase<Log>.SendErrorWithStackTrace("ConsolidationResult is null.");
                    DoneCallback();
                    return;
                }

                SubMenuItem selected = selectedOption;
                if (selected == null) {
                    LogBase<Log>.SendErrorWithStackTrace("No sub menu item selected.");
                    DoneCallback();
                    return;
                }

                ConsolidationPosition pos;
                // The "to another position..." caption opens the wizard; any other item carries
                // its position in Tag. A null from either source ends the run.
                if (selected.Caption == "to another position...") {
                    WizardForm wizard = new WizardForm();
                    pos = wizard.ShowWizard(_ConsolidationResult);
                }
                else {
                    pos = selected.Tag as ConsolidationPosition;
                }

                if (pos == null) {
                    LogBase<Log>.SendErrorWithStackTrace("Unknown sub menu item selected.");
                    DoneCallback();
                    return;
                }
                // The member gives the marker point; the enclosing type becomes _CurrentType for
                // code generation.
                Member currentMember = CodeRush.Source.GetActiveMethodOrProperty(element) as Member;
                TypeDeclaration typeDeclaration = CodeRush.Source.GetActiveClassInterfaceOrStruct(element);

                _MarkerPoint = GetMarkerPoint(currentMember);

                _StartDocument = textView.TextDocument;

                string projectName = pos.ProjectName;
                // The chosen project name and project position are copied into the shared result
                // before the two Helper calls adapt it to the position; PreparePreview makes the
                // same two calls.
                _ConsolidationResult.Declaration.ProjectName = projectName;
                _ConsolidationResult.ProjectPosition = pos.ProjectPos;
                _Position = pos.DeclarationPos;
                _CurrentType = typeDeclaration;
                Helper.SetupConsolidationPropertiesAccordingPosition(pos, _ConsolidationResult);
                Helper.ConsolidateCodeDifferences(pos, _CurrentType, _ConsolidationResult, _DuplicateBlocks, _SelectedBlockIndex, ref _FieldParametersWereConsolidated, ref _TypeParametersWereConsolidated);
                // When the picker starts, the callback is deferred to the picker's event handlers;
                // otherwise the consolidation runs now and the callback follows.
                if (!StartTargetPickerIfRequired(textView, currentMember, pos)) {
                    ConsolidateCode(_MarkerPoint, pos);
                    DoneCallback();
                }
            }
            catch (Exception ex) {
                DoneCallback();
                throw (ex);
            }
        }
        #region CodeProvider handlers
        /// <summary>
        /// Resets the flags, then offers the provider only when the caret is on a "Duplicate code"
        /// issue and the element is parsed.
        /// </summary>
        private void cpConsolidateCode_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            CleanUpFields();
            if (ea.Element == null) {
                return; // not ready yet
            }
            CodeIssue issue = GetActiveDuplicateCodeIssue(ea.Caret);
            if (issue == null) {
                return;
            }

            ConsolidateCodeProvider provider = new ConsolidateCodeProvider();
            DefaultConsolidateCodeProviderOptions consolidateCodeProviderOptions = new DefaultConsolidateCodeProviderOptions(Options);
            ConsolidateCodeAvailabilityCheckResult result = provider.CheckAvailability(issue, ea.Element, consolidateCodeProviderOptions);

            // When limits are enabled, more introduced parameters or type parameters than allowed
            // makes the provider unavailable; for example, a limit of 5 with 6 introduced
            // parameters sets Available to false with the result's reason.
            if (result.Available) {
                // Avoid introducing zillion number of parameters and type parameters
                if (Options.EngineOptions.LimitMaximumNumberOfIntroducedParameters && result.ConsolidationResult.SourceResult.NumberOfIntroducedParameters > Options.EngineOptions.MaximumNumberOfIntroducedParameters) {
                    ea.Available = false;
                    ea.UnavailableReason = result.GetUnavailableReasonDescription(Options.EngineOptions);
                    return;
                }
                if (Options.EngineOptions.LimitMaximumNumberOfIntroducedTypeParameters && result.ConsolidationResult.SourceResult.NumberOfIntroducedTypeParameters > Options.EngineOptions.MaximumNumberOfIntroducedTypeParameters) {
                    ea.Available = false;
                    ea.UnavailableReason = result.GetUnavailableReasonDescription(Options.EngineOptions);
                    return;
                }
                // end avoiding

                SetConsolidationFields(result);
                SubMenuItem[] submenutItems = result.GetSubMenuItems();
                // At most 7 submenu items are added; for example, 9 items add indices 0 through 6.
                for (int i = 0; i < submenutItems.Length; i++) {
                    // Only first 7 options are added
                    if (i == 7) {
                        break;
                    }
                    ea.AddSubMenuItem(submenutItems[i]);
                }
            }
            // Availability and the reason are copied from the result, including when the result is
            // unavailable.
            ea.Available = result.Available;
            ea.UnavailableReason = result.GetUnavailableReasonDescription(Options.EngineOptions);

        }


        /// <summary>
        /// Uses the cached check result instead of one carried by the event, so it relies on the
        /// preceding availability check.
        /// </summary>
        private void cpConsolidateCode_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyConsolidation(_CheckResult, ea.TextView, ea.SelectedSubMenuItem, ea.Element);
        }

        /// <summary>
        /// Builds a preview only while the code-fix hint or the refactoring menu is shown and a
        /// consolidation has been cached; the highlighted item's position is applied to the shared
        /// result before the preview document is prepared.
        /// </summary>
        private void cpConsolidateCode_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            if (!CodeRush.Issues.CodeFixHintIsActive && !CodeRush.Refactoring.IsMenuActive) {
                return;
            }


            if (_ConsolidationResult == null) {
                return;
            }

            SubMenuItem selected = ea.SelectedSubMenuItem;
            if (selected == null) {
                return;
            }

            ConsolidationPosition pos = selected.Tag as ConsolidationPosition;

            if (pos == null) {
                return;
            }
            Helper.SetupConsolidationPropertiesAccordingPosition(pos, _ConsolidationResult);
            Helper.ConsolidateCodeDifferences(pos, _CurrentType, _ConsolidationResult, _DuplicateBlocks, _SelectedBlockIndex, ref _FieldParametersWereConsolidated, ref _TypeParametersWereConsolidated);

            ConsolidationHint.ConsolidationDocument previewDocument = PreviewHelper.PreparePreviewDocument(pos, _ConsolidationResult);
            _PreviewHint = PreviewHelper.PreparePreviewHint(previewDocument);

            ShowPreviewHint(previewDocument);

            DrawPreviewItems(ea, pos);

        }

        /// <summary>
        /// Closes and releases both preview windows; each is checked separately because the big
        /// hint may never have been shown.
        /// </summary>
        private void cpConsolidateCode_HidePreview(object sender, HideContentPreviewEventArgs ea) {
            // hide 'ConsolidationPreviewHint'
            if (this._PreviewHint != null) {
                this._PreviewHint.Close();
                this._PreviewHint = null;
            }

            if (this._BigHint != null) {
                this._BigHint.Close();
                this._BigHint = null;
            }
        }
        #endregion

        /// <summary>
        /// Limits the provider to CSharp and Basic languages.
        /// </summary>
        private void cpConsolidateCode_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic";
        }

        #region ConsolidateCodePlugIn events handlers
        /// <summary>
        /// Reloads options only when the consolidation options page is among those changed.
        /// </summary>
        private void ConsolidateCodePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            // check event for the current plug-in
            if (ea.OptionsPages.Contains(typeof(OptCodeConsolidation))) {
                LoadOptions();
            }
        }
        /// <summary>
        /// Passes the old name and the renamed project's new full path to the options.
        /// </summary>
        private void ConsolidateCodePlugIn_ProjectRenamed(EnvDTE.Project project, string oldName) {
            Options.ProjectRenamed(oldName, project.FullName);
        }
        /// <summary>
        /// Forwards the committed linked-identifier text to the options as the new name, followed
        /// by the old name.
        /// </summary>
        private void EventNexus_LinkedIdentifierCommitted(LinkedIdentifierCommittedEventArgs ea) {
            string oldName = ea.OldText;
            string newName = ea.NewText;

            Options.ClassRenamed(newName, oldName);
        }
        /// <summary>
        /// Acts only when the flag is set and the undone action's description is "*" followed by
        /// the display name; for example, with a display name of "Consolidate" it matches
        /// "*Consolidate". It then clears the flag and discards from the last redo action.
        /// </summary>
        private void EventNexus_UndoActionExecuted(DevExpress.ZenmeRix.Undo.UndoRedoActionExecutedEventArgs ea) {
            if ((!ClearRedoNeeded) || (ea.Description != "*" + cpConsolidateCode.DisplayName))
                return;

            ClearRedoNeeded = false;
            ea.UndoManager.DiscardFrom(ea.UndoManager.LastRedoAction);
        }
        /// <summary>
        /// Reacts only during the rename window and only to the field described as "Enter the name
        /// of the consolidated class"; the field's text in the active document becomes the new
        /// project name.
        /// </summary>
        private void EventNexus_TextFieldCommitted(TextFieldEventArgs ea) {
            if (!_MonitoringTextFieldCommittedEvent) {
                return;
            }
            TextField field = ea.TextField;
            if (field == null) {
                return;
            }
            if (field.Description != "Enter the name of the consolidated class") {
                return;
            }

            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            if (doc == null) {
                return;
            }
            string newProjectName = doc.GetText(field.Range);
            RenameProjectAccordingToField(newProjectName);
        }
        #endregion

        /// <summary>
        /// Loads options lazily on first access, so callers never see a null value.
        /// </summary>
        internal ConsolidationOptions Options {
            get {
                if (_Options == null) {
                    LoadOptions();
                }
                return _Options;
            }
        }

        private void LoadOptions() {
            _Options = ConsolidationOptions.Default;
            _Options.Load(OptCodeConsolidation.Storage);
        }

        /// <summary>
        /// Runs the stored callback at most once per store; clearing it makes later calls no-ops
        /// until ApplyConsolidation sets a new one.
        /// </summary>
        private void DoneCallback() {
            if (_DoneCallback != null) {
                _DoneCallback();
            }
            _DoneCallback = null;
        }

        private void targetPicker1_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            _PickerPoint = ea.Location.SourcePoint; // Important to set the _PickerPoint property BEFORE coming to ConsolidateCode
            // The picked point is bound to the active document while ConsolidateCode edits it and
            // unbound afterwards; the position comes back from the state given to
            // targetPicker1.Start.
            _PickerPoint.BindToCode(CodeRush.Documents.ActiveTextDocument);
            ConsolidationPosition pos = ea.State as ConsolidationPosition;
            ConsolidateCode(_MarkerPoint, pos);
            _PickerPoint.RemoveBinding();
            DoneCallback();
        }

        /// <summary>
        /// Canceling the picker makes no changes but still runs the callback, so a waiting caller
        /// is released.
        /// </summary>
        private void targetPicker1_Canceled(object sender, EventArgs e) {
            DoneCallback();
        }
        /// <summary>
        /// For each calling-side change in the active file that intersects the visible range,
        /// strikes through the old range and shows the new text, with tags removed, at its start;
        /// an existing method or property target uses the overload that calls that method.
        /// </summary>
        private void DrawPreviewItems(PrepareContentPreviewEventArgs ea, ConsolidationPosition pos) {
            SourceFile sourceFile = CodeRush.Source.ActiveSourceFile;
            if (sourceFile == null) {
                return;
            }

            DevExpress.CodeRush.Core.Replacement.FileChangeCollection callingSides;
            if (pos.DeclarationPos != ConsolidatedDeclarationPosition.ExistingMethodOrProperty) {
                callingSides = _ConsolidationResult.GetCallingSideChanges(false);
            }
            else {
                callingSides = _ConsolidationResult.GetCallingSideChanges(null, _ConsolidationResult.Declaration.ExistingDeclaration as Method, false); ;
            }

            if (callingSides == null) {
                return;
            }
            foreach (DevExpress.CodeRush.Core.Replacement.FileChange fileChange in callingSides) {
                if (fileChange.File == sourceFile.Name) {
                    SourceRange range = fileChange.Range;

                    if (ea.TextViewRange.IntersectsWith(range)) {
                        string text = fileChange.Text;
                        CodeRush.StrUtil.RemoveTagsForPreview(ref text);
                        ea.AddStrikethrough(range);
                        ea.AddCodePreview(range.Start, text);
                    }
                }
            }

        }

        /// <summary>
        /// Places the preview 20 pixels to the right of the code-fix hint; for example, a hint at
        /// (100, 200) with width 300 gives (420, 200). It falls back to the big-hint location for
        /// the menu, and an empty point makes ShowPreviewHint show nothing.
        /// </summary>
        private Point GetPreviewHintLocation() {
            Point location = Point.Empty;
            if (CodeRush.Issues.CodeFixHintIsActive) {
                Point prevLocation = CodeRush.Issues.CodeFixHintLocation;
                Size prevSize = CodeRush.Issues.CodeFixHintSize;
                location = new Point(prevLocation.X + prevSize.Width + 20, prevLocation.Y);
            }
            else if (CodeRush.Refactoring.IsMenuActive) {
                location = CodeRush.SmartTags.GetBigHintLocation();
            }
            return location;
        }

        private void ShowPreviewHint(ConsolidationHint.ConsolidationDocument document) {
            Point hintLocation = GetPreviewHintLocation();
            if (hintLocation == Point.Empty) {
                return;
            }

            // The preview hint is shown first because ShowBigHintPreview positions the big hint
            // relative to it; both are then registered with the code-fix hint, even when _BigHint
            // is null.
            _PreviewHint.ShowAt(hintLocation);
            ShowBigHintPreview(document);

            DevExpress.CodeRush.Core.CodeIssues.ICodeFixHint codeFixHint = CodeRush.Issues.CodeFixHint;
            if (codeFixHint != null) {
                codeFixHint.AddPreviewHint(_PreviewHint);
                codeFixHint.AddPreviewHint(_BigHint);
            }

        }

        /// <summary>
        /// Shows the big hint 16 pixels right of the target class's upper-right corner on screen,
        /// then moves it vertically to Y + classHeight / 2 - (hintHeight / 2 + 15); for example, a
        /// class height of 100 and a hint height of 40 give Y + 15. No hint is shown when the hint
        /// text is empty.
        /// </summary>
        private void ShowBigHintPreview(ConsolidationHint.ConsolidationDocument document) {
            string previewHintText = document.GetHintText();
            if (!String.IsNullOrEmpty(previewHintText)) {
                Point upperRight = document.GetUpperRightOfTargetClass();
                Point hintScreenLocation = _PreviewHint.PointToScreen(upperRight);
                Point location = new Point(hintScreenLocation.X + 16, hintScreenLocation.Y);

                bigHint1.Title = "Consolidation:";
                bigHint1.Text = previewHintText;

                _BigHint = bigHint1.ShowAt(location);
                if (_BigHint != null) {
                    _BigHint.BestLayout();
                    Size targetClassSize = document.GetTargetClassSize();
                    _BigHint.Location = new Point(location.X, location.Y + targetClassSize.Height / 2 - (_BigHint.Height / 2 + 15));
                }
            }
        }

        private void RenameProjectAccordingToField(string newProjectName) {
            EnvDTE.DTE dte = CodeRush.ApplicationObject;
            // Looks up a tool window by its fixed GUID and takes its hierarchy; if the window
            // object is not a UIHierarchy, nothing is renamed.
            EnvDTE.UIHierarchy item = dte.Windows.Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}").Object as EnvDTE.UIHierarchy;

            if (item == null) {
                return;
            }

            EnvDTE.UIHierarchyItem root = item.UIHierarchyItems.Item(1);
            if (root == null) {
                return;
            }
            // Among the top-level items under the first root item, only the project whose FullName
            // matches the last created project is selected before the command below is raised.
            foreach (EnvDTE.UIHierarchyItem projectItem in root.UIHierarchyItems) {
                EnvDTE.Project project = projectItem.Object as EnvDTE.Project;
                if (project != null && project.FullName == _LastProjectAddedPath) {
                    EnvDTE.Window win = dte.Windows.Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}");
                    if (win != null) {
                        win.Activate();
                        projectItem.Select(EnvDTE.vsUISelectionType.vsUISelectionTypeSelect);
                        object customIn = null;
                        object customOut = null;
                        dte.Commands.Raise("{5EFC7975-14BC-11CF-9B2B-00AA00573819}", 150, ref customIn, ref customOut);

                        // The new name and an Enter key are sent as simulated input to the IDE
                        // window after the command is raised.
                        CodeRush.Test.SendString(CodeRush.IDE.Handle, newProjectName);
                        CodeRush.Test.SendKey(CodeRush.IDE.Handle, '\r');
                    }
                }
            }
        }
        /// <summary>
        /// Ends the rename window that ConsolidateCodeIntoNewProject opened, so text fields
        /// committed later no longer rename the project.
        /// </summary>
        private void TextFieldCommittedTimer_Tick(object sender, EventArgs e) {
            _MonitoringTextFieldCommittedEvent = false;
            TextFieldCommittedTimer.Stop();
        }
    }
}
