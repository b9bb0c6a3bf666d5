namespace DevExpress.CodeRush.Core {
	public sealed partial class TextCommandServices {
		/// <summary>The name of the text command that opens a field («FieldStart»), for Format.</summary>
		public string FieldStart { get { return "FieldStart"; } }
		/// <summary>The name of the text command that closes a field («FieldEnd»), for Format.</summary>
		public string FieldEnd { get { return "FieldEnd"; } }
	}
}
