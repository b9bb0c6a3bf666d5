/*
 * Builds HTML fragments as plain strings through static methods only. Most tags come as a start
 * helper, an end helper and a wrapper that concatenates start, contents and end; contents, link
 * targets and attribute values are inserted without HTML escaping. Table helpers pick cell
 * backgrounds from RowColors by the parity of a caller-held row index, and ParameterTable composes
 * header, cell and row helpers into a full table. GetImage also writes a bitmap to disk as JPEG,
 * with its transparent color replaced by GuideBackgroundColor, and returns an img tag for it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;

using Diagnostics = DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {

    public sealed class Html {
        #region Public Data

        /// <summary>
        /// These colors are public mutable statics read at each call, so changing one changes all
        /// later output that uses it.
        /// </summary>
        public static Color TableTextColor = Color.FromArgb(41, 87, 165);
        public static Color HeaderBackgroundColor = Color.FromArgb(235, 241, 251);

        /// <summary>
        /// Alternating row backgrounds indexed by rowIndex % 2: even rows use the first entry, odd
        /// rows the second.
        /// </summary>
        public static Color[] RowColors = new Color[] { Color.FromArgb(255, 255, 255), Color.FromArgb(242, 247, 252) };
        public static Color RedTextColor = Color.FromArgb(153, 0, 51);
        public static Color BlueTextColor = Color.FromArgb(41, 87, 165);
        public static Color GrayTextColor = Color.FromArgb(192, 192, 192);

        public static Color GuideBackgroundColor = Color.FromArgb(250, 252, 254);

        #endregion

        #region private constructor - no instances allowed
        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private Html() {
        }
        #endregion
        #region Table-based Layout
        #region Rows
        #region RowStart
        public static string RowStart() {
            return "<tr>";
        }
        #endregion
        #region RowEnd
        public static string RowEnd() {
            return "</tr>";
        }
        #endregion
        #region Row( rowContents )
        /// <summary>
        /// Contents are expected to be already-rendered cells; nothing is added between the tags.
        /// </summary>
        public static string Row(string rowContents) {
            return RowStart() + rowContents + RowEnd();
        }
        #endregion
        #region Row( ref rowIndex, params object[] cells )
        /// <summary>
        /// Each cell is rendered from ToString in blue text on the background for the current
        /// rowIndex, so every cell must be non-null. rowIndex advances once per call, not per cell:
        /// starting at 0, the first row gets RowColors[0], the next RowColors[1], then RowColors[0]
        /// again.
        /// </summary>
        public static string Row(ref int rowIndex, params object[] cells) {
            StringBuilder sb = new StringBuilder();
            foreach (object node in cells)
                sb.Append(Cell(node.ToString(), Html.BlueTextColor, rowIndex));
            rowIndex++;
            return Row(sb.ToString());
        }
        #endregion
        #endregion
        #endregion

        #region replace pageBackgroundColor with GuideBackgroundColor
        /// <summary>
        /// Uses the image's computed transparent color and, on a 32bpp copy, replaces every pixel
        /// of exactly that color with replaceColor, leaving the source bitmap untouched. If every
        /// pixel matched, the copy is disposed and null is returned, which GetImage turns into an
        /// empty string. Work grows with width times height, one GetPixel per pixel.
        /// </summary>
        private static Bitmap ReplaceColor(TransparentBitmap image, Color replaceColor) {
            image.CalcTransparentColor();
            Color origTransparentColor = image.TransparentColor;
            Bitmap b = image.Bitmap.Clone(new Rectangle(new Point(0, 0), image.Bitmap.Size), System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            bool foundNonTransparentColor = false;
            for (int x = 0; x < b.Width; x++) {
                for (int y = 0; y < b.Height; y++) {
                    if (b.GetPixel(x, y) == origTransparentColor)
                        b.SetPixel(x, y, replaceColor);
                    else
                        foundNonTransparentColor = true;
                }
            }
            if (foundNonTransparentColor)
                return b;
            else {
                b.Dispose();
                return null;
            }
        }

        #endregion

        #region GetTitleTable( imageName, title )
        /// <summary>
        /// String.Empty marks the value as not yet computed; the Tutorial folder under the install
        /// path is computed on first access and cached.
        /// </summary>
        static string _TutorialPath = String.Empty;
        static string TutorialPath {
            get {
                if (_TutorialPath == String.Empty)
                    _TutorialPath = Path.Combine(CodeRush.Options.Paths.InstallPath, "Tutorial");
                return _TutorialPath;
            }
        }
        /// <summary>
        /// Builds a borderless one-row table: the image in the first cell and the title as an h2
        /// heading, indented by two non-breaking spaces, in the second. The image name is used as
        /// the src exactly as given.
        /// </summary>
        public static string GetTitleTable(string imageName, string title) {
            StringBuilder sb = new StringBuilder();
            sb.Append("<table border=0>");
            sb.Append(Row(Cell(Html.img(imageName)) + Cell(Html.h2(Html.nbsp() + Html.nbsp() + title))));
            sb.Append(Html.TableEnd());

            return sb.ToString();
        }
        #endregion
        #region Code( contents )
        /// <summary>
        /// Like the other wrappers, contents are not HTML-escaped.
        /// </summary>
        public static string Code(string contents) {
            return "<code>" + contents + "</code>";
        }
        #endregion
        #region Pre( contents )
        public static string Pre(string contents) {
            return String.Format("<pre>{0}</pre>", contents);
        }
        #endregion
        #region Pre( contents, wrap )
        /// <summary>
        /// The wrap value is written into the attribute as given.
        /// </summary>
        public static string Pre(string contents, string wrap) {
            return String.Format("<pre wrap=\"{0}\">{1}</pre>", wrap, contents);
        }
        #endregion
        #region EncodeLink( s )
        /// <summary>
        /// Only double quotes are encoded, as %22, since a raw quote would end a quoted href
        /// attribute; DecodeLink reverses exactly this step and other characters pass through
        /// unchanged.
        /// </summary>
        public static string EncodeLink(string s) {
            string result = s;
            result = result.Replace("\"", "%22");
            return result;
        }
        #endregion
        #region DecodeLink( s )
        public static string DecodeLink(string s) {
            string result = s;
            result = result.Replace("%22", "\"");
            return result;
        }
        #endregion
        #region GetImage( image, fileName )
        /// <summary>
        /// Returns empty when there is no bitmap. The file name gets an IMG_ prefix and a .jpg
        /// extension, so "Tip.bmp" becomes "IMG_Tip.jpg", and is written into TutorialPath. If
        /// color replacement throws, the original bitmap is saved instead. The tag refers to the
        /// bare file name, not the full saved path, followed by two non-breaking spaces. Any other
        /// failure, including the save, returns an empty string.
        /// </summary>
        public static string GetImage(TransparentBitmap image, string fileName) {
            if (image == null || image.Bitmap == null)
                return string.Empty;
            try {
                string saveFileName = Path.ChangeExtension("IMG_" + fileName, ".jpg");
                Bitmap theBitmap;
                try {
                    theBitmap = Html.ReplaceColor(image, Html.GuideBackgroundColor);
                } catch (Exception ex) {
                    Diagnostics.Core.Log.SendException("Error replacing transparent color.", ex);
                    theBitmap = image.Bitmap;
                }
                if (theBitmap != null) {
                    try {
                        theBitmap.Save(Path.Combine(TutorialPath, saveFileName), System.Drawing.Imaging.ImageFormat.Jpeg);
                    } finally {
                        // Only a copy made by ReplaceColor is disposed; image.Bitmap stays owned
                        // by the caller.
                        if (theBitmap != image.Bitmap)
                            theBitmap.Dispose();
                    }
                    return Html.img(saveFileName) + Html.nbsp() + Html.nbsp();
                }
            } catch {
            }
            return string.Empty;
        }
        #endregion
        #region ParameterTable( paramList, ownerName )
        /// <summary>
        /// A null or empty collection gives an empty string. Otherwise the result is a lead
        /// sentence with singular or plural wording ("accepts 1 parameter" versus, say, "accepts 3
        /// parameters"), a five-column header row and one alternating-color row per parameter.
        /// </summary>
        public static string ParameterTable(ParameterCollection paramList, string ownerName) {
            if (paramList == null || paramList.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            if (paramList.Count == 1)
                sb.Append(Html.p(String.Format("This {0} accepts 1 parameter:", ownerName)));
            else
                sb.Append(Html.p(String.Format("This {0} accepts {1} parameters:", ownerName, paramList.Count)));
            sb.Append(Html.TableStart());
            int rowIndex = 0;
            sb.Append(Html.HeaderRow("Parameter", "Description", "Type", "Required", "Default"));
            foreach (Parameter param in paramList) {
                // Defaults used when a parameter has no default value or is optional: a gray dash
                // and a plain No.
                string defaultValue = Html.GrayText("-");
                string required = "No";
                if (!param.Optional)
                    required = Html.Bold("Yes");
                if (param.DefaultValue != null)
                    defaultValue = param.DefaultValue.ToString();
                string description = param.Description;
                // A missing description is shown as red "(unspecified)" rather than left blank; a
                // present one is shown in blue.
                if (CodeRush.StrUtil.IsNullOrEmpty(description))
                    description = Html.RedText("(unspecified)");
                else
                    description = Html.BlueText(description);
                sb.Append(Html.Row(ref rowIndex, Html.Bold(param.Name), description, param.Type, required, defaultValue));
            }
            sb.Append(Html.TableEnd());
            return sb.ToString();
        }
        #endregion
        #region GetDescription ( description, ownerName )
        /// <summary>
        /// Returns the description unchanged when it has text; null or empty becomes a red sentence
        /// naming the owner kind, so ownerName "command" gives "A description has not been
        /// specified for this command." inside a red font element.
        /// </summary>
        public static string GetDescription(string description, string ownerName) {
            if (CodeRush.StrUtil.IsNullOrEmpty(description))
                description = Html.RedText(String.Format("A description has not been specified for this {0}.", ownerName));
            return description;
        }
        #endregion
        #region GetDescription ( description )
        /// <summary>
        /// Shorter fallback without the owner kind: null or empty becomes a red "(unspecified)".
        /// </summary>
        public static string GetDescription(string description) {
            if (CodeRush.StrUtil.IsNullOrEmpty(description))
                description = Html.RedText("(unspecified)");
            return description;
        }
        #endregion

        #region CellStart()
        /// <summary>
        /// Returns the starting tag for a regular table data cell.
        /// Don't forget to call CellEnd()!
        /// </summary>
        public static string CellStart() {
            return "<td valign=\"top\">";
        }
        #endregion
        #region CellStart( backgroundColor )
        /// <summary>
        /// Returns the starting tag for a table data cell with the specified background color.
        /// Don't forget to call CellEnd()
        /// </summary>
        public static string CellStart(Color backgroundColor) {
            return string.Format("<td valign=\"top\" bgcolor=\"{0}\">", ToHTMLColorStr(backgroundColor));
        }
        #endregion
        #region FontStart( fontColor )
        /// <summary>
        /// Returns the starting tag to create a font with the specified color
        /// Don't forget to call FontEnd()!!
        /// </summary>
        public static string FontStart(Color fontColor) {
            return string.Format("<font color=\"{0}\">", ToHTMLColorStr(fontColor));
        }
        #endregion
        #region FontStart( fontColor, face, size )
        public static string FontStart(Color fontColor, string face, int size) {
            // Face and size are inserted without escaping; size is written as its integer text.
            return string.Format("<font color=\"{0}\" face=\"{1}\" size=\"{2}\" >", ToHTMLColorStr(fontColor), face, size);
        }
        #endregion
        #region FontEnd()
        /// <summary>
        /// Returns the closing font tag. (Counter part to FontStart(...)
        /// </summary>
        public static string FontEnd() {
            return "</font>";
        }
        #endregion
        #region Font( fontColor, contents )
        public static string Font(Color fontColor, string contents) {
            return FontStart(fontColor) + contents + FontEnd();
        }
        #endregion
        #region Font( fontColor, face, size, contents )
        public static string Font(Color fontColor, string face, int size, string contents) {
            return FontStart(fontColor, face, size) + contents + FontEnd();
        }
        #endregion
        #region SpanStart( fontColor, backgroundColor )
        public static string SpanStart(Color fontColor, Color backgroundColor) {
            // Uses an inline style rather than font attributes; both colors pass through
            // ToHTMLColorStr.
            return string.Format("<span style=\"color: {0}; background: {1}\">", ToHTMLColorStr(fontColor), ToHTMLColorStr(backgroundColor));
        }
        #endregion
        #region SpanStart( backgroundColor )
        public static string SpanStart(Color backgroundColor) {
            return string.Format("<span style=\"background: {0}\">", ToHTMLColorStr(backgroundColor));
        }
        #endregion
        #region SpanEnd
        public static string SpanEnd() {
            return "</span>";
        }
        #endregion
        #region Span( backgroundColor, contents )
        public static string Span(Color backgroundColor, string contents) {
            return SpanStart(backgroundColor) + contents + SpanEnd();
        }
        #endregion
        #region Span( fontColor, backgroundColor, contents )
        public static string Span(Color fontColor, Color backgroundColor, string contents) {
            return SpanStart(fontColor, backgroundColor) + contents + SpanEnd();
        }
        #endregion
        #region BoldFont( fontColor, contents )
        public static string BoldFont(Color fontColor, string contents) {
            // Bold wraps the font element, giving <b><font color="...">contents</font></b>.
            return Html.Bold(FontStart(fontColor) + contents + FontEnd());
        }
        #endregion
        #region RedText( contents )
        public static string RedText(string contents) {
            return Html.Font(RedTextColor, contents);
        }
        #endregion
        #region BlueText( contents )
        public static string BlueText(string contents) {
            return Html.Font(BlueTextColor, contents);
        }
        #endregion
        #region GrayText( contents )
        public static string GrayText(string contents) {
            return Html.Font(GrayTextColor, contents);
        }
        #endregion
        #region BoldEnd()
        /// <summary>
        /// Returns the closing bold tag. (Counter part to BoldStart())
        /// </summary>
        public static string BoldEnd() {
            return "</b>";
        }
        #endregion
        #region BoldStart()
        /// <summary>
        /// Returns the starting Bold tag.
        /// Don't forget to call BoldEnd()
        /// </summary>
        public static string BoldStart() {
            return "<b>";
        }
        #endregion
        #region Bold( contents )
        /// <summary>
        /// Returns a bolded version of the contents.
        /// </summary>
        public static string Bold(string contents) {
            return BoldStart() + contents + BoldEnd();
        }
        #endregion

        #region ToHTMLColorStr( Color color )
        /// <summary>
        /// Returns the color formatted as an html color string, eg, Orange would be: "#FFA500"
        /// </summary>
        public static string ToHTMLColorStr(Color color) {
            // Alpha is dropped and each channel becomes two uppercase hex digits, so
            // Color.FromArgb(255, 0, 16) gives "#FF0010".
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }
        #endregion
        #region CellEnd()
        /// <summary>
        /// Returns the closing tag for a current table data cell. (Counter part to CellStart())
        /// </summary>
        public static string CellEnd() {
            return "</td>";
        }
        #endregion
        #region Cell( cellContents )
        /// <summary>
        /// Returns a properly formatted table data cell containing the specified content.
        /// </summary>
        public static string Cell(string cellContents) {
            return Html.CellStart() + cellContents + Html.CellEnd();
        }
        #endregion
        #region Cell( cellContents, backgroundColor )
        /// <summary>
        /// Returns a properly formatted table data cell containing the specified content with the specified background color.
        /// </summary>
        public static string Cell(string cellContents, Color backgroundColor) {
            return Html.CellStart(backgroundColor) + cellContents + Html.CellEnd();
        }
        #endregion
        #region Cell( string cellContents, int rowIndex )
        /// <summary>
        /// Returns a properly formatted table data cell containing the specified content with the background color of the specified row.
        /// </summary>
        public static string Cell(string cellContents, int rowIndex) {
            // rowIndex must be non-negative: a negative odd value gives -1, which is out of range
            // for RowColors.
            int colorIndex = rowIndex % 2;
            return Html.CellStart(RowColors[colorIndex]) + cellContents + Html.CellEnd();
        }
        #endregion
        #region Cell( cellContents, fontColor, rowIndex )
        /// <summary>
        /// Same parity rule as above; the contents are also wrapped in a font element of the given
        /// color.
        /// </summary>
        public static string Cell(string cellContents, Color fontColor, int rowIndex) {
            int colorIndex = rowIndex % 2;
            return Html.CellStart(RowColors[colorIndex]) + Html.Font(fontColor, cellContents) + Html.CellEnd();
        }
        #endregion
        #region Cell( cellContents, backgroundColor, fontColor )
        public static string Cell(string cellContents, Color backgroundColor, Color fontColor) {
            return Html.CellStart(backgroundColor) + Html.Font(fontColor, cellContents) + Html.CellEnd();
        }
        #endregion
        #region BoldCell( cellContents )
        public static string BoldCell(string cellContents) {
            return Html.CellStart() + Html.Bold(cellContents) + Html.CellEnd();
        }
        #endregion
        #region BoldCell( cellContents, backgroundColor )
        public static string BoldCell(string cellContents, Color backgroundColor) {
            return Html.CellStart(backgroundColor) + Html.Bold(cellContents) + Html.CellEnd();
        }
        #endregion
        #region BoldCell( cellContents, rowIndex )
        public static string BoldCell(string cellContents, int rowIndex) {
            int colorIndex = rowIndex % 2;
            return Html.CellStart(RowColors[colorIndex]) + Html.Bold(cellContents) + Html.CellEnd();
        }
        #endregion
        #region BoldCell( cellContents, fontColor, rowIndex )
        /// <summary>
        /// Same parity rule; BoldFont puts the bold element outside the font color.
        /// </summary>
        public static string BoldCell(string cellContents, Color fontColor, int rowIndex) {
            int colorIndex = rowIndex % 2;
            return Html.CellStart(RowColors[colorIndex]) + Html.BoldFont(fontColor, cellContents) + Html.CellEnd();
        }
        #endregion
        #region HeaderCell( cellContents )
        /// <summary>
        /// Header cells share one fixed background and bold table-text color, independent of row
        /// parity.
        /// </summary>
        public static string HeaderCell(string cellContents) {
            return Html.CellStart(HeaderBackgroundColor) + Html.BoldFont(TableTextColor, cellContents) + Html.CellEnd();
        }
        #endregion
        #region HeaderRow( params string[] cells )
        /// <summary>
        /// Each argument becomes one header cell, in order; with no arguments the result is an
        /// empty &lt;tr&gt;&lt;/tr&gt;.
        /// </summary>
        public static string HeaderRow(params string[] cells) {
            StringBuilder sb = new StringBuilder(RowStart());
            foreach (string cell in cells)
                sb.Append(HeaderCell(cell));
            sb.Append(RowEnd());
            return sb.ToString();
        }
        #endregion
        #region TableStart()
        public static string TableStart() {
            // Table attributes are fixed here; cellspacing 1 together with the table bgcolor lets
            // that background show as thin lines between cells.
            return "<table border=\"0\" cellpadding=\"3\" cellspacing=\"1\" bordercolor=\"#2957A5\" bordercolorlight=\"#CDDCF3\" bordercolordark=\"#88AAE1\" bgcolor=\"#B0C7EC\">";
        }
        #endregion
        #region TableEnd()
        public static string TableEnd() {
            return "</table>";
        }
        #endregion
        #region LinkStart( targetLink )
        /// <summary>
        /// targetLink is inserted without encoding; EncodeLink is the helper here that escapes its
        /// double quotes.
        /// </summary>
        public static string LinkStart(string targetLink) {
            return "<a href=\"" + targetLink + "\">";
        }
        #endregion
        #region LinkEnd()
        public static string LinkEnd() {
            return "</a>";
        }
        #endregion
        #region Link( targetLink, contents )
        public static string Link(string targetLink, string contents) {
            return LinkStart(targetLink) + contents + LinkEnd();
        }
        #endregion
        #region CommandLink( command, param, targetFile, contents )
        public static string CommandLink(string command, string param, string targetFile, string contents) {
            // Builds an href of the form !L~command$param$~file, so ("Run", "x", "a.htm", ...)
            // gives "!L~Run$x$~a.htm"; none of the parts are encoded.
            return LinkStart(String.Format("!L~{0}${1}$~{2}", command, param, targetFile)) + contents + LinkEnd();
        }
        #endregion
        #region CommandLink( command, targetFile, contents )
        public static string CommandLink(string command, string targetFile, string contents) {
            // Variant without a parameter, producing !L~command~file.
            return LinkStart(String.Format("!L~{0}~{1}", command, targetFile)) + contents + LinkEnd();
        }
        #endregion
        #region Headings
        /// <summary>
        /// Each heading helper wraps contents in the matching h1 to h4 element, without escaping.
        /// </summary>
        public static string h1(string contents) {
            return "<h1>" + contents + "</h1>";
        }
        public static string h2(string contents) {
            return "<h2>" + contents + "</h2>";
        }
        public static string h3(string contents) {
            return "<h3>" + contents + "</h3>";
        }
        public static string h4(string contents) {
            return "<h4>" + contents + "</h4>";
        }
        #endregion
        #region p( contents )
        public static string p(string contents) {
            return "<p>" + contents + "</p>";
        }
        #endregion
        #region br()
        public static string br() {
            return "<br>";
        }
        #endregion
        #region nbsp()
        public static string nbsp() {
            return "&nbsp;";
        }
        #endregion
        #region img( imageFileName )
        /// <summary>
        /// The file name goes into src unescaped, with the image border set to zero.
        /// </summary>
        public static string img(string imageFileName) {
            return "<img border=\"0\" src=\"" + imageFileName + "\">";
        }
        #endregion
        #region title( pageTitle )
        public static string title(string pageTitle) {
            return "<title>" + pageTitle + "</title>";
        }
        #endregion
        #region ConvertToHtmlHex( ch )
        public static string ConvertToHtmlHex(char ch) {
            // Despite the method name, this writes a decimal numeric character reference. For
            // example, 'A' becomes "&#65;".
            return String.Format("&#{0};", (ushort)ch);
        }
        #endregion
        #region ConvertToHtmlHex( str )
        /// <summary>
        /// Null or empty gives an empty string; otherwise each UTF-16 code unit becomes its own
        /// numeric reference, so "Hi" becomes "&amp;#72;&amp;#105;".
        /// </summary>
        public static string ConvertToHtmlHex(string str) {
            if (str == null || str.Length == 0)
                return string.Empty;
            StringBuilder sb = new StringBuilder(str.Length);
            for (int i = 0; i < str.Length; i++)
                sb.Append(ConvertToHtmlHex(str[i]));
            return sb.ToString();
        }
        #endregion
    }
}
