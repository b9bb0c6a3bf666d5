using System;

namespace DevExpress.CodeRush.Core
{
	///<summary>
	/// Argument class passed to subscribers
	///</summary>
	public class GetExpressionDisplayValueEventArgs : EventArgs
	{
		private RuntimeContext _Context;

		///<summary>
		///Initialize a new instance of the GetExpressionDisplayValueEventArgs class.
		///</summary>
		public GetExpressionDisplayValueEventArgs()
		{
			ClearValues();
		}

		internal void SetValues(RuntimeContext context)
		{
			ClearValues();
			_Context = context;
			// DisplayText starts as the raw debugger Value, so a handler that sets Handled without
			// assigning text yields the raw value. The context and its RuntimeValue must be
			// non-null.
			DisplayText = context.RuntimeValue.Value;
		}

		internal void ClearValues()
		{
			_Context = null;
			DisplayText = null;
			// Handled is reset so that a reused instance starts each request unhandled.
			Handled = false;
		}

		///<summary>
		///Provides the context for Debugger Visualizer API calls.
		///</summary>
		public RuntimeContext Context
		{
			get { return _Context; }
		}

		///<summary>
		///Assign the Display Value
		///</summary>
		public string DisplayText { get; set; }

		///<summary>
		///Set the handled flag to true after assigning the DisplayText to tell CodeRush you got it.
		///</summary>
		public bool Handled { get; set; }
	}
}
