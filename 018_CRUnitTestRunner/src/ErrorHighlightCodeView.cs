/*
 * Shows a fixed C# sample method whose second line is an Assert.AreEqual(1, 2) call, and after
 * each paint fills that line's band with ErrorColor. UpdateCode shows the sample only once OnLoad
 * has set _Loaded, so setting ErrorColor before loading just stores the color. The constructor
 * hooks the Painted event, and the handler draws the colored band.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.CodeRush.UserControls;

namespace CR_UnitTestRunner
{
    public class ErrorHighlightCodeView : CodeView
    {
        private Color _ErrorColor;
        private bool _Loaded;

        public ErrorHighlightCodeView()
        {
            this.Painted += new PaintEventHandler(ErrorHighlightCodeView_Painted);
        }    
        
        /// <summary>
        /// Does nothing until OnLoad has run, so a color set at design time or during construction
        /// is applied on the first load.
        /// </summary>
        private void UpdateCode()
        {
            if (!_Loaded)
                return;
            ShowCode("void TestMethod() {\r\n  Assert.AreEqual(1, 2);\r\n}", "CSharp");
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _Loaded = true;
            UpdateCode();
        }
        public Color ErrorColor
        {
            get { return _ErrorColor; }
            set 
            { 
                _ErrorColor = value; 
                UpdateCode();
            }
        }

        private void ErrorHighlightCodeView_Painted(object sender, PaintEventArgs e)
        {
            // The band runs from y = LineHeight to 2 * LineHeight, the second text line, where the
            // Assert call sits, and spans the width of the clipped area.
            Rectangle lineRect = new Rectangle(0, LineHeight, e.ClipRectangle.Width, LineHeight);
            using (Brush errBrush = new SolidBrush(ErrorColor))
            {
                e.Graphics.FillRectangle(errBrush, lineRect);
            }
        }
    }
}
