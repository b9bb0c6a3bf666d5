using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.PlugInCore
{
	/// <summary>
	/// The big hint component a plug-in drops on its surface. Beside what BigHintBase shows, one
	/// shown hint at a time can be stuck to a text view: it then keeps its place beside the text
	/// while the view scrolls.
	/// </summary>
	[Designer(typeof(BigHintDesigner)), ToolboxItem(true)]
	public partial class BigHint : BigHintBase, ISupportInitialize
	{
		MessageHintBase _StuckHint;
		TextView _StuckView;
		Point _StuckLocation;
		int _StuckTopLine;
		int _StuckLeftPixels;

		public BigHint()
		{
		}
		public BigHint(IContainer container)
		{
			container.Add(this);
		}

		/// <summary>
		/// The designer brackets the hint's properties with these; the hint reads them only when it
		/// is shown, so it has nothing to do here.
		/// </summary>
		void ISupportInitialize.BeginInit()
		{
		}
		void ISupportInitialize.EndInit()
		{
		}

		/// <summary>
		/// Sticks the hint at the screen location to the view. A hint stuck before is unstuck first.
		/// </summary>
		public void StickToTextView(MessageHintBase hint, TextView view, Point location)
		{
			UnstickFromTextView();
			if (hint == null || view == null)
				return;
			_StuckHint = hint;
			_StuckView = view;
			_StuckLocation = location;
			_StuckTopLine = view.VerticalScrollPosition;
			_StuckLeftPixels = view.HorizontalScrollPosition;
			EventNexus.EditorScrolled += ehEditorScrolled;
		}
		public void UnstickFromTextView()
		{
			if (_StuckHint == null)
				return;
			EventNexus.EditorScrolled -= ehEditorScrolled;
			_StuckHint = null;
			_StuckView = null;
		}
		/// <summary>
		/// Moves the stuck hint by as many pixels as the text moved since it was stuck: a line
		/// height per display line scrolled down moves it up, and so on.
		/// </summary>
		void ehEditorScrolled(EditorScrolledEventArgs ea)
		{
			if (_StuckHint == null || ea.TextView != _StuckView)
				return;
			if (_StuckHint.IsDisposed)
			{
				UnstickFromTextView();
				return;
			}
			int dy = (_StuckTopLine - _StuckView.VerticalScrollPosition) * _StuckView.LineHeight;
			int dx = _StuckLeftPixels - _StuckView.HorizontalScrollPosition;
			_StuckHint.Location = new Point(_StuckLocation.X + dx, _StuckLocation.Y + dy);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				UnstickFromTextView();
			base.Dispose(disposing);
		}

		[Browsable(false)]
		public MessageHintBase StuckHint
		{
			get { return _StuckHint; }
		}
		[Browsable(false)]
		public bool IsHintStuck
		{
			get { return _StuckHint != null; }
		}
	}
}
