/*
 * One legend row: an image chosen by the row kind, followed by a caption, with both padded by a
 * fixed border.
 */
using System;
using System.Drawing;
namespace DevExpress.CodeRush.Core {
	public class SCCHintRow : HintObject {
		protected string _Caption;   // as a string we have to define at desing time
		SCCHintRowKind _Kind;       // indicates, what of 'Captions' for this row we have to use
		static Font _Font;
		int _FontSize;
		int _Border;
		public SCCHintRow(SCCHintRowKind kind) {
			_Kind = kind;
			DefineCaption(kind);
				this._Border = 3;
				this._FontSize = 9;
			// The font is static, so the first row created sets it and every later row shares it.
			if(_Font == null)
				_Font = new Font("Arial", this._FontSize);
		}
		protected virtual void DefineCaption(SCCHintRowKind kind) {
			switch(kind) {
				case SCCHintRowKind.Checked:
					_Caption = "Check Out";
					break;
				case SCCHintRowKind.UnChecked:
					_Caption = "Not Check Out";
					break;
				case SCCHintRowKind.Disabled:
					_Caption = "Can not be Checked Out";
					break;
			}
		}
		public override void Layout(Graphics g) {
			Size captionSize = g.MeasureString(_Caption, _Font).ToSize();
			// A caption width of 80, border 3 and image width 16 give a row width of 80 + 12 + 16
			// = 108.
			Width = captionSize.Width + 4*_Border + SCCImages.ImageSize.Width;
			Height = Math.Max(captionSize.Height, SCCImages.ImageSize.Height);
		}
		public override void Render(Graphics g) {
			using(Brush brush = new SolidBrush(Color.Black)) {
				int imageTopOffset = (Height-SCCImages.ImageSize.Height)/2;
				if(imageTopOffset<0) imageTopOffset = 0;
				Point imagePos = new Point(Location.X+_Border, Location.Y+imageTopOffset);
				// The kind is cast to a byte and used as the image index, so the enum values must
				// match the image order.
				SCCImages.Paint(g, imagePos.X, imagePos.Y, (byte)_Kind);
				Size captionSize = g.MeasureString(_Caption, _Font).ToSize();
				// imagePos already includes the image offset, so that offset is subtracted to
				// centre the caption in the row; with Height 16, image height 16 and caption
				// height 14 this gives 1.
				int captionTopOffset = (Height-captionSize.Height)/2 - imageTopOffset;
				if(captionTopOffset<0) captionTopOffset = 0;
				imagePos.Offset(SCCImages.ImageSize.Width+_Border, captionTopOffset);
				g.DrawString(_Caption, _Font, brush, imagePos);
			}
		}
		public int Border { get { return _Border; } }
	}
}
