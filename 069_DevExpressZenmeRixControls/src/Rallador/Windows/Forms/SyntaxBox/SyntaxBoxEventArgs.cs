using System;
using DevExpress.ZenmeRix.Controls.Rallador.SourceCode;
using System.Windows.Forms;
using System.Drawing;
namespace DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms.SyntaxBox
{
    /// <summary>
    /// Event arguments used with cut, paste and copy events.
    /// </summary>
    public class CopyEventArgs : EventArgs
    {
        private string _Text;
        /// <summary>
        /// Construct a new event arguments object
        /// </summary>
        public CopyEventArgs()
        {
            // Default construction gives Text an empty string, not null, so handlers can read it
            // without a null check.
            ClearValues();
        }
        /// <summary>
        /// Construct a new event argument object with a supplied text value.
        /// </summary>
        public CopyEventArgs(string text)
        {
            // The text is stored as given; a null argument makes Text return null, unlike the
            // default constructor.
            SetValues(text);
        }
        /// <summary>
        /// Set all properties to default value
        /// </summary>
        internal void ClearValues()
        {
            // Being internal, ClearValues and SetValues let only code in this assembly reset or
            // refill an instance; outside callers see read-only values.
            _Text = string.Empty;
        }
        /// <summary>
        /// Sets the value of all the properies held in the argument
        /// </summary>
        internal void SetValues(string text)
        {
            _Text = text;
        }
        /// <summary>
        /// Get the text for the current event
        /// </summary>
        public string Text
        {
            get { return _Text; }
        }
    }

    /// <summary>
    /// Event arguments used with mouse events related to a specific word in source code.
    /// </summary>
    public class WordMouseEventArgs : EventArgs
    {
        private Word _Word;
        private Pattern _Pattern;
        private MouseButtons _Buttons;
        private System.Windows.Forms.Cursor _Cursor;
        /// <summary>
        /// Construct a new event arguments object
        /// </summary>
        public WordMouseEventArgs()
        {
            ClearValues();
        }
        /// <summary>
        /// Construct a new event argument object with a supplied word and cursor values.
        /// </summary>
        public WordMouseEventArgs(Word word, Pattern pattern, MouseButtons buttons, System.Windows.Forms.Cursor cursor)
        {
            SetValues(word, pattern, buttons, cursor);
        }
        /// <summary>
        /// Set all properties to default value
        /// </summary>
        internal void ClearValues()
        {
            // After clearing, Word, Pattern and Cursor are null, so handlers must allow for null
            // on a default instance.
            _Word = null;
            _Pattern = null;
            _Buttons = MouseButtons.None;
            _Cursor = null;
        }
        /// <summary>
        /// Sets the value of all the properies held in the argument
        /// </summary>
        internal void SetValues(Word word, Pattern pattern, MouseButtons buttons, System.Windows.Forms.Cursor cursor)
        {
            _Word = word;
            _Pattern = pattern;
            _Buttons = buttons;
            _Cursor = cursor;
        }
        /// <summary>
        /// Get the word for the current event
        /// </summary>
        public Word Word
        {
            get { return _Word; }
        }
        /// <summary>
        /// Get the senders pattern object
        /// </summary>
        public Pattern Pattern
        {
            get { return _Pattern; }
        }
        /// <summary>
        /// Get the buttons which where pressed when the event fired
        /// </summary>
        public MouseButtons Buttons
        {
            get { return _Buttons; }
        }
        /// <summary>
        /// Get or set the value for which cursor the word should have
        /// </summary>
        public System.Windows.Forms.Cursor Cursor
        {
            get { return _Cursor; }
            // Cursor is the only member a handler can change, so it is how a handler picks the
            // cursor for the word. Assigning the current value again is a no-op.
            set { if (_Cursor == value) return; _Cursor = value; }
        }
    }

