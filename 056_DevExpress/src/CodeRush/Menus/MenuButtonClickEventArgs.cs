/*
 * Carries the clicked menu button together with a CancelDefault flag that handlers can set;
 * ClearValues and SetValues refill one instance, and both reset the flag to false.
 */
using System;

namespace DevExpress.CodeRush.Menus
{
	public sealed class MenuButtonClickEventArgs : EventArgs
	{
		private IMenuButton _Button;
		private bool _CancelDefault;

		public MenuButtonClickEventArgs()
		{
			ClearValues();
		}
		
		public MenuButtonClickEventArgs(IMenuButton button)
		{
			SetValues(button);
		}
		
    public void ClearValues()
		{
			_Button = null;
			_CancelDefault = false;
		}
		public void SetValues(IMenuButton button)
		{
			_Button = button;
			_CancelDefault = false;
		}
		public IMenuButton Button
		{
			get { return _Button; }
		}
		public bool CancelDefault
		{
			get { return _CancelDefault; }
			set { _CancelDefault = value; }
		}

	}
}
