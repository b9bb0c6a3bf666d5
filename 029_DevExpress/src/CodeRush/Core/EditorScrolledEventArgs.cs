/*
 * Reports a text view scroll as the bar that moved and the distance in pixels. The bar comes
 * either from a WinForms ScrollBars value or from a native scroll bar constant that is mapped onto
 * ScrollBars.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class EditorScrolledEventArgs : EditorEventArgs
	{
		private ScrollBars _Bar;
		private int _Pixels;

		public EditorScrolledEventArgs()
		{
			ClearValues();
		}
		public EditorScrolledEventArgs(TextView view, ScrollBars bar, int pixels)
		{
			SetValues(view, bar, pixels);
		}
		public EditorScrolledEventArgs(TextView view, ScrollBarConstants bar, int pixels)
		{
			SetValues(view, bar, pixels);
		}
		/// <summary>
		/// Resets to no bar and zero pixels after the base view fields are cleared.
		/// </summary>
		protected internal override void ClearValues()
		{
			base.ClearValues();
			_Bar = ScrollBars.None;
			_Pixels = 0;
		}
		protected internal void SetValues(TextView view, ScrollBars bar, int pixels)
		{
			base.SetValues(view);
			_Bar = bar;
			_Pixels = pixels;
		}
		internal void SetValues(TextView view, ScrollBarConstants bar, int pixels)
		{
			base.SetValues(view);
			// Only the three listed constants are mapped; any other value leaves Bar as it was,
			// which on a fresh instance is ScrollBars.None.
			switch(bar)
			{
				case ScrollBarConstants.SB_HORZ:
					_Bar = ScrollBars.Horizontal;
					break;
				case ScrollBarConstants.SB_VERT:
					_Bar = ScrollBars.Vertical;
					break;
				case ScrollBarConstants.SB_BOTH:
					_Bar = ScrollBars.Both;
					break;
			}
			_Pixels = pixels;
		}
		/// <summary>
		/// Example: a vertical scroll of 15 pixels prints "{Bar = Vertical, Pixels = 15}".
		/// </summary>
		public override string ToString()
		{
			return "{"+string.Format("Bar = {0}, Pixels = {1}", Bar, Pixels)+"}";
		}
		public ScrollBars Bar { get { return _Bar; } }
		public int Pixels { get { return _Pixels; } }
	}
}
