/*
 * Holds action links and returns them as controls styled with 9pt Arial and left and top margins
 * of 10 and 5.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI {
	internal class SuppressionScopeLinks : IActionControls {
		const int INT_XMargin = 10;
		const int INT_YMargin = 5;
		const string STR_FontName = "Arial";

		List<ActionLink> _Links;
		public SuppressionScopeLinks() {
			_Links = new List<ActionLink>();
		}

		#region IActionControls members
		public List<ActionLink> Links {
			get { return _Links; }
		}
		#endregion

		public IEnumerable<Control> GetControls() {
			List<Control> result = new List<Control>();
			// One Font instance is shared by every link styled in this call.
			Font font = new Font(STR_FontName, 9f);
			foreach (ActionLink actionLink in Links) {
				actionLink.Font = font;
				// Each link keeps its own right margin, and its bottom margin is reset to 0.
				actionLink.Margin = new Padding(INT_XMargin, INT_YMargin, actionLink.Margin.Right, 0);
				result.Add(actionLink);
			}
			return result;
		}
	}
}
