/*
 * Extends IMenuControl with what a button adds: a face image with an optional mask, shortcut text,
 * a pressed state, a display style and a Click event.
 */
using System.Drawing;
using System.ComponentModel;
namespace DevExpress.CodeRush.Menus {
	public interface IMenuButton : IMenuControl {
		void			CopyFace();
		void			PasteFace();
		void			ResetFace();
		void			SetFace(Bitmap bmp);
		void			SetFace(Bitmap bmp, Bitmap mask);
		bool			BuiltInFace {get;}
		Bitmap			Face {get; set;}
		string			ShortcutText {get; set;}
		ButtonState		State {get; set;}
		ButtonStyle		Style {get; set;}
		bool			IsDown {get; set;}
		event MenuButtonClickEventHandler Click;
		int FaceID { get; set; }
		/// <summary>
		/// EditorBrowsable Never hides HyperlinkType from IntelliSense listings, but the property
		/// can still be called.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		ButtonHyperlinkType HyperlinkType { get; set; }
		Bitmap Mask { get; set; }
	}
}
