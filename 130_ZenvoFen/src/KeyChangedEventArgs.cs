namespace ZenvoFen
{
	/// <summary>
	/// Event arguments for the KeyChanged event
	/// </summary>
	public class KeyChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// The ShortcutKey that triggered the event
		/// </summary>
		private ShortcutKey _Key;
		/// <summary>
		/// The Shortcut value that triggered the event
		/// </summary>
		private Shortcut _Shortcut;

		/// <summary>
		/// Initializes a new instance of the <see cref="KeyChangedEventArgs"/> class.
		/// </summary>
		public KeyChangedEventArgs()
		{
			// Defaults to the first key with no shortcut until SetValues is called by the raising
			// control.
			_Key = ShortcutKey.FirstKey;
			_Shortcut = null;
		}

		/// <summary>
		/// Sets the internal instance variables to the parameter values.
		/// </summary>
		protected internal void SetValues(ShortcutKey key, Shortcut shortcut)
		{
			_Key = key;
			// The shortcut is stored as given; KeysEditControl passes a clone, so handlers own it.
			_Shortcut = shortcut;
		}

		#region Properties
		/// <summary>
		/// Gets the Key value that triggered the event.
		/// </summary>
		public ShortcutKey Key
		{
			get { return _Key; }
		}

		/// <summary>
		/// Gets the Shortcut value that triggered the event.
		/// </summary>
		public Shortcut Shortcut
		{
			get { return _Shortcut; }
		}
		#endregion
	}
}
