/*
 * Draws a tile as a clickable smart-tag button. The constructor registers three named properties
 * with defaults of blue border, blue fill and opacity 1, and sets a hand cursor. Render takes the
 * bounds of the tile's render geometry and hands them, with the border and fill properties, to
 * SmartTagPainting.DrawButton.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;

namespace JalmeVo
{
    public class CRSmartTagVisual : TileVisual
    {
        #region Constants
        /// <summary>
        /// These names are the keys under which the constructor registers each property.
        /// </summary>
        public const string BorderColorPropertyName = "BorderColor";
        public const string FillColorPropertyName = "FillColor";
        public const string OpacityPropertyName = "Opacity";
        #endregion

        #region Properties
        #region Publicly Accessible

        ///
        /// <summary>   The border color property. </summary>
        ///
        public ColorProperty BorderColorProperty;

        ///
        /// <summary>   The fill color property. </summary>
        ///
        public ColorProperty FillColorProperty;

        ///
        /// <summary>   The opacity property. </summary>
        ///
        public DoubleProperty OpacityProperty;
        #endregion
        #endregion

        ///
        /// <summary>   Constructor. </summary>
        ///
        /// <param name="binding">  The binding. </param>
        /// <param name="master">   The master. </param>
        /// <param name="obj">      The object. </param>
        ///
        public CRSmartTagVisual(IElementFrame binding, CoreEventHub master, object obj) : base(binding, master, obj) {
            // Because of the as cast, the field would be null if RegisterProperty returned
            // anything other than a ColorProperty.
            this.BorderColorProperty = RegisterProperty(BorderColorPropertyName, new ColorProperty(Colors.Blue)) as ColorProperty;
            this.FillColorProperty = RegisterProperty(FillColorPropertyName, new ColorProperty(Colors.Blue)) as ColorProperty;
            this.OpacityProperty = RegisterProperty(OpacityPropertyName, new DoubleProperty(1)) as DoubleProperty;
            Cursor = Cursor.Hand;
        }
        public override void Render(IDrawingSurface context) {
            // The button is sized to the bounds of the tile's own render geometry, so it fills the
            // tile's area.
            Rect objectBounds = CalculateTileRenderGeometry().Bounds;
            SmartTagPainting.DrawButton(context, objectBounds, BorderColorProperty, FillColorProperty);
        }
    }
}
