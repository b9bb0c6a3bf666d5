/*
 * Converts between System.Drawing.Point and the platform point through GdiUtils. Casting a null or
 * a wrongly typed value throws in either direction.
 */
using System;
using System.Drawing;
using D = DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing
{
    public class GdiPointConverter : D.IPropertyConverter
    {
        #region IPropertyConverter Members

        public object Convert(object src)
        {
            return GdiUtils.FromGdiPoint((Point)src);
        }

        public object ConvertBack(object dst)
        {
            return GdiUtils.ToGdiPoint((D.Point)dst);
        }
        #endregion
    }
}
