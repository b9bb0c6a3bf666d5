/*
 * Tooltip hint that shows a project's name just below and to the right of the mouse cursor.
 * ShowHint creates the tooltip and Close hides and drops it. Bounds and Opacity report neutral
 * values unless the tooltip exists and is visible.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Utils.Win;

namespace CR_CodeIssueUI {
	class ProjectHint : ICodeIssueHint {
		private const int HintXOffset = 11;
		private const int HintYOffset = 16;

		private ToolTipWindow _ToolTip;
		private string _ProjectName;

		public ProjectHint(ProjectElement project) {
			_ProjectName = project.Name;
		}
		public void ShowHint(TextView view) {
			_ToolTip = new ToolTipWindow();
			_ToolTip.ToolTip = _ProjectName;
			Point hintPoint = GetLocation(System.Windows.Forms.Cursor.Position);
			// The active point is offset again from the hint point. For example, a cursor at
			// (100,100) gives a hint point of (111,116) and an active point of (122,132).
			Point activePoint = GetLocation(hintPoint);
			_ToolTip.ShowTip(hintPoint, activePoint);
		}
		Point GetLocation(Point source) {
			source.Offset(HintXOffset, HintYOffset);
			return source;
		}
		public void Close() {
			if (_ToolTip != null){
				_ToolTip.HideTip();
				_ToolTip = null;
			}
			_ProjectName = null;
		}
		public bool IsActive {
			get { return _ToolTip != null && _ToolTip.Visible; }
		}
		public Rectangle Bounds {
			get {
				if (!IsActive)
					return Rectangle.Empty;
				return _ToolTip.Bounds;
			}
		}
		public double Opacity {
			get {
				if (!IsActive)
					return 0.0;
				return _ToolTip.Opacity;
			}
			set {
				if (!IsActive)
					return;
				_ToolTip.Opacity = value;
			}
		}
	}
}
