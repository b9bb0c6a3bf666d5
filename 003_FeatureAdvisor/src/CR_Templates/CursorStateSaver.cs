/*
 * Remembers the Windows Forms cursor that is current when an instance is created and puts it back
 * on Dispose, so a caller can change the cursor inside a using block and have it restored on exit.
 */
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;

namespace CR_Templates 
{
    /// <summary>
    /// Manages cursor state between Create() and Dispose().
    /// </summary>
    public class CursorStateSaver : DisposableObject
    {
        #region Private methods and data
        Cursor prevCursor;
        /// <summary>
        /// Private, so instances are made only through Create, which captures the cursor at that
        /// moment.
        /// </summary>
        CursorStateSaver()
        {
            prevCursor = System.Windows.Forms.Cursor.Current;
        }
        #endregion
        #region Static methods
        public static CursorStateSaver Create()
        {
            return new CursorStateSaver();
        }
        #endregion
        #region Overridden methods
        /// <summary>
        /// Restores the saved cursor without checking the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            System.Windows.Forms.Cursor.Current = prevCursor;
        }
        #endregion
    }
}
