using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// Shows a description as a hint below the mouse in a control (a tool tip wrapped to
	/// HintWindowWidth, up for HintDisplayTime milliseconds). The control and the mouse position
	/// come from HandleMouseMove; moving the mouse away from where the hint opened hides it.
	/// </summary>
	public class DescriptionHintController : IDisposable {
		readonly ToolTip _ToolTip = new ToolTip();
		Control _Control;
		Point _MousePosition;
		Point _HintPosition;
		bool _HintIsShown;
		bool _ShowHint = true;
		int _HintDisplayTime = 5000;
		int _HintWindowWidth = 300;

		/// <summary>
		/// The text broken at spaces into lines no wider than maxWidth pixels in the font; a word
		/// wider than that stands on a line of its own. Line breaks in the text are kept.
		/// </summary>
		public static string WrapText(string text, Font font, int maxWidth) {
			if (string.IsNullOrEmpty(text))
				return string.Empty;
			StringBuilder result = new StringBuilder();
			foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n')) {
				if (result.Length > 0)
					result.Append(Environment.NewLine);
				string line = string.Empty;
				foreach (string word in paragraph.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
					string candidate = line.Length == 0 ? word : line + " " + word;
					if (line.Length > 0 && TextRenderer.MeasureText(candidate, font).Width > maxWidth) {
						result.Append(line).Append(Environment.NewLine);
						line = word;
					}
					else
						line = candidate;
				}
				result.Append(line);
			}
			return result.ToString();
		}

		public void InitiateHint(string description) {
			if (!_ShowHint || _Control == null || _Control.IsDisposed || string.IsNullOrEmpty(description))
				return;
			string text = WrapText(description, _Control.Font, _HintWindowWidth);
			_HintPosition = _MousePosition;
			_ToolTip.Show(text, _Control, _MousePosition.X, _MousePosition.Y + Cursor.Current.Size.Height, _HintDisplayTime);
			_HintIsShown = true;
		}
		public void HideHint() {
			if (_Control != null && !_Control.IsDisposed)
				_ToolTip.Hide(_Control);
			_HintIsShown = false;
		}
		public void HandleMouseMove(Control control, MouseEventArgs e) {
			if (_Control != control && _HintIsShown)
				HideHint();
			_Control = control;
			_MousePosition = e.Location;
			if (_HintIsShown && (Math.Abs(e.X - _HintPosition.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - _HintPosition.Y) > SystemInformation.DragSize.Height))
				HideHint();
		}
		public void Dispose() {
			_ToolTip.Dispose();
		}

		public bool ShowHint {
			get { return _ShowHint; }
			set {
				_ShowHint = value;
				if (!value)
					HideHint();
			}
		}
		public bool HintIsShown { get { return _HintIsShown; } }
		/// <summary>Milliseconds the hint stays up.</summary>
		public int HintDisplayTime {
			get { return _HintDisplayTime; }
			set { _HintDisplayTime = value; }
		}
		/// <summary>The widest a line of the hint may be, in pixels.</summary>
		public int HintWindowWidth {
			get { return _HintWindowWidth; }
			set { _HintWindowWidth = value; }
		}
	}
}
