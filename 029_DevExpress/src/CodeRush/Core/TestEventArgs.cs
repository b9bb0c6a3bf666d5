/*
 * Gives test handlers the TestInfo and its provider's TestLogs, both captured at construction,
 * which throws on a null testInfo. RunAsyncTestAction hands an action to the test's provider along
 * with the completion callback that this assembly assigns. It returns without doing anything when
 * no provider is present.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class TestEventArgs : EventArgs
	{
		TestInfo _TestInfo;
		TestLogs _TestLogs;
		AsyncTestCompleteCallback _AsyncTestCompleteCallback;

		internal TestEventArgs(TestInfo testInfo)
		{
			if (testInfo == null)
				throw new ArgumentNullException("testInfo");
			_TestInfo = testInfo;
			_TestLogs = testInfo.Provider.TestLogs;
		}

		public void RunAsyncTestAction(int waitTime, AsyncTestAction action)
		{
			if (_TestInfo == null)
				return;
			TestProviderBase provider = _TestInfo.Provider;
			if (provider == null)
				return;
			// The callback passed on is whatever AsyncTestCompleteCallback holds at this moment,
			// so it must be assigned before handlers call this method.
			provider.RunAsyncTestAction(_TestInfo, waitTime, action, _AsyncTestCompleteCallback);
		}

		internal AsyncTestCompleteCallback AsyncTestCompleteCallback
		{
			get { return _AsyncTestCompleteCallback; }
			set { _AsyncTestCompleteCallback = value; }
		}

		public TestInfo TestInfo
		{ get { return _TestInfo; } }

		public TestLogs TestLogs
		{ get { return _TestLogs; } }
	}
}
