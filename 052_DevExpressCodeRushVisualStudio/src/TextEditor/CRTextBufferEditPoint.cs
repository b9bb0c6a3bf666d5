using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>
	/// A point of an editor buffer that follows its edits and edits the text there. A point made past the end of
	/// its line (a virtual column) pads the line with spaces up to it before its first insertion.
	/// </summary>
	class CRTextBufferEditPoint : IEditPoint {
		readonly CRTextBuffer textBuffer;
		readonly Microsoft.VisualStudio.Text.ITrackingPoint trackingPoint;
		int virtualCharacters;

		public CRTextBufferEditPoint(CRTextBuffer textBuffer, Microsoft.VisualStudio.Text.ITrackingPoint trackingPoint, int virtualCharacters) {
			this.textBuffer = textBuffer;
			this.trackingPoint = trackingPoint;
			this.virtualCharacters = virtualCharacters;
		}
		public int Position => textBuffer.GetPosition(trackingPoint);
		public void Insert(string text) {
			if (virtualCharacters > 0) {
				text = new string(' ', virtualCharacters) + text;
				virtualCharacters = 0;
			}
			textBuffer.Insert(Position, text);
		}
		public void DeleteRight(int count) {
			textBuffer.DeleteRight(Position, count);
		}
	}
}
