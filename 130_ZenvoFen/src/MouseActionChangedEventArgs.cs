namespace ZenvoFen
{
	using System;

	/// <summary>
	/// Contains event data for the <see cref="ZenvoFen.MouseEditControl.MouseActionChanged"/> event.
	/// </summary>
	public class MouseActionChangedEventArgs: EventArgs
	{
		/// <summary>
		/// Instance variable for the <see cref="Shortcut"/> property.
		/// </summary>
		private MouseShortcut _Shortcut;

		/// <summary>
		/// Initializes a new instance of the <see cref="MouseActionChangedEventArgs"/> class.
		/// </summary>
		public MouseActionChangedEventArgs()
		{
			// Stays null if SetValues is never called, and is also null when the raising control
			// has no mouse action selected.
			_Shortcut = null;
		}

		/// <summary>
		/// Sets internal values for this instance.
		/// </summary>
		/// <param name="shortcut">A <see cref="ZenvoFen.MouseShortcut"/> representing the mouse action.</param>
		protected internal void SetValues(MouseShortcut shortcut)
		{
			// The reference is stored as given; MouseEditControl passes its own stored instance,
			// not a copy.
			_Shortcut = shortcut;
		}

		/// <summary>
		/// A <see cref="ZenvoFen.MouseShortcut"/> representing the mouse action.
		/// </summary>
		public MouseShortcut Shortcut
		{
			get { return _Shortcut; }
		}
	}
}
