using System;
using System.Windows.Forms;

namespace DX_ProgressEngine
{
	/// <summary>
	/// The progress engine's hint windows, one for each VisualizerType:
	/// ProgressHintSimple shows the description only, ProgressHint adds a
	/// progress bar, ProgressHintWithAbort adds an Abort button that the job reads through
	/// ProcessingAborted.
	/// </summary>
	public class ProgressHintSimple : ProgressHintBase
	{
	}

	public class ProgressHint : ProgressHintBase
	{
		protected ProgressBar progressBar;

		public ProgressHint()
		{
			progressBar = new ProgressBar();
			progressBar.Name = "progressBar";
			progressBar.Location = new System.Drawing.Point(INT_LeftMargin, 27);
			progressBar.Size = new System.Drawing.Size(INT_MinimumHintWidth - INT_LeftMargin - INT_RigthMargin, 12);
			progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(progressBar);
		}

		protected override void UpdateProgressUI(int progress)
		{
			progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, progress));
		}
	}

	public class ProgressHintWithAbort : ProgressHint
	{
		Button btnAbort;
		bool _ProcessingAborted;

		public ProgressHintWithAbort()
		{
			btnAbort = new Button();
			btnAbort.Name = "btnAbort";
			btnAbort.Text = "Abort";
			btnAbort.Size = new System.Drawing.Size(60, 22);
			btnAbort.Location = new System.Drawing.Point(INT_MinimumHintWidth - INT_RigthMargin - btnAbort.Width, 45);
			btnAbort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnAbort.Click += new EventHandler(btnAbort_Click);
			Controls.Add(btnAbort);
			ClientSize = new System.Drawing.Size(ClientSize.Width, btnAbort.Bottom + 5);
		}

		void btnAbort_Click(object sender, EventArgs e)
		{
			ProcessingAborted = true;
		}

		public override bool ProcessingAborted
		{
			get { return _ProcessingAborted; }
			set { _ProcessingAborted = value; }
		}
	}
}
