/*
 * Keeps an in-memory source model of the open solution in step with IDE activity.
 * InitializeService subscribes handlers to EventNexus and FinalizeService removes them. The
 * helpers below turn solution, project, document, reference and import changes into calls on the
 * active SolutionElement and its ProjectElement nodes. Projects and files that are added are
 * passed to a SolutionParseController for parsing. The whole solution is queued for parsing at
 * most once per open, guarded by _SolutionOpened and _QueueSolutionParsed, and a WinForms timer
 * moves committed-line processing onto its tick.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;
using Log = DevExpress.CodeRush.Diagnostics.Parser.Log;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using VSLangProj;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.Core {
	public sealed partial class SourceModelServices : Service, ISourceModelService, ISolutionParseControllerListener { 
		#region Constants
		const string StrSettings = "Settings";
		/// <summary>
		/// Project kind compared with ProjectElement.Kind to pick out the miscellaneous-files
		/// project. GetMiscFiles reads from that project, and RemoveProjectIfNeeded drops it once
		/// it has no nodes left.
		/// </summary>
		const string MiscFilesProjectKind = "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}";
		#endregion
		#region Fields
		/// <summary>
		/// Backing solution node. CleanUpSolutionIfNeeded closes it when it is not empty and then
		/// sets it to null.
		/// </summary>
		SolutionElement _SolutionNode;
		/// <summary>
		/// Set only by OpenSolution, and only when the IDE reports an open solution; AddProject and
		/// StartSolutionParse do nothing while it is false.
		/// </summary>
		bool _SolutionOpened;
		/// <summary>
		/// Makes StartSolutionParse queue the full solution parse once; CloseSolution clears it so
		/// the next open can parse again.
		/// </summary>
		bool _QueueSolutionParsed;
		/// <summary>
		/// Created here and set to null in FinalizeService.
		/// </summary>
		Hashtable _IteratedNodes = DictionaryFactory.CreateAdaptiveHash();
		NodeIterationEventArgs _NodeIterationArgs;
		int _SourceUpdateCount;
		bool _UsePostponedParsing;
		bool _ParsingSuspended;
		string _AjaxAssemblyName;
		IterationInfoProvider _IterationInfoProvider = new IterationInfoProvider();
		/// <summary>
		/// One-shot timer: the tick handler disables it before doing any work, so each enabling
		/// produces a single LineChangesCommittedInternal call.
		/// </summary>
		System.Windows.Forms.Timer tmrLineChangesCommitted;
		ISourceTreeResolver _Resolver;
		/// <summary>
		/// Built in the constructor with this service as its listener; it receives every
		/// ParseSolution, ParseProject and ParseFiles request made here.
		/// </summary>
		SolutionParseController _SolutionController;
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool _ChangesMadeOnLastUpdate;
		int _TextChangeTranslateCount;
		#endregion
		internal SourceModelServices() {
			_SolutionController = new SolutionParseController(this);
		}
		#region Events
		/// <summary>
		/// Each subscription here has a matching removal in FinalizeService. Removing with a new
		/// delegate works because delegates compare equal when their target and method match, so
		/// any handler added here also needs a line there.
		/// </summary>
		protected internal override void InitializeService(InitializeCause cause) {
			ParserServices.RegisterSourceModelService(this);
			EventNexus.InternalDocumentActivated += new DocumentEventHandler(ehDocumentActivated);
			EventNexus.LineChanged += new LineChangedHandler(ehLineChangesCommitted);
			EventNexus.TextChanged += new TextChangedEventHandler(ehTextChanged);
			EventNexus.EditorIdle += new EditorIdleEventHandler(ehEditorIdle);
			EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(ehAfterTextExpansion);
			EventNexus.UndoExecuted += new UndoExecutedEventHandler(ehUndoExecuted);
			EventNexus.RedoExecuted += new RedoExecutedEventHandler(ehRedoExecuted);
			EventNexus.TextDocumentReloaded += new TextDocumentEventHandler(ehTextDocumentReloaded);
			EventNexus.DocumentClosing += new DocumentEventHandler(ehDocumentClosing);
			EventNexus.AfterSolutionClosing += new DefaultHandler(ehAfterSolutionClosing);
			EventNexus.SolutionOpened += new DefaultHandler(ehSolutionOpened);
			EventNexus.SolutionOpenedEventFired += new DefaultHandler(ehSolutionOpenedEventFired);
			EventNexus.SolutionRenamed += new RenamedHandler(ehSolutionRenamed);
			EventNexus.ProjectAdded += new ProjectHandler(ehProjectAdded);
			EventNexus.ProjectRemoved += new ProjectHandler(ehProjectRemoved);
			EventNexus.ProjectRenamed += new ProjectRenamedHandler(ehProjectRenamed);
			EventNexus.DocumentOpened += new DocumentEventHandler(ehDocumentOpened);
			EventNexus.DocumentDeactivated += new DocumentEventHandler(ehDocumentDeactivated);
			EventNexus.BeforeParse += new BeforeParseEventHandler(ehBeforeParse);
			EventNexus.AfterParse += new AfterParseEventHandler(ehAfterParse);
			EventNexus.ReferenceAdded += new ReferenceEventHandler(ehReferenceAdded);
			EventNexus.ReferenceRemoved += new ReferenceEventHandler(ehReferenceRemoved);
			EventNexus.ReferenceChanged += new ReferenceEventHandler(ehReferenceChanged);
			EventNexus.ProjectItemAdded += new ProjectItemHandler(ehProjectItemAdded);
			EventNexus.ProjectItemRemoved += new ProjectItemHandler(ehProjectItemRemoved);
			EventNexus.ProjectItemRenamed += new ProjectItemRenamedHandler(ehProjectItemRenamed);
			EventNexus.AfterAddSolutionFiles += new SolutionItemsChangedEventHandler(ehAfterAddSolutionFiles);
			EventNexus.AfterRemoveSolutionFiles += new SolutionItemsChangedEventHandler(ehAfterRemoveSolutionFiles);
			EventNexus.AfterRenameSolutionFiles += new SolutionItemsRenamedEventHandler(ehAfterRenameSolutionFiles);
			EventNexus.ImportAdded += new ImportEventHandler(ehImportAdded);
			EventNexus.ImportRemoved += new ImportEventHandler(ehImportRemoved);
			EventNexus.DocumentRenamed += new DocumentRenamedEventHandler(ehDocumentRenamed);
			EventNexus.TextBufferChanged +=new DevExpress.ZenmeRix.TextBuffers.TextBufferChangedEventHandler(ehTextBufferChanged);
			EventNexus.SolutionBuildStarting += new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
			EventNexus.SolutionBuildDone += new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
			EventNexus.SolutionConfigurationChanged +=new SolutionConfigurationChangedEventHandler(ehSolutionConfigurationChanged);
			EventNexus.ProjectConfigurationChanged +=new ProjectConfigurationChangedEventHandler(ehProjectConfigurationChanged);

			// The timer starts disabled with a 100 ms interval, so a tick fires about 100 ms after
			// something enables it.
			tmrLineChangesCommitted = new System.Windows.Forms.Timer();
			tmrLineChangesCommitted.Enabled = false;
			tmrLineChangesCommitted.Interval = 100;
			tmrLineChangesCommitted.Tick +=new EventHandler(tmrLineChangesCommitted_Tick);
		}
		/// <summary>
		/// Detaches every handler, discards the solution node, stops the timer and drops the
		/// references held by the service.
		/// </summary>
		protected internal override void FinalizeService(FinalizeCause cause) {
			EventNexus.InternalDocumentActivated -= new DocumentEventHandler(ehDocumentActivated);
			EventNexus.LineChanged -= new LineChangedHandler(ehLineChangesCommitted);
			EventNexus.TextChanged -= new TextChangedEventHandler(ehTextChanged);
			EventNexus.EditorIdle -= new EditorIdleEventHandler(ehEditorIdle);
			EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(ehAfterTextExpansion);
			EventNexus.UndoExecuted -= new UndoExecutedEventHandler(ehUndoExecuted);
			EventNexus.RedoExecuted -= new RedoExecutedEventHandler(ehRedoExecuted);
			EventNexus.TextDocumentReloaded -= new TextDocumentEventHandler(ehTextDocumentReloaded);
			EventNexus.DocumentClosing -= new DocumentEventHandler(ehDocumentClosing);
			EventNexus.AfterSolutionClosing -= new DefaultHandler(ehAfterSolutionClosing);
			EventNexus.SolutionOpened -= new DefaultHandler(ehSolutionOpened);
			EventNexus.SolutionOpenedEventFired -= new DefaultHandler(ehSolutionOpenedEventFired);
			EventNexus.SolutionRenamed -= new RenamedHandler(ehSolutionRenamed);
			EventNexus.ProjectAdded -= new ProjectHandler(ehProjectAdded);
			EventNexus.ProjectRemoved -= new ProjectHandler(ehProjectRemoved);
			EventNexus.ProjectRenamed -= new ProjectRenamedHandler(ehProjectRenamed);
			EventNexus.DocumentOpened -= new DocumentEventHandler(ehDocumentOpened);
			EventNexus.DocumentDeactivated -= new DocumentEventHandler(ehDocumentDeactivated);
			EventNexus.BeforeParse -= new BeforeParseEventHandler(ehBeforeParse);
			EventNexus.AfterParse -= new AfterParseEventHandler(ehAfterParse);
			EventNexus.ReferenceAdded -= new ReferenceEventHandler(ehReferenceAdded);
			EventNexus.ReferenceRemoved -= new ReferenceEventHandler(ehReferenceRemoved);
			EventNexus.ReferenceChanged -= new ReferenceEventHandler(ehReferenceChanged);
			EventNexus.ProjectItemAdded -= new ProjectItemHandler(ehProjectItemAdded);
			EventNexus.ProjectItemRemoved -= new ProjectItemHandler(ehProjectItemRemoved);
			EventNexus.ProjectItemRenamed -= new ProjectItemRenamedHandler(ehProjectItemRenamed);
			EventNexus.AfterAddSolutionFiles -= new SolutionItemsChangedEventHandler(ehAfterAddSolutionFiles);
			EventNexus.AfterRemoveSolutionFiles -= new SolutionItemsChangedEventHandler(ehAfterRemoveSolutionFiles);
			EventNexus.AfterRenameSolutionFiles -= new SolutionItemsRenamedEventHandler(ehAfterRenameSolutionFiles);
			ParserServices.UnregisterSourceModelService();
			EventNexus.DocumentRenamed -= new DocumentRenamedEventHandler(ehDocumentRenamed);
			EventNexus.TextBufferChanged -= new DevExpress.ZenmeRix.TextBuffers.TextBufferChangedEventHandler(ehTextBufferChanged);
			EventNexus.SolutionBuildStarting -= new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
			EventNexus.SolutionBuildDone -= new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
			EventNexus.SolutionConfigurationChanged -= new SolutionConfigurationChangedEventHandler(ehSolutionConfigurationChanged);
			EventNexus.ProjectConfigurationChanged -= new ProjectConfigurationChangedEventHandler(ehProjectConfigurationChanged);
			// Runs after the handlers are detached, so no further event can update the solution
			// node while it is being closed.
			CleanUpSolutionIfNeeded();
			// The timer is set to null below, so this check makes a repeated finalize skip the
			// timer teardown.
			if (tmrLineChangesCommitted != null) {
				tmrLineChangesCommitted.Stop();
				tmrLineChangesCommitted.Tick -= new EventHandler(tmrLineChangesCommitted_Tick);
				tmrLineChangesCommitted = null;
			}
			_NodeIterationArgs = null;
			_SourceUpdateCount = 0;
			_IteratedNodes = null;
			_Resolver = null;
			_SolutionController = null;
		}
		protected internal override string Name {
			get { return "Source"; }
		}
		void tmrLineChangesCommitted_Tick(object sender, EventArgs e) {
			// Disabling the timer first makes the tick run once, even if
			// LineChangesCommittedInternal takes longer than the interval.
			tmrLineChangesCommitted.Enabled = false;
			LineChangesCommittedInternal();
		}
		/// <summary>
		/// Returns true at the first member that MemberCanBeDefault accepts. A null or empty
		/// collection gives false.
		/// </summary>
		bool ContainsStaticInitializer(IMemberElementCollection members) {
			if(members == null)
				return false;
			foreach(IMemberElement member in members)
				if(DefaultValueGenerator.MemberCanBeDefault(member))
					return true;
			return false;
		}
		/// <summary>
		/// Starts from the active element, or from its enclosing class, interface, struct or
		/// module. With no active project it returns the parsed declaration itself. Otherwise it
		/// looks the type up by its full name in the project and returns that element, which is
		/// null when the lookup finds nothing.
		/// </summary>
		ITypeElement GetStartTypeDeclaration() {
			LanguageElement active = Active;
			if(active == null)
				return null;
			TypeDeclaration type = null;
			if(active is TypeDeclaration)
				type = active as TypeDeclaration;
			else {
				type = active.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
				if(type == null)
					return null;
			}
			ProjectElement project = ActiveProject;
			if(project == null)
				return type;
			return project.FindElementByFullName(type.Location) as ITypeElement;
		}
		/// <summary>
		/// Namespace elements come back unchanged. Other elements are converted to a
		/// LanguageElement, and the input is returned when the conversion yields null; null input
		/// gives null.
		/// </summary>
		IElement GetLanguageElementIfPossible(IElement declaration) {
			if(declaration == null)
				return null;
			if(declaration is INamespaceElement)
				return declaration;
			LanguageElement result = LanguageElementRestorer.ConvertToLanguageElement(declaration);
			if(result != null)
				return result;
			return declaration;
		}
		/// <summary>
		/// The model is always reset first, but the solution is only marked opened and loaded when
		/// the IDE solution exists and IsOpen is true.
		/// </summary>
		void OpenSolution() {
			CreateNewSolution();
			EnvDTE.Solution solution = CodeRush.Solution.Active;
			if (solution != null && solution.IsOpen) {
				_SolutionOpened = true;
				ActiveSolution.LoadSolution(solution);
				ActiveSolution.IsEmpty = false;
			}
		}
		/// <summary>
		/// Queues the solution parse only after OpenSolution succeeded, and only once until
		/// CloseSolution resets the flag.
		/// </summary>
		void StartSolutionParse() {
			if(_SolutionOpened && !_QueueSolutionParsed) {
				_SolutionController.ParseSolution(ActiveSolution);
				_QueueSolutionParsed = true;
			}
		}
		void CreateNewSolution() {
			CleanUpSolutionIfNeeded();
			NameSolution();
		}
		/// <summary>
		/// Clearing both flags lets the next OpenSolution and StartSolutionParse load and queue the
		/// solution again.
		/// </summary>
		void CloseSolution() {
			CleanUpSolutionIfNeeded();
			_SolutionOpened = false;
			_QueueSolutionParsed = false;
		}
		/// <summary>
		/// An empty node is discarded without calling CloseSolution on it.
		/// </summary>
		void CleanUpSolutionIfNeeded() {
			if(_SolutionNode == null) 
				return;
			if(!_SolutionNode.IsEmpty)
				_SolutionNode.CloseSolution();
			_SolutionNode = null;
		}
		/// <summary>
		/// Ignored until a solution has been opened. The new ProjectElement is queued for parsing
		/// right away.
		/// </summary>
		void AddProject(EnvDTE.Project project) {
			if(!_SolutionOpened)
				return;
			ProjectElement projectElement = ActiveSolution.AddProject(project);
			_SolutionController.ParseProject(projectElement);
		}
		void NameSolution() {
			if(CodeRush.Solution != null)
				ActiveSolution.RenameSolution(CodeRush.Solution.Active);
		}
		/// <summary>
		/// Links each open document to the project found by its ProjectFileName, and links the
		/// matching disk file to the document. The flag is read before SetProjectElement and is
		/// true when the document already had a Project; only those documents raise
		/// OnDocumentOpened again. Any exception is logged and ends the loop, leaving later
		/// documents unlinked.
		/// </summary>
		void AssignProjectElementsToOpenDocuments() {
			try {
				foreach(Document document in CodeRush.Documents) {
					bool hadSourceModelChanged = document.Project != null;
					ProjectElement projectElement = ActiveSolution.GetProjectByFullName(document.ProjectFileName);
					if(projectElement != null) {
						document.SetProjectElement(projectElement);
						SourceFile sourceFile = projectElement.FindDiskFile(document.FullName);
						if(sourceFile != null)
							sourceFile.SetDocument(document as TextDocument);
						if(hadSourceModelChanged)
							EventNexus.OnDocumentOpened(document);
					}
				}
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Collects the VisualStudioDocument children of every project whose Kind equals
		/// MiscFilesProjectKind. With no active solution or no nodes, the result is an empty
		/// MiscFiles.
		/// </summary>
		MiscFiles GetMiscFiles() {
			MiscFiles result = new MiscFiles();
			if(ActiveSolution == null)
				return result;
			if(ActiveSolution.NodeCount == 0)
				return result;
			for(int i = 0; i < ActiveSolution.NodeCount; i++) {
				if(! (ActiveSolution.Nodes[i] is ProjectElement))
					continue;
				ProjectElement project = ActiveSolution.Nodes[i] as ProjectElement;
				if(project.Kind != MiscFilesProjectKind)
					continue;
				for(int j = 0; j < project.NodeCount; j++) {
					if(project.Nodes[j] is VisualStudioDocument)
						result.AddFile(project.Nodes[j] as VisualStudioDocument);
				}
			}
			return result;
		}
		#region GetCollapsibleRegionOnOrAfter
		CollapsibleRegion GetCollapsibleRegionOnOrAfter(CollapsibleRegion[] collapsibleRegions, ref int skipRegionIndex, int line, int columnOffset) {
			SourcePoint item = new SourcePoint(line, columnOffset);
			int length = collapsibleRegions.Length;
			for (int i = skipRegionIndex; i < length; i++)
			{
				skipRegionIndex = i;
				CollapsibleRegion region = collapsibleRegions[i];
				if (region.Range.Contains(line, columnOffset))
					return region;
				if (region.Range.Start > item)
					return region;
			}
			return null;
		}
		#endregion
		#region FindNonSharedProjectByDocumentName
		/// <summary>
		/// Returns the FullName of the first project that is not shared and has the file on disk,
		/// or an empty string when no project qualifies.
		/// </summary>
		internal static string FindNonSharedProjectByDocumentName(string fullName, SolutionElement solution) {
			NodeList projects = solution.ProjectElements;
			if(projects == null || projects.Count == 0)
				return string.Empty;
			for(int i = 0; i < projects.Count; i++) {
				ProjectElement project = projects[i] as ProjectElement;
				if(project != null && !ProjectLoaderBase.IsSharedProject(project.Kind) && project.FindDiskFile(fullName) != null)
					return project.FullName;
			}
			return string.Empty;
		}
		#endregion
		#region OpenDocument
		/// <summary>
		/// Documents without a Project are ignored. A document of a shared project is attributed to
		/// the first project that is not shared and holds the same file, and the shared project's
		/// name is passed on so the source file can record it. If no such project exists, the
		/// lookup receives an empty name. SetProjectElement runs even when the lookup returns null,
		/// and the overload below then returns early.
		/// </summary>
		void OpenDocument(Document document) {
			Project project = document.Project;
			if(project == null)
				return;
			string projectFullName = project.FullName;
			string sharedProjectName = string.Empty;
			if(ProjectLoaderBase.IsSharedProject(project.Kind)) {
				sharedProjectName = projectFullName;
				projectFullName = FindNonSharedProjectByDocumentName(document.FullName, ActiveSolution);
			}
			ProjectElement projectElement = ActiveSolution.GetProjectByFullName(projectFullName);
			document.SetProjectElement(projectElement);
			OpenDocument(projectElement, document, sharedProjectName);
		}
		/// <summary>
		/// SharedProjectName is assigned only when a name was supplied. The document is attached
		/// only when it implements IDocument.
		/// </summary>
		void OpenDocument(ProjectElement project, Document document, string sharedProjectName) {
			if(project == null || document == null)
				return;
			SourceFile sourceFile = project.OpenDiskFile(document.FullName);
			if(sourceFile == null)
				return;
			if(!string.IsNullOrEmpty(sharedProjectName))
				sourceFile.SharedProjectName = sharedProjectName;
			if(document is IDocument)
				sourceFile.SetDocument(document as IDocument);
		}
		#endregion
		#region RenameDocument
		/// <summary>
		/// Renames the disk file in the project model first. Then, for text documents only, it
		/// renames the source file node and flags the document's source-model cache as renamed.
		/// </summary>
		void RenameDocument(Document document, string oldName, string newName) {
			if(document == null || oldName == null || newName == null)
				return;
			Project project = document.Project;
			if(project == null)
				return;
			ProjectElement projectElement = ActiveSolution.GetProjectByFullName(project.FullName);
			if(projectElement == null)
				return;
			projectElement.RenameDiskFile(oldName, newName);

			if (!(document is TextDocument))
				return;
			TextDocument textDocument = document as TextDocument;
			SourceFile sourceFileNode = textDocument.FileNode as SourceFile;
			if (sourceFileNode != null)
				sourceFileNode.SetName(newName);
			textDocument.SourceModelCache.DocumentRenamed = true;
		}
		#endregion
		#region CloseDocument
		/// <summary>
		/// Namespaces are removed before the disk file is closed. The project is then checked so
		/// that an emptied misc-files project is dropped. Documents without a ProjectElement only
		/// log a warning.
		/// </summary>
		void CloseDocument(Document document) {
			ProjectElement project = document.ProjectElement;
			if(project == null) {
				Log.SendWarning("A document is being closed whose ProjectElement property is set to null.");
				return;
			}
			RemoveNamespaces(document as TextDocument);
			project.CloseDiskFile(document.FullName);
			RemoveProjectIfNeeded(project);
		}
		#endregion
		#region RemoveProjectIfNeeded
		/// <summary>
		/// Throws on null. A project is removed only when it is the misc-files kind and has no
		/// nodes left.
		/// </summary>
		void RemoveProjectIfNeeded(ProjectElement project) {
			if(project == null)
				throw new ArgumentNullException("project");
			if(project.Kind == MiscFilesProjectKind && project.NodeCount == 0)
				RemoveProject(project);
		}
		void RemoveProject(ProjectElement project) {
			ActiveSolution.RemoveProject(project);
		}
		#endregion
		#region CleanUpMiscFilesIfNeeded
		/// <summary>
		/// Does nothing unless the project is the misc-files kind. Each VisualStudioDocument child
		/// is removed from MiscFiles.
		/// </summary>
		void CleanUpMiscFilesIfNeeded(ProjectElement project) {
			if((project == null) || (project.Kind != MiscFilesProjectKind))
				return;
			for(int i = 0; i < project.NodeCount; i++) {
				if(project.Nodes[i] is VisualStudioDocument)
					MiscFiles.RemoveFile(project.Nodes[i] as VisualStudioDocument);
			}
		}
		#endregion
		#region RemoveProject
		/// <summary>
		/// OnBeforeProjectElementRemove is raised before the misc-files cleanup and the removal, so
		/// listeners still see the project in the solution. A project missing from the model is
		/// only logged.
		/// </summary>
		void RemoveProject(EnvDTE.Project project) {
			ProjectElement projectToRemove = ActiveSolution.GetProjectByFullName(project.FullName);
			if(projectToRemove == null) {
				Log.SendError("Removing project {0}. The project is not found inside active solution.", project.Name);
				return;
			}
			EventNexus.OnBeforeProjectElementRemove(projectToRemove);
			CleanUpMiscFilesIfNeeded(projectToRemove);
			RemoveProject(projectToRemove);
		}
		#endregion
		#region RenameProject
		void RenameProject(EnvDTE.Project project, string oldName) {
			ActiveSolution.RenameProject(project, oldName);
		}
		#endregion
		#region GetProject
		ProjectElement GetProject(DevExpress.CodeRush.Core.Project project) {
			return ActiveSolution.GetProjectByFullName(project.FullName);
		}
		ProjectElement GetProject(EnvDTE.Project project) {
			return ActiveSolution.GetProjectByFullName(project.FullName);
		}
		ProjectElement GetProject(string path) {
			return ActiveSolution.GetProjectByFullName(path);
		}
		/// <summary>
		/// Returns null for a null item or an item without a containing project. Otherwise it
		/// resolves by the containing project's full name, like the other overloads.
		/// </summary>
		ProjectElement GetProject(EnvDTE.ProjectItem item) {
			if(item == null)
				return null;
			if (item.ContainingProject == null)
				return null;
			EnvDTE.Project project = item.ContainingProject;
			return GetProject(project);
		}
		#endregion
		#region AddReference
		/// <summary>
		/// A VSReference is added through its underlying reference object. Website and CPS
		/// references are wrapped in an AssemblyReference built from their ReferenceInfo. Null
		/// references and unknown projects are ignored.
		/// </summary>
		void AddReference(Reference reference) {
			if(reference == null)
				return;
			ProjectElement project = GetProject(reference.Project);
			if(project == null)
				return;
			VSReference vsReference = reference as VSReference;
			if(vsReference != null)
				project.AddReference(vsReference.ReferenceObject);
			WebSiteReference webSiteReference = reference as WebSiteReference;
			if (webSiteReference != null) {
				AssemblyReference reference2 = new AssemblyReference(webSiteReference.ReferenceInfo);
				project.AddReference(reference2);
			}
			CPSReference cpsReference = reference as CPSReference;
			if (cpsReference != null)
			{
				AssemblyReference reference2 = new AssemblyReference(cpsReference.ReferenceInfo);
				project.AddReference(reference2);
			}
		}
		/// <summary>
		/// Reentrancy guard for CheckForMissingSystemCoreReference, which itself calls
		/// AddReference.
		/// </summary>
		bool isCheckingForMissingSystemCoreReference = false;
		/// <summary>
		/// Adds the project's System.Core reference to the model when all of these hold: the
		/// project is a web application, Visual Studio is 2012 or later, the IDE reference count
		/// differs from the model's assembly count, the IDE has a System.Core reference, and no
		/// model assembly is named System.Core. Only the call that set the guard clears it in
		/// finally, so a nested call that exits early leaves it set for the outer call. Exceptions
		/// are logged.
		/// </summary>
		void CheckForMissingSystemCoreReference(VSReference vsReference, ProjectElement projectElement) {
			Log.Send("Start CheckForMissingSystemCoreReference");
			bool ownsCheck = false;
			try {
				Log.Send("isCheckingForMissingSystemCoreReference: {0}", isCheckingForMissingSystemCoreReference);
				if (isCheckingForMissingSystemCoreReference) {
					Log.Send("Exit CheckForMissingSystemCoreReference, already checking");
					return;
				}
				isCheckingForMissingSystemCoreReference = true;
				ownsCheck = true;
				if (vsReference == null || projectElement == null) 
					return;
				if (!projectElement.IsWebApplication)
					return;
				if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2012))
					return;
				VSProject vsproject = vsReference.Project as VSProject;
				if (vsproject == null)
					return;
				VSLangProj.VSProject vsprojectObject = vsproject.VSProjectObject;
				if (vsprojectObject == null || vsprojectObject.References == null)
					return;
				int referenceCount = vsprojectObject.References.Count;
				if (projectElement.SourceModel == null || projectElement.SourceModel.Assemblies == null)
					return;
				int assembliesCount = projectElement.SourceModel.Assemblies.Count;
				// Equal counts are taken to mean every IDE reference already has a model assembly,
				// so the name search is skipped.
				if (referenceCount == assembliesCount)
					return;
				VSLangProj.Reference systemCoreReference = vsprojectObject.References.Find("System.Core");
				if (systemCoreReference == null)
					return;
				foreach (AssemblyReference reference in projectElement.SourceModel.Assemblies) {
					if (reference == null)
						continue;
					if (reference.Name == "System.Core")
						return;
				}
				AddReference(new VSReference(vsReference.Project, systemCoreReference));
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
			finally {
				if (ownsCheck)
					isCheckingForMissingSystemCoreReference = false;
				Log.Send("End CheckForMissingSystemCoreReference");
			}
		}
		#endregion
		#region RemoveReference
		/// <summary>
		/// A VSReference is removed by its reference object. Any other kind is found by name and
		/// removed only if the lookup succeeds.
		/// </summary>
		void RemoveReference(Reference reference) {
			ProjectElement project = GetProject(reference.Project);
			VSReference vsReference = reference as VSReference;
			if(vsReference != null) 
				project.RemoveReference(vsReference.ReferenceObject);
			else {
				AssemblyReference assemblyReference = project.FindAssembly(reference.Name);
				if(assemblyReference != null)
					project.RemoveReference(assemblyReference);
			}
		}
		#endregion
		#region ChangeReference
		/// <summary>
		/// Only VSReference changes are passed to the project. Other kinds, and references whose
		/// project is not in the model, are ignored.
		/// </summary>
		void ChangeReference(Reference reference) {
			ProjectElement project = GetProject(reference.Project);
			if(project == null)
				return;
			VSReference vsReference = reference as VSReference;
			if(vsReference != null)
				project.ChangeReference(vsReference.ReferenceObject);
		}
		#endregion
		#region AddProjectItem
		/// <summary>
		/// The nodes created for the item are collected in newFiles, so only those files are sent
		/// for parsing.
		/// </summary>
		void AddProjectItem(EnvDTE.ProjectItem projectItem) {
			ProjectElement project = GetProject(projectItem);
			if(project != null) {
				NodeList newFiles = new NodeList();
				project.AddProjectItem(newFiles, projectItem);
				_SolutionController.ParseFiles(newFiles);
			}
		}
		/// <summary>
		/// A null project or a null or empty path does nothing. Otherwise the path is added, and
		/// only the files created for it are parsed.
		/// </summary>
		void AddProjectItem(ProjectElement project, string path) {
			if((project == null) || (path == null) || (path.Length == 0))
				return;
			NodeList newFiles = new NodeList();
			project.AddProjectItem(newFiles, path);
			_SolutionController.ParseFiles(newFiles);
		}
		#endregion
		#region RemoveProjectItem
		void RemoveProjectItem(EnvDTE.ProjectItem projectItem) {
			ProjectElement project = GetProject(projectItem);
			if(project != null)
				project.RemoveProjectItem(projectItem);
		}
		#endregion
		#region RenameProjectItem
		/// <summary>
		/// Any null or empty argument makes this a no-op.
		/// </summary>
		void RenameProjectItem(ProjectElement project, string oldName, string newName) {
			if((project == null) || (oldName == null) || (oldName.Length == 0)  || (newName == null) || (newName.Length == 0)) 
				return;
			project.RenameDiskFile(oldName, newName);
		}

		void RenameProjectItem(EnvDTE.ProjectItem projectItem, string oldName) {
			ProjectElement project = GetProject(projectItem);
			if(project != null)
				project.RenameProjectItem(oldName, projectItem);
		}
		#endregion
		#region AddImport
		/// <summary>
		/// Applies the import to the project named in the event args; null args or an unknown
		/// project do nothing.
		/// </summary>
		void AddImport(ImportEventArgs ea) {
			if(ea == null)
				return;
			ProjectElement project = GetProject(ea.Project);
			if(project != null)
				project.AddImportedNamespace(ea.Import);
		}
		#endregion
		#region RemoveImport
		void RemoveImport(ImportEventArgs ea) {
			if(ea == null)
				return;
			ProjectElement project = GetProject(ea.Project);
			if(project != null)
				project.RemoveImportedNamespace(ea.Import);
		}
		#endregion
		#region GetNextSiblingIfStartMatches
		/// <summary>
		/// Returns the next sibling when it begins exactly at the caret; otherwise it returns the
		/// element itself. Example: for a caret at the start of the sibling's range, the sibling
		/// wins. A null element gives null.
		/// </summary>
		LanguageElement GetNextSiblingIfStartMatches(LanguageElement element, SourcePoint caret) {
			if(element == null)
				return null;

			LanguageElement sibling = element.NextSibling;
			if(sibling != null && sibling.Range.Start == caret)
				return sibling;
			return element;
		}
		#endregion
		/// <summary>
		/// Prefers the ProjectElement of an open document with this name. Otherwise it falls back
		/// to finding the source file in the active solution and using that file's project. Empty
		/// names and misses give null.
		/// </summary>
		ProjectElement GetDocumentProject(string fullName) {
			if(fullName == null || fullName.Length == 0)
				return null;
			Document document = CodeRush.Documents.Find(fullName);
			if(document != null && document.ProjectElement != null)
				return document.ProjectElement;
			SolutionElement solution = ActiveSolution;
			if(solution == null)
				return null;
			SourceFile file = solution.FindSourceFile(fullName);
			if(file == null)
				return null;
			return file.Project as ProjectElement;
		}
		void InvalidateProjectSymbols(DevExpress.ZenmeRix.TextBuffers.ITextBuffer buffer) {
			if(buffer == null)
				return;
			InvalidateProjectSymbols(buffer.FullName);
		}
		/// <summary>
		/// Lets the owning project discard the symbols it holds for this file. Empty names and
		/// files without a project do nothing.
		/// </summary>
		void InvalidateProjectSymbols(string fullName) {
			if(fullName == null || fullName.Length == 0)
				return;
			ProjectElement project = GetDocumentProject(fullName);
			if(project != null)
				project.InvalidateProjectSymbols(fullName);
		}
		/// <summary>
		/// Counts the letters at the end of the string, stopping at the first character that is not
		/// a letter. Example: "foo.Bar" gives 3, and "abc1" gives 0 because the digit comes first.
		/// </summary>
		int GetWordLeftCharCount(string left) {
			if(left == null || left.Length == 0)
				return 0;
			int count = 0;
			for(int i = left.Length - 1; i >= 0; i--) {
				if(!Char.IsLetter(left[i]))
					break;
				count++;
			}
			return count;
		}
		#endregion
	}
}
