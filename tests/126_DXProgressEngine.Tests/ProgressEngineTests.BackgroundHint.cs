using System.Diagnostics;
using System.Threading;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DX_ProgressEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public partial class ProgressEngineTests {
		/// <summary>
		/// A hint handed out for a job in the background (126's AsyncWrapper, a WindowBox) runs on a thread of its own, and
		/// the calls made to it run there: the job's finish closes it on that thread, whose message loop then ends, with no
		/// other thread pumping messages (Mono's Windows Forms context would take them to the first thread that
		/// made a control, and the hint's thread would stay in its loop).
		/// </summary>
		[Fact]
		public void AHintInTheBackground_IsClosedOnItsOwnThread_WhenTheJobFinishes() {
			StandardPlugIn engine = StartWith(true);
			// The test's thread has made a control before, as the IDE's main thread has.
			new System.Windows.Forms.Control().Dispose();
			try {
				IProgressVisualizer visualizer = CodeRush.Progress.GetProgressVisualizer(VisualizerType.WithProgressBarAndAbort, true, false);
				Assert.IsType<AsyncWrapper>(visualizer);
				visualizer.ProcessingStarted(8);
				visualizer.Activate();
				visualizer.ItemProcessed(null, 8, 6);
				visualizer.ProcessingFinished();
				Stopwatch waited = Stopwatch.StartNew();
				while (!(visualizer.Form != null && visualizer.Form.IsDisposed) && waited.ElapsedMilliseconds < 20000)
					Thread.Sleep(50);
				Assert.True(visualizer.Form != null && visualizer.Form.IsDisposed, "The hint was not closed.");
			}
			finally {
				engine.FinalizePlugIn();
			}
		}
	}
}
