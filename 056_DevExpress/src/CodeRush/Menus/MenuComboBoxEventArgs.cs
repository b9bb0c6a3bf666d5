/*
 * Carries the combo box that a menu event concerns; SetValues and ClearValues let one instance be
 * refilled between raises.
 */
using System;

namespace DevExpress.CodeRush.Menus
{
	public sealed class MenuComboBoxEventArgs : EventArgs
	{
		private IMenuComboBox _ComboBox;

		public MenuComboBoxEventArgs()
		{
			ClearValues();
		}

		public MenuComboBoxEventArgs(IMenuComboBox comboBox)
		{
			SetValues(comboBox);
		}
		public void ClearValues()
		{
			_ComboBox = null;
		}
		public void SetValues(IMenuComboBox comboBox)
		{
			_ComboBox = comboBox;
		}
		public IMenuComboBox ComboBox
		{
			get { return _ComboBox; }
		}
	}
}
