/*
 * Holds the settings for one connection. ConnectionPainer copies the color, thickness, style,
 * flags and offset when it is constructed and keeps no reference to this object.
 */
#region Using Directives

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

#endregion  // Using Directives

namespace CR_StructuralHighlighting
{
    class ConnectionStyleInfo
    {
        public bool UseSingleVerticalLine { get; set; }
        public Color Color { get; set; }
        public ConnectionStyle ConnectionStyle { get; set; }
        public bool AllowDiagonalLines { get; set; }
        public int LinePositionOffset { get; set; }
        public int Thickness { get; set; }
        public bool HasStartPrevText { get; set; }
        public bool HasEndPrevText { get; set; }
        public int LineHeight { get; set; }
    }
}
