/*
 * Carries tutorial request parameters to handlers and takes back the string result they produce.
 */
using System;
using System.CodeDom;
using System.Collections.Specialized;

namespace DevExpress.CodeRush.Extensions
{
	public class TutorialContentEventArgs : EventArgs
	{
		string _Result;
		NameValueCollection _Params = new NameValueCollection();
		public TutorialContentEventArgs(NameValueCollection aParams)
		{
			// The constructor argument replaces the default empty collection.
			_Params = aParams;
		}
		public NameValueCollection Params
		{
			get
			{
				return _Params;
			}
		}
		public string Result
		{
			get
			{
				return _Result;
			}
			set
			{
				_Result = value;
			}
		}
	}
}
