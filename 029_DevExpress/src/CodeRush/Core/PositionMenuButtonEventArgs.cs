/*
 * Pairs a menu container with a button for positioning events. The internal constructor throws
 * ArgumentNullException for a null container or button, so both getters return non-null values.
 */
using System;
using DevExpress.CodeRush.Menus;

namespace DevExpress.CodeRush.Core
{
	public class PositionMenuButtonEventArgs : EventArgs
	{
		IMenuContainer _Container;
		IMenuButton _Button;

		internal PositionMenuButtonEventArgs(IMenuContainer container, IMenuButton button)
		{
			if (container == null)
				throw new ArgumentNullException("container");
			if (button == null)
				throw new ArgumentNullException("button");

			_Container = container;
			_Button = button;
		}

		public IMenuContainer Container
		{ get { return _Container; } }

		public IMenuButton Button
		{ get { return _Button; } }
	}
}
