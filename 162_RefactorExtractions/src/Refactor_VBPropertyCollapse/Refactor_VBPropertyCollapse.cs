/*
 * Supports a collapsed-property display. CollapsedPropertyData pairs an editor hidden region with
 * a field element and a property. ContextDraw paints text tokens and outlines onto an
 * IDrawingSurface. Its token methods share one running horizontal offset passed by ref, so
 * consecutive calls place tokens left to right on one baseline.
 */
using System;
using System.Text;
using System.Drawing;
using DevExpress.Refactor.Core;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.PlugInCore;
using static DevExpress.Refactor.Core.UI;
using SD = System.Drawing;
using wList = DevExpress.ZenmeRix.Platform.Drawing;
using Property = DevExpress.CodeRush.StructuralParser.Property;


namespace Refactor_VBPropertyCollapse {
    #region CollapsedPropertyData

    /// <summary>
    /// Read-only holder filled once by the constructor; nothing here validates or changes the
    /// region, field or property it keeps together.
    /// </summary>
    public class CollapsedPropertyData {
        IVsHiddenRegion _Region;
        LanguageElement _Field;
        Property _Property;

        public CollapsedPropertyData(IVsHiddenRegion region, LanguageElement field, Property property) {
            _Region = region;
            _Field = field;
            _Property = property;
        }

        public LanguageElement Field {
            get { return _Field; }
        }
        public Property Property {
            get { return _Property; }
        }
        public IVsHiddenRegion Region {
            get { return _Region; }
        }
    }

    #endregion

    public class ContextDraw {

        public const int HorizontalMargin = 3;

        internal static void Keyword(IDrawingSurface context, TextView view, Font font, string keyword, double yPos, ref double offset) {
            Token(context, view, font, VsSetting.Keyword, keyword, yPos, ref offset);
        }

        /// <summary>
        /// Each edge is inset by one at both ends, so the four corner points stay undrawn and the
        /// box looks rounded; e.g. for a rect spanning x 7 to 20, the top edge runs from 8 to 19.
        /// </summary>
        internal static void RoundRect(IDrawingSurface context, ColorProperty color, wList.Rect rect) {
            context.DrawLine(color, new wList.Point(rect.Left + 1, rect.Top), new wList.Point(rect.Right - 1, rect.Top));
            context.DrawLine(color, new wList.Point(rect.Left + 1, rect.Bottom), new wList.Point(rect.Right - 1, rect.Bottom));
            context.DrawLine(color, new wList.Point(rect.Left, rect.Top + 1), new wList.Point(rect.Left, rect.Bottom - 1));
            context.DrawLine(color, new wList.Point(rect.Right, rect.Top + 1), new wList.Point(rect.Right, rect.Bottom - 1));
        }

        /// <summary>
        /// Widens bounds by the margin on both sides, keeps top and bottom, truncates every edge to
        /// an int, draws the box and returns it; e.g. X 10.7, right 40.2 and margin 3 give left 7,
        /// right 43 and width 36.
        /// </summary>
        internal static wList.Rect Outline(IDrawingSurface context, ColorProperty color, wList.Rect bounds, double horizontalMargin) {
            int left = (int)(bounds.Location.X - horizontalMargin);
            int top = (int)bounds.Location.Y;
            int right = (int)(bounds.BottomRight.X + horizontalMargin);
            int bottom = (int)bounds.BottomRight.Y;
            wList.Rect r = new wList.Rect(left, top, right - left, bottom - top);
            RoundRect(context, color, r);
            return r;
        }

        internal static void PlainText(IDrawingSurface context, TextView view, Font font, string text, double yPos, ref double offset) {
            Token(context, view, font, VsSetting.PlainText, text, yPos, ref offset);
        }
        internal static void Space(IDrawingSurface context, TextView view, Font font, double yPos, ref double xOffset) {
            Token(context, view, font, VsSetting.PlainText, " ", yPos, ref xOffset);
        }

        /// <summary>
        /// A lone space is measured as an underscore, so a Space call advances the offset by that
        /// character's width instead of whatever bare whitespace measures.
        /// </summary>
        internal static double GetTokenWidth(TextView view, Font font, string token) {
            if (token == " ")
                token = "_";
            return view.MeasureString(token, font, true).Width;
        }

        /// <summary>
        /// Draws at the current offset in the setting's foreground colour, then adds the measured
        /// width to xOffset, which is how chained Keyword, PlainText and Space calls line up.
        /// </summary>
        internal static void Token(IDrawingSurface context, TextView view, Font font, FontAndColorSetting colorSettings, string token, double yPos, ref double xOffset) {
            double width = GetTokenWidth(view, font, token);
            wList.Point tokenPoint = new wList.Point(xOffset, yPos);
            wList.Color color = PlatformEngine.Convert<SD.Color>(colorSettings.ForegroundColor);
            context.DrawString(token, font.Name, font.Size, color, tokenPoint, true);
            xOffset += width;
        }
    }
}
