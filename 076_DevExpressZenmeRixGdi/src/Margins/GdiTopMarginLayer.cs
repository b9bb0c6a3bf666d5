/*
 * Reserves a strip at the top of the editor pane by moving the text pane down by the layer height
 * plus one. The text pane moves back when the layer closes. Layout runs once at construction and
 * again after each resize message. Only a pane whose top matches the edit pane top is moved, so
 * layout and restore each act only in the opposite state. Painting draws into the edit pane
 * through a `Graphics` object made for each paint and kept until the next paint or close.
 */
#region Using Directives

using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;
using DevExpress.CodeRush.Diagnostics;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using RECT = DevExpress.CodeRush.Win32.Structs.RECT;

#endregion

namespace DevExpress.ZenmeRix.Gdi.Margins
{
    class GdiTopMarginLayer : GdiMarginLayer, IComplexMarginPart
    {
        /// <summary>
        /// The default layer height, used when the size-less constructor is called.
        /// </summary>
        const int INT_Heght = 20;
        int _LayerSize = INT_Heght;
        Graphics _Graphics;

        public GdiTopMarginLayer(TextView textView)
            : base(textView)
        {
            SizeChildWindows();
        }
        public GdiTopMarginLayer(TextView textView, int size)
            : base(textView)
        {
            _LayerSize = size;
            SizeChildWindows();
        }

        public override string Name { get { return "CR_TopMargin"; } }
        void SizeChildWindows()
        {            
            // Layout is skipped until all three window handles exist. Any failure here is
            // swallowed, so construction still succeeds.
            try
            {
                if (TextViewHandle == HWND.Empty ||
                   VsEditPane == HWND.Empty ||
                   TextEditPane == HWND.Empty)
                    return;

                RecalculateChildWindowsIfNeeded();
                PerformLayoutIfNeeded(); 
            }
            catch { }
        }

        protected override Rectangle GetLayerBounds()
        {
            Size sz = GetLayerSize();
            Point ptLocation = new Point(0, 0);             
            return new Rectangle(ptLocation, sz);
        }

        protected override GdiDrawingSurfaceContext CreateDrawingContext(EditorPaintEventArgs e)
        {            
            // The `Graphics` object from the previous paint is released before a new one is made
            // for the edit pane.
            if (_Graphics != null)
                _Graphics.Dispose();
            _Graphics = Graphics.FromHwnd((IntPtr)VsEditPane);
            return new GdiDrawingSurfaceContext(_Graphics);
        }
        protected override void HandlePostWMSize()
        {
            PerformLayoutIfNeeded();
        }

        private void PerformLayoutIfNeeded()
        {
            // Width is taken from the text view window and height from the layer size. An empty
            // size skips layout.
            Size szLayer = GetLayerSize();

            if (VsEditPane == HWND.Empty ||
                 TextViewHandle == HWND.Empty ||
                 szLayer.IsEmpty)
                return;

            RECT rcEditPane = VsEditPane.WindowRect;  
            int sEditPane_W = rcEditPane.Width;
            int sEditPane_H = rcEditPane.Height;
            int sEditPane_Top = rcEditPane.Top;
            int sEditPane_Left = rcEditPane.Left;

            RECT rcText = TextEditPane.WindowRect;     
            int sText_Width = rcText.Width;
            int sText_Height = rcText.Height;
            int sText_Top = rcText.Top;
            int sText_Left = rcText.Left;

            //Workaround for ZenmeRix VS2010  Beta2
            if (sEditPane_Top != sText_Top)
                return;

            // With height 20, the pane's new top is 21 inside the edit pane. A 600-pixel pane
            // shrinks to 579, and its left becomes an offset from the edit pane's left edge.
            sText_Top = szLayer.Height + 1;   // 1 - border width
            sText_Left -= sEditPane_Left;
            sText_Height -= (szLayer.Height + 1);

            Move(TextEditPane,sText_Left,sText_Top,sText_Width,sText_Height); 

            RECT rcUpdate = new RECT(sText_Left,sText_Top,sText_Left + sText_Width,sText_Top + sText_Height);
            // Repaints the moved text pane and the strip from 0 to the new top in the edit pane,
            // so the margin is drawn there.
            NativeMethods.InvalidateRect(TextEditPane,rcUpdate,true);
            rcUpdate = new RECT(0,0,sEditPane_W,sText_Top);
            NativeMethods.InvalidateRect(VsEditPane,rcUpdate,true);
        }
        /// <summary>
        /// Undoes PerformLayoutIfNeeded by moving the text pane back to the top and giving back
        /// the height it lost.
        /// </summary>
        private void RestoreLayoutIfNeeded()
        {
            if (VsEditPane == HWND.Empty ||
                 TextViewHandle == HWND.Empty)
                return;

            RECT rcEditPane = VsEditPane.WindowRect;
            int sEditPane_Top = rcEditPane.Top;
            int sEditPane_Left = rcEditPane.Left;

            RECT rcText = TextEditPane.WindowRect;
            int sText_Width = rcText.Width;
            int sText_Height= rcText.Height;
            int sText_Top = rcText.Top;
            int sText_Left = rcText.Left;

            //Workaround for ZenmeRix VS2010  Beta2
            if (sEditPane_Top == sText_Top)
                return;

            // When the text top is 121 and the edit top is 100, the height grows by 21 and the top
            // returns to 0.
            sText_Height += sText_Top - sEditPane_Top;
            sText_Top = 0;
            sText_Left -= sEditPane_Left;

            Move(TextEditPane, sText_Left, sText_Top, sText_Width, sText_Height);
        }
        private Size GetLayerSize()
        {
            // Child window handles are refreshed before the text view width is read.
            RecalculateChildWindowsIfNeeded();
            return new Size(TextViewHandle.WindowRect.Width, _LayerSize);
        }                

        protected override Rect GetPaintingBounds(EditorPaintEventArgs e)
        { 
            Size szLayer= GetLayerSize();
            return new Rect(0, 0, szLayer.Width, szLayer.Height);
        }

        protected override void OnClosed()
        {  
            base.OnClosed();            
            if (_Graphics != null)
                _Graphics.Dispose();
        }

        public override void Close()
        {
            base.Close();
            // Runs after the base close so the text pane regains the reserved strip.
            RestoreLayoutIfNeeded();            
        }

        #region IComplexMarginPart Interface Implementation
        public Point ToScreenPoint(Point point)
        {
            // Both conversions use the edit pane, the window this layer paints into.
            return NativeMethods.ClientToScreen(VsEditPane, point);
        }
        public Point ToClientPoint(Point point)
        {
            return NativeMethods.ScreenToClient(VsEditPane, point);
        }

        public object Visual { get { return null; } }
        public Size Size { get { return GetLayerSize(); }  }

        #endregion

    }
}
