// The References window's event handlers and timers, which its designer (ReferencesWindow.Designer.cs) wires: they work
// on what the designer gives each control and what the window's other parts call.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTab;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_References
{
	public partial class ReferencesWindow
	{
		#region Timers
		static void RestartTimer(System.Windows.Forms.Timer timer)
		{
			timer.Enabled = false;
			timer.Enabled = true;
		}

		/// <summary>Live sync searches once the caret rests for the timer's interval.</summary>
		void ResetUpdateViewTimer()
		{
			RestartTimer(tmrUpdateView);
		}

		void ResetUpdateCodeViewTimer()
		{
			RestartTimer(tmrUpdateCodeView);
		}

		void ResetUpdateSplitterTimer()
		{
			RestartTimer(tmrUpdateSplitter);
		}

		/// <summary>A new timer with the handler and interval of one that is dropped (disabled, unhooked, disposed).</summary>
		System.Windows.Forms.Timer RecreateTimer(EventHandler tick, int interval)
		{
			System.Windows.Forms.Timer old = tmrCalculateColumnWidth;
			old.Enabled = false;
			old.Tick -= tick;
			old.Dispose();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer(components);
			timer.Interval = interval;
			timer.Tick += tick;
			return timer;
		}

		void tmrUpdateView_Tick(object sender, EventArgs e)
		{
			tmrUpdateView.Enabled = false;
			if (!_SearchOnIdle || _WaitingForBackgroundParse)
				return;
			try
			{
				ShowReferences();
			}
			catch (Exception ex)
			{
				DevExpress.CodeRush.Diagnostics.General.Log.SendException(ex);
			}
		}

		void tmrUpdateCodeView_Tick(object sender, EventArgs e)
		{
			tmrUpdateCodeView.Enabled = false;
			ShowReferenceInCodeView(tlReferences.FocusedNode);
		}

		void tmrUpdateSplitter_Tick(object sender, EventArgs e)
		{
			tmrUpdateSplitter.Enabled = false;
			if (pnlCodePreview.Visible)
				SplitterPercentage = _LastSplitterPercentage;
		}

		void tmrCalculateColumnWidth_Tick(object sender, EventArgs e)
		{
			tmrCalculateColumnWidth.Enabled = false;
			CalculateColumnWidth();
		}
		#endregion

		#region Core events
		void events_DocumentActivated(DocumentEventArgs ea)
		{
			// Another document brings another element under the caret: live sync looks again.
			if (_LiveSyncActive && _SearchOnIdle && !_WaitingForBackgroundParse)
				ResetUpdateViewTimer();
		}

		void events_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// The shortcut page may have bound or unbound the window's actions.
			RebuildShortcutHints();
		}

		void ehVSThemeChanged(object sender, EventArgs e)
		{
			ColorsChanged();
			InvalidateDisplayElements();
		}

		/// <summary>The tool bar's hints name the keys bound to the window's actions.</summary>
		void RebuildShortcutHints()
		{
			btnLiveSyncToggle.Hint = STR_LiveSyncHint + " " + GetKeyPhrase(STR_PressToToggleCommandModeAndLiveSync, "ReferencesToggleLiveSync");
			btnRefresh.Hint = STR_RefreshesTheReferencesInTheView + ". " + GetKeyPhrase(STR_PressToShowReferencesForTheActiveIdentifier, STR_ShowReferencesAction);
		}
		#endregion

		#region Tool bar
		void CmbSortBy_EditValueChanged(object sender, EventArgs e)
		{
			GroupingOption = (CmbSortBy.EditValue as string) == STR_GroupByUsage ? GroupingOption.ByUsage : GroupingOption.ByLocation;
			SaveSettings();
		}

		/// <summary>"++": taller rows, by a factor of DBL_LineHeightScaleFactor up to DBL_MaxLineHeightScale.</summary>
		void barButtonItem3_ItemClick(object sender, ItemClickEventArgs e)
		{
			ScaleLineHeight(DBL_LineHeightScaleFactor);
		}

		/// <summary>"--": shorter rows, down to DBL_MinLineHeightScale.</summary>
		void barButtonItem4_ItemClick(object sender, ItemClickEventArgs e)
		{
			ScaleLineHeight(1 / DBL_LineHeightScaleFactor);
		}

		void ScaleLineHeight(double factor)
		{
			_LineHeightScale = Math.Max(DBL_MinLineHeightScale, Math.Min(DBL_MaxLineHeightScale, _LineHeightScale * factor));
			InvalidateDisplayElements();
		}

		void btnShowLines_DownChanged(object sender, ItemClickEventArgs e)
		{
			SetTreeListOptions();
			SaveSettings();
		}

		void btnVisualize_DownChanged(object sender, ItemClickEventArgs e)
		{
			SaveSettings();
		}

		void btnDistinguishTypesAndConstructors_DownChanged(object sender, ItemClickEventArgs e)
		{
			if (_LoadingSettings)
				return;
			SaveSettings();
			// The filter applies to a new search: the shown declaration is searched again.
			if (_LastDeclaration != null)
				ForceShowReferences();
		}

		/// <summary>Keeps the results shown now on a tab of their own, which the tree goes back to when the tab is picked.</summary>
		void btnSnapshot_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (!ReferencesExist)
				return;
			XtraTabPage page = new XtraTabPage();
			page.Text = Title;
			page.Tag = _References;
			tbsSnapshots.TabPages.Add(page);
			tbsSnapshots.SelectedTabPage = page;
			tbsSnapshots.Visible = true;
		}

		void tbsSnapshots_CloseButtonClick(object sender, EventArgs e)
		{
			XtraTabPage page = tbsSnapshots.SelectedTabPage;
			if (page != null)
				tbsSnapshots.TabPages.Remove(page);
			if (tbsSnapshots.TabPages.Count == 0)
				tbsSnapshots.Visible = false;
		}
		#endregion

		#region Tree and code view
		void tlReferences_DoubleClick(object sender, EventArgs e)
		{
			OpenFileForFocusedNode();
		}

		void codeView1_DoubleClick(object sender, EventArgs e)
		{
			OpenFileForFocusedNode();
		}

		/// <summary>The focused row's indicator is drawn paler while the tree has no focus.</summary>
		void tlReferences_EnterOrLeave(object sender, EventArgs e)
		{
			tlReferences.Invalidate();
		}

		void tlReferences_TopVisibleNodeIndexChanged(object sender, EventArgs e)
		{
			// The column is as wide as the widest visible row.
			NeedToCalculateColumnWidth = true;
		}

		/// <summary>Opens the reference's file in the editor and selects the reference's name there.</summary>
		void OpenFileForNode(TreeListNode node)
		{
			NodeInfo nodeInfo = GetNodeInfo(node);
			if (nodeInfo == null || nodeInfo.Element == null)
				return;
			string fileName = GetElementFileName(nodeInfo.Element);
			if (string.IsNullOrEmpty(fileName))
				return;
			CodeRush.File.Activate(fileName);
			TextView view = CodeRush.TextViews.Active;
			if (view == null || nodeInfo.Element.NameRanges.Count == 0)
				return;
			_JustSelectedReferenceInEditor = true;
			view.Select(NodeInfo.GetReferenceNameRange(nodeInfo.Element), true);
		}
		#endregion

		#region Tree's context menu
		void mnuTreeList_Popup(object sender, EventArgs e)
		{
			TreeListNode node = tlReferences.FocusedNode;
			itmCollapseChildren.Enabled = node != null && node.HasChildren;
			bool hasNodes = tlReferences.Nodes.Count > 0;
			itmCollapseAll.Enabled = hasNodes;
			itmExpandAll.Enabled = hasNodes;
		}

		void itmCollapseAll_Click(object sender, EventArgs e)
		{
			tlReferences.CollapseAll();
		}

		void itmExpandAll_Click(object sender, EventArgs e)
		{
			tlReferences.ExpandAll();
		}

		void itmCollapseChildren_Click(object sender, EventArgs e)
		{
			TreeListNode node = tlReferences.FocusedNode;
			if (node == null)
				return;
			foreach (TreeListNode child in node.Nodes)
				child.CollapseAll();
		}

		void itmLayout_Popup(object sender, EventArgs e)
		{
			itmPortrait.Checked = btnPortrait.Down;
			itmLandscape.Checked = btnLandscape.Down;
			itmReferencesOnly.Checked = btnReferencesOnly.Down;
		}

		// The menu's layouts press the tool bar's buttons of one group, whose handler applies and saves the layout.
		void itmPortrait_Click(object sender, EventArgs e)
		{
			btnPortrait.Down = true;
		}

		void itmLandscape_Click(object sender, EventArgs e)
		{
			btnLandscape.Down = true;
		}

		void itmReferencesOnly_Click(object sender, EventArgs e)
		{
			btnReferencesOnly.Down = true;
		}

		/// <summary>Picks the colour that outlines the selected reference.</summary>
		void itmReferenceColor_Click(object sender, EventArgs e)
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				dialog.Color = _RowHighlightColor;
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				_RowHighlightColor = dialog.Color;
			}
			SaveSettings();
			tlReferences.Invalidate();
		}
		#endregion

		#region Tool tips
		/// <summary>A row's tool tip: its whole text (rows are cut at the window's edge), and for a grouping row its summary.</summary>
		void tipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			if (e.SelectedControl != tlReferences)
				return;
			TreeListNode node = tlReferences.ViewInfo.GetHitTest(e.ControlMousePosition).Node;
			NodeInfo nodeInfo = GetNodeInfo(node);
			if (nodeInfo == null)
				return;
			string text = nodeInfo.IsReference ? GetPositionText(nodeInfo) + " " + nodeInfo.Text.Trim() : nodeInfo.Text;
			if (!string.IsNullOrEmpty(nodeInfo.Summary))
				text += " " + nodeInfo.Summary;
			e.Info = new ToolTipControlInfo(node, text);
		}

		void tipController_BeforeShow(object sender, ToolTipControllerShowEventArgs e)
		{
			TreeListNode node = e.SelectedObject as TreeListNode;
			NodeInfo nodeInfo = GetNodeInfo(node);
			if (nodeInfo == null || nodeInfo.Element == null)
				return;
			e.ImageList = CodeRush.Resources.SourceModelImages;
			e.ImageIndex = nodeInfo.ImageIndex;
		}
		#endregion
	}
}
