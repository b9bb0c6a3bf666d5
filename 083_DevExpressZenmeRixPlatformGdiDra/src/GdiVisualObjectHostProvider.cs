/*
 * Creates hosts only for a context that is both an IInvalidationListener and a Windows Forms
 * Control; the context itself becomes the host's invalidation listener, and any other context
 * yields null instead of a host.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    using DevExpress.ZenmeRix.Platform.Drawing;
    using System.Windows.Forms;
    using DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions;

    class GdiVisualObjectHostProvider : IVisualObjectHostProvider {
        #region IVisualObjectHostProvider Members

        public IVisualObjectHost CreateVisualObjectHost<T>(T context) {
            var listener = context as IInvalidationListener;
            if(listener == null)
                return null;
            var control = context as Control;
            if(control == null) 
                return null;
            return new GdiVisualObjectHost(listener);
        }

        #endregion
    }
}
