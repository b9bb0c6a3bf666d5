/*
 * Collects tech-support steps from handlers in one StringCollection created by the constructor;
 * ClearValues empties it rather than replacing it.
 */
using System;
using System.Collections.Specialized;

namespace DevExpress.CodeRush.Core
{
  public class GetTechSupportTextEventArgs : EventArgs
	{
		private StringCollection _Steps;
		private string value = string.Empty;

		public GetTechSupportTextEventArgs()
		{
			_Steps = new StringCollection();
			ClearValues();
		}
  
		internal void ClearValues()
		{
			if(_Steps != null)
				_Steps.Clear();
		}


		public StringCollection Steps { get { return _Steps; } }
	}
}
