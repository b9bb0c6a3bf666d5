/*
 * Reports whether hints are enabled; the value is fixed at construction and has no setter.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class ShowHintsEventArgs : EventArgs
	{
		bool _HintsEnabled;

		public ShowHintsEventArgs(bool aHintsEnabled)
			: base()
		{
			_HintsEnabled = aHintsEnabled;
		}

		public bool HintsEnabled
		{
			get { return _HintsEnabled; }
		}
	}
}
