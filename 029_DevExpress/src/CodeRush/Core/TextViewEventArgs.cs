/*
 * Carries the TextView an event concerns. ClearValues is virtual so derived types can reset extra
 * state, and ToString returns a fixed message when no view is set.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class TextViewEventArgs : EventArgs
	{
		private TextView _TextView;
	
		public TextViewEventArgs()
			: base()
		{ ClearValues(); }

		public TextViewEventArgs(TextView textView)
			: base()
		{ SetValues(textView); }

		protected internal virtual void ClearValues()
		{ _TextView = null; }

		protected internal void SetValues(TextView textView)
		{ _TextView = textView; }

		public override string ToString()
		{
			if (_TextView != null)
				return _TextView.ToString();
			return "TextView is not assigned";
		}
		
		public TextView TextView
		{ get { return _TextView; } }
	}
}
