/*
 * Polls the text view's smart tag rectangle on each timer tick and hands it to the base monitor
 * through SetNewRect. GetVSTickler reaches the rectangle through the view's layered text view and
 * its extended text view interface. Any failure on that path yields Rect.Empty: no view, a missing
 * interface, a failed HRESULT or an exception.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Gdi.TextViews
{
    internal class GdiVSSmartTagMonitor : VSSmartTagMonitor
    {
        public GdiVSSmartTagMonitor(TextView view)
            : base(view)
        {
        }

        protected override void OnTimerTick()
        {
            Rect newRect = GetVSTickler();
            SetNewRect(newRect);
        }

        /// <summary>
        /// The catch turns any exception from the COM calls into Rect.Empty, so a timer tick does
        /// not throw from here.
        /// </summary>
        protected override Rect GetVSTickler()
        {
            TextView textView = View;
            if (textView == null)
                return Rect.Empty;
            try
            {
                object obj = textView.VsLayeredTextView;
                IVsTextView vsTextView = obj as IVsTextView;
                if (vsTextView == null)
                    return Rect.Empty;
                IVsTextViewEx vsTextViewEx = vsTextView as IVsTextViewEx;
                if (vsTextViewEx == null)
                    return Rect.Empty;
                // GetSmartTagRect fills the first element of this one-slot array.
                Microsoft.VisualStudio.OLE.Interop.RECT[] rect = new Microsoft.VisualStudio.OLE.Interop.RECT[1];
                if (!HResult.Succeeded(vsTextViewEx.GetSmartTagRect(rect)))
                    return Rect.Empty;
                if (rect == null || rect.Length == 0)
                    return Rect.Empty;
                return ConvertToRectangle(rect[0]);
            }
            catch
            {
                return Rect.Empty;
            }
        }

        private Rect ConvertToRectangle(Microsoft.VisualStudio.OLE.Interop.RECT rect)
        {
            double left = rect.left;
            double top = rect.top;
            // Edges become a size; for example left 10 and right 30 give a width of 20. A zero or
            // negative width or height becomes Rect.Empty.
            double width = rect.right - left;
            double height = rect.bottom - top;
            if (width <= 0 || height <=0)
                return Rect.Empty;
            return new Rect(left, top, width, height);
        }
    }
}
