/*
 * Wraps one OptionsPage for page events; only this assembly can construct it, and the page cannot
 * be reassigned.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class OptionsPageEventArgs : EventArgs
	{
		OptionsPage _Page;

		internal OptionsPageEventArgs(OptionsPage page)
		{
			_Page = page;
		}

		public OptionsPage Page
		{ get { return _Page; } }
	}
}
