/*
 * Provides editor commands that gather the reference ranges of the element under the caret, turn
 * them into linked navigation fields and move the selection to the next or previous field. A
 * second pair of commands links a member with its base and overriding declarations instead. Action
 * handlers build the fields through LinkIdentifiers or LinkMembers and then run a nav-field
 * command, while the navigation providers forward to those actions by their ActionName. Option
 * fields are copied from the options page at initialization and again when that page changes. A
 * separate set of Can… methods tests, with searches capped at one result, whether anything could
 * be linked.
 */
#region Using Directives

using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Common.Processing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Library;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Localization;
using DevExpress.Refactor.Core;

#endregion

namespace CR_NextReference
{
	public partial class NextReferencePlugIn : StandardPlugIn
	{
		/// <summary>
		/// Written into the shared searcher service only while ProcessSearchers runs; the service's
		/// previous setting is put back afterwards.
		/// </summary>
		const bool BOOL_UseCascadeSearcher = true;

		/// <summary>
		/// All components are created in InitializeComponent and owned by the components container.
		/// </summary>
		private Action actNext;
		private Action actPrev;
		private Action actVirtualNext;
		private Action actVirtualPrev;
		private Action actHighlightReferences;
		private ActionHint ahHighlightReferences;
		/// <summary>
		/// Both providers hand navigation to actNext or actPrev by ActionName rather than searching
		/// themselves.
		/// </summary>
		private NavigationProvider npGoToNextReference;
		private NavigationProvider npGoToPrevReference;
		private IContainer components;

		/// <summary>
		/// These defaults hold only until LoadOptions runs in InitializePlugIn.
		/// </summary>
		private bool _CheckStartOfFieldDeclarations = true;
		private bool _VisualizeReferenceSearch = true;
		/// <summary>
		/// When false, ranges in designer files are dropped unless the active document is itself a
		/// designer file.
		/// </summary>
		private bool _NavigateIntoDesignerCode = true;
		/// <summary>
		/// Read by DropMarker; when false, no marker is left before a jump.
		/// </summary>
		private bool _DropMarkerBeforeJump = true;
		
		public NextReferencePlugIn()
		{
			// Must run first, because LoadUserInterfaceText writes into the actions and hint that
			// InitializeComponent creates.
			InitializeComponent();
			LoadUserInterfaceText();
		}

		private void LoadUserInterfaceText()
		{
			// The fallback texts match the descriptions set in InitializeComponent, so both places
			// must change together.
			this.actNext.Description = Loc.GetString(400, "Highlights the next reference.");
			this.actPrev.Description = Loc.GetString(401, "Highlights the previous reference.");
			this.actVirtualNext.Description = Loc.GetString(402, "Highlights the next member that overrides or declares the same member signature.");
			this.actVirtualPrev.Description = Loc.GetString(403, "Highlights the previous member that overrides or declares the same member signature.");
			this.actHighlightReferences.Description = Loc.GetString(404, "Highlights all references to the active element.");
			this.ahHighlightReferences.Text = Loc.GetString(405, "Highlight References");
		}
		
		
		#region InitializePlugIn

		public override void InitializePlugIn()
		{
			// Options are loaded after base initialization so the fields hold saved settings
			// before any command runs.
			base.InitializePlugIn();

			LoadOptions();
		}

		#endregion

		#region FinalizePlugIn

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#endregion

		#region InitializeComponent

