/*
 * Carries the OfficeButton an event concerns. The type is marked obsolete and hidden from editor
 * browsing, and outside code must use the constructor that takes a button.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
	[
	Obsolete("Use DevExpress.CodeRush.Menus"),
	EditorBrowsable(EditorBrowsableState.Never)
	]
	public class OfficeButtonEventArgs : EventArgs
	{
		OfficeButton _Button;

		OfficeButtonEventArgs()
			: base()
		{ }

		public OfficeButtonEventArgs(OfficeButton aButton)
			: base()
		{ _Button = aButton; }

		public OfficeButton Button
		{ get { return _Button; } }
	}

}
