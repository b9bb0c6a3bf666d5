namespace DevExpress.CodeRush.Diagnostics {
	using System;
	using System.Threading;
	using DevExpress.CodeRush.Diagnostics.UserInterface;

	/// <summary>
	/// One message of the master log: when and on which thread it was sent, by which log, its kind,
	/// its first line, and the lines that follow it (a report, a stack) as its data.
	/// </summary>
	public class LogItem {
		public LogItem() {
		}
		public LogItem(string category, ImageType imageType, string text) {
			TimeStamp = DateTime.Now;
			ThreadId = Thread.CurrentThread.ManagedThreadId;
			ThreadName = Thread.CurrentThread.Name;
			Category = category;
			ImageType = imageType;
			string[] lines = (text ?? string.Empty).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
			Message = lines[0];
			if (lines.Length > 1) {
				Data = new string[lines.Length - 1];
				Array.Copy(lines, 1, Data, 0, Data.Length);
			}
		}
		public DateTime TimeStamp { get; set; }
		public int ThreadId { get; set; }
		public string ThreadName { get; set; }
		public string Category { get; set; }
		public ImageType ImageType { get; set; }
		public string Message { get; set; }
		public string[] Data { get; set; }
		public bool HasData {
			get { return Data != null && Data.Length > 0; }
		}
		/// <summary>
		/// The control that shows this item's data. A message's data is lines of text, which the
		/// message window shows in its own memo, so a log item brings no control of its own.
		/// </summary>
		public virtual System.Windows.Forms.Control GetViewer() {
			return null;
		}
		public override string ToString() {
			return Category + " " + ImageType + ": " + Message;
		}
	}
}
