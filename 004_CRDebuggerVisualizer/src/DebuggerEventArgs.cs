/*
 * Carries a debugger context and a flag saying whether the debugger is leaving the scope, both set
 * at construction and exposed read-only.
 */
using System;
namespace CR_DebuggerVisualizer
{
	internal class DebuggerEventArgs : EventArgs
	{
		private IDebuggerContext _Context;
		private bool _LeavingScope;
		internal DebuggerEventArgs(IDebuggerContext context, bool leavingScope)
		{
			_Context = context;
			_LeavingScope = leavingScope;
		}
		public IDebuggerContext Context
		{
			get
			{
				return _Context;
			}
		}
		public bool LeavingScope
		{
			get
			{
				return _LeavingScope;
			}
		}
	}
}
