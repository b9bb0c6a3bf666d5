using System;

namespace DevExpress.CodeRush.Core
{
	///<summary>
	///Argument class passed to subscribers
	///</summary>
	public class CheckExpressionPreviewAvailabilityEventArgs : EventArgs
	{
		private RuntimeContext _Context;
		private string _DisplayText;

		///<summary>
		///Initialize a new instance of the CheckExpressionPreviewAvailabilityEventArgs class.
		///</summary>
		public CheckExpressionPreviewAvailabilityEventArgs()
		{
			ClearValues();
		}

		internal void SetValues(RuntimeContext context, string displayText)
		{
			_Context = context;
			_DisplayText = displayText;
			// Resets Available so a reused instance never carries over a previous provider's
			// answer.
			Available = false;
		}

		internal void ClearValues()
		{
			_Context = null;
			_DisplayText = null;
			Available = false;
		}

		///<summary>
		///Provides the context for Debugger Visualizer API calls.
		///</summary>
		public RuntimeContext Context
		{
			get { return _Context; }
		}

		///<summary>
		///Provides Expression Value
		///</summary>
		public string DisplayText
		{
			get { return _DisplayText; }
		}

		///<summary>
		///Set the available flag to true to tell CodeRush the provider applies.
		///</summary>
		public bool Available { get; set; }
	}
}
