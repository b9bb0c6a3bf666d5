/*
 * Key-press event data that adds a release indicator and a SendToApp switch to the eatable
 * key-down arguments.
 */
using System.Windows.Forms;

namespace DevExpress.CodeRush.Win32
{
	public class KeyPressedEventArgs : KeyDownEventArgs
	{
		public KeyPressedEventArgs(int keyCode, int keyState)
			: base(keyCode, keyState)
		{ }

		public KeyPressedEventArgs(int keyCode, int keyState, Keys modifierKeys, bool rAltPressed)
			: base(keyCode, keyState, modifierKeys, rAltPressed)
		{ }

		public bool KeyIsBeingReleased
		{
			get
			{
				return GetTransitionStateFlag();
			}
		}

		/// <summary>
		/// Defaults to true and changes only through the SendToApp setter.
		/// </summary>
		bool _SendToApp = true;
		public bool SendToApp
		{
			get { return _SendToApp; }
			set { _SendToApp = value; }
		}
	}
}
