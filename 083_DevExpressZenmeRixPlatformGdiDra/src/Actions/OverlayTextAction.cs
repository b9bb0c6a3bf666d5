/*
 * Shows text through the context's overlay text provider instead of painting with Graphics. The
 * line, offset, colour and bold flag are passed through unchanged.
 */
using System;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class OverlayTextAction: DrawingAction {
		private string _Text;
		private ColorProperty _TextColor;
		private Int32 _Line;
		private Int32 _Offset;
		private Boolean _Bold;
		public OverlayTextAction(String text, ColorProperty textColor, Int32 line, Int32 offset, Boolean bold) {
			_Text = text;
			_TextColor = textColor;
			_Line = line;
			_Offset = offset;
			_Bold = bold;
		}
		public override void Draw(GdiDrawingSurfaceContext context) {
			context.OverlayTextProvider.OverlayText(_Text, _Line, _Offset, _TextColor.Value, _Bold);
		}
		/// <summary>
		/// Left empty, so the text appears only when the action is drawn through the context
		/// overload.
		/// </summary>
		public override void Draw(Graphics g) {
		}
	}
}
