/*
 * Adds a CodeRush rename refactoring made of a refactoring provider and two hints. The
 * availability check fills _RenameSearchers with the renaming searchers for the current location,
 * and preview and apply both read that list, so availability must run before them. Apply collects
 * the reference ranges from each searcher, picks a confirmation mode and links the ranges for
 * editing. When an MVC controller or action searcher reports affected project items, the returned
 * link container is tracked in _ProjectItemsRenameList, and committing it renames the matching
 * project folder or file and pushes an undo unit. Event subscriptions made in InitializePlugIn are
 * removed in FinalizePlugIn.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System.Drawing;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace Refactor_Renaming
{
	/// <summary>
	/// Holds per-instance searcher state between the availability, preview and apply callbacks of
	/// the single rename provider.
	/// </summary>
	public class RenamePlugIn : StandardPlugIn
	{
		#region Consts
		/// <summary>
		/// Provider names compared against SearcherProvider.ProviderName in GetSearcherByName; the
		/// match must be exact and case-sensitive.
		/// </summary>
		private const string STR_MVCControllerReferencesSearcher = "MVC Controller References Searcher";
		private const string STR_MVCActionReferencesSearcher = "MVC Action References Searcher";
		private const string STR_JavaReferencesSearcher = "Java Object Members References Searcher";
		#endregion

		#region Controls
		/// <summary>
		/// Created in InitializeComponent and owned by components; the designer texts are replaced
		/// by LoadUserInterfaceText.
		/// </summary>
		private RefactoringProvider rpRename;
		private ActionHint actHntRename;
		private BigHint bigHntRename;
		#endregion

		#region Fields
		private System.ComponentModel.IContainer components;
		#endregion

		#region Constructor and Finalize
		/// <summary>
		/// InitializeComponent must run first because LoadUserInterfaceText writes to the controls
		/// it creates.
		/// </summary>
		public RenamePlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();

			_ProjectItemsRenameList = new Dictionary<IMultiDocumentLinkedIdentifierContainter, ProjectItemInfo>();
		}
		#endregion

		/// <summary>
		/// Replaces the "$"-prefixed designer texts with strings from the refactoring library; the
		/// big hint text copies rpRename.Description, so that property has to be set first.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpRename.Description = DevExpress.Refactor.Core.UI.Rename.Description;
			rpRename.DisplayName = DevExpress.Refactor.Core.UI.Rename.Name;

			actHntRename.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
			actHntRename.Text = DevExpress.Refactor.Core.UI.Rename.Name;

			bigHntRename.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
			bigHntRename.Text = rpRename.Description;
			bigHntRename.Title = DevExpress.Refactor.Core.UI.Rename.Name;
		}

		#region VisualStudio Miscellanious

		/// <summary>
		/// Returns null when any link of the event-args chain is missing, so callers can test one
		/// value.
		/// </summary>
		private IMultiDocumentLinkedIdentifierContainter GetMultiDocumentContainer(LinkedIdentifierEventArgs ea)
		{
			if (ea == null || ea.LinkedIdentifier == null || ea.LinkedIdentifier.List == null)
				return null;

			return ea.LinkedIdentifier.List.MultiDocumentContainer;
		}

		/// <summary>
		/// A container counts as affected only if WatchForLinksStatusChangedIfNeeded registered it;
		/// the null guard is needed because Dictionary.ContainsKey throws on a null key.
		/// </summary>
		private bool AreMvcLinksAffected(IMultiDocumentLinkedIdentifierContainter container)
		{
			if (container == null)
				return false;

			return _ProjectItemsRenameList.ContainsKey(container);
		}

		private bool AreMvcLinksAffected(LinkedIdentifierEventArgs ea)
		{
			var container = GetMultiDocumentContainer(ea);

			return AreMvcLinksAffected(container);
		}

		/// <summary>
		/// Returns false when the container has no entry or its entry is a file, which lets
		/// RenameProjectItem fall through to RenameActionFile.
		/// </summary>
		private bool RenameControllerFolder(IMultiDocumentLinkedIdentifierContainter multiDocumentContainer, string newText)
		{
			ProjectItemInfo info = null;
			if (!_ProjectItemsRenameList.TryGetValue(multiDocumentContainer, out info) || info == null)
				return false;
			if (info.Type != ProjectItemType.Folder)
				return false;

			var folderPath = info.Name;
			// The project rename call receives the folder path with a trailing backslash.
			if (!folderPath.EndsWith("\\"))
				folderPath += "\\";

			var projectName = CodeRush.Source.ActiveProject.Name;
			var newFolderName = newText;
			CodeRush.Solution.RenameFileInProject(projectName, folderPath, newFolderName);

			// Rebuilds the path from the old parent: "Controllers\Home\" trims to
			// "Controllers\Home", its directory is "Controllers", and with new text "Account" the
			// result is "Controllers\Account\".
			var newFolderPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(info.Name.TrimEnd('\\')), newFolderName);
			if (!newFolderPath.EndsWith("\\"))
				newFolderPath += "\\";

			var newInfo = new ProjectItemInfo(newFolderPath, ProjectItemType.Folder);
			// Storing the new path means a later commit on the same container renames from the
			// current folder name, not the original one.
			_ProjectItemsRenameList[multiDocumentContainer] = newInfo;

			// The undo unit lets an undo of the text edit also revert the folder rename in the
			// project.
			var renameFolderUndo = new RenamedFolderInProjectUndoUnit(projectName, folderPath, newFolderName);
			CodeRush.UndoStack.Add(renameFolderUndo);

			return true;
		}

		/// <summary>
		/// Keeps the old extension: for "Views\Home\Index.cshtml" and new text "List" the file
		/// becomes "List.cshtml", and the entry is updated to "Views\Home\List.cshtml".
		/// </summary>
		private void RenameActionFile(IMultiDocumentLinkedIdentifierContainter multiDocumentContainer, string newText)
		{
			ProjectItemInfo info = null;
			if (!_ProjectItemsRenameList.TryGetValue(multiDocumentContainer, out info) || info == null)
				return;
			if (info.Type != ProjectItemType.File)
				return;

			string filePath = info.Name;

			string extension = System.IO.Path.GetExtension(filePath);
			string newFileName = newText + extension;

			string projectName = CodeRush.Source.ActiveProject.Name;
			CodeRush.Solution.RenameFileInProject(projectName, filePath, newFileName);

			var newInfo = new ProjectItemInfo(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), newFileName), ProjectItemType.File);
			_ProjectItemsRenameList[multiDocumentContainer] = newInfo;

			var renameFileUndo = new RenamedFileInProjectUndoUnit(projectName, filePath, newFileName);
			CodeRush.UndoStack.Add(renameFileUndo);
		}

		/// <summary>
		/// Folder entries come from controller renames and file entries from action renames; only
		/// one branch acts for a given entry type.
		/// </summary>
		private void RenameProjectItem(IMultiDocumentLinkedIdentifierContainter multiDocumentContainer, string newText)
		{
			if (RenameControllerFolder(multiDocumentContainer, newText))
				return;

			RenameActionFile(multiDocumentContainer, newText);
		}
		#endregion

		#region Handlers
		/// <summary>
		/// When the links go away, the commit handler is detached and the entry dropped, so the
		/// dictionary does not keep disposed containers.
		/// </summary>
		private void ehLinksDisposed(LinkedIdentifierEventArgs ea)
		{
			if (AreMvcLinksAffected(ea))
			{
				var container = GetMultiDocumentContainer(ea);
				if (container != null)
				{
					container.ContainterCommit -= ehContainerCommit;
					_ProjectItemsRenameList.Remove(container);
				}
			}
		}
		#endregion

		#region PlugIn Code
		/// <summary>
		/// Product detection runs once here and is cached in a static field that IsAvailable reads
		/// in restricted mode.
		/// </summary>
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			EventNexus.SolutionParsed += ehSolutionParsed;
			_IsStrangeFreeRefactoringProductsLoaded = DevExpress.CodeRush.Common.ProductManager.IsProductLoaded(DevExpress.CodeRush.Common.ProductIds.RefactorForCPP) ||
				DevExpress.CodeRush.Common.ProductManager.IsProductLoaded(DevExpress.CodeRush.Common.ProductIds.RefactorForAsp);

			EventNexus.LinkedIdentifierDispose += ehLinksDisposed;
		}

		#region VisualStudio Miscellanious
		/// <summary>
		/// Detaches the commit handler from every tracked container but leaves the dictionary
		/// entries in place.
		/// </summary>
		private void UnsubscribeContainerEvents()
		{
			if (_ProjectItemsRenameList == null || _ProjectItemsRenameList.Count == 0)
				return;

			foreach (var container in _ProjectItemsRenameList.Keys)
			{
				if (container != null)
					container.ContainterCommit -= ehContainerCommit;
			}
		}
		#endregion

		/// <summary>
		/// Undoes the subscriptions made in InitializePlugIn before the base finalization.
		/// </summary>
		public override void FinalizePlugIn()
		{
			EventNexus.SolutionParsed -= ehSolutionParsed;
			UnsubscribeContainerEvents();

			EventNexus.LinkedIdentifierDispose -= ehLinksDisposed;

			base.FinalizePlugIn();
		}

		/// <summary>
		/// Creates the provider and hints inside components, wires the CheckAvailability,
		/// LanguageSupported, Apply and PreparePreview handlers, and hooks the solution-closing and
		/// options-changed events.
		/// </summary>
		void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenamePlugIn));
			this.rpRename = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.actHntRename = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.bigHntRename = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRename)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntRename)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bigHntRename)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRename
			// 
			this.rpRename.ActionHintText = "";
			this.rpRename.AutoActivate = true;
			this.rpRename.AutoUndo = false;
			this.rpRename.ApplicationSphere.MemberSignature = true;
			this.rpRename.CodeIssueMessage = null;
			this.rpRename.Description = "$Renames the current element and updates references to it.";
			this.rpRename.NeedsSelection = false;
			this.rpRename.ParentMenu = null;
			this.rpRename.ProviderName = "Rename";
			this.rpRename.Register = true;
			this.rpRename.RequiresSubMenuChoice = false;
			this.rpRename.SupportsAsyncMode = true;
			this.rpRename.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRename_CheckAvailability);
			this.rpRename.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpRename_LanguageSupported);
			this.rpRename.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRename_Apply);
			this.rpRename.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRename_PreparePreview);
			// 
			// actHntRename
			// 
			this.actHntRename.Color = System.Drawing.Color.Red;
			this.actHntRename.Feature = "$Refactoring";
			this.actHntRename.OptionsPath = null;
			this.actHntRename.ResetDisplayCountOnStartup = false;
			this.actHntRename.Text = "$Rename";
			// 
			// bigHntRename
			// 
			this.bigHntRename.Color = System.Drawing.Color.DarkGray;
			this.bigHntRename.Feature = "$Refactoring";
			this.bigHntRename.IsSingleton = true;
			this.bigHntRename.OptionsPath = null;
			this.bigHntRename.ResetDisplayCountOnStartup = false;
			this.bigHntRename.Text = "$Renames language elements and references to them.";
			this.bigHntRename.Title = "$Rename";
			this.bigHntRename.UserGuidePage = "";
			// 
			// RenamePlugIn
			// 
			this.AfterClosingSolution += new DevExpress.CodeRush.Core.DefaultHandler(this.RenamePlugIn_AfterClosingSolution);
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.RenamePlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.rpRename)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntRename)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bigHntRename)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		/// <summary>
		/// Linear scan that returns the first non-null searcher whose ProviderName equals name, or
		/// null when none matches or the list is empty.
		/// </summary>
		private SearcherProvider GetSearcherByName(string name)
		{
			if (RenameSearchersIsNullOrEmpty())
				return null;

			for (int i = 0; i < _RenameSearchers.Count; i++)
			{
				var searcher = _RenameSearchers[i];

				if (searcher != null && searcher.ProviderName == name)
					return searcher;
			}

			return null;
		}

		/// <summary>
		/// Rebuilds each range to keep its start but span newRangeLength characters on the start
		/// line; start (10,5) with length 4 gives (10,5)-(10,9). A length of zero or less, such as
		/// the -1 left when no controller was found, returns the input unchanged.
		/// </summary>
		private FileSourceRangeCollection CorrectRanges(FileSourceRangeCollection ranges, int newRangeLength)
		{
			if (ranges == null || ranges.Count == 0 || newRangeLength <= 0)
				return ranges;

			var newRanges = new FileSourceRangeCollection();
			for (int i = 0; i < ranges.Count; i++)
			{
				var range = ranges[i];
				var srcRange = ranges[i].Range;
				var newSrcRange = new SourceRange(srcRange.Start.Line, srcRange.Start.Offset, srcRange.Start.Line, srcRange.Start.Offset + newRangeLength);
				var newRange = new FileSourceRange(range.File, newSrcRange);
				newRanges.Add(newRange);
			}

			return newRanges;
		}

		/// <summary>
		/// The new length comes from the first controller range only: a range from offset 12 to 16
		/// gives 4. It stays -1 when there is no searcher, no ranges collection or no result.
		/// </summary>
		private void AddMvcControllerRangesAndGetControllerNameLength(FileSourceRangeCollection ranges, SearcherProvider mvcControllerSearcher, List<SearcherProvider> usedProviders, out int newRangeLength)
		{
			newRangeLength = -1;

			if (mvcControllerSearcher == null || ranges == null)
				return;

			var controllerRanges = mvcControllerSearcher.SearchReferenceRanges(SearchTarget.ElementsAndSource);
			if (controllerRanges == null || controllerRanges.Count == 0)
				return;

			if (usedProviders != null)
				usedProviders.Add(mvcControllerSearcher);

			var fileSourceRange = controllerRanges[0];
			newRangeLength = fileSourceRange.Range.End.Offset - fileSourceRange.Range.Start.Offset;

			ranges.AddRange(controllerRanges);
		}

		/// <summary>
		/// Controller ranges go in first and set the length that CorrectRanges applies to every
		/// other searcher's ranges. The controller searcher is skipped in the loop so its ranges
		/// are not added twice. With no searchers the result is empty and affectedProjectItems is
		/// null.
		/// </summary>
		private FileSourceRangeCollection GetReferenceRanges(out IEnumerable<ProjectItemInfo> affectedProjectItems, out ICollection<SearcherProvider> usedProviders, out IElementCollection references)
		{
			FileSourceRangeCollection ranges = new FileSourceRangeCollection();
			references = new IElementCollection();

			usedProviders = new List<SearcherProvider>();
			affectedProjectItems = null;

			if (RenameSearchersIsNullOrEmpty())
				return ranges;


			SearcherProvider mvcControllerSearcher = GetSearcherByName(STR_MVCControllerReferencesSearcher);
			// Affected project items come from the controller searcher when present, otherwise
			// from the action searcher.
			if (mvcControllerSearcher != null)
				affectedProjectItems = mvcControllerSearcher.GetAffectedProjectItems();
			else
			{
				var mvcActionSearcher = GetSearcherByName(STR_MVCActionReferencesSearcher);

				if (mvcActionSearcher != null)
					affectedProjectItems = mvcActionSearcher.GetAffectedProjectItems();
			}
			int newRangeLength = -1;

			// The cast succeeds because usedProviders was created as a List just above.
			AddMvcControllerRangesAndGetControllerNameLength(ranges, mvcControllerSearcher, usedProviders as List<SearcherProvider>, out newRangeLength);

			for (int i = 0; i < _RenameSearchers.Count; i++)
			{
				SearcherProvider searcher = _RenameSearchers[i];

				if (searcher == null || mvcControllerSearcher == searcher)
					continue;

				IElementCollection searcherReferences;
				var searcherRanges = searcher.SearchReferenceRanges(false, SearchTarget.ElementsAndSource, out searcherReferences);

				searcherRanges = CorrectRanges(searcherRanges, newRangeLength);

				// Only searchers that returned a collection are counted as used, which
				// GetConfirmChangesMode relies on.
				if (searcherRanges != null)
				{
					ranges.AddRange(searcherRanges);
					usedProviders.Add(searcher);

					AddReferences(references, searcherReferences);
				}
			}

			return ranges;
		}

		/// <summary>
		/// Appends only elements not already present, so an element found by several searchers
		/// appears once.
		/// </summary>
		private void AddReferences(IElementCollection references, IElementCollection referencesToAdd)
		{
			if (references == null || referencesToAdd == null || referencesToAdd.Count == 0)
				return;

			foreach (IElement reference in referencesToAdd)
			{
				if (!references.Contains(reference))
					references.Add(reference);
			}
		}

		/// <summary>
		/// Matches by reference; a null or empty ignore list never ignores anything.
		/// </summary>
		private bool ShouldIgnoreSearcher(SearcherProvider searcher, params SearcherProvider[] ignoredProviders)
		{
			if (ignoredProviders == null || ignoredProviders.Length == 0)
				return false;

			for (int i = 0; i < ignoredProviders.Length; i++)
			{
				if (ignoredProviders[i] == searcher)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Concatenates each non-null searcher's preview ranges for the highlighters; searchers
		/// that return null add nothing.
		/// </summary>
		private SourceRangeCollection GetPreviewRanges(params SearcherProvider[] ignoredProviders)
		{
			SourceRangeCollection ranges = new SourceRangeCollection();

			if (RenameSearchersIsNullOrEmpty())
				return ranges;

			for (int i = 0; i < _RenameSearchers.Count; i++)
			{
				SearcherProvider searcher = _RenameSearchers[i];

				if (searcher == null || ShouldIgnoreSearcher(searcher))
					continue;

				SourceRangeCollection previewRanges = searcher.SearchPreviewReferenceRanges(SearchTarget.ElementsAndSource);

				if (previewRanges != null)
					ranges.AddRange(previewRanges);
			}

			return ranges;
		}

		private SearcherProvider GetLocalReferencesSearcher()
		{
			return GetSearcherByName("Local References Searcher");
		}

		/// <summary>
		/// Removes only the first searcher named "Local References Searcher", if there is one.
		/// </summary>
		private void RemoveLocalReferencesSearcher()
		{
			if (_RenameSearchers == null || _RenameSearchers.Count == 0)
				return;

			var searcher = GetLocalReferencesSearcher();
			if (searcher != null)
				_RenameSearchers.Remove(searcher);
		}

		/// <summary>
		/// Replaces the list with a new one holding only searchers limited to the active file; null
		/// entries are dropped.
		/// </summary>
		private void RemoveNonLocalSearchers()
		{
			if (_RenameSearchers == null || _RenameSearchers.Count == 0)
				return;

			var newSearches = new List<SearcherProvider>();
			for (int i = 0; i < _RenameSearchers.Count; i++)
			{
				var searcher = _RenameSearchers[i];

				if (searcher != null && searcher.ActiveFileOnly)
					newSearches.Add(searcher);
			}
			_RenameSearchers = newSearches;
		}

		/// <summary>
		/// Treats the list as empty when every listed searcher is one of the ignored ones: a list
		/// holding only the local searcher, with that searcher passed in, brings count to 0 and
		/// returns true. A null provider counts only if the list holds a null entry.
		/// </summary>
		private bool RenameSearchersIsNullOrEmpty(params SearcherProvider[] ignoredProviders)
		{
			if (_RenameSearchers == null || _RenameSearchers.Count == 0)
				return true;

			if (ignoredProviders == null || ignoredProviders.Length == 0)
				return false;

			int count = _RenameSearchers.Count;

			for (int i = 0; i < ignoredProviders.Length; i++)
			{
				var provider = ignoredProviders[i];

				if (_RenameSearchers.Contains(provider))
					count--;
			}

			return count <= 0;
		}

		private bool RenameSearchersIsNullOrEmpty()
		{
			return _RenameSearchers == null || _RenameSearchers.Count == 0;
		}

		/// <summary>
		/// The cascade flag is set from options only while searchers are gathered and is restored
		/// in finally, including on each early return.
		/// </summary>
		private bool IsAvailable(CheckAvailabilityEventArgs ea, bool isVsRename)
		{
			bool _canStartRefactoring_prevValue = _CanStartRefactoring;
			var useCascadeSearcher_prevValue = CodeRush.Searchers.UseCascadeSearcher;

			CodeRush.Searchers.UseCascadeSearcher = Options.UseCascadeRename;

			try
			{

				_RenameSearchers = new List<SearcherProvider>(CodeRush.Searchers.GetAllAvailableRenamingSearchers());

				if (RenameSearchersIsNullOrEmpty())
				{
					return false;
				}

				// A Visual Studio rename needs at least one searcher besides the local references
				// searcher.
				if (isVsRename && RenameSearchersIsNullOrEmpty(GetLocalReferencesSearcher()))
				{
					return false;
				}

				// In restricted mode without the C++ or ASP refactoring products, non-Visual
				// Studio renames are limited to the local searcher, and they are unavailable if it
				// is absent.
				if (DevExpress.CodeRush.Common.ProductManager.RestrictedMode && !_IsStrangeFreeRefactoringProductsLoaded && !isVsRename)
				{
					var searcher = GetLocalReferencesSearcher();

					if (searcher == null)
						return false;

					_RenameSearchers.Clear();
					_RenameSearchers.Add(searcher);
				}

				// Before a solution has been parsed, only searchers limited to the active file are
				// kept, and the refactoring is available only if one remains.
				if (_canStartRefactoring_prevValue)
					return true;

				RemoveNonLocalSearchers();

				return !RenameSearchersIsNullOrEmpty();
			}
			finally
			{
				CodeRush.Searchers.UseCascadeSearcher = useCascadeSearcher_prevValue;
			}
		}

		/// <summary>
		/// Logs and stops if the searcher list is empty, such as when Apply runs without a
		/// successful availability check.
		/// </summary>
		private void rpRename_Apply(object sender, ApplyContentEventArgs ea)
		{
			if (RenameSearchersIsNullOrEmpty())
			{
				DevExpress.Refactor.Diagnostics.Log.SendError("Could not determine the best \"rename\" refactoring for the current location.");
				return;
			}

			Apply(ea, _RenameSearchers);
		}

		private void rpRename_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = IsAvailable(ea, false);
		}

		/// <summary>
		/// Handled becomes true only when the product allows this provider for the language and at
		/// least one renaming provider supports it.
		/// </summary>
		private void rpRename_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = false;
			if (!DevExpress.CodeRush.Common.ProductManager.IsLanguageSupported(rpRename.ProviderName, ea.LanguageID))
				return;

			foreach (SearcherProvider searcher in CodeRush.Searchers.RenamingProviders)
			{
				if (searcher.IsLanguageSupported(ea.LanguageID))
				{
					ea.Handled = true;
					break;
				}
			}
		}

		/// <summary>
		/// Cleared on solution close and set again by ehSolutionParsed; IsAvailable uses the flag
		/// to decide whether searches may reach beyond the active file.
		/// </summary>
		private void RenamePlugIn_AfterClosingSolution()
		{
			_CanStartRefactoring = false;
		}

		void ehSolutionParsed(object sender, EventArgs e)
		{
			_CanStartRefactoring = true;
		}

		/// <summary>
		/// Dropping the cache makes the next Options read reload the settings from storage.
		/// </summary>
		private void RenamePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			_Options = null;
		}

		#region SharedText
		#region Private Fields
		/// <summary>
		/// Refilled by each IsAvailable call and read by preview and apply.
		/// </summary>
		private List<SearcherProvider> _RenameSearchers;
		private bool _CanStartRefactoring;
		private Dictionary<IMultiDocumentLinkedIdentifierContainter, ProjectItemInfo> _ProjectItemsRenameList;

		/// <summary>
		/// Static, so every instance shares one lazily loaded options object.
		/// </summary>
		private static RenameOptions _Options;
		private static bool _IsStrangeFreeRefactoringProductsLoaded;
		#endregion

		#region Public Static Properties
		/// <summary>
		/// Loads options on first access after start-up or after an options change.
		/// </summary>
		public static RenameOptions Options
		{
			get
			{
				if (_Options == null)
				{
					_Options = new RenameOptions();
					_Options.Load(OptRename.Storage);
				}
				return _Options;
			}
		}
		#endregion

		private void rpRename_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PrepareForPreview(ea);
		}

		/// <summary>
		/// Errors from the preview search are logged instead of propagated, and the cascade flag is
		/// restored either way; each range found gets a brush-stroke highlighter.
		/// </summary>
		private void PrepareForPreview(PrepareContentPreviewEventArgs ea, params SearcherProvider[] ignoredProviders)
		{
			if (RenameSearchersIsNullOrEmpty())
				return;

			var useCascadeSearcher_prevValue = CodeRush.Searchers.UseCascadeSearcher;

			CodeRush.Searchers.UseCascadeSearcher = Options.UseCascadeRename;

			try
			{
				SourceRangeCollection ranges = GetPreviewRanges(ignoredProviders);

				if (ranges == null || ranges.Count == 0)
					return;

				foreach (SourceRange range in ranges)
				{
					ea.AddBrushStrokeHighlighter(range);
				}
			}
			catch (Exception e)
			{
				DevExpress.Refactor.Diagnostics.Log.SendException("Exception in PrepareForPreview.", e);
			}
			finally
			{
				CodeRush.Searchers.UseCascadeSearcher = useCascadeSearcher_prevValue;
			}
		}

		/// <summary>
		/// Renames the tracked project item using the committed text; containers that are not
		/// tracked are ignored.
		/// </summary>
		private void ehContainerCommit(MultiDocumentLidContainerCommittedEventArgs ea)
		{
			if (ea.Container == null)
				return;

			if (AreMvcLinksAffected(ea.Container))
				RenameProjectItem(ea.Container, ea.NewText);
		}

		/// <summary>
		/// Tracks only the first affected project item. Dictionary.Add throws if the same container
		/// is already tracked.
		/// </summary>
		private void WatchForLinksStatusChangedIfNeeded(IMultiDocumentLinkedIdentifierContainter container, IEnumerable<ProjectItemInfo> affectedProjectItems)
		{
			if (container == null || affectedProjectItems == null)
				return;

			List<ProjectItemInfo> projectItemList = new List<ProjectItemInfo>(affectedProjectItems);

			if (projectItemList == null || projectItemList.Count == 0)
				return;

			container.ContainterCommit += ehContainerCommit;
			_ProjectItemsRenameList.Add(container, projectItemList[0]);
		}

		/// <summary>
		/// Rules: no ranges or one range gives None; no used providers gives Show; the local
		/// searcher alone gives None. If the Java searcher was used alone or only with the local
		/// searcher and every reference shares one scope, the result is None; any other use of the
		/// Java searcher gives Link; all remaining cases give Show. Java plus local with three
		/// references in one function gives None.
		/// </summary>
		private ConfirmChangesMode GetConfirmChangesMode(ICollection<SearcherProvider> usedProviders, FileSourceRangeCollection ranges, IElementCollection references)
		{
			if (ranges == null || ranges.Count == 1)
				return ConfirmChangesMode.None;

			if (usedProviders == null || usedProviders.Count == 0)
				return ConfirmChangesMode.Show;

			// Using only Local Search
			var localSearcher = GetLocalReferencesSearcher();
			if (usedProviders.Count == 1 && usedProviders.Contains(localSearcher))
				return ConfirmChangesMode.None;


			var javaMembersSearcher = GetSearcherByName(STR_JavaReferencesSearcher);

			if (usedProviders.Contains(javaMembersSearcher))
			{
				if (usedProviders.Count == 1 || usedProviders.Count == 2 && usedProviders.Contains(localSearcher))
				{
					if (IsReferencesInSameScope(references))
						return ConfirmChangesMode.None;
				}
				return ConfirmChangesMode.Link;
			}

			return ConfirmChangesMode.Show;
		}

		/// <summary>
		/// Starts from the snapshot copy of the element and moves to its parent before each test,
		/// so the element itself is never returned. The walk stops with null at the root or at a
		/// source file that is not a global scope element.
		/// </summary>
		private IElement GetParentScope(IElement element)
		{
			if (element == null)
				return null;

			element = LiteModelUtils.FindElementInSnapshotStructure(element);

			do
			{
				element = element.Parent;
				if (element == null)
					return null;

				if (element is ISourceFile && !ScriptScopeModel.IsGlobalScopeElement(element))
					return null;
			} while (!ScriptScopeModel.IsScopeElement(element));

			return element;
		}

		/// <summary>
		/// The first non-null scope becomes the reference, and any later element with a different
		/// scope, null included, returns false.
		/// </summary>
		private bool IsReferencesInSameScope(IElementCollection references)
		{
			if (references == null || references.Count == 1)
				return true;

			if (references == null)
				return false;

			IElement parentScope = null;

			foreach (IElement element in references)
			{
				IElement elemParentScope = GetParentScope(element);

				if (parentScope == null)
				{
					parentScope = elemParentScope;
					continue;
				}

				if (elemParentScope != parentScope)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Cascade and progress settings are overridden only for the search and restored before the
		/// confirmation UI runs.
		/// </summary>
		protected void ApplyRename(ApplyContentEventArgs ea)
		{
			if (ea == null || RenameSearchersIsNullOrEmpty())
				return;

			FileSourceRangeCollection ranges;
			var useCascadeSearcher_prevValue = CodeRush.Searchers.UseCascadeSearcher;
			var progressVisualizerGetter_prevValue = CodeRush.Searchers.ProgressVisualizerGetter;
			IEnumerable<ProjectItemInfo> affectedProjectItems;
			ICollection<SearcherProvider> usedProviders;
			IElementCollection references;
			try
			{
				CodeRush.Searchers.UseCascadeSearcher = Options.UseCascadeRename;
				// The getter is evaluated later by the searchers; it gives an animated progress
				// visualizer only when VisualizeProgress is on.
				CodeRush.Searchers.ProgressVisualizerGetter = () => { return Options.VisualizeProgress ? CodeRush.Progress.GetProgressVisualizer(VisualizerType.Animation, true, true) : null; };

				ranges = GetReferenceRanges(out affectedProjectItems, out usedProviders, out references);
			}
			finally
			{
				CodeRush.Searchers.UseCascadeSearcher = useCascadeSearcher_prevValue;
				CodeRush.Searchers.ProgressVisualizerGetter = progressVisualizerGetter_prevValue;
			}

			// The mode is set before LinkRanges so that the link session uses it.
			rpRename.Mode = GetConfirmChangesMode(usedProviders, ranges, references);

			IMultiDocumentLinkedIdentifierContainter container = CodeRush.ConfirmChanges.LinkRanges(rpRename, ranges, LinkType.Normal, Options.SelectionOption);

			// The container returned by linking is registered for a project-item rename only when
			// the MVC searchers reported affected items.
			WatchForLinksStatusChangedIfNeeded(container, affectedProjectItems);
		}

		/// <summary>
		/// Forwards ea to ApplyRename.
		/// </summary>
		private void Apply(ApplyContentEventArgs ea, List<SearcherProvider> searchers)
		{
			ApplyRename(ea);
		}
		#endregion
	}
}
