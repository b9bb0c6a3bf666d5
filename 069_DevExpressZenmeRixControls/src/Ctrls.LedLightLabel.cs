/*
 * Extends the LED with a text caption drawn to the right of the bitmap after a five-pixel gap,
 * with both centered vertically. While AutoSize is on, each text, font or size change calls
 * DoAutoSize, which measures the text and forces the control to the bitmap width plus gap plus
 * text width, with the text's height.
 */
namespace DevExpress.ZenmeRix.Controls{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    [ToolboxItem(false), DesignTimeVisible(false)]
    public  class LedLightLabel:LedLight{
        private const int MARGIN =5;
        public  LedLightLabel(){
            SetStyle(ControlStyles.UserPaint|ControlStyles.SupportsTransparentBackColor|ControlStyles.AllPaintingInWmPaint,true);
            Text= "ledLightLabel";
            // The field is false until here, so the Text assignment above and the base
            // constructor's Size assignment reach DoAutoSize as no-ops; sizing happens only in the
            // explicit call below.
            _AutoSize=true;
            DoAutoSize();
        }
        private bool _AutoSize;
        private System.Drawing.Brush _FontBrush;
        private System.Drawing.Color _TextColor;
        public System.Drawing.Brush FontBrush {
            get{
                if(_FontBrush==null)
                    _FontBrush=System.Drawing.SystemBrushes.ControlText;
                return  _FontBrush;
            }
        }
        public System.Drawing.Color TextColor {
            get{
                return _TextColor;
            }
            set{
                if(_TextColor==value)return;
                _TextColor=value;
                // A new brush is made on each change; the brush it replaces is disposed unless it is the system brush.
                if(_FontBrush!=null&&_FontBrush!=System.Drawing.SystemBrushes.ControlText)
                    _FontBrush.Dispose();
                _FontBrush=new SolidBrush(_TextColor);
            }
        }
        public bool AutoSize{
            get{
                return _AutoSize;
            }
            set{
                if(_AutoSize!=value){
                    _AutoSize=value;
                    DoAutoSize();
                }
            }
        }
        public void DoAutoSize(){
            if(AutoSize){
                using(Graphics g=CreateGraphics()){
                    Size size=g.MeasureString(Text,Font).ToSize();
                    // For a 15-pixel-wide bitmap and text measuring 60 by 13, the control becomes
                    // 80 by 13. Assigning Size calls OnResize and so DoAutoSize again, which stops
                    // once the measured size equals the current one.
                    this.Size=new Size(StateBitmapSize.Width+MARGIN+size.Width,size.Height);
                    Refresh();
                }
            }
        }
        protected override void Draw(Graphics g,Point p){
            // The p argument is ignored; the bitmap's top is placed so its middle meets the
            // control's middle, for example 13/2 - 6/2 = 3 for a 13-pixel height with 6-pixel
            // images.
            base.Draw(g,new Point(0,Height/2-StateBitmapSize.Height/2));
            using(StringFormat sf=new StringFormat()){
                sf.Alignment=StringAlignment.Near;
                sf.LineAlignment=StringAlignment.Center;
                g.DrawString(Text,Font,FontBrush,StateBitmapSize.Width+MARGIN,Height/2,sf);
            }
        }
        protected override void OnPaint(PaintEventArgs e) {
            Draw(e.Graphics,new Point(0,0));
        }
        protected override void OnResize(EventArgs e){
            DoAutoSize();
        }
        protected override void OnTextChanged(EventArgs e){
            base.OnTextChanged(e);
            DoAutoSize();
        }
        protected override void OnFontChanged(EventArgs e){
            base.OnFontChanged(e);
            DoAutoSize();
        }
        protected override void Dispose( bool disposing ){
            // The system brush is shared, so it is never disposed here.
            if(disposing&&_FontBrush!=null&&_FontBrush!=System.Drawing.SystemBrushes.ControlText){
                _FontBrush.Dispose();
                _FontBrush=null;
            }
            base.Dispose(disposing);
        }
    }
}
