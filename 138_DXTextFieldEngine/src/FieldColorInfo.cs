/*
 * Holds the field colors shared by the adornments and raises Changed whenever the fill or border
 * color is set. Setting the fill makes it translucent and recomputes the target-light color from
 * the current border color. The Platform properties convert the stored System.Drawing colors on
 * every read for the drawing layer.
 */
using System;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Messages;

namespace DX_TextFieldEngine
{
    public delegate void ChangedEventHandler(FieldColorInfo info);
    //--------------------------------------------------------------------------------
    public class FieldColorInfo
    {
        private Color _FillColor;
        private Color _BorderColor;
        private Color _TargetLightColor;
        //--------------------------------------------------------------------------------
        public event ChangedEventHandler Changed;
        //--------------------------------------------------------------------------------
        private void OnChanged()
        {
            if (Changed == null)
                return;
            // Exceptions from handlers are logged rather than rethrown, so a setter never fails
            // because of a subscriber; a handler that throws still stops the handlers after it in
            // the invocation list.
            try
            {
                Changed(this);
            }
            catch(Exception ex) { Log.SendException(ex); }
        }//OnChanged
        //--------------------------------------------------------------------------------
        public Color FillColor
        {
            get { return _FillColor; }
            set
            {
                // Alpha is forced to 37 of 255; e.g. an opaque (255,204,134) is stored as
                // ARGB(37,255,204,134).
                _FillColor = Color.FromArgb(37, value.R, value.G, value.B);
                // The blend uses the incoming value with its own alpha, not the stored translucent
                // fill. The light color is recomputed only here, so the border must be set before
                // the fill if the light color is to use that border.
                _TargetLightColor = CodeRush.Color.Blend(BorderColor, value);
                OnChanged();
            }
        }//FillColor
        //--------------------------------------------------------------------------------
        public DevExpress.ZenmeRix.Platform.Drawing.Color PlatformFillColor
        {
            get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(FillColor); }
        }//PlatformFillColor
        //--------------------------------------------------------------------------------
        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                _BorderColor = value;
                // Raises Changed without recomputing the target-light color.
                OnChanged();
            }
        }//BorderColor
        //--------------------------------------------------------------------------------
        public DevExpress.ZenmeRix.Platform.Drawing.Color PlatformBorderColor
        {
            get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(BorderColor); }
        }//PlatformBorderColor
        //--------------------------------------------------------------------------------
        public Color TargetLightColor
        {
            get { return _TargetLightColor; }
        }//TargetLightColor
        //--------------------------------------------------------------------------------
        public DevExpress.ZenmeRix.Platform.Drawing.Color PlatformTargetLightColor
        {
            get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(TargetLightColor); }
        }//PlatformTargetLightColor
        //--------------------------------------------------------------------------------
    }//FieldColorInfo
}
