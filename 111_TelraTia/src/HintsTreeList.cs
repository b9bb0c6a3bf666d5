using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace TelraTia {
	/// <summary>
	/// The hints of a hint manager as a tree: a node for each feature group, under it a node for
	/// each of its hints (the node's Tag is the FeatureGroup or the HintStats). Checking a node turns
	/// its group or hint on or off; focusing one raises UpdateHintDetails.
	/// </summary>
	public class HintsTreeList : UserControl {
		readonly TreeList _TreeList = new TreeList();

		public HintsTreeList() {
			_TreeList.Dock = DockStyle.Fill;
			_TreeList.OptionsView.ShowColumns = false;
			_TreeList.OptionsView.ShowIndicator = false;
			_TreeList.OptionsView.ShowCheckBoxes = true;
			_TreeList.OptionsBehavior.Editable = false;
			TreeListColumn name = _TreeList.Columns.Add();
			name.Caption = "Hint";
			name.VisibleIndex = 0;
			_TreeList.FocusedNodeChanged += delegate(object sender, FocusedNodeChangedEventArgs e) { OnUpdateHintDetails(e.Node); };
			_TreeList.AfterCheckNode += delegate(object sender, NodeEventArgs e) { SetEnabled(e.Node); };
			Controls.Add(_TreeList);
		}

		public event UpdateHintDetailsEventHandler UpdateHintDetails;

		public TreeList TreeList {
			get { return _TreeList; }
		}

		/// <summary>The hint or group of the focused node: a HintStats, a FeatureGroup, or null.</summary>
		public object FocusedItem {
			get { return _TreeList.FocusedNode == null ? null : _TreeList.FocusedNode.Tag; }
		}

		public void LoadHints(FeatureHintManager hintManager) {
			_TreeList.BeginUnboundLoad();
			try {
				_TreeList.Nodes.Clear();
				foreach (FeatureGroup group in hintManager) {
					TreeListNode groupNode = _TreeList.AppendNode(new object[] { group.Name }, null, group);
					groupNode.Checked = group.Enabled;
					for (int i = 0; i < group.Count; i++) {
						TreeListNode hintNode = _TreeList.AppendNode(new object[] { group[i].Name }, groupNode, group[i]);
						hintNode.Checked = group[i].Enabled;
					}
					groupNode.Expanded = true;
				}
			}
			finally {
				_TreeList.EndUnboundLoad();
			}
			_TreeList.FocusedNode = _TreeList.Nodes.FirstNode;
			OnUpdateHintDetails(_TreeList.FocusedNode);
		}

		void SetEnabled(TreeListNode node) {
			FeatureGroup group = node.Tag as FeatureGroup;
			if (group != null)
				group.Enabled = node.Checked;
			HintStats stats = node.Tag as HintStats;
			if (stats != null)
				stats.Enabled = node.Checked;
			if (node == _TreeList.FocusedNode)
				OnUpdateHintDetails(node);
		}

		void OnUpdateHintDetails(TreeListNode node) {
			if (UpdateHintDetails != null && node != null)
				UpdateHintDetails(this, node);
		}
	}
}
