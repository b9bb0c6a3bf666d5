/*
 * Converts between System.Drawing.Rectangle and the platform Rect, with GdiUtils doing the work
 * both ways. Unboxing a null or a wrong type throws.
 */
using System;
using System.Drawing;
using D = DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    public class GdiRectConverter : D.IPropertyConverter {

        #region IPropertyConverter Members

        public object Convert(object src) {
            return GdiUtils.FromGdiRectangle((Rectangle)src);
        }

        public object ConvertBack(object dst) {
            return GdiUtils.ToGdiRectangle((D.Rect)dst);
        }

        #endregion
    }
}