		/// <summary>
		/// Each component is configured between BeginInit and EndInit, and every event handler is
		/// wired here. actPrev reuses actNext's availability handler. The two virtual actions start
		/// disabled and hidden, and they have no availability handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(NextReferencePlugIn));
			this.actNext = new Action(this.components);
			this.actPrev = new Action(this.components);
			this.actVirtualNext = new Action(this.components);
			this.actVirtualPrev = new Action(this.components);
			this.actHighlightReferences = new Action(this.components);
			this.ahHighlightReferences = new ActionHint(this.components);
			this.npGoToNextReference = new NavigationProvider(this.components);
			this.npGoToPrevReference = new NavigationProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actPrev)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actVirtualNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actVirtualPrev)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHighlightReferences)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ahHighlightReferences)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.npGoToNextReference)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.npGoToPrevReference)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actNext
			// 
			this.actNext.ActionName = "ReferenceNext";
			this.actNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actNext.Description = "Highlights the next reference.";
			this.actNext.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actNext.ToolbarItem.ButtonIsPressed = false;
			this.actNext.ToolbarItem.Caption = null;
			this.actNext.ToolbarItem.Image = null;
			this.actNext.Execute += actNext_Execute;
						
			this.actNext.CheckAvailability += actNext_CheckAvailability;
			
			// 
			// actPrev
			// 
			this.actPrev.ActionName = "ReferencePrevious";
			this.actPrev.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actPrev.Description = "Highlights the previous reference.";
			this.actPrev.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actPrev.ToolbarItem.ButtonIsPressed = false;
			this.actPrev.ToolbarItem.Caption = null;
			this.actPrev.ToolbarItem.Image = null;
			this.actPrev.Execute += actPrev_Execute;
			
			this.actPrev.CheckAvailability += actNext_CheckAvailability;
			
			// 
			// actVirtualNext
			//
			this.actVirtualNext.ActionName = "VirtualNext";
			this.actVirtualNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actVirtualNext.Description = "Highlights the next member that overrides or declares the same member signature.";
			this.actVirtualNext.Enabled = false;
			this.actVirtualNext.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actVirtualNext.ToolbarItem.ButtonIsPressed = false;
			this.actVirtualNext.ToolbarItem.Caption = null;
			this.actVirtualNext.ToolbarItem.Image = null;
			this.actVirtualNext.VisibleToUsers = false;
			this.actVirtualNext.Execute += actVirtualNext_Execute;
			
			// 
			// actVirtualPrev
			//
			this.actVirtualPrev.ActionName = "VirtualPrevious";
			this.actVirtualPrev.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actVirtualPrev.Description = "Highlights the previous member that overrides or declares the same member signature.";
			this.actVirtualPrev.Enabled = false;
			this.actVirtualPrev.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actVirtualPrev.ToolbarItem.ButtonIsPressed = false;
			this.actVirtualPrev.ToolbarItem.Caption = null;
			this.actVirtualPrev.ToolbarItem.Image = null;
			this.actVirtualPrev.VisibleToUsers = false;
			this.actVirtualPrev.Execute += actVirtualPrev_Execute;
			
			//
			// actHighlightReferences
			//
			this.actHighlightReferences.ActionName = "HighlightReferences";
			this.actHighlightReferences.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actHighlightReferences.Description = "Highlights all references to the active element.";
			this.actHighlightReferences.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actHighlightReferences.ToolbarItem.ButtonIsPressed = false;
			this.actHighlightReferences.ToolbarItem.Caption = null;
			this.actHighlightReferences.ToolbarItem.Image = null;
			this.actHighlightReferences.Execute += actHighlightReferences_Execute;
			// 
			// ahHighlightReferences
			// 
			this.ahHighlightReferences.Color = System.Drawing.Color.DarkGray;
			this.ahHighlightReferences.Feature = "HighlightReferences";
			this.ahHighlightReferences.OptionsPath = null;
			this.ahHighlightReferences.ResetDisplayCountOnStartup = false;
			this.ahHighlightReferences.Text = "Highlight References";
			// 
			// npGoToNextReference
			//
			this.npGoToNextReference.ActionHintText = "";
			this.npGoToNextReference.AutoActivate = true;
			this.npGoToNextReference.AutoUndo = false;
			this.npGoToNextReference.CodeIssueMessage = null;
			this.npGoToNextReference.Description = "Navigates to next element reference.";
			this.npGoToNextReference.NeedsSelection = false;
			this.npGoToNextReference.ProviderName = "Next Reference";
			this.npGoToNextReference.Register = true;
			this.npGoToNextReference.SupportsAsyncMode = false;
			this.npGoToNextReference.Navigate += npGoToNextReference_Navigate;
			this.npGoToNextReference.CheckAvailability += npGoToNextReference_CheckAvailability;
			
			//
			// npGoToPrevReference
			//
			this.npGoToPrevReference.ActionHintText = "";
			this.npGoToPrevReference.AutoActivate = true;
			this.npGoToPrevReference.AutoUndo = false;
			this.npGoToPrevReference.CodeIssueMessage = null;
			this.npGoToPrevReference.Description = "Navigates to previous element reference.";
			this.npGoToPrevReference.NeedsSelection = false;
			this.npGoToPrevReference.ProviderName = "Previous Reference";
			this.npGoToPrevReference.Register = true;
			this.npGoToPrevReference.SupportsAsyncMode = false;
			this.npGoToPrevReference.Navigate += npGoToPrevReference_Navigate;
			this.npGoToPrevReference.CheckAvailability += npGoToPrevReference_CheckAvailability;
			
			//
			// NextReferencePlugIn
			//
			this.OptionsChanged += NextReferencePlugIn_OptionsChanged;
			
			((System.ComponentModel.ISupportInitialize)(this.actNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actPrev)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actVirtualNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actVirtualPrev)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHighlightReferences)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ahHighlightReferences)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.npGoToNextReference)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.npGoToPrevReference)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		
		#endregion

		private void TransferOptionsToFields(NextReferenceOptions options)
		{
			this._CheckStartOfFieldDeclarations = options.CheckStartOfFieldDeclarations;
			this._VisualizeReferenceSearch = options.VisualizeReferenceSearch;
			this._NavigateIntoDesignerCode = options.NavigateIntoDesignerCode;
			this._DropMarkerBeforeJump = options.DropMarkerBeforeJump;
		}
		private void LoadOptions()
		{
			NextReferenceOptions options = OptNextReference.LoadOptions();
			this.TransferOptionsToFields(options);
		}
		/// <summary>
		/// Returns false on a null document or empty ranges, so callers skip moving the selection;
		/// Invalidate makes the new fields show in the document.
		/// </summary>
		private bool AddNavFields(TextDocument document, FileSourceRangeCollection fileRanges)
		{
			if (document == null || fileRanges == null || fileRanges.Count == 0)
				return false;

			CodeRush.LinkedIdentifiers.NewMultiDocumentContainer()
				.AddNavFields(fileRanges, LinkType.Reference);

			CodeRush.LinkedIdentifiers.Invalidate(document);
			return true;
		}
		/// <summary>
		/// A generic modifier is swapped for its parent so the declaration lookup starts from the
		/// element the modifier belongs to.
		/// </summary>
		private LanguageElement GetGenericParentIfNeeded(LanguageElement element)
		{
			if (element == null)
				return null;
			if (element is GenericModifier)
				return element.Parent;
			return element;
		}
		/// <summary>
		/// Replaces a parsed element with the project model's entry of the same full name; it
		/// yields null when the element has no project, and non-parsed elements are returned as
		/// they are.
		/// </summary>
		private IElement GetDeclarationFromProjectCache(IElement declaration)
		{
			if (declaration == null)
				return null;
			if (declaration is LanguageElement)
			{
				IProjectElement project = declaration.Project;
				if (project == null)
					return null;
				return project.FindElementByFullName(declaration.FullName);
			}
			return declaration;
		}
		/// <summary>
		/// Unlike the single-argument overload, the project comes from the active element, and a
		/// project that is not a ProjectElement keeps the original declaration instead of yielding
		/// null.
		/// </summary>
		private IElement GetDeclarationFromProjectCache(LanguageElement element, IElement declaration)
		{
			if (element == null)
				return null;
			if (declaration is LanguageElement)
			{
				ProjectElement project = element.Project as ProjectElement;
				if (project == null)
					return declaration;
				return project.FindElementByFullName(declaration.FullName);
			}
			return declaration;
		}
		/// <summary>
		/// Finds the #define directive at the caret in the active file, if any; GetDeclaration
		/// gives it priority over the parsed element.
		/// </summary>
		private DefineDirective FindDefineDirective()
		{
			SourceFile sourceFile = CodeRush.Source.ActiveFileNode as SourceFile;
			TextView view = CodeRush.TextViews.Active;
			if (sourceFile == null || view == null)
				return null;

			return CodeRush.Source.GetDefineDirectiveDeclaration(sourceFile, view.Caret.SourcePoint);
		}
		/// <summary>
		/// Finds every implementation of the prototype within scope and adds their name ranges,
		/// passing the cache along with them.
		/// </summary>
		private void AddImplementationNameRange(System.Collections.Hashtable elementsCache, FileSourceRangeCollection coll, IMethodPrototypeElement declaration, IElement scope)
		{
			IElementCollection prototypes = new MethodImplementationSearcher(new SourceTreeResolver()).Search(scope, declaration);
			ElementUtils.AddNameRanges(elementsCache, coll, prototypes, declaration is DefineDirective);
		}
		/// <summary>
		/// The cache check keeps a prototype's name ranges from being added twice when several
		/// declarations lead to it.
		/// </summary>
		private void AddPrototypeNameRange(System.Collections.Hashtable elementsCache, FileSourceRangeCollection coll, IMethodElement declaration)
		{
			if (coll == null || declaration == null)
				return;

			IMethodPrototypeElement prototype = new SourceTreeResolver().FindPrototype(declaration);
			if (prototype == null || (elementsCache != null && elementsCache.ContainsKey(prototype)))
				return;

			elementsCache.Add(prototype, prototype);
			ElementUtils.AddNameRanges(coll, prototype, declaration is DefineDirective);
		}
		/// <summary>
		/// Scans every namespace reference in the active file and returns the first alias whose
		/// name matches, or null when none does.
		/// </summary>
		private NamespaceReference FindAlias(string aliasName)
		{
			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			if (doc == null || doc.FileNode == null)
				return null;

			ElementEnumerable enumerable = new ElementEnumerable(doc.FileNode, typeof(NamespaceReference), true);
			IEnumerator e = enumerable.GetEnumerator();

			while (e.MoveNext())
			{
				NamespaceReference reference = e.Current as NamespaceReference;
				if (reference != null && reference.IsAlias && reference.AliasName == aliasName)
					return reference;
			}
			return null;
		}
		private void AddDeclarationNameRange(System.Collections.Hashtable elementsCache, FileSourceRangeCollection coll, IElement declaration, IElement scope)
		{
			// Uses the current designer-code option; the overload below lets callers supply it
			// explicitly.
			AddDeclarationNameRange(elementsCache, coll, declaration, scope, this._NavigateIntoDesignerCode);
		}
		/// <summary>
		/// Each declaration is recorded in the cache before its prototype or implementations are
		/// looked up, so a declaration reached again, for example through the overridden search,
		/// contributes nothing the second time.
		/// </summary>
		private void AddDeclarationNameRange(System.Collections.Hashtable elementsCache, FileSourceRangeCollection coll, IElement declaration, IElement scope, bool navigateIntoDesignerCode)
		{
			if (coll == null || declaration == null)
				return;

			// An alias is resolved to its namespace reference in the active file; an unknown alias
			// stops here with nothing added.
			if (declaration is IAliasDeclaration)
				declaration = FindAlias(((IAliasDeclaration)declaration).AliasName);

			if (declaration == null || (elementsCache != null && elementsCache.ContainsKey(declaration)))
				return;

			if (elementsCache != null)
				elementsCache.Add(declaration, declaration);

			ElementUtils.AddNameRanges(coll, declaration, declaration is DefineDirective, navigateIntoDesignerCode);

			// A prototype pulls in its implementations and a method pulls in its prototype; the
			// prototype test comes first.
			if (declaration is IMethodPrototypeElement)
				this.AddImplementationNameRange(elementsCache, coll, declaration as IMethodPrototypeElement, scope);
			else if (declaration is IMethodElement)
				this.AddPrototypeNameRange(elementsCache, coll, declaration as IMethodElement);
		}
		private void AddOverridenDeclarations(System.Collections.Hashtable elementsCache, FileSourceRangeCollection coll, IElement declaration, IElement scope)
		{
			AddOverridenDeclarations(elementsCache, coll, declaration, scope, this._NavigateIntoDesignerCode);
		}
		/// <summary>
		/// Only methods and prototypes are searched. Each overridden result goes through
		/// AddDeclarationNameRange, so it gets the same deduplication and prototype or
		/// implementation expansion.
		/// </summary>
		private void AddOverridenDeclarations(System.Collections.Hashtable elementsCache, FileSourceRangeCollection coll, IElement declaration, IElement scope, bool navigateIntoDesignerCode)
		{
			if (coll == null || declaration == null || scope == null)
				return;

			if (!((declaration is IMethodElement) || (declaration is IMethodPrototypeElement)))
				return;

			IElementCollection overriddens = new OverridenMethodSearcher(new SourceTreeResolver(new SourceTreeResolverOptions())).Search(scope, declaration);
			if (overriddens == null || overriddens.Count == 0)
				return;

			for (int i = 0, e = overriddens.Count; i < e; i++)
			{
				IElement overridden = overriddens[i];
				AddDeclarationNameRange(elementsCache, coll, overridden, scope, navigateIntoDesignerCode);
			}
		}
		/// <summary>
		/// Ranges start from the base declaration of the member, so starting on any override
		/// reaches the rest of the chain. Missing input yields null, and a member with no base
		/// declaration yields an empty collection.
		/// </summary>
		private FileSourceRangeCollection GetOverridenMemberRanges(System.Collections.Hashtable elementsCache, LanguageElement scope, Member member)
		{
			if (scope == null || member == null)
				return null;

			FileSourceRangeCollection coll = new FileSourceRangeCollection();
			IMemberElement declaration = ElementUtils.GetBaseMemberDeclaration(member);
			if (declaration == null)
				return coll;

			this.AddDeclarationNameRange(elementsCache, coll, declaration, scope);
			this.AddOverridenDeclarations(elementsCache, coll, declaration, scope);

			// return result
			return coll;
		}
		/// <summary>
		/// The search scope is the whole solution of the active member.
		/// </summary>
		private FileSourceRangeCollection GetOverridenMemberRanges(System.Collections.Hashtable elementsCache)
		{
			Member member = CodeRush.Source.ActiveMember as Member;
			if (member == null || member.Solution == null)
				return null;

			LanguageElement scope = member.Solution as LanguageElement;
			return GetOverridenMemberRanges(elementsCache, scope, member);
		}
		private bool SupportsHeaderFiles()
		{
			return CodeRush.Language.IsCPlusPlus;
		}
		/// <summary>
		/// Only private members that are not destructors and not declared in an interface are
		/// limited to their own type.
		/// </summary>
		private bool CanUseLocalScope(IMemberElement member)
		{
			if (member == null)
				return false;

			// Destructors need to be parsed and analyzed globally.
			if (member.ElementType == LanguageElementType.Destructor)
				return false;

			if (member.Parent != null && member.Parent is IInterfaceElement)
				return false;

			return member.Visibility == MemberVisibility.Private;
		}

		/// <summary>
		/// Rules are tried in order: a local variable (not a field or parameter) is searched within
		/// its member, any C++ declaration within the solution, and a private member within its
		/// type, preferring the project model's copy of that type. Everything else is searched
		/// across the solution. For example, a private method of class C is searched only in C,
		/// while a public one is searched in the whole solution.
		/// </summary>
		private IElement GetScope(SolutionElement solution, IElement declaration)
		{
			if (solution == null || declaration == null)
				return null;

			if (declaration is IVariableDeclarationStatement && !(declaration is IFieldElement) && !(declaration is IParameterElement))
				return declaration.ParentMember;

			if (SupportsHeaderFiles())
				return solution;

			if (declaration is IMemberElement)
			{
				IMemberElement member = (IMemberElement)declaration;

				if (CanUseLocalScope(member))
				{
					IElement type = member.ParentType;
					IElement newType = GetDeclarationFromProjectCache(type);
					if (newType != null)
						return newType;
					return type;
				}
			}

			return solution;
		}
		/// <summary>
		/// A #define directive at the caret takes precedence over the element passed in.
		/// </summary>
		private IElement GetDeclaration(LanguageElement active)
		{
			IElement declaration = FindDefineDirective();
			if (declaration == null)
			{
				LanguageElement element = GetGenericParentIfNeeded(active);
				if (element == null)
					return null;

				declaration = ElementUtils.GetDeclaration(element);
				if (declaration != null)
				{
					// prefer the declaration from the project code model
					IElement projectDeclaration = GetDeclarationFromProjectCache(active, declaration);
					if (projectDeclaration != null)
						declaration = projectDeclaration;
				}
			}
			return declaration;
		}

		/// <summary>
		/// True only when the caret sits exactly at the start of a field's name; actNext then
		/// declines so other handlers can act.
		/// </summary>
		private bool InStartOfField()
		{
			Variable field = CodeRush.Source.ActiveMember as Variable;
			if (field == null || !field.IsField)
				return false;

			TextView textView = CodeRush.TextViews.Active;
			if (textView == null)
				return false;

			SourcePoint sp = textView.Caret.SourcePoint;
			if (sp.IsEmpty)
				return false;
			return sp == field.NameRange.Start;
		}
		
		/// <summary>
		/// Merges each searcher's ranges for the current document. The first non-empty batch is
		/// copied straight in and later batches go through SearcherHelper.AddRanges; null searchers
		/// and null results are skipped.
		/// </summary>
		private void ProcessSearchers(FileSourceRangeCollection fileRanges, System.Collections.Generic.IEnumerable<SearcherProvider> searchers)
		{
			if (fileRanges == null || searchers == null)
				return;

			foreach (SearcherProvider searcher in searchers)
			{
				if (searcher == null)
					continue;
				
				FileSourceRangeCollection newFileRanges = searcher.SearchReferenceRanges(SearchTarget.CurrentDocument);
				if (newFileRanges == null)
					continue;
				
				if (fileRanges.Count > 0)
					SearcherHelper.AddRanges(fileRanges, newFileRanges);
				else
					fileRanges.AddRange(newFileRanges);

			}
		}

		/// <summary>
		/// Two shared searcher settings are overridden for this search and restored in finally,
		/// even if a searcher throws. The progress getter returns null when the visualization
		/// option is off.
		/// </summary>
		private FileSourceRangeCollection GetFileRangesViaSearchers()
		{
			FileSourceRangeCollection fileRanges = new FileSourceRangeCollection();
			
			System.Collections.Generic.IEnumerable<SearcherProvider> searchers = CodeRush.Searchers.GetAllAvailableNavigationSearchers();
			if (searchers == null)
				return fileRanges;

			bool useCascadeSearcher = CodeRush.Searchers.UseCascadeSearcher;
			GetProgressVisualizerHandler getProgress = CodeRush.Searchers.ProgressVisualizerGetter;
			CodeRush.Searchers.UseCascadeSearcher = BOOL_UseCascadeSearcher;
			CodeRush.Searchers.ProgressVisualizerGetter = () => { return _VisualizeReferenceSearch ? CodeRush.Progress.GetProgressVisualizer(VisualizerType.OverlappedDialogAnimation, true, true) : null; };
			
			try
			{
				ProcessSearchers(fileRanges, searchers);
			}
			finally
			{
				CodeRush.Searchers.UseCascadeSearcher = useCascadeSearcher;
				CodeRush.Searchers.ProgressVisualizerGetter = getProgress;
			}
			
			return fileRanges;
		}
		
		private bool LinkIdentifiers()
		{
			// always get an up-to-date model cache
			CodeRush.Source.ParseIfTextChanged();
			// Refreshing context after the parse keeps the searchers working from the current text
			// and caret.
			CodeRush.SmartTags.UpdateContext();

			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
			{
				Log.SendMsg("ReferenceNext: active document is null");
				return false;
			}

			// An empty result leaves the caret where it is and makes the caller report the command
			// as unhandled.
			FileSourceRangeCollection fileRanges = this.GetFileRangesViaSearchers();
			if (fileRanges.Count == 0)
			{
				Log.SendMsg("ReferenceNext: File ranges is empty");
				return false;
			}

			IMultiDocumentLinkedIdentifierContainter container = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
			// With the designer option off, outside a designer file, ranges are added one at a
			// time so any range in a designer file is dropped.
			if (this._NavigateIntoDesignerCode || SourceModelUtils.IsDesignerFile(document.FileNode))
			{
				container.AddNavFields(fileRanges, LinkType.Reference);
			}
			else
			{
				foreach (FileSourceRange ranges in fileRanges)
					if (ranges != null && !SourceModelUtils.IsDesignerFile(ranges.File))
						container.AddNavField(ranges, LinkType.Reference);
			}

			// Invalidating the active document makes the new fields visible.
			CodeRush.LinkedIdentifiers.Invalidate(document);
			
			return true;
		}
		private bool LinkMembers()
		{
			// A new table per call means deduplication only spans one command run.
			System.Collections.Hashtable elements = new System.Collections.Hashtable();
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			FileSourceRangeCollection fileRanges = this.GetOverridenMemberRanges(elements);
			// Null ranges from GetOverridenMemberRanges are handled by AddNavFields returning
			// false.
			return AddNavFields(document, fileRanges);
		}
		private void SelectNext()
		{
			// Moves among the navigation fields just linked, so it only makes sense after linking
			// succeeded.
			CodeRush.Command.Execute("NavFieldNext");
		}
		private void SelectPrevious()
		{
			CodeRush.Command.Execute("NavFieldPrevious");
		}
		/// <summary>
		/// The marker is dropped on the currently active link before the jump, so the user can
		/// return to where the jump started.
		/// </summary>
		private void DropMarker()
		{
			if (!_DropMarkerBeforeJump)
				return;
			ILinkedIdentifierInfo li = CodeRush.LinkedIdentifiers.ActiveLink;
			if (li == null)
				return;

			CodeRush.Markers.DropSelection(li.Range.End, li.Range.Start, MarkerStyle.Sticky, true);
		}
		private void actNext_Execute(ExecuteEventArgs e)
		{
			// Setting Handled to false lets the command fall through to other bindings instead of
			// navigating.
			if (this._CheckStartOfFieldDeclarations && InStartOfField())
			{
				e.Handled = false;
				Log.SendMsg("ReferenceNext: on start of field declaration");
				return;
			}

			if (LinkIdentifiers())
			{
				this.DropMarker();
				this.SelectNext();
			}
			else
				e.Handled = false;
			
		}
		private void actPrev_Execute(ExecuteEventArgs e)
		{
			// Unlike actNext, no field-start check is made here.
			if (LinkIdentifiers())
			{
				this.DropMarker();
				this.SelectPrevious();
			}
			else
				e.Handled = false;
		}
		/// <summary>
		/// Unlike the reference actions, no marker is dropped and Handled is left untouched when
		/// linking fails.
		/// </summary>
		private void actVirtualNext_Execute(ExecuteEventArgs e)
		{
			if (LinkMembers())
				this.SelectNext();
		}
		private void actVirtualPrev_Execute(ExecuteEventArgs e)
		{
			if (LinkMembers())
				this.SelectPrevious();
		}
		private void actHighlightReferences_Execute(ExecuteEventArgs e)
		{
			// Only creates the fields; the selection is not moved.
			LinkIdentifiers();
		}
		private void NextReferencePlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea)
		{
			// Reloads only when this plug-in's own options page is among those changed.
			if (ea.OptionsPages.Contains(typeof(OptNextReference)))
				this.LoadOptions();
		}
		/// <summary>
		/// A null result makes both Navigate handlers return without doing anything.
		/// </summary>
		private LanguageElement GetStartElementForNavProvider(LanguageElement[] selectedNodes)
		{
			// if nothing is selected then do the active element
			if (selectedNodes == null || selectedNodes.Length == 0)
				return CodeRush.Source.CodeActive;

			// only use single element selections
			if (selectedNodes.Length == 1)
				return selectedNodes[0];

			// ignore multiple selections
			return null;
		}

		private bool CanLinkImplementationNameRange(IMethodPrototypeElement declaration, IElement scope)
		{
			// A limit of one is enough because only the existence of an implementation matters.
			IElementCollection prototypes = new MethodImplementationSearcher(new SourceTreeResolver()).Search(scope, declaration, 1);
			return ElementUtils.CanNavigateToName(prototypes, declaration is DefineDirective);
		}
		private bool CanLinkPrototypeNameRange(IMethodElement declaration)
		{
			if (declaration == null)
				return false;

			IMethodPrototypeElement prototype = new SourceTreeResolver().FindPrototype(declaration);
			if (prototype == null)
				return false;

			return ElementUtils.CanNavigateToName(prototype, declaration is DefineDirective);
		}
		private bool CanLinkDeclarationNameRange(IElement declaration, IElement scope, bool navigateIntoDesignerCode)
		{
			if (declaration == null)
				return false;

			if (declaration is IAliasDeclaration)
				declaration = FindAlias(((IAliasDeclaration)declaration).AliasName);

			if (declaration == null)
				return false;

			if (ElementUtils.CanNavigateToName(declaration, declaration is DefineDirective, navigateIntoDesignerCode))
				return true;

			if ((declaration is IMethodPrototypeElement) && CanLinkImplementationNameRange((IMethodPrototypeElement)declaration, scope))
				return true;
			
			if ((declaration is IMethodElement) && CanLinkPrototypeNameRange((IMethodElement)declaration))
				return true;

			return false;
		}
		/// <summary>
		/// Succeeds only when the capped search returns exactly one overridden member and that
		/// member is itself linkable.
		/// </summary>
		private bool CanLinkOverrdrivenDeclarations(IElement declaration, IElement scope, bool navigateIntoDesignerCode)
		{
			if (declaration == null || scope == null)
				return false;

			if (!((declaration is IMethodElement) || (declaration is IMethodPrototypeElement)))
				return false;

			IElementCollection overriddens = new OverridenMethodSearcher(new SourceTreeResolver(new SourceTreeResolverOptions())).Search(scope, declaration, 1);
			if (overriddens == null || overriddens.Count != 1)
				return false;

			IElement overridden = overriddens[0];
			return CanLinkDeclarationNameRange(overridden, scope, navigateIntoDesignerCode);
		}
		/// <summary>
		/// With visualization off, progress stays null and the search runs without a progress
		/// display.
		/// </summary>
		private bool CanLinkReferences(IElement declaration, IElement scope, bool navigateIntoDesignerCode)
		{
			ReferenceSearcher searcher = new ReferenceSearcher(CodeRush.Language);
			IProgressVisualizer progress = null;
			
			if (_VisualizeReferenceSearch)
				progress = CodeRush.Progress.GetProgressVisualizer(VisualizerType.OverlappedDialogAnimation, true, true);
			
			IElementCollection references = searcher.FindLiteReferences(scope, declaration, 1, (IProcessingViewer)progress);
			if (references == null)
				return false;

			return ElementUtils.CanNavigateToName(references, declaration is DefineDirective, navigateIntoDesignerCode);
		}
		/// <summary>
		/// Checks the declaration, then an overridden member, then references, stopping at the
		/// first success; any exception is reported as unavailable.
		/// </summary>
		private bool CanExecuteNavProvider(SolutionElement solution, IElement declaration, bool navigateIntoDesignerCode)
		{
			if (solution == null || declaration == null)
				return false;

			try
			{
				// look for the scope of the declaration
				IElement scope = GetScope(solution, declaration);
				if (scope == null)
					return false;

				// check the new declaration
				if (CanLinkDeclarationNameRange(declaration, scope, navigateIntoDesignerCode))
					return true;

				// check the new declaration for a potentical overridden set
				if (CanLinkOverrdrivenDeclarations(declaration, scope, navigateIntoDesignerCode))
					return true;

				// check the references to the declaration
				if (CanLinkReferences(declaration, scope, navigateIntoDesignerCode))
					return true;
				return false;
			}
			catch
			{
				return false;
			}
		}
		
		private bool CanExecuteNavProvider(DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
		{
			LanguageElement active = GetStartElementForNavProvider(ea.SelectedNodes);
			if (active == null || active.Solution == null)
				return false;

			Method method = active as Method;
			// Class operators are excluded before any declaration lookup.
			if (method != null && method.IsClassOperator)
				return false;

			IElement declaration = this.GetDeclaration(active);
			if (declaration == null)
				return false;

			bool navigateIntoDesignerCode = this._NavigateIntoDesignerCode;
			// From a designer file, designer code is always allowed, matching LinkIdentifiers,
			// which adds every range when the active document is a designer file.
			if (SourceModelUtils.IsDesignerFile(active.FileNode))
				navigateIntoDesignerCode = true;
			
			return CanExecuteNavProvider(active.Solution as SolutionElement, declaration, navigateIntoDesignerCode);
		}
		private void ExecuteNavigationCommand(string commandName)
		{
			// An empty command name is ignored rather than executed.
			if (string.IsNullOrEmpty(commandName))
				return;

			CodeRush.Command.Execute(commandName);
		}
		private void npGoToNextReference_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// When unavailable, the handler returns without setting Available, so the event args
			// keep whatever value they already had.
			if (!NextReferenceIsAvailable())
			{
				return;
			}
			
			ea.Available = CodeRush.Searchers.GetFirstAvailableNavigationSearcher() != null;
		}
		/// <summary>
		/// Forwarding through the action's name runs the same logic as the keyboard command,
		/// including the field-start check.
		/// </summary>
		private void npGoToNextReference_Navigate(object sender, NavigationEventArgs ea)
		{
			LanguageElement active = GetStartElementForNavProvider(ea.SelectedNodes);
			if (active == null)
			{
				Log.SendMsg("ReferenceNext: start element is null");
				return;
			}

			ExecuteNavigationCommand(this.actNext.ActionName);
		}
		private void npGoToPrevReference_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			if (!NextReferenceIsAvailable())
			{
				return;
			}
			
			ea.Available = CodeRush.Searchers.GetFirstAvailableNavigationSearcher() != null;
		}
		private void npGoToPrevReference_Navigate(object sender, NavigationEventArgs ea)
		{
			LanguageElement active = GetStartElementForNavProvider(ea.SelectedNodes);
			if (active == null)
				return;

			ExecuteNavigationCommand(this.actPrev.ActionName);
		}
		/// <summary>
		/// Shared by actNext and actPrev, so both are enabled or disabled together.
		/// </summary>
		private void actNext_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			Log.SendMsg("ReferenceNext check availability");
			ea.Available = NextReferenceIsAvailable();
		}
	}
}
