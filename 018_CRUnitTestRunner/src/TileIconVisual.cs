/*
 * Renders a tile's image in the editor and turns pointer events into tooltips and click callbacks.
 * Render pulls the TileIconData from the bound object into _Data, which the mouse handlers and
 * removal cleanup then read. The shared opacity property holds the tile's own opacity and is
 * raised to full while hovered, with _IsHovered keeping Render from undoing that. Entering the
 * tile shows a tooltip at the end of the data's range. A left click hides it and calls the data's
 * MouseDown callback, and removal from the holder calls CleanUp.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

using System.Drawing;
using System.Windows.Forms;

using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Point = System.Drawing.Point;

namespace CR_UnitTestRunner
{
    public class TileIconVisual : TileVisual
    {
        public const string FillColorPropertyName = "FillColor";
        public const string FillOpacityName = "FillOpacity";

        // These hold information about how to render our visuals.
        public DoubleProperty FillOpacityProperty;

        private TileIconData _Data;
        private bool _IsHovered;

        public TileIconVisual(IElementFrame binding) : base(binding)
        {
            // Starts at full opacity; Render and the mouse handlers all change this one property,
            // and DrawImage reads it.
            FillOpacityProperty = RegisterProperty(FillOpacityName, new DoubleProperty(1.0)) as DoubleProperty;
        }

        public override void Render(IDrawingSurface context)
        {
            // _Data is assigned only here, so until the first render the mouse handlers see a null
            // Data and return early.
            _Data = Object as TileIconData;
            if (Data == null)
                return;
            Color themeColor = Color.ConvertFrom( CodeRush.VSSettings.BackgroundColor );
            // Each render resets opacity to the tile's own value, keeping the full opacity set
            // on hover while the pointer stays over the tile.
            FillOpacityProperty.Value = _IsHovered ? 1.0 : Data.TileOpacity;

            // Create geometry that defines the area we want the image to cover
            ElementFrameGeometry tileData = CalculateTileRenderGeometry();

            // Draw the image
            Rect destinationRect = tileData.Bounds;
            context.DrawImage(Data.PlatformImage, destinationRect, FillOpacityProperty);
        }

        public override void OnMouseEnter(EditorMouseEventArgs ea)
        {
            base.OnMouseEnter(ea);
            _IsHovered = true;
            FillOpacityProperty.Value = 1.0;
            if (Data == null || Data.Tooltip == null)
                return;

            TextView textView = TextView;
            if (textView == null)
                return;
            
            Point tooltipPoint = textView.ToScreenPoint(textView.GetPoint(Data.Range.End));
            ToolTipWindowWPF window = new ToolTipWindowWPF(Data.Tooltip, tooltipPoint);
            window.Show();
        }

        public override void OnMouseLeave(EditorMouseEventArgs ea)
        {
            base.OnMouseLeave(ea);
            _IsHovered = false;
            if (Data != null)
                FillOpacityProperty.Value = Data.TileOpacity;
            ToolTipWindowWPF.HideVisible();
        }

        public override void OnMouseDown(EditorMouseEventArgs ea)
        {
            base.OnMouseDown(ea);
            // Other buttons leave any tooltip showing and the event uncancelled.
            if (ea.Button != MouseButtons.Left)
                return;

            ToolTipWindowWPF.HideVisible();
            if (Data == null || Data.MouseDown == null)
                return;

            TextView textView = TextView;
            if (textView == null)
                return;
            Point screenPoint = textView.GetPoint(Data.Range.End);
            // The point is moved 16 left and 16 down before conversion, so an end point at (100,
            // 40) becomes (84, 56).
            screenPoint.X -= 16;
            screenPoint.Y += 16;
            Point mousePoint = textView.ToScreenPoint(screenPoint);
            if (mousePoint.IsEmpty)
                return;

            Data.MouseDown(this, mousePoint);
            // The event is marked cancelled only after the callback runs; an empty screen point
            // returns earlier and leaves it uncancelled.
            ea.Cancel = true;
        }

        protected override void OnRemovedFromHolder(AdornmentsHolder holder)
        {
            base.OnRemovedFromHolder(holder);
            // Runs only if a render has stored data.
            if ( _Data != null )
                _Data.CleanUp();
        }
        
        public TileIconData Data { get { return _Data; } }
        public override bool ReserveSpace
        {
            get { return true; }
        }
    }
}
