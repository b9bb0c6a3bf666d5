/*
 * Carries the path of an options page to switch to. The constructor keeps String.Empty when given
 * null, but the setter stores null as given.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class SetNewOptionPageEventArgs
	{
		string _NewOptionPagePath = String.Empty;

		public SetNewOptionPageEventArgs() : base()
		{ }

		public SetNewOptionPageEventArgs(string newOptionPagePath)
			: base()
		{
			if (newOptionPagePath != null)
				_NewOptionPagePath = newOptionPagePath;
		}

		public string NewOptionPagePath
		{
			get { return _NewOptionPagePath; }
			set { _NewOptionPagePath = value; }
		}
	}
}
