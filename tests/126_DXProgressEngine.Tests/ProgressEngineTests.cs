using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DX_ProgressEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public partial class ProgressEngineTests {
		static bool _HintingRegistered;
		static StandardPlugIn StartWith(bool enabled) {
			Core.Start();
			if (!_HintingRegistered) {
				// The hints' appearance comes from the hinting engine, another plug-in: here a double with default settings.
				InterfaceDouble hinting = new InterfaceDouble(typeof(IHintingEngine));
				hinting.Answers["get_Settings"] = new HintSettings();
				CodeRush.Interfaces.RegisterHintingEngine(hinting.Get<IHintingEngine>());
				_HintingRegistered = true;
			}
			using (DecoupledStorage storage = OptProgressEngine.Storage)
				storage.WriteBoolean("Common", "Enabled", enabled);
			// The loader creates the plug-in (an internal class); the designer's EndInit initializes it,
			// and it registers as the core's progress engine.
			return (StandardPlugIn)System.Activator.CreateInstance(typeof(ProgressHintBase).Assembly.GetType("DX_ProgressEngine.DX_ProgressEngine"));
		}

		[Fact]
		public void EngineHandsOutTheHintOfEachKindAndItShowsTheJobsProgress() {
			StandardPlugIn engine = StartWith(true);
			try {
				Assert.IsType<ProgressHintSimple>(CodeRush.Progress.GetProgressVisualizer(VisualizerType.Simple, false, false));
				IProgressVisualizer visualizer = CodeRush.Progress.GetProgressVisualizer(VisualizerType.WithProgressBarAndAbort, false, false);
				ProgressHintWithAbort hint = Assert.IsType<ProgressHintWithAbort>(visualizer);
				visualizer.ProcessingStarted(8);
				visualizer.Activate();
				// The hint shows once half a second has passed with less than half of the job done.
				visualizer.ItemProcessed(null, 8, 6);
				Assert.False(hint.Form.Visible);
				System.Threading.Thread.Sleep(600);
				visualizer.ItemProcessed(null, 8, 6);
				Assert.True(hint.Form.Visible);
				visualizer.ItemProcessed(null, 8, 2);
				Assert.Equal(75, ((ProgressBar)hint.Controls["progressBar"]).Value);
				visualizer.Increment();
				Assert.Equal(87, ((ProgressBar)hint.Controls["progressBar"]).Value);
				// The user aborts; the job reads it and finishes, which closes the hint.
				((Button)hint.Controls["btnAbort"]).PerformClick();
				Assert.True(visualizer.ProcessingAborted);
				visualizer.ProcessingFinished();
				Assert.True(hint.IsDisposed);
			}
			finally {
				engine.FinalizePlugIn();
			}
		}

		[Fact]
		public void DisabledEngineHandsOutNoHint() {
			StandardPlugIn engine = StartWith(false);
			try {
				Assert.Null(CodeRush.Progress.GetProgressVisualizer(VisualizerType.WithProgressBar, false, false));
			}
			finally {
				engine.FinalizePlugIn();
			}
		}
	}
}
