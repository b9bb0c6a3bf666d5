/*
 * Drives an interactive expression visualizer for one debug scope, with the editor and debugger
 * services that the scope provides. RegisterCurrentContext stores the scope, the services and the
 * candidate expression trees. Activate or a focus call then binds one tree to a text view, builds
 * a navigator over it, hides the caret and subscribes to editor events. Deactivate undoes all of
 * that. Public commands wrap their work in BeginUpdate/EndUpdate, so that nested changes raise at
 * most one AdornmentsChanged notification. That notification always carries the shared event-args
 * object prepared by PrepareAdornmentsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using CR_DebuggerVisualizer.Options;
using DevExpress.ZenmeRix.TextClassification;

namespace CR_DebuggerVisualizer {
	internal class ExpressionVisualizerEngine
	{
		#region Fields

		/// <summary>
		/// Scope and services come from RegisterCurrentContext. A Deactivate with scopeChanged set
		/// clears them, and CanActivate then returns false until the next registration.
		/// </summary>
		IDebugScope _Scope;
		IExpressionEvaluator _Evaluator;
		IVSDebuggerEngine _VsDebugger;
		IDeclarationCache _DeclarationCache;

		/// <summary>
		/// Statement range of the current debug context. Focus requests outside it are ignored, and
		/// trees outside it are never chosen under the caret.
		/// </summary>
		SourceRange _ActiveRange;
		TextDocument _ActiveTextDocument;
		TextView _ActiveTextView;
		ExpressionTree _ActiveExpressionTree;
		/// <summary>
		/// Lazily created background visual for the active tree, reset on Deactivate so the next
		/// activation creates a fresh one.
		/// </summary>
		ElementVisualInfo _ActiveExpressionTreeVisualInfo;

		ExpressionTreeNavigator _Navigator;
		ISavedSelection _SelectionState;
		ShortcutsHint _ShortcutsHint;

		/// <summary>
		/// Candidate trees in registration order. Lookups that have no range ordering return the
		/// first match in this order.
		/// </summary>
		List<ExpressionTree> _ExpressionTrees = new List<ExpressionTree>();
		/// <summary>
		/// One instance reused for every notification. SetValues overwrites it, so handlers always
		/// receive the same object with its latest values.
		/// </summary>
		ExpressionVisualizerEventArgs _AdornmentsChangedEventArgs = new ExpressionVisualizerEventArgs() { };
		ExpressionTreeNodeMap _ExpressionTreeNodeMap = new ExpressionTreeNodeMap();

		/// <summary>
		/// Nesting depth of BeginUpdate calls. Notifications raised while it is above zero only set
		/// _Changed and are raised once when the depth returns to zero.
		/// </summary>
		int _SuppressNotification;
		bool _Changed;
		#endregion

		#region events
		public event EventHandler<ExpressionVisualizerEventArgs> AdornmentsChanged;
		#endregion

		#region Ctor
		/// <summary>
		/// Builds the shortcuts hint shown while a multi-node tree is active, with two
		/// separator-delimited groups of commands.
		/// </summary>
		public ExpressionVisualizerEngine()
		{
			_ShortcutsHint = new ShortcutsHint();
			_ShortcutsHint.AnimationSpeed = AnimationSpeed.None;
			_ShortcutsHint.Behavior = "Behavior";
			_ShortcutsHint.FeatureDetail = null;
			_ShortcutsHint.Key = "Key";
			_ShortcutsHint.Title = "Expression Visualizer";
			_ShortcutsHint.UserGuidePage = null;
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerEvaluateCurrentValue");
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerToggleCurrentValue");
			_ShortcutsHint.Shortcuts.AddSeparator();
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerMoveTop");
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerMoveUp");
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerMoveDown");
			// The move-down entry shows only the keys not shared with the open action, as computed
			// by GetMoveDownKeyName.
			_ShortcutsHint.Shortcuts.Last.ActionName = GetMoveDownKeyName();
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerMoveRight");
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerMoveLeft");
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerFocusNextExpresion");
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerFocusPreviousExpresion");
			_ShortcutsHint.Shortcuts.AddSeparator();
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerClose");
		}
		#endregion

		/// <summary>
		/// Replaces the context without deactivating a tree that is already active. A null
		/// expressionTrees leaves the list empty, so CanActivate will fail.
		/// </summary>
		public void RegisterCurrentContext(IDebugScope scope, IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache declarationCache, SourceRange activeRange, IEnumerable<ExpressionTree> expressionTrees)
		{
			this._Scope = scope;
			this._Evaluator = evaluator;
			this._VsDebugger = vsDebugger;
			this._DeclarationCache = declarationCache;
			this._ActiveRange = activeRange;
			this._ExpressionTrees.Clear();

			if (expressionTrees == null)
				return;

			this._ExpressionTrees.AddRange(expressionTrees);
		}

		public TextDocument TextDocument
		{
			get { return _ActiveTextDocument; }
		}

		public TextView TextView
		{
			get { return _ActiveTextView; }
		}

		public bool IsActive
		{
			get { return _ActiveExpressionTree != null; }
		}

		public bool IsActiveInCurrentView
		{
			get
			{
				return _ActiveExpressionTree != null && CodeRush.TextViews.Active == _ActiveTextView;
			}
		}

		/// <summary>
		/// Throws if read while no navigator exists, because _Navigator is dereferenced directly.
		/// </summary>
		public ExpressionTreeNode FocusedExpression 
		{
			get 
			{
				return _Navigator.FocusedNode;
			}
		}

		/// <summary>
		/// Checks cheap state first, then the IDE context, then the document and caret. Activation
		/// requires debug mode, the scope's file being the active document, and the caret inside
		/// the active range.
		/// </summary>
		public bool CanActivate()
		{
			if (_Scope == null)
				return false;

			if (_Evaluator == null || _VsDebugger == null || _DeclarationCache == null)
				return false;

			if (CodeRush.Context.Satisfied("System\\Debug Mode") != ContextResult.Satisfied)
				return false;

			TextDocument td = CodeRush.Documents.ActiveTextDocument;
			if (td == null)
				return false;

			if (_Scope.FileName != td.FullName)
				return false;

			if (!_ActiveRange.Contains(CodeRush.Caret.SourcePoint))
				return false;

			// A tree must also qualify under the caret; a range holding only fully evaluated
			// single-node trees gives null here.
			if (FindExpressionTreeUnderCaret(this._ActiveRange) == null)
				return false;

			return true;
		}

		public void Activate(TextView view)
		{
			// Entry point from the caret. The suppression brackets collect the adornment updates
			// made during activation into at most one notification.
			BeginUpdate();
			try
			{
				ExpressionTree fisrtFullyEvaluatedExpressionTree = FindExpressionTreeUnderCaret(this._ActiveRange);
				ActivateCore(view, fisrtFullyEvaluatedExpressionTree, true, true);
			}
			finally
			{
				EndUpdate(true);
			}
		}

		void ActivateCore(TextView view, ExpressionTree expressionTree, bool expandFirstLevel, bool updateTreeAdornments)
		{
			if (view == null || expressionTree == null)
				return;

			ActivateCore(view, expressionTree, expressionTree.TopNode, expandFirstLevel, updateTreeAdornments);
		}

		/// <summary>
		/// Resolves a location to the first registered tree containing a node for it, then focuses
		/// that node. A location matching no tree leaves the engine inactive.
		/// </summary>
		void ActivateCore(TextView view, IElementLocation locationToFocus, bool expandFirstLevel, bool updateTreeAdornments)
		{
			if (view == null || locationToFocus == null)
				return;

			ExpressionTree treeTofocus = FindTree(locationToFocus);
			if (treeTofocus == null)
				return;

			ExpressionTreeNode nodeToFocus = treeTofocus.GetNodeFor(locationToFocus);
			ActivateCore(view, treeTofocus, nodeToFocus, expandFirstLevel, updateTreeAdornments);
		}

		void ActivateCore(TextView view, ExpressionTree tree, ExpressionTreeNode nodeToFocus, bool expandFirstLevel, bool updateTreeAdornments)
		{
			if (view == null || tree == null)
				return;

			// An evaluated single-node tree has nothing left to show, so it is never activated.
			if (tree.TopNode.IsEvaluated && tree.HasSingleNode)
				return;

			nodeToFocus = nodeToFocus ?? tree.TopNode;

			// Every node refreshes its visual info before the tree becomes active, so the
			// adornments reflect its current state.
			foreach (ExpressionTreeNode node in tree.Nodes)
				node.UpdateVisualInfo(false);

			this._ActiveTextView = view;
			this._ActiveTextDocument = view.TextDocument;
			this._ActiveExpressionTree = tree;

			// The selection is saved before the caret is hidden so that a non-scope Deactivate can
			// restore it.
			SaveSelection(view);
			this._Navigator = new ExpressionTreeNavigator(tree);
			this._Navigator.SetFocused(nodeToFocus);

			// When focus lands on the whole expression and the top node is collapsed, MoveDown
			// expands that node and moves the focus, so the first level shows at once.
			if (expandFirstLevel && nodeToFocus.Range == tree.Range && !tree.IsExpanded(tree.TopNode))
				this.MoveDown();

			if (!this._ActiveExpressionTree.HasSingleNode)
			{
				TryShowNodeMap();
				this._ShortcutsHint.Show();
			}

			// When updateTreeAdornments is false, the notification carries only the background
			// visual and no per-node visuals.
			if (updateTreeAdornments)
				UpdateAdornments(tree, tree.ExpressionVisuals);
			else
				UpdateAdornments(tree, null);

			UpdateCodeColor();
			// Each subscription here is removed in Deactivate. Activating again without
			// deactivating would attach the handlers twice; FocusCore(ExpressionTree) therefore
			// deactivates first.
			_ActiveExpressionTree.VisualInfoChanged += _ExpressionTree_VisualInfoChanged;
			EventNexus.OptionsChanged += EventNexus_OptionsChanged;
			EventNexus.TextViewDeactivated += EventNexus_TextViewDeactivated;
			EventNexus.TextViewActivated += EventNexus_TextViewActivated;
			EventNexus.OptionsActivated += EventNexus_OptionsActivated;
			EventNexus.OptionsDeactivated += EventNexus_OptionsDeactivated;
			view.HideCaret();
		}

		/// <summary>
		/// scopeChanged discards the whole context. Otherwise only the active tree is released, and
		/// the caret and selection go back into the view. updateVisualInfo decides whether the
		/// collected notification is raised when the outermost update ends.
		/// </summary>
		public void Deactivate(bool scopeChanged, bool updateVisualInfo)
		{
			if (!this.IsActive)
				return;

			BeginUpdate();
			try
			{
				// The caret returns to the focused node's start when there is one, otherwise to
				// the start of the statement range.
				SourcePoint caretPosition = this._ActiveRange.Start;
				if (_Navigator != null)
				{
					if (_Navigator.FocusedNode != null)
						caretPosition = this._Navigator.FocusedNode.Range.Start;

					_Navigator.SetFocused(null);
				}

				// A null tree makes CreateBackgroundVisual return null, so the prepared
				// notification carries no background visual.
				PrepareAdornmentsChanged(null, _ActiveExpressionTree.ExpressionVisuals);

				TextView[] views = CodeRush.TextViews.Get(_ActiveTextDocument);
				if (views != null)
				{
					// Removes the expression coloring that UpdateCodeColor applied, in every view
					// on the document, line range by line range.
					foreach (TextView view in views)
						foreach (SourceRange range in _ActiveExpressionTree.TopNode.LineRanges)
							CodeRush.TextClassification.RemoveTextClassification(view, "DebugVisualizer.ExpressionCode", range);
				}

				_Navigator = null;
				_ActiveExpressionTree.VisualInfoChanged -= _ExpressionTree_VisualInfoChanged;
				_ActiveExpressionTree = null;
				_ActiveExpressionTreeVisualInfo = null;

				if (scopeChanged)
				{
					this._ExpressionTrees.Clear();
					this._Scope = null;
					this._Evaluator = null;
					this._VsDebugger = null;
					this._DeclarationCache = null;
					this._ActiveRange = SourceRange.Empty;
				}
				EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
				EventNexus.TextViewDeactivated -= EventNexus_TextViewDeactivated;
				EventNexus.TextViewActivated -= EventNexus_TextViewActivated;
				EventNexus.OptionsActivated -= EventNexus_OptionsActivated;
				EventNexus.OptionsDeactivated -= EventNexus_OptionsDeactivated;
				_ExpressionTreeNodeMap.HideWindow();
				_ShortcutsHint.Hide();

				// When the scope changed, the saved selection is discarded instead of restored,
				// because the view's context no longer applies.
				if (!scopeChanged)
				{
					_ActiveTextView.Caret.MoveTo(caretPosition);
					RestoreSelection();
				}
				else if (_SelectionState != null)
				{
					_SelectionState.Dispose();
					_SelectionState = null;
				}
				_ActiveTextView.ShowCaret();
				_ActiveTextView = null;
				_ActiveTextDocument = null;

				// This runs inside the update bracket, so it only marks _Changed. EndUpdate raises
				// it, using args prepared while the document was still set.
				OnAdornmentsChanged(_AdornmentsChangedEventArgs);
			}
			finally
			{
				EndUpdate(updateVisualInfo);
			}
		}

		/// <summary>
		/// Locations outside the active range are ignored even when a registered tree contains
		/// them.
		/// </summary>
		public void Focus(IElementLocation location)
		{
			if (location == null || !_ActiveRange.Contains(location.Range))
				return;

			BeginUpdate();
			try
			{
				FocusCore(location, true);
			}
			finally
			{
				EndUpdate(true);
			}
		}

		/// <summary>
		/// Next and previous wrap around; when no tree follows the active one, the first tree in
		/// source order is chosen.
		/// </summary>
		public void FocusNextExpression()
		{
			BeginUpdate();
			try
			{
				ExpressionTree nextExpressionTree = FindNextExpressionTree();
				FocusCore(nextExpressionTree, true);
			}
			finally
			{
				EndUpdate(true);
			}
		}

		public void FocusPreviousExpression()
		{
			BeginUpdate();
			try
			{
				ExpressionTree previousExpressionTree = FindPreviousExpressionTree();
				FocusCore(previousExpressionTree, true);
			}
			finally
			{
				EndUpdate(true);
			}
		}

		/// <summary>
		/// Moves focus inside the active tree when the location belongs to it. For another tree it
		/// switches trees, and with no active tree it activates on the active view without
		/// expanding.
		/// </summary>
		void FocusCore(IElementLocation location, bool updateTreeAdornments)
		{
			if (this._ActiveExpressionTree != null)
			{
				ExpressionTree newFocusedTree = FindTree(location);
				// FindTree may return null here; FocusCore(ExpressionTree) then returns without
				// changing anything.
				if (newFocusedTree != this._ActiveExpressionTree)
				{
					this.FocusCore(newFocusedTree, updateTreeAdornments);
					return;
				}
				ExpressionTreeNode newFocusedNode = newFocusedTree.GetNodeFor(location);
				this._Navigator.SetFocused(newFocusedNode);
				return;
			}
			this.ActivateCore(CodeRush.TextViews.Active, location, false, updateTreeAdornments);
		}


		/// <summary>
		/// Switching trees nests Deactivate's update bracket inside the caller's. For example, the
		/// depth goes 1, 2, 1, 0, so only the caller's EndUpdate can raise the notification.
		/// </summary>
		void FocusCore(ExpressionTree expressionTree, bool updateTreeAdornments)
		{
			if (expressionTree == null || expressionTree == this._ActiveExpressionTree)
				return;

			TextView textView = this._ActiveTextView;
			this.Deactivate(false, updateTreeAdornments);
			// expressionTree is checked for null above. The next and previous lookups return null
			// when no tree qualifies.
			this.ActivateCore(textView, expressionTree, expressionTree.FocusedNode ?? expressionTree.TopNode, false, updateTreeAdornments);
		}

		public void Toggle(IElementLocation location)
		{
			if (location == null || this._ActiveExpressionTree == null)
				return;

			BeginUpdate();
			try
			{
				ExpressionTreeNode node = this._ActiveExpressionTree.GetNodeFor(location);
				this._ActiveExpressionTree.Toggle(node);
			}
			finally
			{
				EndUpdate(true);
			}
		}

		public void Toggle()
		{
			if (this._ActiveExpressionTree == null)
				return;

			BeginUpdate();
			try
			{
				this._ActiveExpressionTree.Toggle(this._Navigator.FocusedNode);
			}
			finally
			{
				EndUpdate(true);
			}
		}

		public void MoveTop()
		{
			if (this._Navigator == null)
				return;

			BeginUpdate();
			try
			{
				this._Navigator.MoveTop();
			}
			finally
			{
				EndUpdate(true);
			}
		}

		public void MoveUp()
		{
			if (this._Navigator == null)
				return;

			BeginUpdate();
			try
			{
				this._Navigator.MoveUp();
			}
			finally
			{
				EndUpdate(true);
			}
		}

		/// <summary>
		/// The focused node is expanded before the navigator moves down, so moving down never stops
		/// on a collapsed node.
		/// </summary>
		public void MoveDown()
		{
			if (this._ActiveExpressionTree == null || this._Navigator == null)
				return;

			BeginUpdate();
			try
			{
				if (!this._ActiveExpressionTree.IsExpanded(this._Navigator.FocusedNode))
					this._ActiveExpressionTree.Expand(this._Navigator.FocusedNode);
				this._Navigator.MoveDown();
			}
			finally
			{
				EndUpdate(true);
			}
		}

		public void MoveLeft()
		{
			if (this._Navigator == null)
				return;

			BeginUpdate();
			try
			{
				this._Navigator.MoveLeft();
			}
			finally
			{
				EndUpdate(true);
			}
		}

		public void MoveRight()
		{
			if (this._Navigator == null)
				return;

			BeginUpdate();
			try
			{
				this._Navigator.MoveRight();
			}
			finally
			{
				EndUpdate(true);
			}
		}

		public void Evaluate(EvaluateExpressionReason reason)
		{
			if (this._Navigator == null)
				return;

			BeginUpdate();
			try
			{
				ExpressionTreeNode node = this._Navigator.FocusedNode;

				this.EvaluateCore(node, reason);
			}
			finally
			{
				EndUpdate(true);
			}
		}

		public void Evaluate(IElementLocation location, EvaluateExpressionReason reason)
		{
			if (location == null)
				return;

			BeginUpdate();
			try
			{
				// A manual refresh first focuses the location, activating a tree if needed,
				// without per-node adornments. Other reasons evaluate only within an already
				// active tree.
				if (reason == EvaluateExpressionReason.ManualRefresh)
				{
					FocusCore(location, false);
				}

				if (this._ActiveExpressionTree == null)
					return;

				ExpressionTreeNode node = this._ActiveExpressionTree.GetNodeFor(location);

				EvaluateCore(node, reason);
			}
			finally
			{
				EndUpdate(true);
			}
		}

		/// <summary>
		/// After evaluation, a tree that collapsed to a single evaluated node deactivates itself,
		/// because there is nothing left to navigate.
		/// </summary>
		void EvaluateCore(ExpressionTreeNode node, EvaluateExpressionReason reason)
		{
			if (this._ActiveExpressionTree == null)
				return;

			ExpressionTree expressionTree = this._ActiveExpressionTree;
			expressionTree.Evaluate(this._Evaluator, this._VsDebugger, this._DeclarationCache, reason, node);
			if (expressionTree.TopNode.IsEvaluated && expressionTree.HasSingleNode)
				this.Deactivate(false, true);
		}

		ExpressionTree FindTree(IElementLocation location)
		{
			if (location == null)
				return null;

			return _ExpressionTrees.FirstOrDefault(t => t.GetNodeFor(location) != null);
		}

		/// <summary>
		/// Only trees inside the statement range that still have something to show qualify. A tree
		/// containing the caret wins; otherwise the first qualifying tree in list order is
		/// returned, and null if none qualify.
		/// </summary>
		ExpressionTree FindExpressionTreeUnderCaret(SourceRange currentStatementRange)
		{
			SourcePoint caretLocation = CodeRush.Caret.SourcePoint;
			ExpressionTree candidate = null;

			foreach (ExpressionTree tree in _ExpressionTrees)
			{
				if (!currentStatementRange.Contains(tree.Range))
					continue;

				if (tree.TopNode.IsEvaluated && tree.HasSingleNode)
					continue;

				if (tree.Range.Contains(caretLocation))
					return tree;

				if (candidate == null)
					candidate = tree;
			}
			return candidate;
		}

		ExpressionTree FindNextExpressionTree()
		{
			if (_ActiveExpressionTree == null || _ExpressionTrees == null)
				return null;

			ExpressionTree result = null;
			foreach (ExpressionTree tree in _ExpressionTrees)
			{
				if (tree.TopNode.IsEvaluated && tree.HasSingleNode)
					continue;

				if (!tree.Range.StartsAfter(_ActiveExpressionTree.Range))
					continue;

				if (result != null)
					if (!result.Range.StartsAfter(tree.Range))
						continue;

				result = tree;
			}
			if (result != null)
				return result;

			return FindFirstExpressionTree();
		}

		/// <summary>
		/// Mirrors FindNextExpressionTree with EndsBefore, keeping the tree ending latest before
		/// the active one. When there is none, it wraps to the tree ending last.
		/// </summary>
		ExpressionTree FindPreviousExpressionTree()
		{
			if (_ActiveExpressionTree == null || _ExpressionTrees == null)
				return null;

			ExpressionTree result = null;
			foreach (ExpressionTree tree in _ExpressionTrees)
			{
				if (tree.TopNode.IsEvaluated && tree.HasSingleNode)
					continue;

				if (!tree.Range.EndsBefore(_ActiveExpressionTree.Range))
					continue;

				if (result != null)
					if (!result.Range.EndsBefore(tree.Range))
						continue;

				result = tree;
			}
			if (result != null)
				return result;

			return FindLastExpressionTree();
		}

		/// <summary>
		/// Keeps the qualifying tree that no other qualifying tree precedes by StartsAfter. An
		/// empty or fully evaluated list gives null.
		/// </summary>
		ExpressionTree FindFirstExpressionTree()
		{
			if (_ExpressionTrees == null)
				return null;

			ExpressionTree result = null;
			foreach (ExpressionTree tree in _ExpressionTrees)
			{
				if (tree.TopNode.IsEvaluated && tree.HasSingleNode)
					continue;

				if (result != null)
					if (!result.Range.StartsAfter(tree.Range))
						continue;

				result = tree;
			}
			return result;
		}

		/// <summary>
		/// Keeps the qualifying tree ending latest by EndsBefore, the counterpart of
		/// FindFirstExpressionTree for backward wrapping.
		/// </summary>
		ExpressionTree FindLastExpressionTree()
		{
			if (_ExpressionTrees == null)
				return null;

			ExpressionTree result = null;
			foreach (ExpressionTree tree in _ExpressionTrees)
			{
				if (tree.TopNode.IsEvaluated && tree.HasSingleNode)
					continue;

				if (result != null)
					if (!result.Range.EndsBefore(tree.Range))
						continue;

				result = tree;
			}
			return result;
		}

		void BeginUpdate()
		{
			this._SuppressNotification++;
		}

		/// <summary>
		/// _Changed is cleared at depth zero even when updateVisualInfo is false, so a pending
		/// notification is dropped rather than deferred.
		/// </summary>
		void EndUpdate(bool updateVisualInfo)
		{
			this._SuppressNotification--;
			if (this._SuppressNotification == 0)
				if (this._Changed)
				{
					this._Changed = false;
					if (updateVisualInfo)
						OnAdornmentsChanged(_AdornmentsChangedEventArgs);
				}
		}

		/// <summary>
		/// The state is saved only when a selection exists; otherwise RestoreSelection has nothing
		/// to do.
		/// </summary>
		void SaveSelection(TextView textView)
		{
			TextViewSelection selection = textView.Selection;
			if (selection.Exists)
				_SelectionState = selection.Save();
		}

		void RestoreSelection()
		{
			if (_SelectionState != null)
			{
				this._SelectionState.Restore();
				this._SelectionState.Dispose();
				this._SelectionState = null;
			}
		}

		void TryShowNodeMap()
		{
			if (this._ActiveExpressionTree == null || this._ActiveExpressionTree.HasSingleNode)
				return;

			// The node map window is recreated when it has been disposed, so it can be shown again
			// after being closed.
			if (this._ExpressionTreeNodeMap == null || this._ExpressionTreeNodeMap.IsDisposed)
				this._ExpressionTreeNodeMap = new ExpressionTreeNodeMap();

			switch (DebuggerVisualizerOptions.Current.ShowNodeMap)
			{
				case ShowNodeMap.Always:
					this._ExpressionTreeNodeMap.Show(this._ActiveTextView, this._ActiveExpressionTree);
					break;
				case ShowNodeMap.OnlyForWrappedExpressions:
					// Wrapped here means the top node spans several lines; single-line expressions
					// hide the map instead.
					if (this._ActiveExpressionTree.TopNode.IsMultiline)
						this._ExpressionTreeNodeMap.Show(this._ActiveTextView, this._ActiveExpressionTree);
					else
						this._ExpressionTreeNodeMap.HideWindow();
					break;
				case ShowNodeMap.Never:
					this._ExpressionTreeNodeMap.HideWindow();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Returns a visual only for the active tree while it still needs display, and creates it
		/// once per activation.
		/// </summary>
		ElementVisualInfo CreateBackgroundVisual(ExpressionTree tree)
		{
			if (tree == null || tree != _ActiveExpressionTree)
				return null;
			if (tree.TopNode.IsEvaluated && tree.HasSingleNode)
				return null;

			if (_ActiveExpressionTreeVisualInfo == null)
				_ActiveExpressionTreeVisualInfo = VisualInfoFactory.CreateExpressionVisualizerVisualInfo(this._ActiveTextDocument, tree.TopNode.Location);

			return _ActiveExpressionTreeVisualInfo;
		}

		void UpdateCodeColor()
		{
			if (this._ActiveExpressionTree == null || this._ActiveTextDocument == null)
				return;

			TextView[] views = CodeRush.TextViews.Get(this._ActiveTextDocument);
			if (views == null)
				return;

			foreach (TextView view in views)
				foreach (SourceRange range in _ActiveExpressionTree.TopNode.LineRanges)
				{
					// Removing before setting keeps one classification per range, so a changed
					// color replaces the old one instead of stacking on it.
					CodeRush.TextClassification.RemoveTextClassification(view, "DebugVisualizer.ExpressionCode", range);

					CodeRush.TextClassification.SetTextClassification(view, "DebugVisualizer.ExpressionCode", range, 
						new ClassificationProperties(ColorOptions.Current.ExpressionVisualizerCodeColor));
				}

		}

		void PrepareAdornmentsChanged(ExpressionTree tree, IEnumerable<ElementVisualInfo> expressionVisuals)
		{
			ElementVisualInfo backgroundVisual = this.CreateBackgroundVisual(tree);

			this._AdornmentsChangedEventArgs.SetValues(this._Scope, this._ActiveRange, this._ActiveTextDocument, expressionVisuals, backgroundVisual);
		}

		void UpdateAdornments(ExpressionTree tree, IEnumerable<ElementVisualInfo> expressionVisuals)
		{
			PrepareAdornmentsChanged(tree, expressionVisuals);
			OnAdornmentsChanged(_AdornmentsChangedEventArgs);
		}

		void _ExpressionTree_VisualInfoChanged(object sender, ExpressionTreeEventArgs e)
		{
			UpdateAdornments((ExpressionTree)sender, e.ExpressionVisuals);
		}

		/// <summary>
		/// Painting options recolor the code. Visualizer options invalidate every registered tree
		/// and re-apply the node map setting.
		/// </summary>
		void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if (ea.OptionsPages.Contains(typeof(OptDebuggerVisualizerPainting)))
				this.UpdateCodeColor();
			if (ea.OptionsPages.Contains(typeof(OptDebuggerVisualizer)))
			{
				foreach (ExpressionTree tree in this._ExpressionTrees)
					tree.Invalidate(false);
				TryShowNodeMap();
			}
		}

		void EventNexus_KeyPressed(KeyPressedEventArgs ea)
		{
		}

		/// <summary>
		/// The hint follows the active view: it is hidden when another view takes focus and shown
		/// again when the bound view returns.
		/// </summary>
		void EventNexus_TextViewActivated(TextViewEventArgs ea)
		{
			if (this._ActiveTextView == null)
				return;
			if (this._ActiveTextView != ea.TextView)
			{
				this._ShortcutsHint.Hide();
				return;
			}
			if (this._ShortcutsHint.Visible)
				return;
			_ShortcutsHint.Show();
		}

		/// <summary>
		/// Losing view focus to the shortcuts hint or the node map keeps the hint. It is also kept
		/// while the IDE is active, not modal and the view still reports itself active.
		/// </summary>
		void EventNexus_TextViewDeactivated(TextViewEventArgs ea)
		{
			if (this._ActiveTextView == null)
				return;
			if (this._ActiveTextView != ea.TextView)
				return;
			if (CodeRush.Hints.ShortcutsHintIsFocused)
				return;
			if (_ExpressionTreeNodeMap.Focused)
				return;
			if (CodeRush.IDE.IsActive && !CodeRush.IDE.IsModal && _ActiveTextView.IsActive)
				return;
			this._ShortcutsHint.Hide();
		}

		/// <summary>
		/// The hint reappears after the options dialog closes, but only if the IDE and the bound
		/// view are active again and no modal window is open.
		/// </summary>
		void EventNexus_OptionsDeactivated(EventArgs ea)
		{
			if (this._ActiveTextView == null)
				return;
			if (CodeRush.IDE.IsActive && !CodeRush.IDE.IsModal && _ActiveTextView.IsActive)
				_ShortcutsHint.Show();
		}

		void EventNexus_OptionsActivated(EventArgs ea)
		{
			if (this._ActiveTextView == null)
				return;
			this._ShortcutsHint.Hide();
		}

		/// <summary>
		/// During an update, this only records that a notification is pending. Otherwise it reads
		/// the handler once, so the null check and the call use the same delegate.
		/// </summary>
		protected virtual void OnAdornmentsChanged(ExpressionVisualizerEventArgs e)
		{
			if (_SuppressNotification == 0)
			{
				_Changed = false;
				EventHandler<ExpressionVisualizerEventArgs> evh = AdornmentsChanged;
				if (evh != null)
					evh(this, e);
			}
			else
				_Changed = true;
		}

		/// <summary>
		/// Lists the move-down keys that are not also bound to the open action, joined by the
		/// hint's OrText. For example, move-down keys Down and Enter with open key Enter give
		/// "$Down". When no keys remain, it returns the hint's UndefinedText.
		/// </summary>
		string GetMoveDownKeyName()
		{
			string[] moveDownKeyNames = CodeRush.Key.ActionToKeyNames("ExpressionVisualizerMoveDown");
			string[] openKeyNames = CodeRush.Key.ActionToKeyNames("ExpressionVisualizerOpen");

			if (moveDownKeyNames == null || moveDownKeyNames.Length == 0)
				return _ShortcutsHint.UndefinedText;

			//remove keys that are used for both - "move down" and "open"
			string keyNamesString = string.Empty;
			for (int i = 0; i < moveDownKeyNames.Length; i++)
			{
				string keyName = moveDownKeyNames[i];
				// ActionToKeyNames may return null for the open action when no key is bound to it.
				if (openKeyNames != null && openKeyNames.Contains(keyName))
					continue;
				if (!string.IsNullOrEmpty(keyNamesString))
					keyNamesString += _ShortcutsHint.OrText;
				keyNamesString = keyNamesString + keyName;
			}
			if (string.IsNullOrEmpty(keyNamesString))
				return _ShortcutsHint.UndefinedText;
			return "$" + keyNamesString;
		}
	}
}
