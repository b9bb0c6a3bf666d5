using DevExpress.CodeRush.UserControls;

namespace ElmeLix
{
    /// <summary>
    /// encapsulates hue sat light settings
    /// </summary>
    public class GdiHueSatLightSettings
    {
        /// <summary>
        /// Only lightness and saturation are saved; hue is left unchanged by the painting code.
        /// </summary>
        private double _Lightness;
        private double _Saturation;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="light"> object to save</param>
        public GdiHueSatLightSettings(GdiHueSatLight light)
        {
            this._Lightness = light.Lightness;
            this._Saturation = light.Saturation;
        }

        /// <summary>
        /// restore settings
        /// </summary>
        /// <param name="light">object to restore settings</param>
        public void RestoreHueSatLighSettings(GdiHueSatLight light)
        {
            light.Lightness = this._Lightness;
            light.Saturation = this._Saturation;
        }
    }
}
