/*
 * Converts WPF mouse events into the Windows Forms MouseEventArgs shape and wraps them in editor
 * event args tied to a host TextView. When no view is given, the host's active text view is used.
 * The pointer position is measured relative to the active view's WPF visual element and stays
 * (0,0) when that element cannot be resolved.
 */
using DevExpress.CodeRush.Core;
using System.Windows.Input;
using System.Windows.Forms;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Text;

namespace DevExpress.ZenmeRix.MefComponents.Helpers {
	public class EventArgsConverter {
		public static EditorMouseEventArgs GetEditorMouseEventArgs(System.Windows.Input.MouseEventArgs e) {
		  return GetEditorMouseEventArgs(null, e);
		}
		public static EditorMouseEventArgs GetEditorMouseEventArgs(TextView view, System.Windows.Input.MouseEventArgs e) {
			if(view == null)
				view = ActiveTextView;
			EditorMouseEventArgs result = new EditorMouseEventArgs(view, ConvertMouseEventArgs(e));
			return result;
		}
		public static EditorEventArgs GetEditorEventArgs() {
			return new EditorEventArgs(ActiveTextView);
		}
		/// <summary>
		/// Button events report only the changed button and its click count; other mouse events
		/// report every pressed button as a flag set with zero clicks.
		/// </summary>
		static System.Windows.Forms.MouseEventArgs ConvertMouseEventArgs(System.Windows.Input.MouseEventArgs e) {
			MouseButtons mouseButtons = MouseButtons.None;
			int clicks = 0;
			MouseButtonEventArgs mbe = e as MouseButtonEventArgs;
			if(mbe != null) {
				if(mbe.ChangedButton == MouseButton.Left)
					mouseButtons = MouseButtons.Left;
				else if(mbe.ChangedButton == MouseButton.Right)
					mouseButtons = MouseButtons.Right;
				else if(mbe.ChangedButton == MouseButton.Middle)
					mouseButtons = MouseButtons.Middle;
				else if(mbe.ChangedButton == MouseButton.XButton1)
					mouseButtons = MouseButtons.XButton1;
				else if(mbe.ChangedButton == MouseButton.XButton2)
					mouseButtons = MouseButtons.XButton2;
				clicks = mbe.ClickCount;
			} else {
				// Builds a combined mask; for example, holding left and right gives Left | Right.
				mouseButtons = e.RightButton == MouseButtonState.Pressed ? MouseButtons.Right : MouseButtons.None;
				if(e.LeftButton == MouseButtonState.Pressed)
					mouseButtons |= MouseButtons.Left;
				if(e.MiddleButton == MouseButtonState.Pressed)
					mouseButtons |= MouseButtons.Middle;
				if(e.XButton1 == MouseButtonState.Pressed)
					mouseButtons |= MouseButtons.XButton1;
				if(e.XButton2 == MouseButtonState.Pressed)
					mouseButtons |= MouseButtons.XButton2;
			}
			System.Windows.Point position = new System.Windows.Point();
			// Uses the active view here even when GetEditorMouseEventArgs was given another view,
			// so coordinates are always relative to the active view's element.
			IWpfTextView textView = TextViewServices.GetTextView(ActiveTextView);
			if(textView != null && textView.VisualElement != null) {
				position = e.GetPosition(textView.VisualElement);
			}
			// Coordinates are truncated to int, and the wheel delta is always zero.
			return new System.Windows.Forms.MouseEventArgs(mouseButtons, clicks, (int)position.X, (int)position.Y, 0);
		}
		static TextView ActiveTextView {
			get {
				// Returns null while the host's view collection is unavailable, which leaves the
				// resulting event args with no view.
				if(DevExpress.CodeRush.Core.CodeRush.TextViews == null)
					return null;
				return DevExpress.CodeRush.Core.CodeRush.TextViews.Active;
			}
		}
	}
}
