/*
 * Converts between System.Drawing.PointF and the platform point. ConvertBack expects a platform
 * point and yields a GDI+ point through ToGdiPointF.
 */
using System;
using System.Drawing;
using D = DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    public class GdiPointFConverter : D.IPropertyConverter {

        #region IPropertyConverter Members

        public object Convert(object src) {
            return GdiUtils.FromGdiPointF((PointF)src);
        }

        public object ConvertBack(object dst) {
            return GdiUtils.ToGdiPointF((D.Point)dst);
        }
        #endregion
    }
}
