/*
 * Passes the collection of options pages involved in an options change to handlers; the collection
 * is set once and is read-only afterward.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class OptionsChangedEventArgs : EventArgs
	{
		OptionsPageCollection _OptionsPages;

		public OptionsChangedEventArgs(OptionsPageCollection aOptionsPages)
			: base()
		{ _OptionsPages = aOptionsPages; }

		public OptionsPageCollection OptionsPages
		{ get { return _OptionsPages; } }
	}
}
