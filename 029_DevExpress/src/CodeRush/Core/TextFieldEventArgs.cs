/*
 * Exposes one TextField as a public readonly field set at construction.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class TextFieldEventArgs : EventArgs
	{
		public readonly TextField TextField;

		public TextFieldEventArgs(TextField field)
		{
			TextField = field;
		}
	}
}
