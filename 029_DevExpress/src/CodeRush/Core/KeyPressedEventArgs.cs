using System.Windows.Forms;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class KeyPressedEventArgs : BaseKeyEventArgs
	{
		private bool _ReturnValue = true;
		private bool _SendToZenmeRix = true;
		internal KeyPressedEventArgs(int keyCode, int keyState) : base(keyCode, keyState)
		{
		}
		/// <summary>
		/// One-way: nothing here resets it, so once a key is eaten, AlreadyHandled stays true.
		/// SendToZenmeRix defaults to true.
		/// </summary>
		public void EatKey()
		{
			_ReturnValue = false;
		}
		public bool AlreadyHandled()
		{
			return !_ReturnValue;
		}
		/// <summary>
		/// True when the key state's transition-state flag is set.
		/// </summary>
		public bool KeyIsBeingReleased { get { return GetTransitionStateFlag(); } }
		public bool SendToZenmeRix { get { return _SendToZenmeRix; } set { _SendToZenmeRix = value; } }
	}
}
