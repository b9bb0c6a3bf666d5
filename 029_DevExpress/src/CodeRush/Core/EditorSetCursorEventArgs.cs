/*
 * Describes a set-cursor request in a text view: the hit-test code and the window message, plus
 * the mouse position and buttons sampled when the values are set. Handlers can raise the Cancel
 * flag.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class EditorSetCursorEventArgs : EditorEventArgs
	{
		private HitTestCode _Code;
		private WindowMessage _Message;
		private int _X;
		private int _Y;
		private MouseButtons _Buttons;
		private bool _Cancel;
		/// <summary>
		/// Gives neutral defaults without touching the base view fields.
		/// </summary>
		internal EditorSetCursorEventArgs()
		{
			_Code = HitTestCode.HTNOWHERE;
			_Message = WindowMessage.None;
			_X = 0;
			_Y = 0;
			_Buttons = MouseButtons.None;
			_Cancel = false;
		}
		internal EditorSetCursorEventArgs(TextView aTextView, HitTestCode aCode, WindowMessage aMessage)
		{
			SetValues(aTextView, aCode, aMessage);
		}
		internal void SetValues(TextView textView, HitTestCode aCode, WindowMessage aMessage)
		{
			base.SetValues(textView);
			_Code = aCode;
			_Message = aMessage;
			// Reads the screen mouse position at the moment SetValues runs and converts it to the
			// view's client coordinates.
			System.Drawing.Point Location = textView.ToClientPoint(Control.MousePosition);
			_X = Location.X;
			_Y = Location.Y;
			_Buttons = Control.MouseButtons;
			// Cancel starts false on every refill.
			_Cancel = false;
		}
		public HitTestCode Code { get { return _Code; } }
		public WindowMessage Message { get { return _Message; } }
		public int X {get { return _X; }}
		public int Y {get { return _Y; }}
		public MouseButtons Buttons { get { return _Buttons; } }
		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
	}
}
