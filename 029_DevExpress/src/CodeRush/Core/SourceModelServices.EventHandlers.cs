/*
 * Answers caret-relative questions about the source tree and keeps the per-document source model
 * caches in step with editor, project and solution events. Most "Active…" properties start from
 * Active and walk Parent links upward until an element of the wanted kind is found, returning null
 * when the walk runs out. Document-level properties forward to
 * CodeRush.Documents.ActiveTextDocument and return null when no document is active. The event
 * handlers mostly set flags on a document's SourceModelCache, clear _IterationInfoProvider or
 * invalidate project symbols. Project, reference, import and item changes go straight to the
 * matching add, remove, rename or change method, and line-change commits only start
 * tmrLineChangesCommitted.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using System.ComponentModel;
using DevExpress.ZenmeRix.TextBuffers;
using System.Threading;
using Log = DevExpress.CodeRush.Diagnostics.Parser.Log;
namespace DevExpress.CodeRush.Core
{
	public sealed partial class SourceModelServices : Service, ISolutionParseControllerListener, ISourceModelService
	{
		/// <summary>
		/// Walks from Active itself up through its parents and converts the first ManagedClass or
		/// ManagedStruct it meets. A plain Class in between is skipped, so code in a Class nested
		/// inside a ManagedClass still yields the ManagedClass; null when Active is null or no
		/// managed ancestor exists.
		/// </summary>
		public TypeDeclaration ActiveRefType
		{
			get
			{
				LanguageElement languageElement = this.Active;
				while (languageElement != null)
				{
					// Only the two managed kinds end the walk; every other ElementType falls
					// through to the parent step.
					switch (languageElement.ElementType)
					{
					case LanguageElementType.ManagedClass:
						return languageElement.GetManagedClass();
					case LanguageElementType.ManagedStruct:
						return languageElement.GetManagedStruct();
					}
					languageElement = languageElement.Parent;
				}
				return null;
			}
		}
		/// <summary>
		/// Same upward walk as ActiveRefType, but only ValueClass and ValueStruct stop it,
		/// converted through GetValueClass and GetValueStruct.
		/// </summary>
		public TypeDeclaration ActiveValueType
		{
			get
			{
				LanguageElement languageElement = this.Active;
				while (languageElement != null)
				{
					switch (languageElement.ElementType)
					{
					case LanguageElementType.ValueClass:
						return languageElement.GetValueClass();
					case LanguageElementType.ValueStruct:
						return languageElement.GetValueStruct();
					}
					languageElement = languageElement.Parent;
				}
				return null;
			}
		}
		/// <summary>
		/// The lookup itself is left to GetEvent on the active element; the guard only covers the
		/// case where nothing is active.
		/// </summary>
		public LanguageElement ActiveEvent
		{
			get
			{
				LanguageElement active = this.Active;
				if (active == null)
				{
					return null;
				}
				return active.GetEvent();
			}
		}
		/// <summary>
		/// Like ActiveEvent, returns null when nothing is active and otherwise defers entirely to
		/// GetAnonymousExpression.
		/// </summary>
		public LanguageElement ActiveAnonymousExpression
		{
			get
			{
				LanguageElement active = this.Active;
				if (active == null)
				{
					return null;
				}
				return active.GetAnonymousExpression();
			}
		}
		public EventAccessor ActiveEventAccessor
		{
			get
			{
				LanguageElement active = this.Active;
				if (active == null)
				{
					return null;
				}
				return active.GetEventAccessor();
			}
		}
		/// <summary>
		/// Any exception thrown while reaching the active document's cache is logged and turned
		/// into null, so callers such as the undo, redo and line-commit paths need only a null
		/// check.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceModelCache ActiveCache
		{
			get
			{
				SourceModelCache result;
				try
				{
					if (CodeRush.Documents.ActiveTextDocument == null)
					{
						result = null;
					}
					else
					{
						result = CodeRush.Documents.ActiveTextDocument.SourceModelCache;
					}
				}
				catch (Exception exception)
				{
					LogBase<Log>.SendException(exception);
					result = null;
				}
				return result;
			}
		}
		public Struct ActiveStruct
		{
			get
			{
				LanguageElement active = this.Active;
				if (active == null)
				{
					return null;
				}
				return active.GetStruct();
			}
		}
		/// <summary>
		/// Uses the global caret position, with no check for an active view, unlike ActiveRegion
		/// below.
		/// </summary>
		public TextString ActiveString
		{
			get
			{
				return this.GetStringAt(CodeRush.Caret.SourcePoint);
			}
		}
		/// <summary>
		/// Null when there is no active text view; otherwise the region is looked up by the view's
		/// caret line and offset.
		/// </summary>
		public RegionDirective ActiveRegion
		{
			get
			{
				TextView activeTextView = CodeRush.TextViews.Active;
				if (activeTextView == null)
				{
					return null;
				}
				return this.GetRegionAt(activeTextView.Caret.Line, activeTextView.Caret.Offset);
			}
		}
		/// <summary>
		/// The first ancestor that is an Interface, InterfaceClass or InterfaceStruct wins; each
		/// kind has its own conversion method.
		/// </summary>
		public Interface ActiveInterface
		{
			get
			{
				LanguageElement languageElement = this.Active;
				while (languageElement != null)
				{
					if (languageElement.ElementType == LanguageElementType.Interface)
					{
						return languageElement.GetInterface();
					}
					if (languageElement.ElementType == LanguageElementType.InterfaceClass)
					{
						return languageElement.GetInterfaceClass();
					}
					if (languageElement.ElementType == LanguageElementType.InterfaceStruct)
					{
						return languageElement.GetInterfaceStruct();
					}
					languageElement = languageElement.Parent;
				}
				return null;
			}
		}
		public Namespace ActiveNamespace
		{
			get
			{
				LanguageElement active = this.Active;
				if (active == null)
				{
					return null;
				}
				return active.GetNamespace();
			}
		}
		/// <summary>
		/// Matches nine type kinds, leaving out Module, Enum, Delegate and Union. The "as" result
		/// is returned as soon as a kind matches, so a matching element that is not a
		/// TypeDeclaration ends the search with null instead of continuing upward.
		/// </summary>
		public TypeDeclaration GetActiveClassInterfaceOrStruct(LanguageElement activeElement)
		{
			LanguageElement languageElement = activeElement;
			while (languageElement != null)
			{
				if (languageElement.ElementType == LanguageElementType.Class || languageElement.ElementType == LanguageElementType.Interface || languageElement.ElementType == LanguageElementType.Struct || languageElement.ElementType == LanguageElementType.ManagedClass || languageElement.ElementType == LanguageElementType.ManagedStruct || languageElement.ElementType == LanguageElementType.InterfaceClass || languageElement.ElementType == LanguageElementType.InterfaceStruct || languageElement.ElementType == LanguageElementType.ValueStruct || languageElement.ElementType == LanguageElementType.ValueClass)
				{
					return languageElement as TypeDeclaration;
				}
				languageElement = languageElement.Parent;
			}
			return null;
		}
		/// <summary>
		/// Caret-based form of GetActiveClassInterfaceOrStruct, fed with Active.
		/// </summary>
		public TypeDeclaration ActiveClassInterfaceOrStruct
		{
			get
			{
				return this.GetActiveClassInterfaceOrStruct(this.Active);
			}
		}
		/// <summary>
		/// Same kind set as GetActiveClassInterfaceOrStruct plus Module, with the same early return
		/// of the "as" cast.
		/// </summary>
		public TypeDeclaration ActiveClassInterfaceStructOrModule
		{
			get
			{
				LanguageElement languageElement = this.Active;
				while (languageElement != null)
				{
					if (languageElement.ElementType == LanguageElementType.Class || languageElement.ElementType == LanguageElementType.Interface || languageElement.ElementType == LanguageElementType.Struct || languageElement.ElementType == LanguageElementType.Module || languageElement.ElementType == LanguageElementType.ManagedClass || languageElement.ElementType == LanguageElementType.ManagedStruct || languageElement.ElementType == LanguageElementType.InterfaceClass || languageElement.ElementType == LanguageElementType.InterfaceStruct || languageElement.ElementType == LanguageElementType.ValueStruct || languageElement.ElementType == LanguageElementType.ValueClass)
					{
						return languageElement as TypeDeclaration;
					}
					languageElement = languageElement.Parent;
				}
				return null;
			}
		}
		/// <summary>
		/// The widest type search here: it also accepts Enum, Delegate, Module and Union, and
		/// returns the element uncast as a LanguageElement.
		/// </summary>
		public LanguageElement ActiveType
		{
			get
			{
				LanguageElement languageElement = this.Active;
				while (languageElement != null)
				{
					if (languageElement.ElementType == LanguageElementType.Class || languageElement.ElementType == LanguageElementType.Interface || languageElement.ElementType == LanguageElementType.Enum || languageElement.ElementType == LanguageElementType.Delegate || languageElement.ElementType == LanguageElementType.Struct || languageElement.ElementType == LanguageElementType.Module || languageElement.ElementType == LanguageElementType.ManagedClass || languageElement.ElementType == LanguageElementType.ManagedStruct || languageElement.ElementType == LanguageElementType.InterfaceClass || languageElement.ElementType == LanguageElementType.ValueStruct || languageElement.ElementType == LanguageElementType.ValueClass || languageElement.ElementType == LanguageElementType.Union)
					{
						return languageElement;
					}
					languageElement = languageElement.Parent;
				}
				return null;
			}
		}
		/// <summary>
		/// Stops at the innermost property get or set accessor, event add, remove or raise
		/// accessor, or Method. A Property node itself is not matched, so an element inside a
		/// property but outside its accessors keeps walking up.
		/// </summary>
		public LanguageElement GetActiveMethodOrPropertyAccessor(LanguageElement activeElement)
		{
			LanguageElement languageElement = activeElement;
			while (languageElement != null)
			{
				if (languageElement.ElementType == LanguageElementType.PropertyAccessorGet || languageElement.ElementType == LanguageElementType.PropertyAccessorSet || languageElement.ElementType == LanguageElementType.EventAdd || languageElement.ElementType == LanguageElementType.EventRemove || languageElement.ElementType == LanguageElementType.EventRaise || languageElement.ElementType == LanguageElementType.Method)
				{
					return languageElement;
				}
				languageElement = languageElement.Parent;
			}
			return null;
		}
		public LanguageElement ActiveMethodOrPropertyAccessor
		{
			get
			{
				return this.GetActiveMethodOrPropertyAccessor(this.Active);
			}
		}
		/// <summary>
		/// Accessor kinds are not matched here, so an element inside a getter yields the enclosing
		/// Property rather than the accessor.
		/// </summary>
		public LanguageElement GetActiveMethodOrProperty(LanguageElement activeElement)
		{
			LanguageElement languageElement = activeElement;
			while (languageElement != null)
			{
				if (languageElement.ElementType == LanguageElementType.Property || languageElement.ElementType == LanguageElementType.Method)
				{
					return languageElement;
				}
				languageElement = languageElement.Parent;
			}
			return null;
		}
		public LanguageElement ActiveMethodOrProperty
		{
			get
			{
				return this.GetActiveMethodOrProperty(this.Active);
			}
		}
		/// <summary>
		/// Same as ActiveMethodOrProperty but an Event ancestor also ends the walk.
		/// </summary>
		public LanguageElement ActiveMethodPropertyOrEvent
		{
			get
			{
				LanguageElement languageElement = this.Active;
				while (languageElement != null)
				{
					if (languageElement.ElementType == LanguageElementType.Property || languageElement.ElementType == LanguageElementType.Method || languageElement.ElementType == LanguageElementType.Event)
					{
						return languageElement;
					}
					languageElement = languageElement.Parent;
				}
				return null;
			}
		}
		/// <summary>
		/// False when there is no element, no selection, no active view or no view selection; true
		/// only when the view's logical selection range is not contained in the element's range.
		/// Example: a string literal covering columns 10 to 20 with a selection from 12 to 25 gives
		/// true, so InsideString reports false.
		/// </summary>
		private bool SelectionGoesBeyondElementRange(LanguageElement element)
		{
			if (element == null)
			{
				return false;
			}

			if (!CodeRush.Selection.Exists)
			{
				return false;
			}

			TextView activeTextView = CodeRush.TextViews.Active;
			if (activeTextView == null || activeTextView.Selection == null)
				return false;

			return !element.Range.Contains(activeTextView.Selection.LogicalRange);
		}
		/// <summary>
		/// Resolves the file node that owns the element, then asks SourceModelUtils for macro info
		/// at the given point in that file.
		/// </summary>
		private MacroInfo GetActiveMacro(IElement element, SourcePoint point)
		{
			return SourceModelUtils.GetMacroInfo(this.GetFileNode(element), point);
		}
		/// <summary>
		/// Requires both an active view and an ActiveFileNode that is a SourceFile; any other kind
		/// of file node gives null.
		/// </summary>
		public DefineDirective ActiveDefineDirective
		{
			get
			{
				TextView activeTextView = CodeRush.TextViews.Active;
				SourceFile sourceFile = this.ActiveFileNode as SourceFile;
				if (activeTextView == null || sourceFile == null)
				{
					return null;
				}
				return this.GetDefineDirective(sourceFile, activeTextView.Caret.SourcePoint);
			}
		}
		/// <summary>
		/// Uses CodeActive rather than Active as the element whose file is searched, and the active
		/// view's caret as the point.
		/// </summary>
		public MacroInfo ActiveMacroInfo
		{
			get
			{
				LanguageElement codeActive = this.CodeActive;
				TextView activeTextView = CodeRush.TextViews.Active;
				if (codeActive == null || activeTextView == null)
				{
					return null;
				}
				return this.GetActiveMacro(codeActive, activeTextView.Caret.SourcePoint);
			}
		}
		public NameValueCollection Aliases
		{
			get
			{
				if (CodeRush.Documents.ActiveTextDocument == null)
				{
					return null;
				}
				return CodeRush.Documents.ActiveTextDocument.Aliases;
			}
		}
		/// <summary>
		/// Each call copies the hashtable keys into a fresh array; the order is Hashtable
		/// enumeration order, not sorted.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] AllNamespaces
		{
			get
			{
				Hashtable allNamespacesHashtable = this.GetAllNamespacesHashtable();
				string[] array = new string[allNamespacesHashtable.Count];
				allNamespacesHashtable.Keys.CopyTo(array, 0);
				return array;
			}
		}
		public CompilerDirectiveCollection CompilerDirectives
		{
			get
			{
				if (CodeRush.Documents.ActiveTextDocument == null)
				{
					return null;
				}
				return CodeRush.Documents.ActiveTextDocument.CompilerDirectives;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public CompilerDirective CompilerDirectiveRootNode
		{
			get
			{
				if (CodeRush.Documents.ActiveTextDocument == null)
				{
					return null;
				}
				return CodeRush.Documents.ActiveTextDocument.CompilerDirectiveRootNode;
			}
		}
		/// <summary>
		/// GetSelectedNodes must return an array (its Length is read without a null check); an
		/// empty array yields null.
		/// </summary>
		public LanguageElement FirstSelectedNode
		{
			get
			{
				LanguageElement[] selectedNodes = this.GetSelectedNodes();
				int num = selectedNodes.Length;
				if (num > 0)
				{
					return selectedNodes[0];
				}
				return null;
			}
		}
		/// <summary>
		/// The Inside… flags below each run the matching Active… walk and test its result for null.
		/// </summary>
		public bool InsideMethodOrPropertyAccessor
		{
			get
			{
				return this.ActiveMethodOrPropertyAccessor != null;
			}
		}
		public bool InsideClassInterfaceOrStruct
		{
			get
			{
				return this.ActiveClassInterfaceOrStruct != null;
			}
		}
		public bool InsideClassInterfaceStructOrModule
		{
			get
			{
				return this.ActiveClassInterfaceStructOrModule != null;
			}
		}
		public bool InsideType
		{
			get
			{
				return this.ActiveType != null;
			}
		}
		public bool InsideInterface
		{
			get
			{
				return this.ActiveInterface != null;
			}
		}
		/// <summary>
		/// A Comment counts only when the selection stays inside it. Otherwise, including a Comment
		/// whose selection spills out, the answer falls back to InsideXMLDocComment.
		/// </summary>
		public bool InsideComment
		{
			get
			{
				LanguageElement active = this.Active;
				if (active == null)
				{
					return false;
				}
				if (active.ElementType == LanguageElementType.Comment)
				{
					if (!this.SelectionGoesBeyondElementRange(active))
					{
						return true;
					}
				}
				return this.InsideXMLDocComment;
			}
		}
		/// <summary>
		/// Needs an active XML doc comment that also contains the caret point; finding one alone is
		/// not enough.
		/// </summary>
		public bool InsideXMLDocComment
		{
			get
			{
				XmlDocComment activeXMLDocComment = this.ActiveXMLDocComment;
				return activeXMLDocComment != null && activeXMLDocComment.Contains(CodeRush.Caret.SourcePoint);
			}
		}
		/// <summary>
		/// Only the active element's own type is checked, not its ancestors, so an expression
		/// inside an attribute argument gives false.
		/// </summary>
		public bool InsideAttribute
		{
			get
			{
				LanguageElement active = this.Active;
				if (active == null)
				{
					return false;
				}
				LanguageElementType elementType = active.ElementType;
				return elementType == LanguageElementType.Attribute || elementType == LanguageElementType.AttributeSection;
			}
		}
		/// <summary>
		/// True only for a string-literal PrimitiveExpression whose range holds the whole
		/// selection, if any.
		/// </summary>
		public bool InsideString
		{
			get
			{
				PrimitiveExpression primitiveExpression = this.Active as PrimitiveExpression;
				return primitiveExpression != null && primitiveExpression.IsStringLiteral && !this.SelectionGoesBeyondElementRange(primitiveExpression);
			}
		}
		/// <summary>
		/// _SourceUpdateCount is treated as a nesting counter; any positive count means an update
		/// is in progress.
		/// </summary>
		public bool IsUpdating
		{
			get
			{
				return this._SourceUpdateCount > 0;
			}
		}
		/// <summary>
		/// Same source as FirstSelectedNode, taking index num - 1; for a single selected node both
		/// return the same element.
		/// </summary>
		public LanguageElement LastSelectedNode
		{
			get
			{
				LanguageElement[] selectedNodes = this.GetSelectedNodes();
				int num = selectedNodes.Length;
				if (num > 0)
				{
					return selectedNodes[num - 1];
				}
				return null;
			}
		}
		public MiscFiles MiscFiles
		{
			get
			{
				return this.GetMiscFiles();
			}
		}
		public SortedList NamespaceReferences
		{
			get
			{
				if (CodeRush.Documents.ActiveTextDocument == null)
				{
					return null;
				}
				return CodeRush.Documents.ActiveTextDocument.NamespaceReferences;
			}
		}
		public SortedList IncludeDirectives
		{
			get
			{
				if (CodeRush.Documents.ActiveTextDocument == null)
				{
					return null;
				}
				return CodeRush.Documents.ActiveTextDocument.IncludeDirectives;
			}
		}
		public RegionDirectiveCollection Regions
		{
			get
			{
				if (CodeRush.Documents.ActiveTextDocument == null)
				{
					return null;
				}
				return CodeRush.Documents.ActiveTextDocument.Regions;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public RegionDirective RegionRootNode
		{
			get
			{
				if (CodeRush.Documents.ActiveTextDocument == null)
				{
					return null;
				}
				return CodeRush.Documents.ActiveTextDocument.RegionRootNode;
			}
		}
		[Obsolete("Use ActiveSolution instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public SolutionElement SolutionNode
		{
			get
			{
				return this.ActiveSolution;
			}
		}
		/// <summary>
		/// Created lazily on first read, so this property never returns null. The build handlers
		/// read _SolutionNode directly and skip when it is null, so they never create one.
		/// </summary>
		public SolutionElement ActiveSolution
		{
			get
			{
				if (this._SolutionNode == null)
				{
					this._SolutionNode = new SolutionElement();
				}
				return this._SolutionNode;
			}
		}
		public TextStringCollection Strings
		{
			get
			{
				if (CodeRush.Documents.ActiveTextDocument == null)
				{
					return null;
				}
				return CodeRush.Documents.ActiveTextDocument.Strings;
			}
		}
		/// <summary>
		/// Null without an active view and document or without a selection; otherwise the
		/// selection's start and end points become the range passed to GetSelectedExpression.
		/// </summary>
		public Expression SelectedExpression
		{
			get
			{
				TextView activeTextView = CodeRush.TextViews.Active;
				TextDocument activeTextDocument = CodeRush.Documents.ActiveTextDocument;
				if (activeTextView == null || activeTextDocument == null)
				{
					return null;
				}
				TextViewSelection selection = activeTextView.Selection;
				if (!selection.Exists)
				{
					return null;
				}
				return this.GetSelectedExpression(activeTextDocument, activeTextView, new SourceRange(selection.StartSourcePoint, selection.EndSourcePoint));
			}
		}
		/// <summary>
		/// Returns the nearest common parent of the elements at both ends of the range, but only if
		/// that parent is an Expression. Null for a missing view or document, an empty range, a
		/// missing FileNode, or when no code element can be found at either end.
		/// </summary>
		public Expression GetSelectedExpression(TextDocument document, TextView view, SourceRange selectionRange)
		{
			if (view == null || document == null)
			{
				return null;
			}
			if (selectionRange.IsEmpty)
			{
				return null;
			}
			LanguageElement languageElement = document.FileNode;
			if (languageElement == null)
			{
				return null;
			}
			// For an ASP source file the search runs inside its Code node when one exists, else
			// inside the file node itself.
			if (languageElement is IAspSourceFile)
			{
				LanguageElement code = ((IAspSourceFile)languageElement).Code;
				if (code != null)
				{
					languageElement = code;
				}
			}
			LanguageElement languageElement2 = languageElement.GetChildAt(selectionRange.Start);
			LanguageElement languageElement3 = languageElement.GetChildAt(selectionRange.End);
			// A non-code element at the start is replaced by the next code sibling and one at the
			// end by the previous code sibling, so non-code elements at the selection edges do not
			// decide the result.
			if (languageElement2 != null && !(languageElement2 is CodeElement))
			{
				languageElement2 = languageElement2.GetNextCodeElementSibling();
			}
			if (languageElement3 != null && !(languageElement3 is CodeElement))
			{
				languageElement3 = languageElement3.GetPreviousCodeElementSibling();
			}
			if (languageElement2 == null || languageElement3 == null)
			{
				return null;
			}
			// Example: if the two end elements are the operands of one binary operation, their
			// common parent is that operation and it is returned; if the parent is a statement,
			// the "as" cast yields null.
			LanguageElement commonParent = this.GetCommonParent(languageElement2, languageElement3, true);
			return commonParent as Expression;
		}
		private void ehAfterParse(AfterParseEventArgs ea)
		{
		}
		/// <summary>
		/// Marks the document's cache as touched by a text expansion; documents that are null are
		/// ignored.
		/// </summary>
		private void ehAfterTextExpansion(AfterTextExpansionEventArgs ea)
		{
			TextDocument textDocument = ea.TextDocument;
			if (textDocument == null)
			{
				return;
			}
			textDocument.SourceModelCache.TextExpanded = true;
		}
		/// <summary>
		/// Clears the iteration info and invalidates the document's project symbols before a new
		/// parse runs.
		/// </summary>
		private void ehBeforeParse(BeforeParseEventArgs ea)
		{
			this._IterationInfoProvider.Clear();
			this.InvalidateProjectSymbols(ea.TextDocument);
		}
		private void ehDocumentActivated(DocumentEventArgs e)
		{
		}
		/// <summary>
		/// The iteration cache is cleared on every deactivation. A reparse happens only for a live
		/// document whose state is neither WaitingForFullParse (a parse is already queued) nor
		/// InSyncFromIncrementalParse (already current), so leaving a document does not leave a
		/// stale tree behind.
		/// </summary>
		private void ehDocumentDeactivated(DocumentEventArgs ea)
		{
			this._IterationInfoProvider.Clear();
			TextDocument textDocument = ea.Document as TextDocument;
			if (textDocument != null)
			{
				if (!textDocument.IsDisposing)
				{
					if (!textDocument.IsDisposed)
					{
						if (textDocument.ParseState != DocumentParseState.WaitingForFullParse)
						{
							if (textDocument.ParseState != DocumentParseState.InSyncFromIncrementalParse)
							{
								textDocument.ParseIfNeeded();
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Clears the iteration info first, then registers the opened document through
		/// OpenDocument.
		/// </summary>
		private void ehDocumentOpened(DocumentEventArgs e)
		{
			this._IterationInfoProvider.Clear();
			this.OpenDocument(e.Document);
		}
		private void ehDocumentRenamed(DocumentRenamedEventArgs e)
		{
			this.RenameDocument(e.Document, e.OldName, e.NewName);
		}
		private void ehDocumentClosing(DocumentEventArgs e)
		{
			this.CloseDocument(e.Document);
		}
		private void ehEditorIdle(EditorIdleEventArgs ea)
		{
		}
		/// <summary>
		/// Flags the active document's cache rather than any particular document, and does nothing
		/// when there is no active cache.
		/// </summary>
		private void LineChangesCommittedInternal()
		{
			SourceModelCache activeCache = this.ActiveCache;
			if (activeCache == null)
			{
				return;
			}
			activeCache.LineChangesCommitted = true;
		}
		/// <summary>
		/// A commit that arrives while the timer is enabled leaves it as it is instead of
		/// restarting it.
		/// </summary>
		private void StartLineChangesCommittedTimer()
		{
			if (this.tmrLineChangesCommitted.Enabled)
			{
				return;
			}
			this.tmrLineChangesCommitted.Start();
		}
		/// <summary>
		/// Commits made during a text expansion or while linked identifiers are active are ignored;
		/// all others only start the timer.
		/// </summary>
		private void ehLineChangesCommitted(EnvDTE.TextPoint startPoint, EnvDTE.TextPoint aEndPoint, LineChangedHints aHint)
		{
			if (CodeRush.TextExpansions.IsExpanding)
			{
				return;
			}
			if (CodeRush.LinkedIdentifiers.Active)
			{
				return;
			}
			this.StartLineChangesCommittedTimer();
		}
		private void ehProjectAdded(EnvDTE.Project project)
		{
			this.AddProject(project);
		}
		private void ehProjectRemoved(EnvDTE.Project project)
		{
			this.RemoveProject(project);
		}
		private void ehProjectRenamed(EnvDTE.Project project, string oldName)
		{
			this.RenameProject(project, oldName);
		}
		/// <summary>
		/// Flags a redo on the active document's cache; no active cache means nothing is recorded.
		/// </summary>
		private void ehRedoExecuted(RedoExecutedEventArgs e)
		{
			SourceModelCache activeCache = this.ActiveCache;
			if (activeCache == null)
			{
				return;
			}
			activeCache.Redo = true;
		}
		/// <summary>
		/// Runs OpenSolution at most while _SolutionOpened is false. It then posts
		/// AssignProjectElementsToOpenDocuments to the current SynchronizationContext so that the
		/// work runs after this handler returns. With no current context, a default
		/// SynchronizationContext is used, which queues the callback to the thread pool. Any
		/// exception is logged rather than passed on.
		/// </summary>
		private void ehSolutionOpened()
		{
			try
			{
				if (!this._SolutionOpened)
				{
					this.OpenSolution();
					SynchronizationContext synchronizationContext = SynchronizationContext.Current;
					if (synchronizationContext == null)
					{
						synchronizationContext = new SynchronizationContext();
					}
					synchronizationContext.Post(delegate(object state)
					{
						this.AssignProjectElementsToOpenDocuments();
					}, null);
				}
			}
			catch (Exception exception)
			{
				LogBase<Log>.SendException(exception);
			}
		}
		private void ehSolutionOpenedEventFired()
		{
			this.StartSolutionParse();
		}
		/// <summary>
		/// The three reference handlers ignore a null argument and otherwise forward the event's
		/// Reference.
		/// </summary>
		private void ehReferenceAdded(ReferenceEventArgs ea)
		{
			if (ea == null)
			{
				return;
			}
			this.AddReference(ea.Reference);
		}
		private void ehReferenceRemoved(ReferenceEventArgs ea)
		{
			if (ea == null)
			{
				return;
			}
			this.RemoveReference(ea.Reference);
		}
		private void ehReferenceChanged(ReferenceEventArgs ea)
		{
			if (ea == null)
			{
				return;
			}
			this.ChangeReference(ea.Reference);
		}
		private void ehProjectItemAdded(EnvDTE.ProjectItem projectItem)
		{
			this.AddProjectItem(projectItem);
		}
		private void ehProjectItemRemoved(EnvDTE.ProjectItem projectItem)
		{
			this.RemoveProjectItem(projectItem);
		}
		private void ehProjectItemRenamed(EnvDTE.ProjectItem projectItem, string oldName)
		{
			this.RenameProjectItem(projectItem, oldName);
		}
		/// <summary>
		/// Logs the build start and notifies the solution element only if one was already created.
		/// </summary>
		private void ehSolutionBuildStarting(SolutionBuildStartingEventArgs ea)
		{
			LogBase<Log>.Send("Build starting");
			SolutionElement solutionNode = this._SolutionNode;
			if (solutionNode == null)
			{
				return;
			}
			solutionNode.NotifyOnBuildBegin();
		}
		/// <summary>
		/// Same pattern as the build-start handler, calling NotifyOnBuildDone instead.
		/// </summary>
		private void ehSolutionBuildDone(SolutionBuildDoneEventArgs ea)
		{
			LogBase<Log>.Send("Build done");
			SolutionElement solutionNode = this._SolutionNode;
			if (solutionNode == null)
			{
				return;
			}
			solutionNode.NotifyOnBuildDone();
		}
		private void ehImportAdded(ImportEventArgs ea)
		{
			this.AddImport(ea);
		}
		private void ehImportRemoved(ImportEventArgs ea)
		{
			this.RemoveImport(ea);
		}
		/// <summary>
		/// Buffer-level changes invalidate project symbols for the buffer itself; a null buffer is
		/// ignored.
		/// </summary>
		private void ehTextBufferChanged(TextBufferChangedEventArgs ea)
		{
			ITextBuffer textBuffer = ea.TextBuffer;
			if (textBuffer == null)
			{
				return;
			}
			this.InvalidateProjectSymbols(textBuffer);
		}
		private void ehAfterSolutionClosing()
		{
			this.CloseSolution();
		}
		private void ehSolutionRenamed(string oldName)
		{
			this.NameSolution();
		}
		/// <summary>
		/// A missing document is logged with a stack trace and leaves every cache untouched.
		/// </summary>
		private void ehTextChanged(TextChangedEventArgs ea)
		{
			if (ea.TextDocument == null)
			{
				LogBase<Log>.SendStackTrace(ImageTypeClass.Error, "ea.TextDocument is null inside SourceModelServices.ehTextChanged! Unable to update cache");
				return;
			}
			// Outside text expansion, a deletion or insertion with a Height above 2 also marks the
			// change as multi-line. For example, an insertion of Height 3 sets the flag and one of
			// Height 2 does not.
			if (!CodeRush.TextExpansions.IsExpanding)
			{
				if (ea.Deletion.Height > 2 || ea.Insertion.Height > 2)
				{
					ea.TextDocument.SourceModelCache.MultiLineTextChange = true;
				}
			}
			// TextChanged is set and symbols invalidated for every change, expansion or not.
			ea.TextDocument.SourceModelCache.TextChanged = true;
			this.InvalidateProjectSymbols(ea.TextDocument);
		}
		private void ehTextDocumentReloaded(TextDocumentEventArgs e)
		{
			if (e.TextDocument == null)
			{
				LogBase<Log>.SendStackTrace(ImageTypeClass.Error, "e.TextDocument is null inside SourceModelServices.ehTextDocumentReloaded! Unable to update cache");
				return;
			}
			// A reload marks the cache and invalidates symbols just as a text change does.
			e.TextDocument.SourceModelCache.TextReloaded = true;
			this.InvalidateProjectSymbols(e.TextDocument);
		}
		/// <summary>
		/// Flags an undo on the active document's cache; no active cache means nothing is recorded.
		/// </summary>
		private void ehUndoExecuted(UndoExecutedEventArgs e)
		{
			SourceModelCache activeCache = this.ActiveCache;
			if (activeCache == null)
			{
				return;
			}
			activeCache.Undo = true;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ParsingSuspended
		{
			get
			{
				return this._ParsingSuspended;
			}
			set
			{
				this._ParsingSuspended = value;
			}
		}
		/// <summary>
		/// The backing field is written only when the new value differs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UsePostponedParsing
		{
			get
			{
				return this._UsePostponedParsing;
			}
			set
			{
				if (this._UsePostponedParsing != value)
				{
					this._UsePostponedParsing = value;
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveNamespaces(TextDocument document)
		{
			if (document == null)
			{
				return;
			}
			document.CleanUpNamespaces();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnAfterPreprocessMacro(string fileName, IDocument document, LanguageElement aElement)
		{
			EventNexus.OnAfterPreprocessMacro(fileName, (document as TextDocument), aElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElement GetIdentifierDeclaration(string identifier)
		{
			return this.GetIdentifierDeclaration(identifier, new IdentifierList());
		}
		/// <summary>
		/// Returns the first element in the list that declares an identifier and whose Name matches
		/// under the current language's IdentifiersMatch rules, or null when none does.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElement GetIdentifierDeclaration(string identifier, IdentifierList identifiers)
		{
			foreach (LanguageElement languageElement in identifiers)
			{
				if (languageElement.DeclaresIdentifier && CodeRush.Language.IdentifiersMatch(((BaseElement)languageElement).Name, identifier))
				{
					return languageElement;
				}
			}
			return null;
		}
		/// <summary>
		/// Builds the identifier list from the start node and position, then applies the same
		/// first-match search.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElement GetIdentifierDeclaration(string identifier, LanguageElement startNode, int startLine, int startOffset)
		{
			return this.GetIdentifierDeclaration(identifier, new IdentifierList(startNode, startLine, startOffset));
		}
		/// <summary>
		/// These finders delegate directly to SourceModelUtils with the same arguments.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElement FindElement(LanguageElementCollection elements, string name)
		{
			return SourceModelUtils.FindElement(elements, name);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElementCollection FindElements(LanguageElementCollection elements, string name)
		{
			return SourceModelUtils.FindElements(elements, name);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElement FindElementByFullName(LanguageElementCollection elements, string fullName)
		{
			return SourceModelUtils.FindElementByFullName(elements, fullName);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElement FindMember(LanguageElement element, string name)
		{
			return SourceModelUtils.FindMember(element, name);
		}
	}
}
