using System;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Progress shown to the user while the core does a long job: a title, a sub title, a message
	/// and a progress bar.
	/// </summary>
	public interface IFeedback {
		string Title { get; set; }
		string SubTitle { get; set; }
		string Message { get; set; }
		void UpdateProgress(int current, int total);
		void ClearSubTitle();
		void ClearMessage();
		void ClearProgress();
		void Clear();
	}

	/// <summary>
	/// Feedback in the IDE's status bar ("Title - SubTitle: Message", with its progress bar), and
	/// in the core log. Without an IDE only the log gets it.
	/// </summary>
	public class Feedback : IFeedback {
		readonly string _Context;
		string _Title = string.Empty;
		string _SubTitle = string.Empty;
		string _Message = string.Empty;

		public Feedback(IDEState state) {
			_Context = state.ToString();
		}
		public Feedback(Extensibility.ext_DisconnectMode disconnectMode) {
			_Context = disconnectMode.ToString();
		}
		static EnvDTE.StatusBar StatusBar {
			get {
				try {
					EnvDTE.DTE dte = CodeRush.ApplicationObject;
					return dte == null ? null : dte.StatusBar;
				} catch (Exception) {
					return null;
				}
			}
		}
		/// <summary>
		/// The line shown: the parts that are set, joined.
		/// </summary>
		public string Text {
			get {
				string text = _Title;
				if (_SubTitle.Length > 0)
					text = text.Length > 0 ? text + " - " + _SubTitle : _SubTitle;
				if (_Message.Length > 0)
					text = text.Length > 0 ? text + ": " + _Message : _Message;
				return text;
			}
		}
		void Show() {
			string text = Text;
			if (text.Length > 0)
				Log.Send(string.Format("[{0}] {1}", _Context, text));
			EnvDTE.StatusBar bar = StatusBar;
			if (bar != null)
				bar.Text = text;
		}
		public string Title {
			get { return _Title; }
			set { _Title = value ?? string.Empty; Show(); }
		}
		public string SubTitle {
			get { return _SubTitle; }
			set { _SubTitle = value ?? string.Empty; Show(); }
		}
		public string Message {
			get { return _Message; }
			set { _Message = value ?? string.Empty; Show(); }
		}
		public void UpdateProgress(int current, int total) {
			EnvDTE.StatusBar bar = StatusBar;
			if (bar != null && total > 0)
				bar.Progress(true, Text, Math.Min(current, total), total);
		}
		public void ClearSubTitle() {
			SubTitle = string.Empty;
		}
		public void ClearMessage() {
			Message = string.Empty;
		}
		public void ClearProgress() {
			EnvDTE.StatusBar bar = StatusBar;
			if (bar != null)
				bar.Progress(false, string.Empty, 0, 0);
		}
		public void Clear() {
			_Title = _SubTitle = _Message = string.Empty;
			ClearProgress();
			EnvDTE.StatusBar bar = StatusBar;
			if (bar != null)
				bar.Clear();
		}
	}
}
