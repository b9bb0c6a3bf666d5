/*
 * Converts between WinForms Cursor and the platform cursor through GdiUtils, in both directions.
 */
using System;
using System.Windows.Forms;
using D = DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    /// <summary>
    /// Реализует конвертирование из/в D.Cursor/WinForms.Cursor
    /// </summary>
    public class GdiCursorConverter : D.IPropertyConverter {

        #region IPropertyConverter Members

        public object Convert(object src) {
            // Cursor is a class, so a null source reaches FromGdiCursor; any other type makes the
            // cast throw.
            return GdiUtils.FromGdiCursor((Cursor)src);
        }

        public object ConvertBack(object dst) {
            return GdiUtils.ToGdiCursor((D.Cursor)dst);
        }

        #endregion
    }
}
