/*
 * Unit test harness that hands its run filter the SLTestExecuteInfo it was built with, reports the
 * test method count to the host page after initialization, and delays the start of the run by one
 * 300 ms dispatcher tick.
 */
using System;
using System.Windows;
using Microsoft.Silverlight.Testing.Harness;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;
using Microsoft.Silverlight.Testing.UnitTesting;
using Microsoft.Silverlight.Testing;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Browser;

namespace CR_SlUnitTesting
{
	public class CodeRushHarness : UnitTestHarness
	{
		SLTestExecuteInfo _Info;

		public CodeRushHarness(SLTestExecuteInfo info)
		{
			_Info = info;
		}

		protected override TestRunFilter CreateTestRunFilter(UnitTestSettings settings)
		{
			return new CodeRushTestRunFilter(_Info, settings, this);
		}

		public override void Initialize()
		{
			base.Initialize();

			SLTestInfoList list = new SLTestInfoList();
			// The list carries only the count; no SLTestInfo entries are added, so the host
			// receives an empty test list.
			list.FilteredTests = TestMethodCount;

			((ScriptObject)((ScriptObject)HtmlPage.Window).GetProperty("external")).Invoke("TestsCollected", list.Serialize());
		}

		public override void Run()
		{
			DispatcherTimer timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 300) };
			timer.Tick += Timer_Tick;
			timer.Start();
		}

		void Timer_Tick(object sender, EventArgs e)
		{
			DispatcherTimer timer = sender as DispatcherTimer;
			if (timer != null)
			{
				// Stopping and unhooking makes the timer one-shot, so base.Run executes once.
				timer.Stop();
				timer.Tick -= Timer_Tick;
			}

			base.Run();
		}

	}
}
