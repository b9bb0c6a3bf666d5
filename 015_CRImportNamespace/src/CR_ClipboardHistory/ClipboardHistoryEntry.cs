/*
 * Holds one history slot, which is the copied text and its language identifier.
 */
namespace CR_ClipboardHistory
{
	public class ClipboardHistoryEntry
	{
		private string _Text;
		private string _Language;
		public string Text
		{
			get { return _Text; }
			set { _Text = value; }
		}
		public string Language
		{
			get { return _Language; }
			set { _Language = value; }
		}
	}
}
