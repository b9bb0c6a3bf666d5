/*
 * Event data for drawing a cell: the Graphics to paint on, plus a StopAnimation flag that handlers
 * may set.
 */
using System;
using System.Drawing;

namespace DevExpress.CodeRush.PlugInCore
{
	public class DrawCellEventArgs : EventArgs
	{
		public DrawCellEventArgs()
			: base()
		{ }

		/// <summary>
		/// Clears StopAnimation so a reused instance starts each draw unstopped.
		/// </summary>
		internal void SetValues(Graphics graphics)
		{
			_StopAnimation = false;
			_Graphics = graphics;
		}

		private Graphics _Graphics;
		public Graphics Graphics
		{
			get { return _Graphics; }
		}

		private bool _StopAnimation = false;
		public bool StopAnimation
		{
			get { return _StopAnimation; }
			set { _StopAnimation = value; }
		}
	}
}
