/*
 * Key-down event data with a one-way handled flag.
 */
using System.Windows.Forms;

namespace DevExpress.CodeRush.Win32
{
	public class KeyDownEventArgs : BaseKeyEventArgs
	{
		public KeyDownEventArgs(int keyCode, int keyState)
			: base(keyCode, keyState)
		{ }

		public KeyDownEventArgs(int keyCode, int keyState, Keys modifierKeys, bool rAltPressed)
			: base(keyCode, keyState, modifierKeys, rAltPressed)
		{ }

		/// <summary>
		/// Starts true and EatKey only ever clears it, so once eaten a key keeps reporting
		/// AlreadyHandled as true.
		/// </summary>
		bool returnValue = true;
		public void EatKey()
		{
			returnValue = false;
		}
		public bool AlreadyHandled()
		{
			return !returnValue;
		}
	}
}
