/*
 * Carries one action invocation to its handlers. The sender sets the action, its prompt option and
 * its input value. VarOut and Handled are writable so handlers can pass back a result. ClearValues
 * returns every field to the default prompt option, null and false.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
	public class ExecuteEventArgs : EventArgs
	{
		private ActionPromptOption _PromptOption;
		private Action _Action;
		private object _VarIn;
		private object _VarOut;
		private bool _Handled;

		internal ExecuteEventArgs()
		{
			ClearValues();
		}
		internal ExecuteEventArgs(ActionPromptOption promptOption, Action action, object varIn, object varOut, bool handled)
		{
			SetValues(promptOption, action, varIn, varOut, handled);
		}
		internal void ClearValues()
		{
			_PromptOption = ActionPromptOption.Default;
			_Action = null;
			_VarIn = null;
			_VarOut = null;
			_Handled = false;
		}
		internal void SetValues(ActionPromptOption promptOption, Action action, object varIn, object varOut, bool handled)
		{
			_PromptOption = promptOption;
			_Action = action;
			_VarIn = varIn;
			_VarOut = varOut;
			_Handled = handled;
		}
		/// <summary>
		/// Each call returns a new, separate builder.
		/// </summary>
		public ExpansionBuilder NewExpansionBuilder()
		{
			return new ExpansionBuilder();
		}
		public Action Action { get { return _Action; } }
		public ActionPromptOption PromptOption { get { return _PromptOption; } }
		public object VarIn { get { return _VarIn; } set { _VarIn = value; } }
		public object VarOut { get { return _VarOut; } set { _VarOut = value; } }
		public bool Handled { get { return _Handled; } set { _Handled = value; } }
		/// <summary>
		/// Obsolete alias that returns the same action as Action.
		/// </summary>
		[ EditorBrowsableAttribute(EditorBrowsableState.Never) ]
		[Obsolete("Use ExecuteEventArgs.Action")]
		public Action Command
		{
			get { return _Action; }
		}
	}
}
