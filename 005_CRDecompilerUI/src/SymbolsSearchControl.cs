/*
 * Searches a symbol list as the user types, filtering on a worker thread and posting results back
 * to the UI thread to fill the three-column tree list. Typing in the search box or toggling the
 * type and member buttons calls StartFilterThread, which reloads symbols from the initiator when
 * the list is null, copies the button states and starts DoFilter with the current text. DoFilter
 * holds _SyncObj while matching and sorting, checks _Abort between symbols, then invokes
 * UpdateTreeList to replace every node. Cells are owner-drawn with match highlighting, and
 * accepting a row hides the control and hands the symbol's metadata to the initiator.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_DecompilerUI
{
	#region SymbolsSearchControl class
	internal partial class SymbolsSearchControl : ZenmeRixUserControl
	{
		CStringFilter _Filter = new CStringFilter();
		/// <summary>
		/// Supplies the symbols through UpdateSymbols and receives the accepted selection; must be
		/// set before any reload of a null symbol list.
		/// </summary>
		ISearchInitiator _Initiator;
		UpperCaseLettersCache _UpperCaseNameLettersCache;
		UpperCaseLettersCache _UpperCaseFullNameLettersCache;
		ImageList _IconImages;
		Symbols _Symbols;
		/// <summary>
		/// Copies of the toggle buttons' Checked states, taken on the UI thread so the worker
		/// thread never reads the controls.
		/// </summary>
		bool _ShowMembers;
		bool _ShowTypes;
		/// <summary>
		/// Set to true to tell a running DoFilter to stop; it is tested before each symbol, after
		/// the loop and before posting results.
		/// </summary>
		bool _Abort;
		Thread _WorkerThread;
		/// <summary>
		/// Guards _Symbols, the letter caches and _Filter against use by the worker and the UI
		/// thread at the same time.
		/// </summary>
		object _SyncObj = new Object();

		#region SymbolsSearchControl class constructor
		public SymbolsSearchControl()
		{
			InitializeComponent();

			_IconImages = IconHelper.CreateImageList();
			_Symbols = new Symbols();
			_UpperCaseNameLettersCache = new UpperCaseLettersCache();
			_UpperCaseFullNameLettersCache = new UpperCaseLettersCache();
		}
		#endregion

		#region SymbolsSearchControl AcceptSelection() method
		void AcceptSelection()
		{
			TreeListNode node = tlSearchList.FocusedNode;
			if (node == null)
				return;
			
			// Hide is the plain control hide, so the symbol list and caches are kept for the next
			// search, unlike Hide_.
			SymbolInfo symbolInfo = node.Tag as SymbolInfo;
			Hide();
			if (_Initiator != null && symbolInfo != null)
				_Initiator.SelectObject(symbolInfo.GetMetaDataInfo());
		}
		#endregion

		#region SymbolsSearchControl ClearTreeListNodes() method
		void ClearTreeListNodes()
		{
			tlSearchList.ClearNodes();
		}
		#endregion

		#region SymbolsSearchControl ClearNodes() method
		void ClearNodes()
		{
			TreeListSimpleOperation op = null;

			// Nodes must be cleared on the UI thread, so a call from the worker is marshalled
			// through Invoke and runs synchronously.
			if (tlSearchList.InvokeRequired)
			{
				op = new TreeListSimpleOperation(ClearTreeListNodes);
				this.Invoke(op);
				return;
			}

			ClearTreeListNodes();
		}
		#endregion

		#region SymbolsSearchControl SymbolTypeAccepted() method
		bool SymbolTypeAccepted(SymbolInfo symbol)
		{
			bool showTypes = _ShowTypes;
			bool showMembers = _ShowMembers;

			// A null symbol or descriptor is rejected, as is any descriptor that is neither a
			// TypeDescriptor nor a MemberDescriptor.
			if (symbol == null || symbol.Descriptor == null)
				return false;

			if (showTypes && symbol.Descriptor is TypeDescriptor)
				return true;

			if (showMembers && symbol.Descriptor is MemberDescriptor)
				return true;

			return false;
		}
		#endregion

		#region SymbolsSearchControl FullNameFilterAccepted() method
		bool FullNameFilterAccepted(CStringFilter filter, string text, SymbolInfo symbol)
		{
			MatchCollection mc = null;
			bool fisRegex = false;
			List<int> upperCaseMatches = null;
			
			bool camelCase = filter.CamelCaseFilter.IsValid;

			if (filter.IsFiltered(symbol.FullName, this._UpperCaseNameLettersCache.GetUpperCaseLetters(symbol.FullName, out upperCaseMatches), out mc, out fisRegex))
			{
				// A match the filter flags as a regex match is rejected unless the camel-case
				// filter is valid.
				if (fisRegex && !camelCase)
					return false;

				return true;
			}

			return false;
		}
		#endregion

		#region SymbolsSearchControl NameFilterAccepted() method
		bool NameFilterAccepted(CStringFilter filter, string text, SymbolInfo symbol)
		{
			MatchCollection mc = null;
			bool fisRegex = false;
			List<int> upperCaseMatches = null;

			bool camelCase = filter.CamelCaseFilter.IsValid;
			if (filter.IsFiltered(symbol.Name, this._UpperCaseNameLettersCache.GetUpperCaseLetters(symbol.Name, out upperCaseMatches), out mc, out fisRegex))
			{
				if (fisRegex && !camelCase)
					return false;

				return true;
			}

			return false;
		}
		#endregion

		#region SymbolsSearchControl FilterAccepted() method
		bool FilterAccepted(CStringFilter filter, string text, SymbolInfo symbol, bool stringContainsDot)
		{
			// A dot in the search text switches matching to full names: "Sys.Str" is tested
			// against FullName, while "Str" is tested against Name.
			if (stringContainsDot)
				return FullNameFilterAccepted(filter, text, symbol);
			else
				return NameFilterAccepted(filter, text, symbol);
		}
		#endregion

		#region SymbolsSearchControl AddNode() method
		public delegate void AddNodeDelegate(bool useFullName, SymbolInfo info);
		void AddNode(bool useFullName, SymbolInfo symbol)
		{
			string name = symbol.Name;
			if (useFullName)
				name = symbol.FullName;

			// The value order must follow the column order Item, Location, Assembly; the draw
			// handlers read values 1 and 2 back by index, and the Tag carries the symbol for
			// drawing and acceptance.
			object[] values = new object[] { name, symbol.NameQualifier, symbol.AssemblyItem.AssemblyFullName };

			TreeListNode node = tlSearchList.AppendNode(values, null);
			node.Tag = symbol;
		}
		#endregion

		#region SymbolsSearchControl DoFilter() method
		public delegate void UpdateTreeListOperation(bool stringContainsDot, Symbols filteredSymbols);

		void DoFilter(object objText)
		{
			string text = objText as string;
			bool bStringContainsDot = text.IndexOf(".") > -1;

			// The result goes into a new list, so the shared _Symbols is only read, and only while
			// the lock is held.
			Symbols filteredSymbols = new Symbols();

			lock (_SyncObj)
			{
				try
				{
					_Filter.Init(text);

					// Empty text matches no symbol, so an empty result is posted and the list is
					// cleared.
					for (int i = 0; !string.IsNullOrEmpty(text) && i < _Symbols.Count; i++)
					{
						// Returning here leaves the lock and posts nothing, so an aborted search
						// never touches the tree list.
						if (_Abort)
							return;

						SymbolInfo s = _Symbols[i];

						if (SymbolTypeAccepted(s) && FilterAccepted(this._Filter, text, s, bStringContainsDot))
							filteredSymbols.Add(s);
					}

					if (_Abort)
						return;

					filteredSymbols.Sort(new SymbolsComparer(bStringContainsDot, string.IsNullOrEmpty(text)));
				}
				catch (Exception)
				{
				}
			}

			// The post happens outside the lock: Invoke waits for the UI thread, and if that
			// thread were blocked on _SyncObj in StartFilterThread the two would deadlock.
			if (!_Abort)
			{
				UpdateTreeListOperation uo = new UpdateTreeListOperation(UpdateTreeList);
				this.Invoke(uo, new object[] { bStringContainsDot, filteredSymbols });
			}
		}
		#endregion

		#region SymbolsSearchControl UpdateTreeList() method
		void UpdateTreeList(bool stringContainsDot, Symbols filteredSymbols)
		{
			this.BeginTreeListUpdate();

			try
			{
				this.ClearTreeListNodes();

				foreach (SymbolInfo s in filteredSymbols)
				{
					// Clearing the cached matches makes PrepareMatchCollForDraw recompute them
					// against the filter that produced this result.
					s.MatchColl = null;
					this.AddNode(stringContainsDot, s);
				}
			}
			finally
			{
				// Ending the update in finally keeps the tree list from staying suspended if
				// adding a node throws.
				this.EndTreeListUpdate();
			}
		}
		#endregion

		#region SymbolsSearchControl StartFilterThread() method
		void StartFilterThread()
		{
			UpdateSymbols();

			_ShowTypes = chkShowTypes.Checked;
			_ShowMembers = chkShowMembers.Checked;

			// Signals a previous worker to stop; the lock below then waits until that worker has
			// left its locked section before _Abort is reset.
			if (_WorkerThread != null)
				_Abort = true;

			lock (_SyncObj)
			{
				_Abort = false;
				_WorkerThread = new Thread(new ParameterizedThreadStart(DoFilter));
				_WorkerThread.Start(teSearch.Text);
			}
		}
		#endregion

		#region SymbolsSearchControl BeginUpdate() method
		void BeginUpdate()
		{
			TreeListSimpleOperation op = null;

			if (tlSearchList.InvokeRequired)
			{
				op = new TreeListSimpleOperation(BeginTreeListUpdate);
				this.Invoke(op);
				return;
			}

			BeginTreeListUpdate();
		}
		#endregion

		#region SymbolsSearchControl EndUpdate() method
		void EndUpdate()
		{
			TreeListSimpleOperation op = null;

			if (tlSearchList.InvokeRequired)
			{
				op = new TreeListSimpleOperation(EndTreeListUpdate);
				this.Invoke(op);
				return;
			}

			EndTreeListUpdate();
		}
		#endregion

		#region SymbolsSearchControl BeginTreeListUpdate() method
		void BeginTreeListUpdate()
		{
			// Begin and end calls are paired in reverse order by EndTreeListUpdate so the two
			// suspensions nest.
			tlSearchList.BeginUpdate();
			tlSearchList.BeginUnboundLoad();
		}
		#endregion

		#region SymbolsSearchControl EndTreeListUpdate() method
		void EndTreeListUpdate()
		{
			tlSearchList.EndUnboundLoad();
			tlSearchList.EndUpdate();
		}
		#endregion

		#region SymbolsSearchControl UpdateSymbols() method
		public delegate void TreeListSimpleOperation();
		void UpdateSymbols()
		{
			// The list is null only after ClearSymbols or Hide_, so the reload from the initiator
			// happens on the first search after one of those calls.
			if (_Symbols == null)
			{
				_Symbols = new Symbols();
				_UpperCaseNameLettersCache = new UpperCaseLettersCache();
				_UpperCaseFullNameLettersCache = new UpperCaseLettersCache();
				_Initiator.UpdateSymbols(_Symbols, _UpperCaseNameLettersCache, _UpperCaseFullNameLettersCache);
			}
		}
		#endregion

		#region SymbolsSearchControl tlSearchList_DoubleClick() handlers
		void tlSearchList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			if (e.Column == tlcItem)
			{
				DrawItemCell(e);
			}
			else
				if (e.Column == tlcLocation)
				{
					DrawLocationCell(e);
				}
				else
					if (e.Column == tlcAssembly)
					{
						DrawAssemblyCell(e);
					}

			// Marking every cell handled suppresses default painting for all columns, including
			// any not matched above.
			e.Handled = true;
		}

		private MatchCollection PrepareMatchCollForDraw(SymbolInfo symbolInfo, out string text)
		{
			text = symbolInfo.DisplayName;

			// The match collection is computed once per symbol and cached on it until
			// UpdateTreeList resets it.
			if (symbolInfo.MatchColl != null)
				return symbolInfo.MatchColl;

			List<int> upperCaseMatches;
			bool isFiltered;
			MatchCollection mc;
			
			// Uses _Filter as last initialised by DoFilter, so highlighting follows the most
			// recent search text.
			_Filter.IsFiltered(text, this._UpperCaseNameLettersCache.GetUpperCaseLetters(text, out upperCaseMatches), out mc, out isFiltered);

			symbolInfo.MatchColl = mc;
			return symbolInfo.MatchColl;
		}

		void DrawItemCell(CustomDrawNodeCellEventArgs e)
		{
			TreeListNode node = e.Node;
			if (node == null)
				return;

			SymbolInfo symbolInfo = node.Tag as SymbolInfo;
			if (symbolInfo == null)
				return;

			string text;
			PrepareMatchCollForDraw(symbolInfo, out text);

			TreeListNodePainter painter = new TreeListNodePainter(this._UpperCaseNameLettersCache, text);
			painter.UseColorsFromAppearance(e.Appearance);
			painter.MatchColl = symbolInfo.MatchColl;

			painter.Icons = this._IconImages;
			painter.IconIndex = symbolInfo.ImageIndex;

			string textToDraw = teSearch.Text;
			bool filter = !string.IsNullOrEmpty(textToDraw);

			// With a valid camel-case filter and non-empty text, the painter receives the
			// upper-case mask instead of the typed text, and is told to highlight capitals when
			// there is no regex match.
			if (_Filter.CamelCaseFilter.IsValid && filter)
			{
				textToDraw = _Filter.CamelCaseFilter.UpperCaseMask;
				if (painter.MatchColl == null)
				{
					painter.HasUpperCaseMatch = true;
				}
			}
			painter.Draw(e.Graphics, e.Bounds, textToDraw, false, e.Node == tlSearchList.FocusedNode, filter);
		}

		void DrawAssemblyCell(CustomDrawNodeCellEventArgs e)
		{
			TreeListNode node = e.Node;
			if (node == null)
				return;

			SymbolInfo symbolInfo = node.Tag as SymbolInfo;
			if (symbolInfo == null)
				return;

			TreeListNodePainter painter = new TreeListNodePainter(this._UpperCaseNameLettersCache, node.GetValue(2) as string);
			painter.UseColorsFromAppearance(e.Appearance);
			painter.Draw(e.Graphics, e.Bounds, e.Node == tlSearchList.FocusedNode);
		}

		void DrawLocationCell(CustomDrawNodeCellEventArgs e)
		{
			TreeListNode node = e.Node;
			if (node == null)
				return;

			SymbolInfo symbolInfo = node.Tag as SymbolInfo;
			if (symbolInfo == null)
				return;

			TreeListNodePainter painter = new TreeListNodePainter(this._UpperCaseNameLettersCache, node.GetValue(1) as string);
			painter.UseColorsFromAppearance(e.Appearance);
			painter.Icons = _IconImages;
			painter.IconIndex = symbolInfo.LocationImageIndex;
			painter.Draw(e.Graphics, e.Bounds, e.Node == tlSearchList.FocusedNode);
		}

		void tlSearchList_DoubleClick(object sender, EventArgs e)
		{
			AcceptSelection();
		}

		void tlSearchList_KeyDown(object sender, KeyEventArgs e)
		{
			// Up on the first row returns focus to the search box instead of staying at the top of
			// the list.
			if (e.KeyCode == Keys.Up && tlSearchList.FocusedNode != null && tlSearchList.GetNodeIndex(tlSearchList.FocusedNode) == 0)
			{
				teSearch.Focus();
				return;
			}

			if (e.KeyCode == Keys.Return && tlSearchList.FocusedNode != null)
			{
				AcceptSelection();
				return;
			}
		}
		#endregion

		#region SymbolsSearchControl teSearch_TextChanged() handlers
		void teSearch_TextChanged(object sender, EventArgs e)
		{
			StartFilterThread();
		}

		void teSearch_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down)
			{
				tlSearchList.Focus();
				return;
			}
		}
		#endregion

		#region SymbolsSearchControl SymbolsSearchControl_KeyDown() handler
		void SymbolsSearchControl_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl combinations are checked first, so Ctrl with an arrow key is never forwarded as
			// navigation.
			if (e.Control)
			{
				HandleCtrlCombination(e);
				return;
			}

			if (AreNavigationKeys(e))
			{
				ForwardNavigationKeys(e);
				return;
			}
		}

		void HandleCtrlCombination(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.M:
					{
						// Changing Checked raises CheckedChanged, which restarts the filter;
						// suppressing the key press keeps the letter out of the search box.
						chkShowMembers.Checked = !chkShowMembers.Checked;
						e.SuppressKeyPress = true;
						return;
					}
				case Keys.T:
					{
						chkShowTypes.Checked = !chkShowTypes.Checked;
						e.SuppressKeyPress = true;
						return;
					}
			}
		}
		#endregion

		#region SymbolsSearchControl ForwardNavigationKeys() methods
		bool AreNavigationKeys(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
			}

			return false;
		}

		void MakeFocusedNodeVisible()
		{
			if (tlSearchList.FocusedNode != null)
				tlSearchList.MakeNodeVisible(tlSearchList.FocusedNode);
		}

		void ForwardNavigationKeys(KeyEventArgs e)
		{
			// Navigation keys are consumed here and applied to the list directly, so they work
			// while the search box has focus.
			e.SuppressKeyPress = true;
			tlSearchList.Focus();

			switch (e.KeyCode)
			{
				case Keys.Up:
					{
						tlSearchList.MovePrev();
						MakeFocusedNodeVisible();
						break;
					}
				case Keys.Down:
					{
						tlSearchList.MoveNext();
						MakeFocusedNodeVisible();
						break;
					}
				case Keys.PageUp:
					{
						MakeFocusedNodeVisible();
						// Paging moves the top row by one screen and focuses it: with row 30 on
						// top and 12 visible rows, PageDown puts row 42 on top and focuses it.
						tlSearchList.TopVisibleNodeIndex = tlSearchList.TopVisibleNodeIndex - tlSearchList.ViewInfo.VisibleRowCount;
						tlSearchList.FocusedNode = tlSearchList.GetNodeByVisibleIndex(tlSearchList.TopVisibleNodeIndex);
						break;
					}
				case Keys.PageDown:
					{
						MakeFocusedNodeVisible();
						tlSearchList.TopVisibleNodeIndex = tlSearchList.TopVisibleNodeIndex + tlSearchList.ViewInfo.VisibleRowCount;
						tlSearchList.FocusedNode = tlSearchList.GetNodeByVisibleIndex(tlSearchList.TopVisibleNodeIndex);
						break;
					}
				default:
					{
						e.SuppressKeyPress = false;
						break;
					}
			}
		}
		#endregion

		#region SymbolsSearchControl checkeds CheckedChanged event handler
		void CheckedChanged(object sender, EventArgs e)
		{
			StartFilterThread();
		}
		#endregion

		#region SymbolsSearchControl Update() method
		void ClearSymbols()
		{
			// Clearing under the lock keeps a running worker from seeing the list emptied part way
			// through its loop.
			lock (_SyncObj)
			{
				if (_Symbols != null)
				{
					_Symbols.Clear();
					_Symbols = null;
				}

				_UpperCaseNameLettersCache = null;
				_UpperCaseFullNameLettersCache = null;
			}
		}

		public void Update()
		{
			ClearSymbols();

			// When hidden, the reload waits until the next StartFilterThread, for example from
			// Show.
			if (this.Visible)
			{
				StartFilterThread();
			}
		}
		#endregion

		#region SymbolsSearchControl Show() method
		public void Show(ISearchInitiator searchInitiator)
		{
			// The initiator is stored before the search starts because UpdateSymbols calls it when
			// the symbol list is null.
			_Initiator = searchInitiator;

			this.StartFilterThread();
			this.Show();
			teSearch.Focus();
		}
		#endregion

		#region SymbolsSearchControl Hide() method
		public void Hide_()
		{
			// A worker still matching is aborted before its state is released; a worker in any
			// other state is left alone.
			if (_WorkerThread != null && _WorkerThread.ThreadState == System.Threading.ThreadState.Running)
				_WorkerThread.Abort();

			lock (_SyncObj)
			{
				if (_Symbols != null)
				{
					_Symbols.Clear();
					_Symbols = null;
				}

				this._UpperCaseNameLettersCache = null;
				this._UpperCaseFullNameLettersCache = null;
				this._Symbols = null;
			}
			tlSearchList.ClearNodes();
			
			this.Hide();
		}
		#endregion

		#region SymbolsSearchControl panelControl3_CloseButtonClicked() handler
		private void panelControl3_CloseButtonClicked(object sender, EventArgs e)
		{
			// The close button goes through Hide_, which also drops the symbols and clears the
			// list, unlike accepting a row.
			this.Hide_();
		}
		#endregion

	}
	#endregion
}
