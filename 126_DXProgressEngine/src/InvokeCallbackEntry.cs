using System;
using System.Threading;

namespace DX_ProgressEngine
{
	/// <summary>
	/// One call that WindowBox hands to its window thread: the method, its arguments, and the
	/// exception the call ended with, if any.
	/// </summary>
	public class InvokeCallbackEntry
	{
		public readonly Delegate m_Method;
		public readonly object[] m_Args;
		public readonly bool m_Synchronous;
		public readonly ExecutionContext m_ExecutionContext;
		public Exception m_Exception;

		public InvokeCallbackEntry(Delegate method, object[] args, bool synchronous, ExecutionContext executionContext)
		{
			m_Method = method;
			m_Args = args;
			m_Synchronous = synchronous;
			m_ExecutionContext = executionContext;
		}
	}
}
