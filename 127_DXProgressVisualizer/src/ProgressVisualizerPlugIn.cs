/*
 * Shows parse progress in the IDE status bar and can hold parsing back while a large solution
 * opens. The parse worker's start, item and finish events drive a nested status bar visualizer
 * that forwards counts to an IFeedback until processing finishes or ZenmeRix unloads. With the
 * delay option on, opening a solution reads the settings and starts a 100 ms timer that suspends
 * the worker while its item count meets the size threshold, then resumes it after the wait once no
 * build runs. _ThreadWasStopped lets solution open, finalization and the timer resume only a
 * worker they suspended.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Processing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Threading;

namespace DX_ProgressVisualizer
{
	public class ProgressVisualizerPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Option keys read from the Parsing section of the Core options storage, with the defaults
		/// below passed as fallbacks.
		/// </summary>
		const string SECTION_PARSING = "Parsing";
		const string KEY_USEDELAYFORLARGESOLUTIONS = "UseDelayForLargeSolutions";
		const string KEY_LARGESOLUTIONSIZE = "LargeSolutionSize";
		const string KEY_WAITTIME = "WaitTime";

		const bool DEFAULT_USEDELAYFORLARGESOLUTIONS = false;
		const int DEFAULT_LARGESOLUTIONSIZE = 300;
		const int DEFAULT_WAITTIME = 30;

		#region Component Designer generated code

		private IContainer components;
		private Timer timer;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// timer
			// 
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Constructor, Destructor
		public ProgressVisualizerPlugIn()
		{
			InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Override Methods
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			ParseWorkerThread.Instance.Started += new System.EventHandler<DevExpress.ZenmeRix.Threading.ProcessingStartedEventArgs>(ehProcessingStarted);
			ParseWorkerThread.Instance.Finished += new System.EventHandler(ehProcessingFinished);
			ParseWorkerThread.Instance.ItemProcessed += new EventHandler<ItemProcessedEventArgs<SourceFile>>(ehItemProcessed);

			EventNexus.SolutionOpened += new DefaultHandler(ehSolutionOpened);
			EventNexus.SolutionBuildStarting += new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
			EventNexus.SolutionBuildDone += new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
			EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
		}

		public override void FinalizePlugIn()
		{
			ParseWorkerThread.Instance.Started -= new System.EventHandler<DevExpress.ZenmeRix.Threading.ProcessingStartedEventArgs>(ehProcessingStarted);
			ParseWorkerThread.Instance.Finished -= new System.EventHandler(ehProcessingFinished);
			ParseWorkerThread.Instance.ItemProcessed -= new EventHandler<ItemProcessedEventArgs<SourceFile>>(ehItemProcessed);

			EventNexus.SolutionOpened -= new DefaultHandler(ehSolutionOpened);
			EventNexus.SolutionBuildStarting -= new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
			EventNexus.SolutionBuildDone -= new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
			EventNexus.ZenmeRixUnloading -= new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
			// Stops any pending delay and resumes a worker left suspended by timer_Tick, so
			// unloading the plugin does not leave parsing halted.
			timer.Stop();
			if (_ThreadWasStopped && ParseWorkerThread.Instance != null)
				ParseWorkerThread.Instance.Resume();
			_ThreadWasStopped = false;
			base.FinalizePlugIn();
		}
		void StopTimerIfNeeded()
		{
			if (timer.Enabled)
			{
				timer.Stop();
			}
		}
		#endregion

		private void ReadSettings()
		{
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Core", SECTION_PARSING))
			{
				_UseDelayForLargeSolutions = storage.ReadBoolean(SECTION_PARSING, KEY_USEDELAYFORLARGESOLUTIONS, DEFAULT_USEDELAYFORLARGESOLUTIONS);
				// Stored as a tick count: the default 30 * 10 = 300 ticks of 100 ms, roughly 30
				// seconds.
				_WaitTime = storage.ReadInt32(SECTION_PARSING, KEY_WAITTIME, DEFAULT_WAITTIME) * 10;
				_LargeSolutionSize = storage.ReadInt32(SECTION_PARSING, KEY_LARGESOLUTIONSIZE, DEFAULT_LARGESOLUTIONSIZE);
			}
		}
		private void StartTimer()
		{
			timer.Interval = 0100; //100 msec
			_ElapsedTime = 0;
			timer.Start();
		}

		private void ehSolutionOpened()
		{
			// A solution opened while an earlier one was still held back releases the worker first
			// and cancels the old timer before the new settings are read.
			if (_ThreadWasStopped && ParseWorkerThread.Instance != null)
				ParseWorkerThread.Instance.Resume();
			_ThreadWasStopped = false;
			StopTimerIfNeeded();

			ReadSettings();

			if (_UseDelayForLargeSolutions == false)
				return;

			StartTimer();
		}
		private void ehZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
		{
			// Clears the status bar feedback before ZenmeRix unloads.
			if (_Visualizer != null)
				_Visualizer.ProcessingFinished();
			_Visualizer = null;
		}
		private void ehSolutionBuildStarting(SolutionBuildStartingEventArgs ea)
		{
			// Set and cleared by the build events; timer_Tick will not resume a held-back worker
			// while a build runs.
			_BuildingSolution = true;
		}

		private void ehSolutionBuildDone(SolutionBuildDoneEventArgs ea)
		{
			_BuildingSolution = false;
		}
		private void ehProcessingStarted(Object sender, ProcessingStartedEventArgs e)
		{
			// The remaining count at start serves as the total; ehItemProcessed may raise it
			// later.
			_TotalItems = e.ItemsRemaining;

			if (_Visualizer == null)
			{
				_Visualizer = new VSStatusBarProgressVisualizer();
				_Visualizer.Description = "ZenmeRix";
			}
			if (_Visualizer != null)
				_Visualizer.ProcessingStarted(_TotalItems);

		}
		private void ehProcessingFinished(Object sender, EventArgs e)
		{
			if (_Visualizer != null)
				_Visualizer.ProcessingFinished();
			_Visualizer = null;
		}
		private void ehItemProcessed(Object sender, ItemProcessedEventArgs<SourceFile> e)
		{
			int itemsRemaining = e.ItemsRemaining;
			// If more items remain than the recorded total, the total grows to match so total -
			// remaining stays at or above zero, e.g. total 100 with 120 remaining becomes 120 with
			// 0 done.
			if (_TotalItems < itemsRemaining)
				_TotalItems = itemsRemaining;

			if (_Visualizer != null)
				_Visualizer.ItemProcessed(e.Item, _TotalItems, itemsRemaining);
		}
		private void timer_Tick(object sender, EventArgs e)
		{
			ParseWorkerThread workerThread = ParseWorkerThread.Instance;
			// With no worker or with the delay turned off, the timer has nothing to hold back and
			// stops itself.
			if (workerThread == null || _UseDelayForLargeSolutions == false)
			{
				StopTimerIfNeeded();
				return;
			}
			_ElapsedTime++;


			// Only solutions at or above the size threshold are held: the worker is suspended on
			// every tick until the wait elapses, and the flag marks that a Resume is owed.
			if (workerThread.ItemCount >= _LargeSolutionSize && _ElapsedTime < _WaitTime)
			{
				_ThreadWasStopped = true;
				workerThread.Suspend();

				if (_Visualizer != null)
					if (_Visualizer.Form != null)
						_Visualizer.Form.Hide();
			}

			// After the wait the worker resumes only once no build is in progress; during a build
			// the timer keeps ticking and this check repeats, e.g. with defaults tick 300 releases
			// a 300-item solution.
			if (_ElapsedTime >= _WaitTime && _BuildingSolution == false)
			{
				if (_ThreadWasStopped)
					workerThread.Resume();
				if (_Visualizer != null)
					if (_Visualizer.Form != null)
						_Visualizer.Form.Show();

				_ThreadWasStopped = false;
				StopTimerIfNeeded();
			}
		}



		/// <summary>
		/// Status bar adapter: progress goes to a CodeRush IFeedback created in ProcessingStarted,
		/// while the window-oriented members are empty or return defaults and Form is always null.
		/// </summary>
		private class VSStatusBarProgressVisualizer : IProgressVisualizer, IProcessingViewer
		{
			public void Activate()
			{
			}


			public void SetStartLocation(Point location, HorizontalAlignment horizontalAlignment, System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment)
			{
			}

			public void Increment()
			{
			}

			protected virtual void OnBeforeClose()
			{
				EventHandler handler = BeforeClose;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}

			protected virtual void OnBeforeShown()
			{
				EventHandler handler = BeforeShown;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}


			#region IProcessingViewer Members
			
			public void ItemProcessed(Object item, int totalCount, int itemsRemaining)
			{
				if (_Feedback != null)
				{
					// Reports done items against the total, e.g. total 400 with 100 remaining
					// shows 300 of 400.
					_Feedback.UpdateProgress(totalCount - itemsRemaining, totalCount);
   	            _Feedback.Message = "Parsing solution items...";
				}
			}
			public void ProcessingStarted(int totalCount)
			{
				_TotalCount = totalCount;
				// Each run gets a new feedback object in the design IDE state, titled with the
				// description and starting at zero.
				_Feedback = new Feedback(IDEState.Design);
				_Feedback.Title = this._Description;
				_Feedback.UpdateProgress(0, totalCount);
			}
			public void ProcessingFinished()
			{
				if (_Feedback != null)
				{
					// Message, progress and feedback are cleared and the reference dropped, so
					// later ItemProcessed calls do nothing until the next start.
					_Feedback.ClearMessage();
					_Feedback.ClearProgress();
					_Feedback.Clear();
					_Feedback = null;
				}
			}

			#endregion


			#region IProgressVisualizer Members

			public event EventHandler BeforeClose;
			public event EventHandler BeforeShown;

			private bool _ProcessingAborted;
			public bool ProcessingAborted 
			{ 
				get
				{
					return _ProcessingAborted;
				}
				set
				{
					_ProcessingAborted = value;
				}
			}
			private bool _Visible;
			public bool Visible
			{
				get
				{
					return _Visible;
				}
				set
				{
					_Visible = value;
				}
			}

			private string _Description;
			public string Description
			{
				get
				{
					return _Description;
				}
				set
				{
					_Description = value;
					if (_Feedback != null)
						_Feedback.Title = _Description;
				}
			}

			public Form Form
			{
				get { return null; }
			}

			#endregion

			private IFeedback _Feedback;
			private int _TotalCount;
		}

		private bool _BuildingSolution;
		private bool _ThreadWasStopped;
		private IProgressVisualizer _Visualizer;
		private int _TotalItems;
		private int _ElapsedTime;
		private int _LargeSolutionSize;
		private bool _UseDelayForLargeSolutions;
		private int _WaitTime;
	}
}
