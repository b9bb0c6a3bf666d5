/*
 * Cancelable mouse event data whose position, button, click count and wheel delta are fixed at
 * construction; Cancel starts false.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Win32
{
	public class MouseEventArgs : CancelEventArgs
	{
		public MouseEventArgs()
		{
			Clicks = 0;
			Delta = 0;
			X = 0.0;
			Y = 0.0;
			Button = System.Windows.Forms.MouseButtons.None;
			Cancel = false;
		}
		public MouseEventArgs(MouseButtons button, int clicks, int delta, double x, double y)
		{
			Button = button;
			Clicks = clicks;
			Delta = delta;
			X = x;
			Y = y;
			Cancel = false;
		}
		public int Clicks { get; }
		public int Delta { get; }

		/// <summary>
		/// Doubled braces are literal, so X 1.5, Y 2, Left, delta 0 and one click give "{(1.5, 2)
		/// Button = Left, Delta = 0, Clicks = 1}".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{{{0}}}", string.Format("({0}, {1}) Button = {2}, Delta = {3}, Clicks = {4}", X, Y, Button, Delta, Clicks));
		}
		public double X { get; }
		public double Y { get; }
		public MouseButtons Button { get; }
	}
}
