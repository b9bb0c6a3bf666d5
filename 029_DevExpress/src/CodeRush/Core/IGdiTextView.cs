using EnvDTE;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TextPoint = EnvDTE.TextPoint;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Provides properties and methods than be used to draw graphics
	/// on top of the Visual Studio IDE Editor.
	/// </summary>
	public interface IGdiTextView : IWin32Window, ISynchronizeInvoke {
		/// <summary>
		/// Determines the horizontal length, in pixels, of text to be drawn with the HDC provided, then draws that text on the HDC.
		/// </summary>
		/// <param name="hdc">The handle to a device context (DC) which the relevant text will be drawn on.</param>
		/// <param name="text">The string of text to be drawn.</param>
		/// <param name="point">The x and y location where the text will be drawn on the graphics provided.</param>
		/// <returns>Horizontal length in pixels of text drawn.</returns>
		/// <code language="C#">
		///  using (HDC hdc = new HDC(e.Graphics)) {
		///     textView.DrawString(hdc, "And now, going live to the courtroom...", new System.Drawing.Point(10,10));
		///  }
		/// </code>
		int DrawString(HDC hdc, string text, Point point);
		/// <summary>
		/// Determines the horizontal length, in pixels, of the text provided, using 
		/// the font and Color provided, then draws the text on the HDC provided.
		/// </summary>
		/// <param name="hdc">The handle to a device context (DC) which the relevant text will be drawn on.</param>
		/// <param name="text">The string of text to be drawn.</param>
		/// <param name="point">The x and y location, where the text will be drawn.</param>
		/// <param name="hfont">The handle of font to be used.</param>
		/// <param name="color">The color to be used.</param>
		/// <returns>True if the text displays where it was requested, false if it was clipped for some reason.</returns>
		/// <code language="C#">
		///  using (HDC hdc = new HDC(e.Graphics)) {
		///     textView.DrawString(hdc, "And now, going live to the courtroom...", new System.Drawing.Point(10,10), hfont, Color.Red);
		///  }
		/// </code>
		bool DrawString(HDC hdc, string text, Point point, IntPtr hfont, Color color);
		/// <summary>
		/// Determines the horizontal length, in pixels, of the text provided, using 
		/// the font and Color provided, then draws the text on the System.Drawing.Graphics provided.
		/// </summary>
		/// <param name="graphics">The graphics the text should be drawn on.</param>
		/// <param name="text">The string of text to be drawn.</param>
		/// <param name="point">The x and y location, where the text will be drawn.</param>
		/// <param name="hfont">The handle of font to be used.</param>
		/// <param name="color">The color to be used.</param>
		void DrawString(Graphics graphics, string text, Point point, IntPtr hfont, Color color);
		/// <summary>
		/// Determines the horizontal length, in pixels, of the text provided, using 
		/// the font and Color provided, then draws the text on the System.Drawing.Graphics provided.
		/// </summary>
		/// <param name="graphics">The graphics the text should be drawn on.</param>
		/// <param name="text">The string of text to be drawn.</param>
		/// <param name="point">The x and y location, where the text will be drawn.</param>
		/// <param name="font">The font to be used.</param>
		/// <param name="color">The color to be used.</param>
		void DrawString(Graphics graphics, string text, Point point, Font font, Color color);
		/// <summary>
		/// Determines the horizontal length, in pixels, of the text provided, using 
		/// the font and Color provided, then draws the text on the editor.
		/// </summary>
		/// <param name="text">The string of text to be drawn.</param>
		/// <param name="point">The x and y location, where the text will be drawn.</param>
		/// <param name="font">The font to be used.</param>
		/// <param name="color">The color to be used.</param>
		void DrawString(string text, Point point, Font font, Color color);
		/// <summary>
		/// Determines the horizontal length, in pixels, of the text provided, using 
		/// the font and Color provided, then draws the text on the editor.
		/// </summary>
		/// <param name="text">The string of text to be drawn.</param>
		/// <param name="point">The x and y location, where the text will be drawn.</param>
		/// <param name="hfont">The handle of font to be used.</param>
		/// <param name="color">The color to be used.</param>
		void DrawString(string text, Point point, IntPtr hfont, Color color);
		/// <summary>
		/// Returns an image of the portion of the editor specified by the Rectangle provided.
		/// </summary>
		/// <param name="rect">The rectangle of the editor for which you want an image.</param>
		/// <returns>Corresponding Image of the editor.</returns>
		Bitmap GetImage(Rectangle rect);
		/// <summary>
		/// Returns the number of pixels from the left margin to where lines of code begin on the editor's surface.
		/// </summary>
		/// <returns>Actual offset from the left margin.</returns>
		int GetLeftMarginOffset();
		/// <summary>
		/// Converts a text position into screen coordinates.
		/// </summary>
		Point GetScreenPoint(TextPoint point);
		Rectangle GetRectangleFromLanguageElement(LanguageElement element);
		/// <summary>
		/// Gives the rectangle that covers the offsets from startOffset to endOffset on one line.
		/// </summary>
		Rectangle GetRectangleFromRangeOnLine(int lineNumber, int startOffset, int endOffset);
		Rectangle GetRectangleFromRange(SourceRange range);
		/// <summary>
		/// Gives the rectangle for a range that may span several lines, given its start and end
		/// line and offset.
		/// </summary>
		Rectangle GetRectangleFromRange(int startLineNumber, int startOffset, int endLineNumber, int endOffset);
		/// <summary>
		/// Determines the height and width of the bounding rectangle that would be required to draw the string with the HDC supplied.
		/// </summary>
		/// <param name="hdc">The handle to a device context (DC) which the relevant text will be drawn on.</param>
		/// <param name="text">The string of text to be measured.</param>
		/// <code language="C#">
		///  Size textSize;
		///  using (HDC hdc = new HDC(e.Graphics)) {
		///     textSize = textView.GetTextExtent(hdc, "A Blink!");
		///  }
		/// </code>
		/// <returns>Dimensions of the string.</returns>
		Size GetTextExtent(HDC hdc, string text);
		/// <summary>
		/// Determines the height and width of the bounding rectangle that would be required to draw the string with the HDC supplied.
		/// </summary>
		/// <param name="hdc">The handle to a device context (DC) which the relevant text will be drawn on.</param>
		/// <param name="text">The string of text to be measured.</param>
		/// <param name="hfont">The handle of font to be measured.</param>
		/// <returns>Dimensions of the string.</returns>
		/// <code language="C#">
		///  Size textSize;
		///  using (HDC hdc = new HDC(e.Graphics)) {
		///     textSize = textView.GetTextExtent(hdc, "A Blink!", hfont);
		///  }
		/// </code>
		Size GetTextExtent(HDC hdc, string text, IntPtr hfont);
		/// <summary>
		/// Determines the height and width of the bounding rectangle that would be required to draw the string with the font supplied.
		/// </summary>
		/// <param name="hdc">The handle to a device context (DC) which the relevant text will be drawn on.</param>
		/// <param name="text">The string of text to be measured.</param>
		/// <param name="font">The font to measure.</param>
		/// <returns>Size of the string in pixels.</returns>
		Size GetTextExtent(HDC hdc, string text, Font font);
		/// <summary>
		/// Determines the height and width of the bounding rectangle that would be required to draw the string with the graphics supplied.
		/// </summary>
		/// <param name="graphics">The string of text to be measured.</param>
		/// <param name="text">The string of text to be measured.</param>
		/// <returns>Size of the string in pixels.</returns>
		Size GetTextExtent(Graphics graphics, string text);
		/// <summary>
		/// Determines the height are width of the bounding rectangle that would be required to draw the string with the
		/// current editor font and the bold modifier, if specified.
		/// </summary>
		/// <param name="graphics">The Graphics object the string will be drawn on</param>
		/// <param name="text">The string to be measured</param>
		/// <param name="bold">Whether or not the string should be displayed as bold</param>
		Size GetTextExtent(Graphics graphics, string text, bool bold);
		/// <summary>
		/// These overloads measure text with the current editor font, without a graphics object or
		/// HDC.
		/// </summary>
		Size GetTextExtent(string text);
		Size GetTextExtent(string text, bool bold);
		/// <summary>
		/// Provides actual rectangular screen coordinates of the character at the provided location.
		/// </summary>
		/// <param name="text">The String we need the bounds of.</param>
		/// <param name="lineNumber">Line number the character is at.</param>
		/// <param name="offset">Offset on that line.</param>
		/// <param name="rectangle">The corresponding rectangle.</param>
		/// <returns>True if success.</returns>
		/// <code language="C#">
		/// Rectangle rect;
		///	if (textView.GetTextRectangle("Hello", ldHistory.HideLineNumber, ldHistory.HideOffset, ldHistory.BoldAddins, out rect)) {
		///		if (rect.Height > g.MeasureString(" ", this.Font).ToSize().Height) {
		///			Font f = ActionHintItem.PaintInfo.Font;
		///			textView.Graphics.DrawLine(
		///				new Pen(new SolidBrush(ActionHintInfo.Blue)), 
		///				rect.Left, rect.Bottom - 2,
		///				rect.Left + rect.Width, rect.Bottom - 2);
		///		}
		///	}
		/// </code>
		bool GetTextRectangle(string text, int lineNumber, int offset, out Rectangle rectangle);
		/// <summary>
		/// Provides actual rectangular screen coordinates of the character at the provided location.
		/// </summary>
		/// <param name="text">The String we need the bounds of.</param>
		/// <param name="lineNumber">Line number the character is at.</param>
		/// <param name="offset">Offset on that line.</param>
		/// <param name="rectangle">The corresponding rectangle.</param>
		/// <param name="bold">Bold parameter.</param>
		/// <returns>True if success.</returns>
		/// <code language="C#">
		/// Rectangle rect;
		///	if (textView.GetTextRectangle("Hello", ldHistory.HideLineNumber, ldHistory.HideOffset, ldHistory.BoldAddins, out rect)) {
		///		if (rect.Height > g.MeasureString(" ", this.Font).ToSize().Height) {
		///			textView.Graphics.DrawLine(
		///				new Pen(new SolidBrush(ActionHintInfo.Blue)), 
		///				rect.Left, rect.Bottom - 2,
		///				rect.Left + rect.Width, rect.Bottom - 2);
		///		}
		///	}
		/// </code>
		bool GetTextRectangle(string text, int lineNumber, int offset, bool bold, out Rectangle rectangle);
		/// <summary>
		/// These overloads only mark an area as invalid; the Repaint overloads below redraw it.
		/// </summary>
		void Invalidate(Rectangle rect);
		void Invalidate(Region rgn);
		void Invalidate(SourceRange range);
		void Invalidate(LanguageElement element);
		void Invalidate(TextPoint textPoint, int width, int height);
		void Invalidate(int lineNumber, int offset, int width, int height);
		/// <summary>
		/// Draws text over the code at the given line and offset; the bold flag chooses the weight.
		/// </summary>
		void OverlayText(Graphics graphics, string text, int lineNumber, int offset, Color textColor);
		void OverlayText(Graphics graphics, string text, int lineNumber, int offset, Color textColor, bool bold);
		void OverlayText(string text, int lineNumber, int offset, Color textColor);
		void OverlayText(string text, int lineNumber, int offset, Color textColor, bool bold);
		void Repaint();
		void Repaint(Rectangle rect);
		void Repaint(SourceRange range);
		void Repaint(LanguageElement element);
		void Repaint(TextPoint textPoint, int width, int height);
		void ShowMenu(ContextMenu menu, int clientX, int clientY);
		void ShowMenu(ContextMenu menu, Tile tile);
		/// <summary>
		/// Highlights from the start position to the end position using the three colors given.
		/// </summary>
		void HighlightCode(int startLine, int startOffset, int endLine, int endOffset,
			Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor);
		void HighlightCode(LanguageElement element, Color codeEdgeLineColor,
			Color fillColor, Color whiteSpaceBorderColor);
		void HighlightCode(SourceRange range, Color codeEdgeLineColor,
			Color fillColor, Color whiteSpaceBorderColor);
		/// <summary>
		/// Overload for uneven first and last lines: the first line has its own start and end
		/// offsets, and so does the last line.
		/// </summary>
		void HighlightCode(int startLine, int firstStartOffset, int firstEndOffset,
			int endLine, int endLineStartOffset, int endLineEndOffset,
			Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor);
		void SetFullClipRegion();
		void AddTile(Tile tile);
		Tile GetTileAt(int x, int y);
		/// <summary>
		/// These turn subclassing of the editor window on and off; they should be called in
		/// matching pairs.
		/// </summary>
		void EnableSubClass();
		void DisableSubClass();
		/// <summary>
		/// Takes a delegate with no argument array, alongside the ISynchronizeInvoke members.
		/// </summary>
		IAsyncResult BeginInvoke(Delegate method);
		object Invoke(Delegate method);
		Graphics Graphics { get; }
		/// <summary>
		/// You should never need to use this property
		/// </summary>
		Rectangle GutterRect { get; }
		Tile ActiveTile { get; }
		TileCollection TileCollection { get; }
	}
}
