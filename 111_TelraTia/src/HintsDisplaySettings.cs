using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace TelraTia {
	/// <summary>
	/// The display settings of the hint or group focused in a HintsTreeList: whether it shows, and
	/// for a hint how often (a display limit, none when zero, counted per session or for good) and
	/// how often its feature was used. A change by the user raises DisplayOptionsChanged.
	/// </summary>
	public class HintsDisplaySettings : UserControl {
		readonly CheckEdit _Enabled = new CheckEdit();
		readonly LabelControl _DisplayLimitLabel = new LabelControl();
		readonly SpinEdit _DisplayLimit = new SpinEdit();
		readonly CheckEdit _PerSession = new CheckEdit();
		readonly LabelControl _ExecutionCount = new LabelControl();
		bool _Updating;

		public HintsDisplaySettings() {
			_Enabled.Name = "chkShowHint";
			_Enabled.Properties.Caption = "Show this hint";
			_Enabled.Bounds = new Rectangle(4, 4, 240, 18);
			_DisplayLimitLabel.Text = "Display limit (0: no limit):";
			_DisplayLimitLabel.Bounds = new Rectangle(4, 32, 150, 18);
			_DisplayLimit.Name = "edtDisplayLimit";
			_DisplayLimit.Properties.MinValue = 0;
			_DisplayLimit.Properties.MaxValue = 1000;
			_DisplayLimit.Bounds = new Rectangle(160, 30, 64, 20);
			_PerSession.Name = "chkPerSession";
			_PerSession.Properties.Caption = "Count displays per session";
			_PerSession.Bounds = new Rectangle(4, 58, 240, 18);
			_ExecutionCount.Name = "lblExecutionCount";
			_ExecutionCount.Bounds = new Rectangle(4, 86, 240, 18);
			Controls.AddRange(new Control[] { _Enabled, _DisplayLimitLabel, _DisplayLimit, _PerSession, _ExecutionCount });
			_Enabled.CheckedChanged += OnDisplayOptionsChanged;
			_DisplayLimit.EditValueChanged += OnDisplayOptionsChanged;
			_PerSession.CheckedChanged += OnDisplayOptionsChanged;
		}

		public event EventHandler DisplayOptionsChanged;

		void OnDisplayOptionsChanged(object sender, EventArgs e) {
			if (!_Updating && DisplayOptionsChanged != null)
				DisplayOptionsChanged(this, EventArgs.Empty);
		}

		/// <summary>Shows the settings of the node's hint or group; a group has only its on/off switch.</summary>
		public void UpdateHintDetails(HintsTreeList hintsTreeList, TreeListNode node) {
			_Updating = true;
			try {
				HintStats stats = node == null ? null : node.Tag as HintStats;
				FeatureGroup group = node == null ? null : node.Tag as FeatureGroup;
				_Enabled.Checked = stats != null ? stats.Enabled : group != null && group.Enabled;
				_DisplayLimit.Value = stats == null ? 0 : stats.DisplayLimit;
				_PerSession.Checked = stats != null && stats.PerSessionDisplayLimits;
				_ExecutionCount.Text = stats == null ? string.Empty : string.Format("Feature used {0} times", stats.ExecutionCount);
				_DisplayLimit.Enabled = _PerSession.Enabled = stats != null;
			}
			finally {
				_Updating = false;
			}
		}

		/// <summary>Writes the settings shown into the focused hint or group of the tree, and its check box.</summary>
		public void TransferControlsToHintStats(HintsTreeList hintsTreeList) {
			TreeListNode node = hintsTreeList.TreeList.FocusedNode;
			if (node == null)
				return;
			HintStats stats = node.Tag as HintStats;
			if (stats != null) {
				stats.Enabled = _Enabled.Checked;
				stats.DisplayLimit = Convert.ToInt32(_DisplayLimit.Value);
				stats.PerSessionDisplayLimits = _PerSession.Checked;
			}
			FeatureGroup group = node.Tag as FeatureGroup;
			if (group != null)
				group.Enabled = _Enabled.Checked;
			_Updating = true;
			try {
				node.Checked = _Enabled.Checked;
			}
			finally {
				_Updating = false;
			}
		}
	}
}
