/*
 * Converts between System.Drawing.RectangleF and the platform Rect, with GdiUtils doing the work
 * both ways. Unboxing a null or a wrong type throws.
 */
using System;
using System.Drawing;
using D = DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    public class GdiRectFConverter : D.IPropertyConverter {

        #region IPropertyConverter Members

        public object Convert(object src) {
            return GdiUtils.FromGdiRectangleF((System.Drawing.RectangleF)src);
        }

        public object ConvertBack(object dst) {
            return GdiUtils.ToGdiRectangleF((D.Rect)dst);
        }

        #endregion
    }
}
