/*
 * Converts between System.Drawing.Color and the platform colour. Convert goes from GDI+ to the
 * platform, and ConvertBack goes the other way.
 */
using System;
using System.Drawing;
using D = DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    /// <summary>
    /// Реализует конвертирование из/в D.Color/WinForms.Color
    /// </summary>
    public class GdiColorConverter : D.IPropertyConverter {

        #region IPropertyConverter Members

        /// <summary>
        /// Unboxing to Color throws on null or on any other type.
        /// </summary>
        public object Convert(object src) {
            return GdiUtils.FromGdiColor((Color)src);
        }

        public object ConvertBack(object dst) {
            return GdiUtils.ToGdiColor((D.Color)dst);
        }
        #endregion
    }
}
