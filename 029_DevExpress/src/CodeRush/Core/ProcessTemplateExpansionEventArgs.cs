/*
 * Lets handlers of a template expansion rename the template, cancel the expansion or mark it
 * handled. All three values stay writable, and both flags start false.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class ProcessTemplateExpansionEventArgs : EventArgs
	{
		string _TemplateName;
		bool _CancelExpansion;
		bool _Handled;

		public ProcessTemplateExpansionEventArgs(string templateName)
		{
			_TemplateName = templateName;
			_CancelExpansion = false;
			_Handled = false;
		}

		public string TemplateName
		{
			get { return _TemplateName; }
			set { _TemplateName = value; }
		}

		public bool CancelExpansion
		{
			get { return _CancelExpansion; }
			set { _CancelExpansion = value; }
		}

		public bool Handled
		{
			get { return _Handled; }
			set { _Handled = value; }
		}
	}
}
