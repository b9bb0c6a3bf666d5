/*
 * Converts between System.Drawing.Image and the platform image through GdiUtils.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    /// <summary>
    /// Reference Image to/from Drawing.Image converter
    /// </summary>
    public class GdiImageConverter : IPropertyConverter {

        public object Convert(object src) {
            // Unlike the cast-based converters, as turns a value of the wrong type into null,
            // which is then passed on to GdiUtils instead of throwing.
            System.Drawing.Image img = src as System.Drawing.Image;
            return GdiUtils.FromGdiImage(img);
        }

        public object ConvertBack(object dst) {
            DevExpress.ZenmeRix.Platform.Drawing.Image img = dst as DevExpress.ZenmeRix.Platform.Drawing.Image;
            return GdiUtils.ToGdiImage(img);
        }
    }
}
