/*
 * Event data for TestsGenerated, carrying the number of tests generated in one run, fixed at
 * construction.
 */
#region Using Directives

using System;

#endregion

namespace CR_DebuggerVisualizer
{
	public class TestsGeneratedEventArgs : EventArgs
	{
		readonly int _NewTestsCount;
	
		public TestsGeneratedEventArgs(int newTestsCount)
		{
			_NewTestsCount = newTestsCount;
		}

		public int NewTestsCount { get { return _NewTestsCount; } }
	}
}
