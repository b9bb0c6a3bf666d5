/*
 * Exposes the help action, its in and out values and a Handled flag as mutable fields.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class ShowHelpEventArgs : EventArgs
	{
		public Action Action;
		public object VarIn, VarOut;
		public bool Handled;
	}
}