    /// <summary>
    /// Event arguments used with mouse events related to rows in source code.
    /// </summary>
    public class RowMouseEventArgs : EventArgs
    {
        private Row _Row;
        private MouseButtons _Buttons;
        private int _X;
        private int _Y;
        private RowArea _Area;
        /// <summary>
        /// Construct a new event arguments object
        /// </summary>
        public RowMouseEventArgs()
        {
            ClearValues();
        }
        /// <summary>
        /// Construct a new event argument object with a supplied row, buttons, position and area.
        /// </summary>
        public RowMouseEventArgs(Row row, MouseButtons buttons, int x, int y, RowArea area)
        {
            SetValues(row, buttons, x, y, area);
        }
        /// <summary>
        /// Set all properties to default value
        /// </summary>
        internal void ClearValues()
        {
            _Row = null;
            _Buttons = MouseButtons.None;
            _X = 0;
            _Y = 0;
            // X and Y of 0 are also a real position, so they alone cannot tell a cleared instance
            // from an event at the origin; Area Unknown and a null Row mark the cleared state.
            _Area = RowArea.Unknown;
        }
        /// <summary>
        /// Sets the value of all the properies held in the argument
        /// </summary>
        internal void SetValues(Row row, MouseButtons buttons, int x, int y, RowArea area)
        {
            // The values are stored without checks, so a null row or an Unknown area can still be
            // passed here.
            _Row = row;
            _Buttons = buttons;
            _X = x;
            _Y = y;
            _Area = area;
        }
        /// <summary>
        /// Get the source code row of which the mouse event related to
        /// </summary>
        public Row Row
        {
            get { return _Row; }
        }
        /// <summary>
        /// Get the buttons pressed of which the mouse event related to
        /// </summary>
        public MouseButtons Buttons
        {
            get { return _Buttons; }
        }
        /// <summary>
        /// Get the X coordinat of which the mouse event related to
        /// </summary>
        public int X
        {
            get { return _X; }
        }
        /// <summary>
        /// Get the Y coordinat of which the mouse event related to
        /// </summary>
        public int Y
        {
            get { return _Y; }
        }
        /// <summary>
        /// Get the Area/SyntaxBoxControl of which the mouse event related to
        /// </summary>
        public RowArea Area
        {
            get { return _Area; }
        }
    }
	/// <summary>
	/// Event arguments used with paint events related to rows in source code.
	/// </summary>
	public class RowPaintEventArgs : EventArgs
	{
		private Row _Row;
		private Graphics _Graphics;
		private Rectangle _Bounds;
		/// <summary>
		/// Construct a new event arguments object
		/// </summary>
		public RowPaintEventArgs()
		{
			ClearValues();
		}
		/// <summary>
		/// Construct a new event arguments object with a supplied row and bounds.
		/// </summary>
		public RowPaintEventArgs(Row row, Graphics graphics, Rectangle bounds)
		{
			SetValues(row, graphics, bounds);
		}
		/// <summary>
		/// Set all properties to default value
		/// </summary>
		internal void ClearValues()
		{
			_Row = null;
            // Rectangle.Empty has zero location and size, so a cleared instance covers no area.
            _Bounds = Rectangle.Empty;
            // The Graphics reference is only held here and never disposed by this class; after
            // clearing it is null, so painting from a default instance would fail.
            _Graphics = null;
        }
		/// <summary>
		/// Sets the value of all the properies held in the argument
		/// </summary>
		internal void SetValues(Row row, Graphics graphics, Rectangle bounds)
		{
			// The row, surface and bounds are stored as given, with no check that the bounds fit
			// the row.
			_Row = row;
            _Graphics = graphics;
            _Bounds = bounds;
        }
		/// <summary>
		/// Get the source code row of which the paint event related to
		/// </summary>
		public Row Row
		{
			get { return _Row; }
		}
		/// <summary>
		/// Get the Graphics in which the the current paint event will execute in
		/// </summary>
		public Graphics Graphics
		{
			get { return _Graphics; }
		}
		/// <summary>
		/// Get the Rectangle of area which the current paint event will execute on
		/// </summary>
		public Rectangle Bounds
		{
			get { return _Bounds; }
		}
	}
}
