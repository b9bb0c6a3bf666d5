/*
 * Finds the references of the element under the caret and shows them in a tree list, with a code
 * preview of the focused reference. Editor idle and element activation events lead to
 * ShowReferences. DisplayReferencesForElement resolves the declaration and consults the cached
 * last declaration and the tracked search times. It then runs the searchers through
 * SearchReferences, GetReferencesFromScope and ProcessSearchers, filters the results and loads
 * them into the tree. Focus changes in the tree restart a timer, and ShowReferenceInCodeView
 * renders the enclosing member with the reference name emphasised, caching the last render to
 * avoid reloading the view. Global searcher settings are changed only for the duration of a call
 * and restored in finally blocks.
 */
using System;

using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils.Menu;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Win32;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Shell;

using System.Collections.Generic;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Processing;


namespace CR_References {
	public partial class ReferencesWindow : DevExpress.CodeRush.PlugInCore.ToolWindowPlugIn {
		/// <summary>
		/// Disposes the designer component container only on an explicit dispose, then lets the
		/// base plug-in release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		/// <summary>
		/// Activation does not search directly: it shortens a long update interval so the next
		/// timed update comes sooner, and restarts the timer only when search-on-idle is enabled.
		/// Nothing happens while a background parse is awaited.
		/// </summary>
		void events_LanguageElementActivated(DevExpress.CodeRush.Core.LanguageElementActivatedEventArgs ea) {
			if (_WaitingForBackgroundParse)
				return;
			if (tmrUpdateView.Interval == INT_TimerUpdateLong)
				tmrUpdateView.Interval = INT_TimerUpdateShort;
			if (_SearchOnIdle)
				ResetUpdateViewTimer();
		}
		void events_EditorIdle(EditorIdleEventArgs ea) {
			if (_WaitingForBackgroundParse)
				return;
			if(!_SearchOnIdle || !LiveSyncActive)
				return;
			try {
				// The update timer is disabled before searching so it does not fire a second
				// search for the same idle period; exceptions are logged instead of escaping into
				// the editor event.
				tmrUpdateView.Enabled = false;
				ShowReferences();
			}
			catch(Exception e) {
				DevExpress.CodeRush.Diagnostics.General.Log.SendException(e);
			}
		}
		/// <summary>
		/// True when the selection, or failing that the caret as a zero-length range, lies inside
		/// the active element's name range. A XAML attribute may also match inside its value range.
		/// A null element or an empty position gives false.
		/// </summary>
		bool SelectionValid(TextView activeView, DevExpress.CodeRush.StructuralParser.LanguageElement active) {
			if(active == null)
				return false;
			TextViewSelection selection = activeView.Selection;
			SourceRange range = SourceRange.Empty;
			if(selection != null && selection.Exists)
				range = selection.LogicalRange;
			else if(activeView.Caret != null) {
				if(!activeView.Caret.SourcePoint.IsEmpty)
					range = new SourceRange(activeView.Caret.SourcePoint);
			}
			if(range.IsEmpty)
				return false;
			DevExpress.CodeRush.StructuralParser.HtmlAttribute attr = active as DevExpress.CodeRush.StructuralParser.HtmlAttribute;
			// For an attribute in a XAML file a position inside the value is accepted; a position
			// outside it still falls through to the ordinary name check below.
			if((attr != null) && SourceModelUtils.IsXamlFile(active.FileNode)) {
				if(!attr.ValueRange.IsEmpty) {
					if(attr.ValueRange.Contains(range))
						return true;
				}
			}
			if(!active.NameRange.IsEmpty)
				return active.NameRange.Contains(range);
			return false;
		}
		string GetPreviewCode(LineReaderBase lineReader, int startLine, int endLine) {
			if(lineReader == null)
				return string.Empty;
			string text = lineReader.GetLines(startLine, endLine);
			if(startLine > 1)
				text = Environment.NewLine + text + Environment.NewLine;
			else
				text += Environment.NewLine;
			return text;
		}
		/// <summary>
		/// Prefers the full block range of the parsed language element, falls back to the element's
		/// first range, and returns an empty range when the element has no ranges.
		/// </summary>
		TextRange GetTextRange(DevExpress.CodeRush.StructuralParser.IElement element) {
			LanguageElement languageElement = element.ToLanguageElement();
			if(languageElement != null)
				return (TextRange)languageElement.GetFullBlockRange(BlockElements.IncludeAll);
			if(element.Ranges.Count > 0)
				return element.Ranges[0];
			return (TextRange)SourceRange.Empty;
		}
		void ShowCodeView(bool shouldShow) {
			// The preview stays hidden while the references-only button is down, whatever the
			// caller asks, and the splitter is shown or hidden together with the panel.
			bool show = shouldShow && !btnReferencesOnly.Down;
			pnlCodePreview.Visible = show;
			splitter1.Visible = show;
			if(!show)
				return;
			SplitterPercentage = _LastSplitterPercentage;
			ShowReferenceInCodeView(tlReferences.FocusedNode);
		}
		void ShowReferenceInCodeView(TreeListNode node) {
			if(node == null) {
				ClearCodeView();
				return;
			}
			// Child nodes map to their reference node, so moving focus between nodes of the same
			// reference does not re-render. The node is remembered even when it has no NodeInfo.
			TreeListNode nodeReference = GetReferenceNode(node);
			if(_LastNodePreviewed == nodeReference)
				return;
			_LastNodePreviewed = nodeReference;
			NodeInfo nodeInfo = GetNodeInfo(nodeReference);
			if(nodeInfo == null)
				return;
			ShowReferenceInCodeView(nodeInfo);
		}
		public void ShowReferenceInCodeView(NodeInfo nodeInfo) {
			if(btnReferencesOnly.Down)
				return;
			if(nodeInfo == null)
				return;
			IElement element = nodeInfo.Element;
			if(element == null)
				return;
			// XamlSourceFile is filled by ElementIsInXamlFile; for XAML references the whole XAML
			// file is displayed and only the element's first name range is emphasised.
			ISourceFile XamlSourceFile;
			IElement elementToDisplay = null;
			SourceRange nameRange = SourceRange.Empty;
			if(XamlResolvingHelper.ElementIsInXamlFile(element, out XamlSourceFile)) {
				elementToDisplay = XamlSourceFile;
				nameRange = (SourceRange)element.FirstNameRange;
			} else {
				LanguageElement le = element.ToLanguageElement();
				if(le != null)
					nameRange = le.NameRange;
				// When the element has no name range, the emphasis falls back to the element's
				// whole text range.
				if(nameRange == SourceRange.Empty)
					nameRange = GetTextRange(element).ToSourceRange();
				elementToDisplay = le;
				if(elementToDisplay == null)
					elementToDisplay = element;
				// Walks up the parents until it reaches a method, property, field, type, class or
				// event. It stops at the root or below a project element, so a reference outside
				// any member shows its outermost non-project container.
				while(true) {
					if((elementToDisplay.ElementType == LanguageElementType.Method) ||
						(elementToDisplay.ElementType == LanguageElementType.Property) ||
						(elementToDisplay.ElementType == LanguageElementType.Field) ||
						(elementToDisplay.ElementType == LanguageElementType.Type) ||
						(elementToDisplay.ElementType == LanguageElementType.Class) ||
						(elementToDisplay.ElementType == LanguageElementType.Event)) {
						IElement elementParent = elementToDisplay.Parent;
						// A method whose parent is a property is an accessor, so the whole
						// property is shown instead.
						if((elementToDisplay.ElementType == LanguageElementType.Method) &&
							(elementParent != null) &&
							(elementParent.ElementType == LanguageElementType.Property))
							elementToDisplay = elementParent;
						break;
					}
					if((elementToDisplay.Parent == null) || (elementToDisplay.Parent is IProjectElement))
						break;
					elementToDisplay = elementToDisplay.Parent;
				}
			}
			if(elementToDisplay == null)
				elementToDisplay = element;
			TextRange textRange = GetTextRange(elementToDisplay);
			int count = textRange.LineCount;
			int startLine = textRange.Start.Line;
			int endLine = startLine + count - 1;
			SourceFile sourceFile = _ReferencesInfo.GetFile(nodeInfo.FileIndex);
			if(sourceFile != null) {
				string newPreviewCode = GetPreviewCode(GetLineReader(sourceFile), startLine, endLine);
				int startLineFixed = startLine - 1;
				if(startLineFixed < 1)
					startLineFixed = 1;
				SourcePoint newTextStart = new SourcePoint(startLineFixed, 1);
				// BeginViewAdjust is paired with EndViewAdjust in finally, so the view is released
				// even if rendering throws.
				codeView1.BeginViewAdjust();
				try {
					// Same start, text and language as the last render means only the emphasis
					// moves; MakeSureEmphasisIsVisible is given the previous emphasis range.
					if((_LastTextStart == newTextStart) && (_LastPreviewCode == newPreviewCode) && (_LastLanguageID == nodeInfo.LanguageID)) {
						SourceRange oldEmphasisRange = codeView1.EmphasisRange;
						codeView1.EmphasisRange = nameRange;
						codeView1.MakeSureEmphasisIsVisible(oldEmphasisRange);
					} else {
						// Any difference reloads the view, and the cached values are updated first
						// so the next call can compare against this render.
						_LastTextStart = newTextStart;
						_LastPreviewCode = newPreviewCode;
						_LastLanguageID = nodeInfo.LanguageID;
						codeView1.ShowCode(newTextStart, newPreviewCode, nodeInfo.LanguageID, new SourceRange[] { nameRange });
						codeView1.MakeSureEmphasisIsVisible();
					}
				}
				finally {
					codeView1.EndViewAdjust();
				}
				lblParentName.Text = elementToDisplay.Name;
				lblParentName.ToolTip = elementToDisplay.RootNamespaceFullName;
				_ParentIconIndex = elementToDisplay.ImageIndex;
				// An image index of -1 means no icon, so the icon panel shrinks to 4 pixels
				// instead of 22; Invalidate redraws it with the new index.
				if(_ParentIconIndex == -1)
					pnlIcon.Width = 4;
				else
					pnlIcon.Width = 22;
				pnlIcon.Invalidate();
			}
		}
		void tlReferences_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
			// Both the newly focused and the previously focused node are invalidated so each
			// redraws its focus state. The preview update is deferred to the timer rather than
			// done here.
			InvalidateChildNode(e.Node);
			InvalidateChildNode(e.OldNode);
			ResetUpdateCodeViewTimer();
		}
		void ColorsChanged() {
			SetBackColor();
			tlReferences.Appearance.TreeLine.BackColor = _DottedLineColor;
		}
		void SetTreeListOptions() {
			tlReferences.OptionsView.ShowHorzLines = btnShowLines.Down;
			// Horizontal lines and the row indicator both follow the same toolbar button.
			tlReferences.OptionsView.ShowIndicator = btnShowLines.Down;
		}
		private Color LineColor {
			get { return _LineColor; }
			set {
				// The setter pushes the colour to the tree's horizontal line appearance at once,
				// so assigning the property is enough to repaint lines.
				_LineColor = value;
				tlReferences.Appearance.HorzLine.BackColor = _LineColor;
			}
		}
		private void SetBackColor() {
			Color backColor = CodeRush.VSSettings.BackgroundColor;
			SetTreeListBackColor(backColor);
		}
		/// <summary>
		/// Every row state gets the same background, so selected and focused rows do not change
		/// colour against the editor background.
		/// </summary>
		private void SetTreeListBackColor(Color backColor) {
			tlReferences.BackColor = backColor;
			TreeListAppearanceCollection tlAppearance = tlReferences.Appearance;
			tlAppearance.Empty.BackColor = backColor;
			tlAppearance.Row.BackColor = backColor;
			tlAppearance.SelectedRow.BackColor = backColor;
			tlAppearance.FocusedCell.BackColor = backColor;
			tlAppearance.FocusedRow.BackColor = backColor;
		}
		/// <summary>
		/// Groups the flat reference collection by file; the file order it produces becomes the
		/// file index stored in each tree node.
		/// </summary>
		ReferencesInfo CollectReferences(IElementCollection references) {
			ReferencesInfo referencesInfo = new ReferencesInfo();
			referencesInfo.AddReferences(references);
			return referencesInfo;
		}
		/// <summary>
		/// Reads lines from the file's text buffer when one is available and from the file itself
		/// otherwise; a null file gives a null reader.
		/// </summary>
		LineReaderBase CreateLineTextHelper(SourceFile file) {
			if(file == null)
				return null;
			ITextBuffer textBuffer = GetTextBuffer(file);
			if(textBuffer != null)
				return new TextBufferLineReader(textBuffer);
			else
				return new FileLineReader(file);
		}
		void DisplayReferences(IElementCollection allReferences) {
			// _ReferencesInfo is replaced on every call, and ShowReferenceInCodeView later looks
			// files up in it by the index passed here.
			_ReferencesInfo = CollectReferences(allReferences);
			if(_ReferencesInfo == null)
				return;
			int count = _ReferencesInfo.FileCount;
			for(int i = 0; i < count; i++) {
				SourceFile file = _ReferencesInfo.GetFile(i);
				IElementCollection references = _ReferencesInfo.GetReferences(file);
				DisplayReferences(file, references, i);
			}
		}
		void DisplayReferences(SourceFile file, IElementCollection references, int index) {
			if((file == null) || (references == null))
				return;
			// One line reader and one source file proxy are created per file and reused for all of
			// that file's references.
			LineReaderBase lineReader = GetLineReader(file);
			int count = references.Count;
			SourceFile proxy = SourceModelUtils.GetSourceFileProxy(file);
			for(int i = 0; i < count; i++) {
				// Each reference is placed in the tree according to the current visibility and
				// grouping options, tagged with the file index.
				TreeListUtils.AddReferenceToList(tlReferences, lineReader, references[i], proxy, _ShowProjectNodes, _ShowNamespaceNodes, _ShowFiles, _ShowClasses, _ShowMembers, _GroupingOption, index);
			}
		}
		IElement GetDeclaration(DevExpress.CodeRush.StructuralParser.LanguageElement element) {
			SourceTreeResolver res = new SourceTreeResolver();
			// Aliases are resolved, so a reference made through an alias still leads to the real
			// declaration.
			res.Options.ResolveAliases = true;
			return res.FindFirstElementDeclaration(element);
		}
		List<SearcherProvider> GetAvailableSearcher() {
			bool useCascade = CodeRush.Searchers.UseCascadeSearcher;
			// Cascade searching is forced on only while the searchers are enumerated. Copying them
			// into a list inside the try means a lazy sequence is still read under that setting,
			// and the previous value is restored even on exceptions.
			CodeRush.Searchers.UseCascadeSearcher = true;
			try {
				IEnumerable<SearcherProvider> searchers = CodeRush.Searchers.GetAllAvailableNavigationSearchers();
				if(searchers == null)
					return new List<SearcherProvider>();
				return new List<SearcherProvider>(searchers);
			}
			finally {
				CodeRush.Searchers.UseCascadeSearcher = useCascade;
			}
		}
		double SearchReferences(IEnumerable<SearcherProvider> searchers, bool distinguishTypesAndConstructors) {
			Cursor cur = Cursor.Current;
			try {
				// The wait cursor appears only for an explicit command, not for live sync; the
				// previous cursor is restored in finally.
				if(_ShowingReferencesByCommand)
					Cursor.Current = Cursors.WaitCursor;
				HighResolutionTimer hrt = new HighResolutionTimer();
				hrt.Start();
				// The measured time covers both searching and filtering, and the filtered
				// collection replaces _References.
				_References = GetReferencesFromScope(searchers);
				_References = FilterReferences(_References,distinguishTypesAndConstructors);
				hrt.Stop();
				return hrt.Duration;
			}
			finally {
				Cursor.Current = cur;
			}
		}
		double LoadReferencesToTreelist() {
			HighResolutionTimer hrt = new HighResolutionTimer();
			hrt.Start();
			LoadReferences(_References);
			hrt.Stop();
			return hrt.Duration;
		}
		IElement GetNewDeclaration(List<SearcherProvider> searchers, DevExpress.CodeRush.StructuralParser.LanguageElement element, SourcePoint caret) {
			// No searchers means no declaration. Outside XAML the element itself is used; in XAML
			// the element found at the caret is preferred, falling back to the element.
			IElement result = (searchers == null || searchers.Count == 0) ? null : element;
			if(result == null)
				return result;
			if(!SourceModelUtils.IsXamlFile(element.FileNode))
				return result;
			result = XamlResolvingHelper.FindXamlElement(element, caret);
			return result ?? element;
		}
		ShowReferencesResult DisplayReferencesForElement(DevExpress.CodeRush.StructuralParser.LanguageElement element) {
			List<SearcherProvider> searchers = GetAvailableSearcher();
			SourcePoint caret = CodeRush.Caret.SourcePoint;
			IElement newDeclaration = GetNewDeclaration(searchers, element, caret);
			// A repeat of the last declaration in live sync mode skips the search and keeps the
			// current tree, reporting success only if references already exist.
			if(MatchesLastDeclaration(newDeclaration) && !_ShowingReferencesByCommand) {
				if(ReferencesExist)
					return ShowReferencesResult.Success;
				else
					return ShowReferencesResult.NoReferences;
			}
			// The tree is cleared before the caret checks, so any failure below leaves an empty
			// list.
			tlReferences.ClearNodes();
			// The caret must be on the element's name, or for a XAML attribute inside its value;
			// otherwise the search fails.
			if(!element.NameRange.Contains(caret.Line, caret.Offset)) {
				DevExpress.CodeRush.StructuralParser.HtmlAttribute attr = element as DevExpress.CodeRush.StructuralParser.HtmlAttribute;
				if((attr == null) || !SourceModelUtils.IsXamlFile(element.FileNode))
					return ShowReferencesResult.Failure;
				if(!attr.ValueRange.Contains(caret.Line, caret.Offset))
					return ShowReferencesResult.Failure;
			}
			// The declaration is recorded before searching, so a later identical request hits the
			// cache check above even if this one ends waiting for a command.
			_LastDeclaration = newDeclaration;
			_References = null;
			if(_LastDeclaration == null)
				return ShowReferencesResult.Failure;
			string key = _LastDeclaration.RootNamespaceFullName;
			// Members append their signature to the full name, so overloads keep separate
			// search-time records.
			Member member = _LastDeclaration as Member;
			if(member != null)
				key += member.Signature;
			if(!_ShowingReferencesByCommand) {
				double searchTime = GetSearchTime(key);
				// Only in live sync mode, and only when the recorded time is negative or at least
				// 1.2, are namespaces, built-in types (when ignored) and known slow elements
				// deferred to an explicit command. With a recorded 0.5 the search runs even for a
				// namespace, while 2.0 for a namespace prompts instead.
				if((searchTime < 0 || ((searchTime >= 1.2)))) {
					if(_LastDeclaration.ElementType == LanguageElementType.Namespace) {
						PressKeyToSeeReferencesForNamespace(_LastDeclaration.FullName, searchTime);
						return ShowReferencesResult.WaitingForShowReferencesCommand;
					}
					if(_IgnorePrimitiveTypesInLiveSyncMode && CodeRush.Language.IsBuiltInType(_LastDeclaration.FullName)) {
						PressKeyToSeeReferencesForPrimitives(_LastDeclaration.FullName, searchTime);
						return ShowReferencesResult.WaitingForShowReferencesCommand;
					}
					if(_SlowElements.Contains(key)) {
						PressKeyToSeeReferencesForSlowElement(_LastDeclaration.FullName, searchTime);
						return ShowReferencesResult.WaitingForShowReferencesCommand;
					}
				}
			}
			ClickToSeeReferences = false;
			double duration1 = SearchReferences(searchers,btnDistinguishTypesAndConstructors.Down);
			// With no references the tree stays cleared and no search time is recorded.
			if((_References == null) || (_References.Count == 0))
				return ShowReferencesResult.NoReferences;
			int referenceCount = _References.Count;
			double duration2 = LoadReferencesToTreelist();
			double duration = duration1 + duration2;
			// The time is tracked when the total exceeds DBL_SlowSearchTime, for namespaces, and
			// for built-in types searched by command; any other search drops the key from
			// tracking.
			if((duration > DBL_SlowSearchTime) || (_LastDeclaration.ElementType == LanguageElementType.Namespace) ||
				(_ShowingReferencesByCommand && CodeRush.Language.IsBuiltInType(_LastDeclaration.FullName))) {
				TrackSearchTime(key, duration);
			} else
				StopTrackingSearchTime(key);
			int count = referenceCount;
			string statusText = GetStatusBarText(count, _References, duration1, duration2);
			SetStatusBarText(statusText);
			if(ReferencesAreHidden)
				ShowReferenceViews(true);
			CalculateColumnWidth();
			Title = String.Format(STR_ReferencesFound, newDeclaration.Name, count);
			SortResults();
			UpdateUI();
			// The changed-code flag is reset only on this success path; events_TextChanged sets it
			// again.
			_CodeWasChangedSinceLastLookup = false;
			return ShowReferencesResult.Success;
		}
		/// <summary>
		/// Filters only when the option is on and an active element exists; the constructor filter
		/// is tried before the type filter, and a collection neither applies to is returned
		/// unchanged.
		/// </summary>
		IElementCollection FilterReferences(IElementCollection references,bool distinguishTypesAndConstructors) {
			if(references == null || references.Count == 0)
				return references;
			IElement active = CodeRush.Source.Active;
			if(active == null)
				return references;
			if(!distinguishTypesAndConstructors)
				return references;
			IElementCollection newReferences;
			if(FilterConstructorAndDestructorReferences(active,references,out newReferences))
				return newReferences;
			if(FilterTypeReferences(active,references,out newReferences))
				return newReferences;
			return references;
		}
		/// <summary>
		/// Applies when the active element is a type or a type reference that is not the type of a
		/// new expression. It keeps the type itself and type references resolving to it, and
		/// returns true even if nothing is kept.
		/// </summary>
		bool FilterTypeReferences(IElement active,IElementCollection references,out IElementCollection result) {
			result = null;
			ITypeElement type = active as ITypeElement;
			if(type == null)
				type = GetTypeRefDeclaration(active);
			if(type == null)
				return false;
			result = new IElementCollection();
			foreach(IElement element in references) {
				if(element == null)
					continue;
				if(element.ToLanguageElement() == type || GetTypeRefDeclaration(element) == type) 
					result.Add(element);
			}
			return true;
		}
		ITypeElement GetTypeRefDeclaration(IElement active) {
			ITypeReferenceExpression typeRef = active as ITypeReferenceExpression;
			if(typeRef == null)
				return null;
			// A type reference naming the type of a new expression is a constructor call, left to
			// the constructor filter, so it yields no type here.
			IObjectCreationExpression expressionCreation = typeRef.Parent as IObjectCreationExpression;
			if(expressionCreation != null && expressionCreation.ObjectType == typeRef)
				return null;
			return typeRef.GetDeclaration() as ITypeElement;
		}
		/// <summary>
		/// Applies when the active element is a constructor or destructor, or the type reference of
		/// a new expression. It keeps that method and new expressions resolving to it, and returns
		/// true even if nothing is kept.
		/// </summary>
		bool FilterConstructorAndDestructorReferences(IElement active, IElementCollection references, out IElementCollection result) {
			result = null;
			IMethodElement method = GetMethodDeclaration(active);
			if(method == null)
				method = GetObjectCreationDeclaration(active);
			if(method == null)
				return false;
			result = new IElementCollection();
			foreach(IElement element in references) {
				if(element == null)
					continue;
				if(element.ToLanguageElement() == method || GetObjectCreationDeclaration(element) == method) 
					result.Add(element);
			}
			return true;
		}
		IMethodElement GetObjectCreationDeclaration(IElement active) {
			ITypeReferenceExpression typeRef = active as ITypeReferenceExpression;
			if(typeRef == null)
				return null;
			IObjectCreationExpression expressionCreation = typeRef.Parent as IObjectCreationExpression;
			// Only the type reference that is the created object's type qualifies; the new
			// expression's declaration is taken as the constructor.
			if(expressionCreation == null || expressionCreation.ObjectType != typeRef)
				return null;
			return expressionCreation.GetDeclaration() as IMethodElement;
		}
		IMethodElement GetMethodDeclaration(IElement active) {
			IMethodElement method = active as IMethodElement;
			if(method == null)
				return null;
			MethodTypeEnum type = method.MethodType;
			// Only constructors and destructors qualify. Other method kinds
			// leave the filter to the type check.
			if(type == MethodTypeEnum.Constructor || type == MethodTypeEnum.Destructor)
				return method;
			return null;
		}
		void events_TextChanged(TextChangedEventArgs ea) {
			// Only flags the change; no search is started from here.
			_CodeWasChangedSinceLastLookup = true;
		}
		/// <summary>
		/// Counts distinct file names, using each reference's first file and skipping references
		/// without files. References in a.cs, a.cs and b.cs give 2, and a null collection gives 0.
		/// </summary>
		int GetFileCount(IElementCollection references) {
			if(references == null)
				return 0;
			int structureElementCount = references.Count;
			Hashtable fileNames = new Hashtable();
			for(int i = 0; i < structureElementCount; i++) {
				IElement element = references[i];
				if(element.Files == null || element.Files.Count == 0)
					continue;
				ISourceFile sourceFile = element.Files[0];
				if(fileNames[sourceFile.Name] == null)
					fileNames.Add(sourceFile.Name, sourceFile);
			}
			return fileNames.Count;
		}
		CascadeMemberSearcher CascadeSearcher {
			get {
				// Created on first access and reused afterwards.
				if(_CascadeSearcher == null)
					_CascadeSearcher = new CascadeMemberSearcher();
				return _CascadeSearcher;
			}
		}
		bool CanApplyCascadeSearcher(IElement declaration) {
			// Only methods, properties and events qualify.
			if(!ElementFilters.IsMethod(declaration) && 
				!ElementFilters.IsProperty(declaration) && !ElementFilters.IsEvent(declaration))
				return false;
			return true;
		}
		/// <summary>
		/// Null arguments make this a no-op. Overridden members are not checked, and a progress
		/// visualizer is requested only while the visualize button is down. An exception is logged
		/// and leaves the collection without this call's results.
		/// </summary>
		void CollectReferences(IElement scope, IElement declaration, IElementCollection collection) {
			if(scope == null || declaration == null || collection == null)
				return;
			try {
				ReferenceSearcher searcher = new ReferenceSearcher();
				searcher.CheckOverriden = false;
				IProgressVisualizer visualizer = null;
				if(btnVisualize.Down)
					visualizer = CodeRush.ProgressService.GetProgressVisualizer(VisualizerType.ReferenceSearch, true, true);
				IElementCollection references = searcher.FindLiteReferences(scope, declaration, 0, visualizer);
				if(references != null)
					collection.AddRange(references);
			}
			catch(Exception e) {
				DevExpress.CodeRush.Diagnostics.General.Log.SendException(e);
			}
		}
		IElementCollection GetReferencesFromScope(IEnumerable<SearcherProvider> searchers) {
			if(searchers == null)
				return new IElementCollection();
			bool oldValue = CodeRush.Searchers.UseCascadeSearcher;
			// Both global searcher settings are saved so the finally block can restore them. The
			// visualizer delegate reads the button state when a searcher calls it, not when it is
			// installed.
			GetProgressVisualizerHandler getHandler = CodeRush.Searchers.ProgressVisualizerGetter;
			try {
				CodeRush.Searchers.UseCascadeSearcher = true;
				CodeRush.Searchers.ProgressVisualizerGetter = delegate() {
					if(btnVisualize.Down) {
						return CodeRush.ProgressService.GetProgressVisualizer(VisualizerType.ReferenceSearch, true, true);
					}
					return null;
				};
				return ProcessSearchers(searchers);
			}
			finally {
				CodeRush.Searchers.UseCascadeSearcher = oldValue;
				CodeRush.Searchers.ProgressVisualizerGetter = getHandler;
			}
		}
		IElementCollection ProcessSearchers(IEnumerable<SearcherProvider> searchers) {
			IElementCollection elementCollection = new IElementCollection();
			foreach(SearcherProvider searcher in searchers) {
				if(searcher == null)
					continue;
				IElementCollection result;
				searcher.SearchReferenceRanges(false, SearchTarget.All,out result);
				if(result == null)
					continue;
				foreach(Object item in result) {
					// Each result is mapped to its element in the snapshot structure; results that
					// cannot be mapped are dropped, and elements found by several searchers are
					// added once, in first-found order.
					IElement element =  LiteModelUtils.FindElementInSnapshotStructure((IElement)item);
					if(element != null && !elementCollection.Contains(element))
						elementCollection.Add(element);
				}
			}
			return elementCollection;
		}
	}
}
