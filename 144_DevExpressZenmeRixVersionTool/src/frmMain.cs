/*
 * Runs the version switch from a fixed-size window. On load it fills a drop-down with the
 * installed versions from ZenmeRixVersionTool and shows the selected version's install folder and
 * installers in a text box. Run collects every listed version, calls ZenmeRixVersionTool.SwitchTo
 * synchronously on the UI thread and reports the outcome in a message box. StartSwitch and
 * EndSwitch bracket that call, locking the inputs and toggling _SwichStarted, which the Close
 * handler reads before closing. All log output accumulates in tbInfo, which Save Log writes to a
 * chosen file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.VersionTool
{
	/// <summary>
	/// Main window. It passes itself as both the logger and the progress sink to ZenmeRixVersionTool.
	/// </summary>
	public class frmMain : Form, ILogger, IProgress
	{
		private const string StrZenmeRixVersionSwitchTool = "ZenmeRix Version Switch Tool";
		private const string StrOkMessageFormat = "ZenmeRix version is set to {0}";
		private const string StrErrorMessageFormat = "Can't set ZenmeRix version to {0}";
		private const string StrVersionFormat = "Version: {0}";
		private const string StrInstallationPathFormat = "Installation path: {0}";
		private const string StrProductInstallers = "Product installers:";
		private const string StrNoInstallersFound = "No installers found!";
		private const string StrMessageFormat = "Message: {0}";
		private const string StrSourceFormat = "Source: {0}";
		private const string StrStackTraceFormat = "StackTrace: {0}";
		private const string StrInnerException = "InnerException:";
		private const string StrCancelMessage = "Version switching interruption may cause the IDE Tools nonoperability. This will require IDE Tools reinstallation. Do you want to cancel version switching and close this tool?";

		private IContainer components = null;
		private PictureBox pcbZenmeRix;
		private Button btnClose;
		private SaveFileDialog sfdLog;
		private Label labelControl1;
		private Button btnSaveLog;
		private ProgressBar pbProgress;
		private Label lblVersion;
		private ComboBox cbVersion;
		private Button btnRun;
		private RichTextBox tbInfo;

		public frmMain()
		{
			InitializeComponent();
		}

		/// <summary>
		/// True only between StartSwitch and EndSwitch; a Close click can reach btnCancel_Click
		/// during that time because IProgress.Step pumps messages with Application.DoEvents.
		/// </summary>
		private bool _SwichStarted = false;

		/// <summary>
		/// Setting SelectedIndex raises SelectedIndexChanged, which fills the info box once before
		/// frmMain_Load calls UpdateZenmeRixInfo again.
		/// </summary>
		private void LoadVersions()
		{
			string[] versions = ZenmeRixVersionTool.GetInstalledVersions();
			cbVersion.Items.AddRange(versions);
			if (versions.Length > 0)
				cbVersion.SelectedIndex = 0;
		}

		private string[] GetAllVersions()
		{
			List<string> versions = new List<string>();
			foreach (object item in cbVersion.Items)
			{
				versions.Add((string)item);
			}
			return versions.ToArray();
		}

		/// <summary>
		/// Returns silently for a null version or null info. The box is cleared first, so each
		/// selection replaces the previous report, and a null installer array prints a notice
		/// instead of the list.
		/// </summary>
		private void UpdateZenmeRixInfo(string version)
		{
			if (version == null) return;
			ZenmeRixVersionTool tool = new ZenmeRixVersionTool();
			ZenmeRixVersionInfo info = tool.GetVersionInfo(version);
			if(info == null) return;
			ILogger logger = GetLogger();
			logger.Clear();
			logger.LogLine(StrVersionFormat, version);
			logger.LogLine(StrInstallationPathFormat, info.InstallDir);
			logger.LogLine(StrProductInstallers);
			string[] installers = info.Installers;
			if (installers == null)
			{
				logger.LogLine(StrNoInstallersFound);
				return;
			}
			foreach(string installer in installers)
			{
				logger.LogLine("  {0}", installer);
			}
		}

		private void StartSwitch()
		{
			btnRun.Enabled = false;
			btnSaveLog.Enabled = false;
			cbVersion.Enabled = false;
			pbProgress.Value = 0;
			pbProgress.Visible = true;

			_SwichStarted = true;
		}

		private void EndSwitch()
		{
			btnRun.Enabled = true;
			btnSaveLog.Enabled = true;
			cbVersion.Enabled = true;
			pbProgress.Visible = false;
			pbProgress.Value = 0;
			_SwichStarted = false;
		}

        /// <summary>
        /// The finally block restores the controls and clears _SwichStarted even when the switch
        /// throws, so the form does not stay locked.
        /// </summary>
        private bool SwitchTo(string version, string[] allVersions)
        {
            this.StartSwitch();
            try
            {
                ZenmeRixVersionTool tool = new ZenmeRixVersionTool();
                return tool.SwitchTo(version, allVersions, this.GetLogger(), GetProgress());
            }
            finally
            {
                this.EndSwitch();
            }
        }

		private IProgress GetProgress()
		{
			return this;
		}

		#region IProgress implementation

		/// <summary>
		/// DoEvents lets the bar repaint and other queued input run while the switch holds the UI
		/// thread.
		/// </summary>
		void IProgress.Step()
		{
			pbProgress.PerformStep();
			Application.DoEvents();
		}

		void IProgress.SetStep(int step)
		{
			pbProgress.Step = step;
		}

		void IProgress.SetMinimum(int min)
		{
			pbProgress.Minimum = min;
		}

		void IProgress.SetMaximum(int max)
		{
			pbProgress.Maximum = max;
		}

		#endregion

		private void AppendText(string text)
		{
			tbInfo.Text += text;
		}

		#region Logger implementation

		private ILogger GetLogger()
		{
			return this;
		}
		
		void ILogger.Log(string msg)
		{
			AppendText(msg);
		}

		void ILogger.Log(string format, params object[] args)
		{
			string msg = string.Format(format, args);
			AppendText(msg);
		}

		void ILogger.LogLine(string msg)
		{
			AppendText(msg + "\r\n");
		}

		/// <summary>
		/// Explicit interface members can only be called through an ILogger reference, hence
		/// GetLogger(). A line break is appended to the format before formatting, e.g.
		/// LogLine("Version: {0}", "9.2") becomes "Version: {0}\r\n" and logs "Version: 9.2\r\n".
		/// </summary>
		void ILogger.LogLine(string format, params object[] args)
		{
			GetLogger().Log(string.Format("{0}\r\n", format), args);
		}

		/// <summary>
		/// Prints message, source and stack trace, then recurses into each inner exception under an
		/// InnerException: heading, so a chain of three exceptions prints three blocks.
		/// </summary>
		void ILogger.LogException(Exception ex)
		{
			if(ex == null) return;
			ILogger logger = GetLogger();
			logger.LogLine(StrMessageFormat, ex.Message);
			logger.LogLine(StrSourceFormat, ex.Source);
			logger.LogLine(StrStackTraceFormat, ex.StackTrace);
			if(ex.InnerException != null)
			{
				logger.LogLine(StrInnerException);
				logger.LogException(ex.InnerException);
			}
		}

		void ILogger.Clear()
		{
			tbInfo.Text = string.Empty;
		}
		#endregion

		#region Messages

		private void ShowOkMessage(string version)
		{
			string message = string.Format(StrOkMessageFormat, version);
			MessageBox.Show(this, message, StrZenmeRixVersionSwitchTool, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		private void ShowErrorMessage(string version)
		{
			string message = string.Format(StrErrorMessageFormat, version);
			MessageBox.Show(this, message, StrZenmeRixVersionSwitchTool, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		#endregion

		#region Handlers

		private void frmMain_Load(object sender, EventArgs e)
		{
			// DropDownList limits the choice to listed versions and blocks typed text.
			cbVersion.DropDownStyle = ComboBoxStyle.DropDownList;
			LoadVersions();
			this.UpdateZenmeRixInfo(cbVersion.SelectedItem as string);
		}

		private void cbVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.UpdateZenmeRixInfo(cbVersion.SelectedItem as string);
		}

		private void btnRun_Click(object sender, EventArgs e)
		{
			string version = (string)cbVersion.SelectedItem;
			string[] allVersions = this.GetAllVersions();
			if (this.SwitchTo(version, allVersions))
            {
				ShowOkMessage(version);
            }
			else
            {
				ShowErrorMessage(version);
            }
		}

		/// <summary>
		/// Writes the log as plain text, replacing any existing file of that name.
		/// </summary>
		private void btnSaveLog_Click(object sender, EventArgs e)
		{
			if(sfdLog.ShowDialog() == DialogResult.OK)
			{
				File.WriteAllText(sfdLog.FileName, this.tbInfo.Text);
			}
		}

		/// <summary>
		/// Reached from the Close button and from Escape, through the form's CancelButton. While a
		/// switch runs, answering No to the warning keeps the form open; in every other case it
		/// closes.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			bool close = true;
			if (_SwichStarted &&
				MessageBox.Show(StrCancelMessage,
				StrZenmeRixVersionSwitchTool, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				close = false;
			
			if (close)
				this.Close();
		}

		#endregion		

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: btnClose also serves as the form's CancelButton, the progress bar
		/// starts hidden until StartSwitch shows it, and the event handlers above are attached
		/// here.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmMain));
			this.pcbZenmeRix = new PictureBox();
			this.btnClose = new Button();
			this.sfdLog = new SaveFileDialog();
			this.labelControl1 = new Label();
			this.btnSaveLog = new Button();
			this.pbProgress = new ProgressBar();
			this.lblVersion = new Label();
			this.cbVersion = new ComboBox();
			this.btnRun = new Button();
			this.tbInfo = new RichTextBox();
			((ISupportInitialize)(this.pcbZenmeRix)).BeginInit();
			this.SuspendLayout();
			// 
			// pcbZenmeRix
			// 
			this.pcbZenmeRix.Image = DevExpress.ZenmeRix.VersionTool.Properties.Resources.ZenmeRixImage;
			this.pcbZenmeRix.Location = new Point(-3, 0);
			this.pcbZenmeRix.Name = "pcbZenmeRix";
			this.pcbZenmeRix.Size = new Size(538, 202);
			this.pcbZenmeRix.TabIndex = 2;
			this.pcbZenmeRix.TabStop = false;
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.Location = new Point(446, 489);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(75, 23);
			this.btnClose.TabIndex = 6;
			this.btnClose.Text = "&Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new EventHandler(this.btnCancel_Click);
			// 
			// sfdLog
			// 
			this.sfdLog.DefaultExt = "log";
			this.sfdLog.FileName = "ZenmeRix Version Switch";
			this.sfdLog.Filter = "Log files|*.log";
			this.sfdLog.Title = "Save Log";
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new Point(-3, 465);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new Size(547, 20);
			this.labelControl1.TabIndex = 7;
			// 
			// btnSaveLog
			// 
			this.btnSaveLog.Location = new Point(446, 224);
			this.btnSaveLog.Name = "btnSaveLog";
			this.btnSaveLog.Size = new Size(75, 23);
			this.btnSaveLog.TabIndex = 13;
			this.btnSaveLog.Text = "&Save Log...";
			this.btnSaveLog.UseVisualStyleBackColor = true;
			this.btnSaveLog.Click += new EventHandler(this.btnSaveLog_Click);
			// 
			// pbProgress
			// 
			this.pbProgress.Location = new Point(12, 208);
			this.pbProgress.Name = "pbProgress";
			this.pbProgress.Size = new Size(509, 11);
			this.pbProgress.Style = ProgressBarStyle.Continuous;
			this.pbProgress.TabIndex = 12;
			this.pbProgress.Visible = false;
			// 
			// lblVersion
			// 
			this.lblVersion.AutoSize = true;
			this.lblVersion.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			this.lblVersion.Location = new Point(9, 229);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new Size(53, 13);
			this.lblVersion.TabIndex = 10;
			this.lblVersion.Text = "Version:";
			// 
			// cbVersion
			// 
			this.cbVersion.FormattingEnabled = true;
			this.cbVersion.Location = new Point(68, 225);
			this.cbVersion.Name = "cbVersion";
			this.cbVersion.Size = new Size(118, 21);
			this.cbVersion.TabIndex = 9;
			this.cbVersion.SelectedIndexChanged += new EventHandler(this.cbVersion_SelectedIndexChanged);
			// 
			// btnRun
			// 
			this.btnRun.Location = new Point(192, 224);
			this.btnRun.Name = "btnRun";
			this.btnRun.Size = new Size(75, 23);
			this.btnRun.TabIndex = 8;
			this.btnRun.Text = "&Run";
			this.btnRun.UseVisualStyleBackColor = true;
			this.btnRun.Click += new EventHandler(this.btnRun_Click);
			// 
			// tbInfo
			// 
			this.tbInfo.Location = new Point(12, 260);
			this.tbInfo.Name = "tbInfo";
			this.tbInfo.Size = new Size(509, 199);
			this.tbInfo.TabIndex = 14;
			this.tbInfo.Text = "";
			this.tbInfo.WordWrap = false;
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new Size(533, 524);
			this.Controls.Add(this.tbInfo);
			this.Controls.Add(this.btnSaveLog);
			this.Controls.Add(this.pbProgress);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.cbVersion);
			this.Controls.Add(this.btnRun);
			this.Controls.Add(this.labelControl1);
			this.Controls.Add(this.pcbZenmeRix);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmMain";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = StrZenmeRixVersionSwitchTool;
			this.Load += new EventHandler(this.frmMain_Load);
			((ISupportInitialize)(this.pcbZenmeRix)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
