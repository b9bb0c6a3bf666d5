/*
 * Tile icon adornment that also exposes a boolean Value, derived from the image it shows; both
 * constructors just forward their arguments to TileIconData.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
    class BooleanTileIconData : TileIconData, IBooleanAdornment {
        public BooleanTileIconData(SourceRange range, SourcePoint elementPoint, IconImage image)
            : base(range, elementPoint, image) {
        }

        public BooleanTileIconData(SourceRange range, SourcePoint elementPoint, IconImage image, double width, double height)
            : base(range, elementPoint, image, width, height) {
        }

        #region IBooleanAdornment Members

        /// <summary>
        /// True only when PlatformImage equals IconImage.TrueBranch; any other image reads as
        /// false.
        /// </summary>
        public bool Value {
            get { return PlatformImage == IconImage.TrueBranch; }
        }
        #endregion
    }
}
