/*
 * Shows a parsed source tree as a single-column, read-only tree list in which each node's Tag
 * holds the LanguageElement it stands for. The Load, Append and Reload methods build nodes
 * recursively through AppendElement and AddChildren, skipping elements that ElementIsFilteredOut
 * rejects, and the Show properties rebuild the tree when a filter changes. Painting and row height
 * are custom: each element kind has its own pair of cached brushes, kept in step with the color
 * properties, and multi-line text makes taller rows. Syncing runs in two directions on shared
 * flags: caret moves in the editor, delayed by a 250 ms timer, focus the matching node, and
 * focusing a node can select its code in the editor, with _SelectingCode and _FocusingNode keeping
 * each direction from feeding back into the other.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	public class SourceTree : TreeList {
		/// <summary>
		/// Element of the focused node, updated on every focus change and also set directly by
		/// FocusNodeMatchingElement before it searches for a node.
		/// </summary>
		private LanguageElement _FocusedElement;
		/// <summary>
		/// True only while SelectCode runs after a focus change, so the caret moves it causes are
		/// ignored by the caret handler and the timer tick.
		/// </summary>
		private bool _SelectingCode;
		private bool _SelectCodeOnFocus;
		private bool _ShowXmlDocComments = true;
		private bool _ShowComments = true;
		private bool _ShowAttributes = true;
		private bool _ShowDetailNodes = true;
		private bool _TrackActiveNode;
		/// <summary>
		/// True only while FocusNodeMatchingElement sets FocusedNode, so RaiseFocusedNodeChanged
		/// does not select code for a focus change that came from the editor.
		/// </summary>
		private bool _FocusingNode;
		/// <summary>
		/// All colors start as Color.Empty; the constructor assigns each one through its property,
		/// and that assignment is what creates the matching brush.
		/// </summary>
		private Color _DetailTextColor = Color.Empty;
		private Color _DetailBackgroundColor = Color.Empty;
		private Color _XmlDocCommentTextColor = Color.Empty;
		private Color _XmlDocCommentBackgroundColor = Color.Empty;
		private Color _CommentTextColor = Color.Empty;
		private Color _CommentBackgroundColor = Color.Empty;
		private Color _AttributeTextColor = Color.Empty;
		private Color _AttributeBackgroundColor = Color.Empty;
		private Color _PlainTextColor = Color.Empty;
		private Color _PlainTextBackgroundColor = Color.Empty;
		/// <summary>
		/// One brush per color, owned by this control: each color setter disposes and replaces its
		/// brush, and Dispose releases whatever remains.
		/// </summary>
		private Brush _DetailTextBrush;
		private Brush _DetailBackgroundBrush;
		private Brush _XmlDocCommentTextBrush;
		private Brush _XmlDocCommentBackgroundBrush;
		private Brush _CommentTextBrush;
		private Brush _CommentBackgroundBrush;
		private Brush _AttributeTextBrush;
		private Brush _AttributeBackgroundBrush;
		private Brush _PlainTextBrush;
		private Brush _PlainTextBackgroundBrush;
		/// <summary>
		/// One-shot delay between a caret move and refocusing the tree; each caret move restarts
		/// it.
		/// </summary>
		private System.Windows.Forms.Timer _TmrShowSourceLocation;
		/// <summary>
		/// The only column; every node's text goes here and is drawn by RaiseCustomDrawNodeCell.
		/// </summary>
		private TreeListColumn tlcExpressions;

		/// <summary>
		/// Any exception thrown in this body is caught and shown in a message box, so the control
		/// can be left partly configured instead of failing to construct.
		/// </summary>
		public SourceTree() {
			try {
				// Behavior Attributes
				OptionsBehavior.AllowExpandOnDblClick = false;
				OptionsBehavior.AllowIncrementalSearch = false;
				OptionsBehavior.AutoChangeParent = true;
				OptionsBehavior.AutoFocusNewNode = false;
				OptionsBehavior.AutoMoveRowFocus = false;
				OptionsBehavior.AutoNodeHeight = false;
				OptionsBehavior.AutoPopulateColumns = false;
				OptionsBehavior.AutoSelectAllInEditor = true;
				OptionsBehavior.CanCloneNodesOnDrop = false;
				OptionsBehavior.CloseEditorOnLostFocus = true;
				OptionsBehavior.DragNodes = false;
				OptionsBehavior.Editable = false;
				OptionsBehavior.EnableFiltering = false;
				OptionsBehavior.EnterMovesNextColumn = false;
				OptionsBehavior.ExpandNodeOnDrag = true;
				OptionsBehavior.ExpandNodesOnIncrementalSearch = false;
				OptionsBehavior.ImmediateEditor = false;
				OptionsBehavior.KeepSelectedOnClick = true;
				OptionsBehavior.MoveOnEdit = true;
				OptionsBehavior.PopulateServiceColumns = false;
				OptionsBehavior.ResizeNodes = true;
				OptionsBehavior.ShowEditorOnMouseUp = false;
				OptionsBehavior.ShowToolTips = false;
				OptionsBehavior.SmartMouseHover = true;
				OptionsBehavior.UseTabKey = false;
				// View Attributes
				OptionsView.AutoCalcPreviewLineCount = false;
				OptionsView.AutoWidth = true;
				OptionsView.EnableAppearanceEvenRow = false;
				OptionsView.EnableAppearanceOddRow = false;
				OptionsView.ShowButtons = true;
				// Column headers are hidden, so the single column reads as a plain outline.
				OptionsView.ShowColumns = false;
				OptionsView.ShowFocusedFrame = true;
				OptionsView.ShowHorzLines = false;
				OptionsView.ShowIndentAsRowStyle = false;
				OptionsView.ShowIndicator = false;
				OptionsView.ShowPreview = false;
				OptionsView.ShowRoot = true;
				OptionsView.ShowRowFooterSummary = false;
				OptionsView.ShowSummaryFooter = false;
				OptionsView.ShowVertLines = false;
				// TreeList Attributes
				if (CodeRush.Resources != null)
					StateImageList = CodeRush.Resources.SourceModelImages;
				// Other initializations
				_TmrShowSourceLocation = new System.Windows.Forms.Timer();
				// Stays off until a caret move starts it; the 250 ms interval is the quiet time
				// needed before the tree follows the caret.
				_TmrShowSourceLocation.Enabled = false;
				_TmrShowSourceLocation.Interval = 250;
				_TmrShowSourceLocation.Tick += new System.EventHandler(this.ehTmrShowSourceLocation_Tick);
				// Dispose removes this handler; the two lines must stay paired.
				EventNexus.CaretMoved += new CaretMovedEventHandler(this.ehEventNexus_CaretMoved);
				// Each value differs from the initial Color.Empty, so every setter runs and
				// creates its brush; RaiseCustomDrawNodeCell draws with these brushes.
				DetailBackgroundColor = SystemColors.Window;
				DetailTextColor = Color.Blue;
				CommentBackgroundColor = SystemColors.Window;
				CommentTextColor = SystemColors.WindowText;
				XmlDocCommentBackgroundColor = SystemColors.Window;
				XmlDocCommentTextColor = SystemColors.WindowText;
				AttributeBackgroundColor = SystemColors.Window;
				AttributeTextColor = SystemColors.WindowText;
				PlainTextColor = SystemColors.WindowText;
				PlainTextBackgroundColor = SystemColors.Window;

				tlcExpressions = new TreeListColumn();

				Columns.AddRange(new TreeListColumn[] { this.tlcExpressions });
				this.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.SourceTree_FocusedNodeChanged);
				this.CalcNodeHeight += new CalcNodeHeightEventHandler(this.SourceTreeCalcNodeHeight);

				this.tlcExpressions.Caption = "Expressions";
				this.tlcExpressions.FieldName = "tlcExpressions";
				this.tlcExpressions.Name = "tlcExpressions";
				this.tlcExpressions.VisibleIndex = 0;
			}
			catch (Exception ex) {
				MessageBox.Show(ex.Message + "\r\n\r\n" + ex.StackTrace, "Exception creating SourceTree.");
			}
		}

		/// <summary>
		/// The base is disposed first; the caret handler and the timer are released only on an
		/// explicit dispose, while the brushes are released on either path.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);

			if (disposing) {
				// A new delegate built from the same target and method compares equal, so this
				// removes the handler added in the constructor.
				EventNexus.CaretMoved -= new CaretMovedEventHandler(this.ehEventNexus_CaretMoved);
				if (_TmrShowSourceLocation != null) {
					_TmrShowSourceLocation.Dispose();
					_TmrShowSourceLocation = null;
				}
			}

			// Dispose of the brushes.
			if (_DetailTextBrush != null) {
				// Each brush is set to null after disposal, so a second Dispose call skips it.
				_DetailTextBrush.Dispose();
				_DetailTextBrush = null;
			}
			if (_DetailBackgroundBrush != null) {
				_DetailBackgroundBrush.Dispose();
				_DetailBackgroundBrush = null;
			}
			if (_XmlDocCommentTextBrush != null) {
				_XmlDocCommentTextBrush.Dispose();
				_XmlDocCommentTextBrush = null;
			}
			if (_XmlDocCommentBackgroundBrush != null) {
				_XmlDocCommentBackgroundBrush.Dispose();
				_XmlDocCommentBackgroundBrush = null;
			}
			if (_CommentTextBrush != null) {
				_CommentTextBrush.Dispose();
				_CommentTextBrush = null;
			}
			if (_CommentBackgroundBrush != null) {
				_CommentBackgroundBrush.Dispose();
				_CommentBackgroundBrush = null;
			}
			if (_AttributeTextBrush != null) {
				_AttributeTextBrush.Dispose();
				_AttributeTextBrush = null;
			}
			if (_AttributeBackgroundBrush != null) {
				_AttributeBackgroundBrush.Dispose();
				_AttributeBackgroundBrush = null;
			}
			if (_PlainTextBrush != null) {
				_PlainTextBrush.Dispose();
				_PlainTextBrush = null;
			}
			if (_PlainTextBackgroundBrush != null) {
				_PlainTextBackgroundBrush.Dispose();
				_PlainTextBackgroundBrush = null;
			}
		}

		/// <summary>
		/// The timer disables itself first so it fires once per burst, then rechecks the flags
		/// because they may have changed during the delay.
		/// </summary>
		private void ehTmrShowSourceLocation_Tick(object sender, EventArgs e) {
			_TmrShowSourceLocation.Enabled = false;
			if (_SelectingCode)
				return;
			if (!_TrackActiveNode)
				return;
			// Uses the element at the caret as CodeRush.Source.Active reports it when the tick
			// fires, not when the caret moved.
			FocusNodeMatchingElement(CodeRush.Source.Active);
		}

		private void ehEventNexus_CaretMoved(CaretMovedEventArgs ea) {
			if (_SelectingCode)
				return;
			if (!_TrackActiveNode)
				return;
			// While text is selected in the editor, caret moves do not start the timer.
			if (CodeRush.Selection.Exists)
				return;
			// Disabling and then enabling restarts the interval, so only the last of several quick
			// moves leads to a tick; moves at 0, 100 and 200 ms give a single tick at about 450
			// ms.
			_TmrShowSourceLocation.Enabled = false;
			_TmrShowSourceLocation.Enabled = true;
		}

		/// <summary>
		/// Nodes without an element in Tag return before Handled is set and get default drawing;
		/// all other nodes are painted entirely here.
		/// </summary>
		protected override void RaiseCustomDrawNodeCell(CustomDrawNodeCellEventArgs e) {
			LanguageElement element = GetElement(e.Node);
			if (element == null)
				return;

			Brush textBrush;
			Brush backBrush;
			// The detail check comes first, so a detail node is drawn in detail colors whatever
			// its element type.
			if (element.IsDetailNode) {
				textBrush = _DetailTextBrush;
				backBrush = _DetailBackgroundBrush;
			}
			else if (element.ElementType == LanguageElementType.Attribute) {
				textBrush = _AttributeTextBrush;
				backBrush = _AttributeBackgroundBrush;
			}
			else if (element.ElementType == LanguageElementType.XmlDocElement) {
				textBrush = _XmlDocCommentTextBrush;
				backBrush = _XmlDocCommentBackgroundBrush;
			}
			else if (element.ElementType == LanguageElementType.Comment) {
				textBrush = _CommentTextBrush;
				backBrush = _CommentBackgroundBrush;
			}
			else {
				textBrush = _PlainTextBrush;
				backBrush = _PlainTextBackgroundBrush;
			}
			e.Graphics.FillRectangle(backBrush, e.Bounds);
			Rectangle r = e.Bounds;
			// Text starts 2 pixels in from the top-left corner of the cell.
			r.Y += 2;
			r.X += 2;
			string text;
			// If ToString throws, the exception message is drawn in place of the element text so
			// painting still completes.
			try {
				text = element.ToString();
			}
			catch (Exception ex) {
				text = "Exception raised in call to ToString(): " + ex.Message;
			}
			// Text longer than 5000 characters is cut to its first 5000, so a 12000-character
			// element draws only 5000; the ellipsis trimming below then shortens it to fit the
			// cell.
			if (text != null && text.Length > 5000) {
				text = text.Substring(0, 5000);
			}
			using (StringFormat sf = new StringFormat()) {
				sf.Trimming = StringTrimming.EllipsisCharacter;
				e.Graphics.DrawString(text, this.Font, textBrush, r, sf);
			}
			if (e.Node == FocusedNode) {
				// We need to do this because the width of the node is now really wide with all of the calc node height changes.
				Rectangle falseFocusRect = e.Bounds;
				// Width is the measured text width plus 4, which gives the 2-pixel left inset used
				// for the text and 2 pixels of room on the right.
				falseFocusRect.Width = (int)(e.Graphics.MeasureString(text, this.Font).Width) + 4;
				ControlPaint.DrawFocusRectangle(e.Graphics, falseFocusRect);
			}
			// Handled tells the tree list the cell is already drawn, so its own painting does not
			// cover it.
			e.Handled = true;
			base.RaiseCustomDrawNodeCell(e);
		}

		/// <summary>
		/// _FocusedElement is updated before the base raises the event, so handlers already see the
		/// new element.
		/// </summary>
		protected override void RaiseFocusedNodeChanged(TreeListNode oldNode, TreeListNode newNode) {
			_FocusedElement = null;
			if (newNode != null)
				_FocusedElement = newNode.Tag as LanguageElement;
			base.RaiseFocusedNodeChanged(oldNode, newNode);
			// Code is selected only when the option is on, the node has an element, the change did
			// not come from FocusNodeMatchingElement, an editor view is active and this control
			// has input focus.
			if (!_SelectCodeOnFocus)
				return;
			if (_FocusedElement == null)
				return;
			if (_FocusingNode || CodeRush.TextViews.Active == null)
				return;
			if (!this.HasFocus)
				return;
			// The flag is cleared in finally, so an exception from SelectCode cannot leave caret
			// tracking switched off.
			_SelectingCode = true;
			try {
				_FocusedElement.SelectCode(true);
			}
			finally {
				_SelectingCode = false;
			}
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			// Refits the single column after every resize.
			tlcExpressions.BestFit();
		}

		/// <summary>
		/// Appends each entry of the list, with its subtree, under parent; a null parent or a null
		/// list adds nothing, and an entry that is not a LanguageElement makes the cast throw.
		/// </summary>
		protected void AddElementsFromList(NodeList nodes, TreeListNode parent) {
			if (parent == null || nodes == null)
				return;
			for (int i = 0; i < nodes.Count; ++i) {
				LanguageElement element = (LanguageElement)nodes[i];
				AppendElement(element, parent);
			}
		}
		/// <summary>
		/// Creates the node with no filter check; the one-item array fills the only column, and the
		/// Tag carries the element for later lookup, drawing and focus.
		/// </summary>
		protected TreeListNode CreateLanguageElementNode(LanguageElement element, TreeListNode parent) {
			TreeListNode itemNode = AppendNode(new Object[] { element.ToString() }, parent);
			itemNode.Tag = element;
			itemNode.StateImageIndex = element.GetImageIndex();
			return itemNode;
		}
		/// <summary>
		/// Only comments, XML doc elements and Attributes elements can be hidden by this base
		/// version, each by its own flag; any other element passes. Subclasses can override it to
		/// hide more.
		/// </summary>
		protected virtual bool ElementIsFilteredOut(LanguageElement languageElement) {
			if (!_ShowComments && languageElement.ElementType == LanguageElementType.Comment) {
				return true;
			}
			if (!_ShowXmlDocComments && languageElement.ElementType == LanguageElementType.XmlDocElement) {
				return true;
			}
			if (!_ShowAttributes && languageElement.ElementType == LanguageElementType.Attributes) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Searches this one level only and returns the first node whose Tag equals the element, or
		/// null; a Tag holding something other than a LanguageElement makes the cast throw.
		/// </summary>
		protected static TreeListNode FindNode(TreeListNodes treeListNodes, LanguageElement languageElement) {
			foreach (TreeListNode currentNode in treeListNodes) {
				if ((LanguageElement)currentNode.Tag == languageElement)
					return currentNode;
			}
			return null;
		}
		protected void FocusNodeMatchingElement(LanguageElement elementToMatch) {
			// This method is used by the FocusedElement and TrackActiveNode properties,
			// and the ehTmrShowSourceLocation_Tick method.
			if (elementToMatch == null)
				return;
			// If the source node is already focused, don't
			// do anything (otherwise the code gets moved, since
			// node focus causes corresponding code to be selected).
			if (elementToMatch == _FocusedElement)
				return;
			// The element is recorded before the search, so if no node matches, FocusedElement
			// returns this element while FocusedNode stays where it was.
			_FocusedElement = elementToMatch;

			// The TreeView shows nested declarations. First we need to figure out how many nested levels we should go.
			int levelsToMatchCount = elementToMatch.LevelsDeep + 1;

			// Build a list of languageElements from the root to the element we want to focus on.
			ArrayList levels = new ArrayList(levelsToMatchCount);
			// Walks Parent upward, inserting at the front each time, so levels ends up outermost
			// first; with LevelsDeep 2 the loop runs three times and holds grandparent, parent and
			// element.
			for (int i = levelsToMatchCount - 1; i >= 0; --i) {
				levels.Insert(0, elementToMatch);
				elementToMatch = elementToMatch.Parent;
			}

			// walk along the list of languageElements matching each one to the corresponding node
			TreeListNodes nodes = Nodes;
			int levelIndex = 0;
			int lastNodeIndex = levelsToMatchCount - 1;
			// Matches level 0 among the top nodes, then each next level only among the children of
			// the previous match; a missing node at any level ends with null and focus is left
			// unchanged.
			TreeListNode matchingNode = FindNode(nodes, (LanguageElement)levels[levelIndex]);
			while (matchingNode != null && levelIndex < lastNodeIndex) {
				levelIndex++;
				matchingNode = FindNode(matchingNode.Nodes, (LanguageElement)levels[levelIndex]);
			}

			// Found our match.
			if (matchingNode != null) {
				// Marks this focus change as coming from the editor so RaiseFocusedNodeChanged
				// skips selecting code.
				_FocusingNode = true;
				try {
					FocusedNode = matchingNode;
				}
				finally {
					_FocusingNode = false;
				}
			}
		}
		/// <summary>
		/// Gives access to the base drawing, which the override in this class replaces.
		/// </summary>
		protected void RaiseCustomDrawNodeCellFromTreeList(CustomDrawNodeCellEventArgs e) {
			base.RaiseCustomDrawNodeCell(e);
		}

		/// <summary>
		/// Reloads new source model to keep viewer in sync with Refresh, undone, etc.
		/// </summary>
		public void ReloadElements() {
			// Collects the elements now at the top of the tree, so the reload covers what was
			// loaded before, with every subtree rebuilt under the current filters and
			// ShowDetailNodes.
			LanguageElementCollection topElements = new LanguageElementCollection();

			foreach (TreeListNode topNode in Nodes) {
				LanguageElement topElement = GetElement(topNode);
				if (topElement != null)
					topElements.Add(topElement);
			}
			// Clears and refills the tree and expands all nodes, since this overload passes true.
			LoadElementCollection(topElements);
		}
		/// <summary>
		/// Detail nodes are added before ordinary child nodes, so they come first among a node's
		/// children; with ShowDetailNodes off they are left out.
		/// </summary>
		public void AddChildren(LanguageElement parentElement, TreeListNode parentTreeNode) {
			if (parentElement != null) {
				if (_ShowDetailNodes)
					AddElementsFromList(parentElement.DetailNodes, parentTreeNode);
				AddElementsFromList(parentElement.Nodes, parentTreeNode);
			}
		}
		/// <summary>
		/// A filtered element is skipped together with its whole subtree.
		/// </summary>
		public void AppendElement(LanguageElement element, TreeListNode parent) {
			if (ElementIsFilteredOut(element))
				return;
			TreeListNode newNode = CreateLanguageElementNode(element, parent);
			AddChildren(element, newNode);
		}
		public void AppendTopLevelElement(LanguageElement element) {
			if (ElementIsFilteredOut(element))
				return;
			// A null parent makes the element a root node.
			AppendElement(element, null);
		}
		/// <summary>
		/// Same walk as FocusNodeMatchingElement, but it only returns the node, or null, and
		/// changes neither focus nor any field.
		/// </summary>
		public TreeListNode FindTreeNode(LanguageElement elementToMatch) {
			if (elementToMatch == null)
				return null;
			// First we need to figure out how many nested levels we should go.
			int levelsToMatchCount = elementToMatch.LevelsDeep + 1;
			// Build a list of languageElements from the root to the element we want to focus on.
			ArrayList levels = new ArrayList(levelsToMatchCount);
			for (int i = levelsToMatchCount - 1; i >= 0; --i) {
				levels.Insert(0, elementToMatch);
				elementToMatch = elementToMatch.Parent;
			}
			// walk along the list of languageElements matching each one to the corresponding node
			TreeListNodes nodes = Nodes;
			int levelIndex = 0;
			int lastNodeIndex = levelsToMatchCount - 1;
			TreeListNode matchingNode = FindNode(nodes, (LanguageElement)levels[levelIndex]);
			while (matchingNode != null && levelIndex < lastNodeIndex) {
				levelIndex++;
				matchingNode = FindNode(matchingNode.Nodes, (LanguageElement)levels[levelIndex]);
			}

			return matchingNode;
		}
		public LanguageElement GetElement(TreeListNode treeListNode) {
			if (treeListNode == null || !(treeListNode.Tag is LanguageElement))
				return null;
			return (LanguageElement)treeListNode.Tag;
		}
		/// <summary>
		/// Does nothing unless both the color and settings services exist; otherwise copies the
		/// editor's plain text, comment and XML doc colors onto the tree.
		/// </summary>
		public void InitializeColors() {
			ColorServices cs = CodeRush.Color;
			if (cs == null)
				return;
			VSSettingsServices vs = CodeRush.VSSettings;
			if (vs == null)
				return;

			// Colors
			this.BackColor = vs.BackgroundColor;
			this.ForeColor = vs.PlainText.ForegroundColor;
			// The empty area below the nodes uses the same colors as the control.
			this.Appearance.Empty.BackColor = this.BackColor;
			this.Appearance.Empty.ForeColor = this.ForeColor;

			PlainTextColor = this.ForeColor;
			PlainTextBackgroundColor = vs.PlainText.BackgroundColor;
			// The detail text color is derived from the current back and fore colors through the
			// color service's Blend and Invert, then blended with blue, in place of the fixed blue
			// set in the constructor.
			DetailTextColor = cs.Blend(cs.Invert(cs.Blend(this.BackColor, this.ForeColor)), Color.Blue);
			DetailBackgroundColor = this.BackColor;
			// Attributes and detail backgrounds take the control's own colors, as no separate
			// editor setting is read for them here.
			AttributeTextColor = this.ForeColor;
			AttributeBackgroundColor = this.BackColor;
			CommentTextColor = vs.Comment.ForegroundColor;
			CommentBackgroundColor = vs.Comment.BackgroundColor;
			XmlDocCommentTextColor = vs.XMLDocComment.ForegroundColor;
			XmlDocCommentBackgroundColor = vs.XMLDocComment.BackgroundColor;
		}
		public void LoadElementsForActiveDocument() {
			LoadElementsForActiveDocument(true);
		}
		/// <summary>
		/// Does nothing without a document service, an active text document or a file node;
		/// otherwise shows the file node as the single root.
		/// </summary>
		public void LoadElementsForActiveDocument(bool fullExpand) {
			if (CodeRush.Documents == null)
				return;
			TextDocument td = CodeRush.Documents.ActiveTextDocument;
			if (td == null)
				return;
			// Get file node
			LanguageElement fileNode = CodeRush.Source.GetFileNode(td);
			if (fileNode != null) {
				LoadElement(fileNode, fullExpand);
				// Refits the column once the new content is in place.
				tlcExpressions.BestFit();
			}
		}
		public void LoadElement(LanguageElement element) {
			LoadElement(element, true);
		}
		/// <summary>
		/// Replaces the whole tree with element as its single root, added even if
		/// ElementIsFilteredOut would reject it. BeginUnboundLoad and EndUnboundLoad bracket the
		/// rebuild, and finally keeps them paired if building throws.
		/// </summary>
		public void LoadElement(LanguageElement element, bool fullExpand) {
			if (element == null)
				return;
			try {
				BeginUnboundLoad();
				Nodes.Clear();
				TreeListNode itemNode = CreateLanguageElementNode(element, null);
				AddChildren(element, itemNode);
				// Focuses the new root; this passes through RaiseFocusedNodeChanged like any other
				// focus change.
				SetFocusedNode(itemNode);
				if (fullExpand)
					ExpandAll();
			}
			finally {
				EndUnboundLoad();
			}
		}
		public void LoadElementCollection(LanguageElementCollection elements) {
			LoadElementCollection(elements, true);
		}
		/// <summary>
		/// Unlike LoadElement, every element passes through the filter, so a collection of only
		/// filtered elements leaves the tree empty and FirstNode null.
		/// </summary>
		public void LoadElementCollection(LanguageElementCollection elements, bool fullExpand) {
			if (elements == null)
				return;
			try {
				BeginUnboundLoad();
				Nodes.Clear();
				foreach (LanguageElement element in elements)
					AppendTopLevelElement(element);
				SetFocusedNode(Nodes.FirstNode);
				if (fullExpand)
					ExpandAll();
			}
			finally {
				EndUnboundLoad();
			}
		}
		/// <summary>
		/// Finds the tree node for the element and rebuilds its children.
		/// If no node is found, the active document is reloaded.
		/// </summary>
		public void ReloadElement(LanguageElement element) {
			ReloadElement(element, true);
		}
		/// <summary>
		/// Rebuilds only the children of the element's node and keeps the node itself and its text.
		/// If no node is found, the active document is loaded instead, and the early return still
		/// runs EndUnboundLoad through finally.
		/// </summary>
		public void ReloadElement(LanguageElement element, bool expandAll) {
			try {
				BeginUnboundLoad();
				TreeListNode hitNode = FindTreeNode(element);
				if (hitNode == null) {
					LoadElementsForActiveDocument();
					return;
				}

				hitNode.Nodes.Clear();

				AddChildren(element, hitNode);

				if (expandAll)
					hitNode.Expanded = true;
			}
			finally {
				EndUnboundLoad();
			}
		}

		[Category("Appearance")]
		[Description("The background color for Attributes.")]
		public Color AttributeBackgroundColor {
			get { return _AttributeBackgroundColor; }
			// Like every color property below, the setter ignores an equal value, and otherwise
			// disposes the old brush and creates a SolidBrush that the next paint uses.
			set {
				if (_AttributeBackgroundColor == value)
					return;
				_AttributeBackgroundColor = value;
				if (_AttributeBackgroundBrush != null)
					_AttributeBackgroundBrush.Dispose();
				_AttributeBackgroundBrush = new SolidBrush(_AttributeBackgroundColor);
			}
		}
		[Category("Appearance")]
		[Description("The text color for Attributes.")]
		public Color AttributeTextColor {
			get { return _AttributeTextColor; }
			set {
				if (_AttributeTextColor == value)
					return;
				_AttributeTextColor = value;
				if (_AttributeTextBrush != null)
					_AttributeTextBrush.Dispose();
				_AttributeTextBrush = new SolidBrush(_AttributeTextColor);
			}
		}
		[Category("Appearance")]
		[Description("The background color for DetailNodes.")]
		public Color DetailBackgroundColor {
			get { return _DetailBackgroundColor; }
			set {
				if (_DetailBackgroundColor == value)
					return;
				_DetailBackgroundColor = value;
				if (_DetailBackgroundBrush != null)
					_DetailBackgroundBrush.Dispose();
				_DetailBackgroundBrush = new SolidBrush(_DetailBackgroundColor);
			}
		}
		[Category("Appearance")]
		[Description("The text color for DetailNodes.")]
		public Color DetailTextColor {
			get { return _DetailTextColor; }
			set {
				if (_DetailTextColor == value)
					return;
				_DetailTextColor = value;
				if (_DetailTextBrush != null)
					_DetailTextBrush.Dispose();
				_DetailTextBrush = new SolidBrush(_DetailTextColor);
			}
		}
		[Category("Appearance")]
		[Description("The background color for XmlDocComments.")]
		public Color XmlDocCommentBackgroundColor {
			get { return _XmlDocCommentBackgroundColor; }
			set {
				if (_XmlDocCommentBackgroundColor == value)
					return;
				_XmlDocCommentBackgroundColor = value;
				if (_XmlDocCommentBackgroundBrush != null)
					_XmlDocCommentBackgroundBrush.Dispose();
				_XmlDocCommentBackgroundBrush = new SolidBrush(_XmlDocCommentBackgroundColor);
			}
		}
		[Category("Appearance")]
		[Description("The text color for XmlDocComments.")]
		public Color XmlDocCommentTextColor {
			get { return _XmlDocCommentTextColor; }
			set {
				if (_XmlDocCommentTextColor == value)
					return;
				_XmlDocCommentTextColor = value;
				if (_XmlDocCommentTextBrush != null)
					_XmlDocCommentTextBrush.Dispose();
				_XmlDocCommentTextBrush = new SolidBrush(_XmlDocCommentTextColor);
			}
		}
		[Category("Appearance")]
		[Description("The background color for Comments.")]
		public Color CommentBackgroundColor {
			get { return _CommentBackgroundColor; }
			set {
				if (_CommentBackgroundColor == value)
					return;
				_CommentBackgroundColor = value;
				if (_CommentBackgroundBrush != null)
					_CommentBackgroundBrush.Dispose();
				_CommentBackgroundBrush = new SolidBrush(_CommentBackgroundColor);
			}
		}
		[Category("Appearance")]
		[Description("The text color for Comments.")]
		public Color CommentTextColor {
			get { return _CommentTextColor; }
			set {
				if (_CommentTextColor == value)
					return;
				_CommentTextColor = value;
				if (_CommentTextBrush != null)
					_CommentTextBrush.Dispose();
				_CommentTextBrush = new SolidBrush(_CommentTextColor);
			}
		}
		[Category("Appearance")]
		[Description("The text color for plain text.")]
		public Color PlainTextColor {
			get { return _PlainTextColor; }
			set {
				if (_PlainTextColor == value)
					return;
				_PlainTextColor = value;
				if (_PlainTextBrush != null)
					_PlainTextBrush.Dispose();
				_PlainTextBrush = new SolidBrush(_PlainTextColor);
			}
		}
		[Category("Appearance")]
		[Description("The background color for plain text.")]
		public Color PlainTextBackgroundColor {
			get { return _PlainTextBackgroundColor; }
			set {
				if (_PlainTextBackgroundColor == value)
					return;
				_PlainTextBackgroundColor = value;
				if (_PlainTextBackgroundBrush != null)
					_PlainTextBackgroundBrush.Dispose();
				_PlainTextBackgroundBrush = new SolidBrush(_PlainTextBackgroundColor);
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LanguageElement FocusedElement {
			get { return _FocusedElement; }
			// Setting goes through FocusNodeMatchingElement, so null is ignored and the current
			// element does nothing.
			set { FocusNodeMatchingElement(value); }
		}
		[Category("Behavior")]
		[Description("Gets/sets whether code in the editor should be selected when a node receives focus.")]
		public bool SelectCodeOnFocus {
			get { return _SelectCodeOnFocus; }
			set {
				if (_SelectCodeOnFocus == value)
					return;
				_SelectCodeOnFocus = value;
			}
		}
		[Category("Filters")]
		[Description("Determines whether Attributes will appear in the list.")]
		public bool ShowAttributes {
			get { return _ShowAttributes; }
			// Changing a filter rebuilds the tree at once through ReloadElements; the other Show
			// properties do the same.
			set {
				if (_ShowAttributes == value)
					return;
				_ShowAttributes = value;
				ReloadElements();
			}
		}
		[Category("Filters")]
		[Description("Determines whether Comments will appear in the SourceTree.")]
		public bool ShowComments {
			get { return _ShowComments; }
			set {
				if (_ShowComments == value)
					return;
				_ShowComments = value;
				ReloadElements();
			}
		}
		[Category("Filters")]
		[Description("Determines whether DetailNodes will be displayed in the SourceTree.")]
		public bool ShowDetailNodes {
			get { return _ShowDetailNodes; }
			set {
				if (_ShowDetailNodes == value)
					return;
				_ShowDetailNodes = value;
				ReloadElements();
			}
		}
		[Category("Filters")]
		[Description("Determines whether XmlDocComments will be displayed in the SourceTree.")]
		public bool ShowXmlDocComments {
			get { return _ShowXmlDocComments; }
			set {
				if (_ShowXmlDocComments == value)
					return;
				_ShowXmlDocComments = value;
				ReloadElements();
			}
		}
		[Category("Behavior")]
		[Description("If true, the active node in the editor will be focused in this tree list.")]
		public bool TrackActiveNode {
			get { return _TrackActiveNode; }
			set {
				if (_TrackActiveNode == value)
					return;
				_TrackActiveNode = value;
				// Turning tracking on focuses the node for the current editor element at once,
				// except at design time; turning it off leaves focus as it is.
				if (!DesignMode)
					if (_TrackActiveNode)
						FocusNodeMatchingElement(CodeRush.Source.Active);
			}
		}
		/// <summary>
		/// Counts exact matches of aChar; aStr must not be null.
		/// </summary>
		private int CharCount(string aStr, char aChar) {
			int Result = 0;
			for (int i = 0; i < aStr.Length; i++)
				if (aStr[i] == aChar)
					Result += 1;
			return Result;
		}
		private void SourceTreeCalcNodeHeight(object sender, CalcNodeHeightEventArgs e) {
			if (e.Node == null)
				return;
			LanguageElement element = GetElement(e.Node);
			if (element == null)
				return;
			string elementText = element.ToString();
			if (elementText == null)
				return;
			// Line count is the newline count plus one, so text with two newlines gives 3.
			int lineCount = CharCount(elementText, '\n') + 1;

			// Single-line rows keep the tree list's height. For more lines the height minus 7 is
			// scaled by the line count and 7 added back: a 20-pixel row with 3 lines becomes (20 -
			// 7) * 3 + 7 = 46.
			if (lineCount > 1)
				e.NodeHeight = (e.NodeHeight - 7) * lineCount + 7;

		}

		#region Component Designer generated code
		private void InitializeComponent() {
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		private	void SourceTree_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{

		}
		#endregion
	}
}
