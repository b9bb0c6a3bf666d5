/*
 * Draws an LED indicator from a bitmap strip, choosing the image from the current color and on/off
 * state, and can light it briefly before switching it off again. Changing LightState or LedColor
 * repaints the control at once and then raises StateChange or ColorChange. FlashOnce turns the
 * light on and starts a Windows Forms timer, and the timer's Tick handler stops it and sets the
 * state back to Off, so each flash ends once. InitializeComponent must run before anything touches
 * the timer or the image list, because it creates both.
 */
namespace DevExpress.ZenmeRix.Controls{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    /// <summary>
    /// Each color value is even because it is the index of that color's On image, and the next
    /// index holds its Off image, so the image list needs at least 16 images for Magenta's pair at
    /// 14 and 15.
    /// </summary>
    public enum LedColor{Red,Yellow=2,Lime=4,Green=6,Cyan=8,Blue=10,Violet=12,Magenta=14}
    public enum LightState{On=0,Off=1}
    [ToolboxItem(false), DesignTimeVisible(false)]
    public  class LedLight:Control{
        private System.ComponentModel.IContainer components;
        static LedLight(){
            _DefaultFlashTime =100;
        }
        public LedLight(){
            InitializeComponent();
            this.Size=_Images.ImageSize;
            SetStyle(ControlStyles.UserPaint|ControlStyles.SupportsTransparentBackColor|ControlStyles.AllPaintingInWmPaint ,true);
            _LedColor=LedColor.Red;
            _LightState=LightState.Off;
            _Timer.Interval=_DefaultFlashTime;
            _Timer.Tick += new System.EventHandler(TimerTickHandler);
        }
        protected int BitmapIndex{
            get{
                int result=0;
                // Only the On state uses the color's value unchanged; for example Green gives
                // index 6 when On and 7 when Off.
                if(LightState.On==_LightState){
                    result=(int)_LedColor;
                }else{
                    result=(int)_LedColor+1;
                }
                return result;
            }
        }
        protected Bitmap StateBitmap{
            get{
                return (Bitmap)_Images.Images[BitmapIndex];
            }
        }
        protected Size StateBitmapSize{
            get{
                return _Images.ImageSize;
            }
        }
        private void TimerTickHandler(object sender,System.EventArgs e){
            // Disabling the timer first means it fires once per FlashOnce call rather than
            // repeatedly.
            _Timer.Enabled=false;
            LightState=LightState.Off;
        }
        private System.Windows.Forms.Timer _Timer;
        private System.Windows.Forms.ImageList _Images;
        private LightState _LightState;
        private LedColor _LedColor;
        private static int _DefaultFlashTime;
        public LightState LightState{
            get{
                return _LightState;
            }
            set{
                if(_LightState!=value){
                    _LightState=value;
                    OnStateChange();
                }
            }
        }
        public LedColor LedColor{
            get{
                return _LedColor;
            }
            set{
                if(_LedColor!=value){
                    _LedColor=value;
                    OnColorChange();
                }
            }
        }
        public int FlashTime{
            get{
                return _Timer.Interval;
            }
            set{
                if(_Timer.Interval!=value){
                    _Timer.Interval=value;
                }
            }
        }
        public void FlashOnce(){
            // Turning the timer off and on again restarts its countdown, so a call during a flash
            // extends it by a full FlashTime; if the light is already On, no StateChange is
            // raised.
            _Timer.Enabled=false;
            _Timer.Enabled=true;
            LightState=LightState.On;
        }
        protected virtual void Draw(Graphics g,Point p){
            _Images.Draw(g,p,BitmapIndex);
        }
        protected virtual void OnStateChange(){
            // Refresh paints synchronously, so handlers run after the new image is drawn; they
            // receive null rather than an EventArgs instance.
            Refresh();
            if(StateChange!=null){
                StateChange(this,null);
            }
        }
        protected virtual void OnColorChange(){
            Refresh();
            if(ColorChange!=null){
                ColorChange(this,null);
            }
        }
        public event EventHandler StateChange;
        public event EventHandler ColorChange;
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            Draw(e.Graphics,new Point(0,0));
        }
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                // The container owns the timer and the image list, so disposing it releases both.
                if(components != null) components.Dispose();
            }
            base.Dispose( disposing );
        }
#region Component Designer generated code
        private void InitializeComponent(){
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources=new System.Resources.ResourceManager(typeof(LedLight));
            this._Timer = new System.Windows.Forms.Timer(this.components);
            this._Images = new System.Windows.Forms.ImageList(this.components);
            this._Images.ColorDepth = ColorDepth.Depth32Bit;
            this._Images.ImageSize = new System.Drawing.Size(15, 6);
            this._Images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_Images.ImageStream")));
            this._Images.TransparentColor = System.Drawing.Color.Lime;
            this.Size = new System.Drawing.Size(16, 8);
        }
#endregion
    }
}
