/*
 * Draws a line with decorated ends. Each ArrowEnd holds a size and style, and ArrowRenderer draws
 * the line through the base LineRenderer, then the tail shape at the start point, the head shape
 * at the end point and finally the attached LineTextRenderer. CalculateGlobalsBeforeDrawing works
 * out the offsets that move tail arrows and ovals along the line and caches them in fields. Render
 * recomputes them only when the layout changed or an end's size or style differs from the cached
 * copy. Angles are in degrees and are converted with OneRad. The head is drawn with the line angle
 * turned by 180 degrees, so its shape faces the opposite way to the tail's.
 */
#region

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

#endregion

namespace DevExpress.CodeRush.Core {
    public class ArrowEnd {
        public int Size {
            get { return _Size; }
            set { _Size = value; }
        }

        public ArrowEndStyle Style {
            get { return _Style; }
            set { _Style = value; }
        }

        /// <summary>
        /// Default length 10, used as the barb length of arrow shapes, the diameter of ovals and
        /// the far-vertex distance of diamonds.
        /// </summary>
        private int _Size=10;
        private ArrowEndStyle _Style;
        private ArrowRenderer _ArrowRenderer;
        public ArrowEnd(ArrowRenderer aArrowRenderer) {
            _ArrowRenderer=aArrowRenderer;
        }

        ~ArrowEnd() {
            _ArrowRenderer=null;
        }
    }

    public class ArrowRenderer : LineRenderer {
        #region Fields

        /// <summary>
        /// Set by CalculateGlobalsBeforeDrawing only for the ArrowTail, OpenArrowTail and
        /// StealthArrowTail tail styles. DrawArrowEnd then flips the angle for those styles.
        /// </summary>
        private bool _GlobalNeedToMirror;

        private ArrowEnd _Head;

        private ArrowEnd _Tail;

        // Current angle of arrow
        private double _ArrowAngle;

        /// <summary>
        /// Starts true so the first Render computes the shifts; LayoutChanged sets it again
        /// whenever the line moves.
        /// </summary>
        private bool _NeedRecalculation=true;
        private LineTextRenderer _LineTextRenderer;

        //Global variables for calculation of shift in drawing arrow ends
        private double _GlobalHeadShiftX;

        private double _GlobalHeadShiftY;
        private double _GlobalTailShiftX;
        private double _GlobalTailShiftY;

        // Sizes and styles of the ends at the time the shifts were last calculated
        private int _CalculatedHeadSize, _CalculatedTailSize;
        /// <summary>
        /// Compared with the live Head and Tail values in Render, so changing a size or style
        /// through ArrowEnd triggers recalculation even without a layout change.
        /// </summary>
        private ArrowEndStyle _CalculatedHeadStyle, _CalculatedTailStyle;

        #endregion

        #region Constructor

        public ArrowRenderer() : base(){
            // Defaults: plain start with no tail decoration, and an open arrow head at the end
            // point.
            _Tail=new ArrowEnd(this);
            _Tail.Style=ArrowEndStyle.NoArrow;
            _Head=new ArrowEnd(this);
            _Head.Style=ArrowEndStyle.OpenArrow;
            _LineTextRenderer=new LineTextRenderer(this);
        }

        #endregion

        #region Rendering Overrides

        protected override void LayoutChanged() {
            base.LayoutChanged();
            _NeedRecalculation=true;
        }

        #region Custom Properties

        public ArrowEnd Head {
            get { return _Head; }
        }

        public ArrowEnd Tail {
            get { return _Tail; }
        }

        public LineTextRenderer LineText {
            get { return _LineTextRenderer; }
            set { _LineTextRenderer = value; }
        }

        // All Points properties are hidden, but declared explicitly for registration
        public new Point StartPoint {//hide base class
            get {
                Point Result=new Point(base.StartPoint.X,base.StartPoint.Y);
                return Result;
            }
            set { base.StartPoint=value; }
        }

        public new Point EndPoint {//hide base class
            get {
                Point Result=new Point(base.EndPoint.X,base.EndPoint.Y);
                return Result;
            }
            set { base.EndPoint=value; }
        }
        #endregion

        public override bool Render(Graphics aGraphics) {
            // A zero-length line has no direction, so nothing is drawn and false is returned
            // before any shift is calculated.
            if(StartPoint.Equals(EndPoint))
                return false;
            //Determine whether drawing parameters has changed
            if(_NeedRecalculation||_Head.Size!=_CalculatedHeadSize||_Tail.Size!=_CalculatedTailSize
                ||_Head.Style!=_CalculatedHeadStyle||_Tail.Style!=_CalculatedTailStyle)
                CalculateGlobalsBeforeDrawing();
            // If the base cannot draw the line, the ends and the text are skipped too.
            if(!base.Render(aGraphics))
                return false;
            _ArrowAngle=Angle;
            DrawArrowEnd(aGraphics,_Tail,base.StartPoint);
            // Turns the angle by 180 for the head. Example: Angle 30 draws the tail at 30 and the
            // head at 210; Angle 200 gives a head angle of 20. An Angle within 0–360 therefore
            // stays within 0–360.
            if(Angle>180)//mirror
                _ArrowAngle -=180;
            else
                _ArrowAngle +=180;
            DrawArrowEnd(aGraphics,_Head,base.EndPoint);
            _LineTextRenderer.Render(aGraphics);
            return true;
        }
        #endregion

        #region Arrow Calculations

        //Description: Function gets values Size and Style from properties
        // Function calculates global shift variables
        private void CalculateGlobalsBeforeDrawing() {
            //Starting initialization of fields
            _NeedRecalculation=false;
            _CalculatedHeadSize=_Head.Size;
            _CalculatedTailSize=_Tail.Size;
            _CalculatedHeadStyle=_Head.Style;
            _CalculatedTailStyle=_Tail.Style;
            _GlobalTailShiftX=0;
            _GlobalTailShiftY=0;
            _GlobalHeadShiftX=0;
            _GlobalHeadShiftY=0;
            _GlobalNeedToMirror=false;
            //End of actions
            double x=EndPoint.X-StartPoint.X;
            double y=EndPoint.Y-StartPoint.Y;

            // Example: at Angle 0, cos is 1 and sin is 0, so a size-10 ArrowTail gives a tail
            // shift of (-10, 0) and a size-10 OvalArrow head gives a head shift of (-5, 0).
            _ArrowAngle=Angle;
            double cos=Math.Cos(_ArrowAngle*OneRad);
            double sin=Math.Sin(_ArrowAngle*OneRad);
            switch(_Tail.Style){
                // Falls through: the three tail-arrow styles shift by the full tail size and
                // request mirroring. OvalArrowTail shifts by half the size. Every other tail style
                // leaves the tail shift at zero.
                case ArrowEndStyle.ArrowTail: //or
                    
                    // its a sign to need mirroring for all three followed cases
                case ArrowEndStyle.OpenArrowTail:
                case ArrowEndStyle.StealthArrowTail:
                    _GlobalNeedToMirror=true;
                    _GlobalTailShiftX=-(Math.Round(_Tail.Size*cos));
                    _GlobalTailShiftY=-(Math.Round(_Tail.Size*sin));
                    break;
                case ArrowEndStyle.OvalArrowTail:
                    _GlobalTailShiftX=-(Math.Round(_Tail.Size/2.0*cos));
                    _GlobalTailShiftY=-(Math.Round(_Tail.Size/2.0*sin));
                    break;
            }
            // Head shifts: Arrow uses the full size, StealthArrow two thirds, and OvalArrow minus
            // half. For example, a size-9 StealthArrow at Angle 0 gives (6, 0). Other styles leave
            // zero.
            switch(_Head.Style){
                case ArrowEndStyle.Arrow:
                    _GlobalHeadShiftX=Math.Round(_Head.Size*cos);
                    _GlobalHeadShiftY=Math.Round(_Head.Size*sin);
                    break;
                case ArrowEndStyle.StealthArrow:
                    _GlobalHeadShiftX=Math.Round((2.0*_Head.Size/3.0)*cos);
                    _GlobalHeadShiftY=Math.Round((2.0*_Head.Size/3.0)*sin);
                    break;
                case ArrowEndStyle.OvalArrow:
                    _GlobalHeadShiftX=-(Math.Round((_Head.Size/2.0)*cos));
                    _GlobalHeadShiftY=-(Math.Round((_Head.Size/2.0)*sin));
                    break;
            }

        }

        /// <summary>
        /// Draws arrowend in specified coordinate
        /// </summary>
        /// <param name="aGraphics">Graphic object to draw with</param>
        /// <param name="aEnd">ArrowEnd type(tail or head)</param>
        /// <param name="aPoint">Point in which to draw</param>
        private void DrawArrowEnd(Graphics aGraphics,ArrowEnd aEnd,Point aPoint) {
            double arrowLength=0;
            int size=0;
            double x=0;
            double y=0;
            Point PointFirst=new Point(0);
            Point PointSecond=new Point(0);
            Point PointThird=new Point(0);
            Point PointFourth=new Point(0);

            size=aEnd.Size;
            // Used as a degree offset: the two barb points lie size pixels away from the tip, at
            // localAngle-15 and localAngle+15.
            arrowLength=15;//Arrow head angle
            Point temporaryPoint=new Point(aPoint.X,aPoint.Y);

            double localAngle=_ArrowAngle;//current angle
            // Tail arrows flip the angle and move the tip back by the tail shift. Example: Angle 0
            // with a size-10 ArrowTail gives localAngle 180 and a tip at start+(10,0). The barbs
            // at 165 and 195 degrees round to tip+(-10,3) and tip+(-10,-3), so the barb base sits
            // on the start point.
            if(((aEnd.Style==ArrowEndStyle.ArrowTail)||(aEnd.Style==ArrowEndStyle.OpenArrowTail))||(aEnd.Style==ArrowEndStyle.StealthArrowTail)){
                if(_GlobalNeedToMirror){
                    if(localAngle>180)//mirror
                        localAngle-=180;
                    else
                        localAngle+=180;
                }
                temporaryPoint=new Point(aPoint.X-(Int32)_GlobalTailShiftX,aPoint.Y-(Int32)_GlobalTailShiftY);
            }
            // All six arrow styles build the two barbs. The third point is the inner notch of the
            // stealth shape; (size*2)/3 is integer division, so size 10 gives 6, not 6.67.
            if((((((aEnd.Style==ArrowEndStyle.Arrow)||(aEnd.Style==ArrowEndStyle.OpenArrow))||(aEnd.Style==ArrowEndStyle.StealthArrow))||(aEnd.Style==ArrowEndStyle.ArrowTail))||(aEnd.Style==ArrowEndStyle.OpenArrowTail))||(aEnd.Style==ArrowEndStyle.StealthArrowTail)){
                x=Math.Round(size*Math.Cos((localAngle-arrowLength)*OneRad));
                y=Math.Round(size*Math.Sin((localAngle-arrowLength)*OneRad));
                PointFirst=new Point(temporaryPoint.X+(Int32)x,temporaryPoint.Y+(Int32)y);

                x=Math.Round(size*Math.Cos((localAngle+arrowLength)*OneRad));
                y=Math.Round(size*Math.Sin((localAngle+arrowLength)*OneRad));
                PointSecond=new Point(temporaryPoint.X+(Int32)x,temporaryPoint.Y+(Int32)y);
                // The third point is calculated outside of the line(temporaryPoint),if arrow head is stealth
                x=Math.Round(((size*2)/3)*Math.Cos(localAngle*OneRad));
                y=Math.Round(((size*2)/3)*Math.Sin(localAngle*OneRad));
                PointThird=new Point(temporaryPoint.X+(Int32)x,temporaryPoint.Y+(Int32)y);
            }

            ArrowEndStyle localStyle=aEnd.Style;

            switch(localStyle){
                case ArrowEndStyle.Arrow://or
                    // its a signt to have the same drawing again
                case ArrowEndStyle.ArrowTail:
                    Point[] myPoints={
                                         temporaryPoint,
                                         PointFirst,
                                         PointSecond
                                     };
                    // Filled triangle made of the tip and the two barbs.
                    aGraphics.FillPolygon(Brush,myPoints,FillMode.Alternate);
                    break;
                case ArrowEndStyle.OpenArrow://or
                    // its a signt to have the same drawing again
                case ArrowEndStyle.OpenArrowTail:
                    // Open arrow: two strokes from the tip to each barb, with no fill.
                    aGraphics.DrawLine(Pen,temporaryPoint,PointFirst);
                    aGraphics.DrawLine(Pen,temporaryPoint,PointSecond);
                    break;
                case ArrowEndStyle.StealthArrow://or
                    // its a signt to have the same drawing again
                case ArrowEndStyle.StealthArrowTail:
                    Point[] PointsAll={
                                          temporaryPoint,
                                          PointFirst,
                                          PointThird,
                                          PointSecond
                                      };
                    // Four-point outline tip, barb, notch, barb, which gives the stealth arrow its
                    // indented back.
                    aGraphics.FillPolygon(Brush,PointsAll,FillMode.Alternate);
                    break;
                case ArrowEndStyle.OvalArrow://or
                    // its a signt to have the same drawing again
                case ArrowEndStyle.OvalArrowTail:
                    // The oval centre is recomputed from aPoint using the cached shift. Example: a
                    // size-10 OvalArrow head at Angle 0 has shift (-5,0), so the centre is
                    // end+(5,0).
                    if(aEnd.Style==ArrowEndStyle.OvalArrowTail)
                        temporaryPoint=new Point(aPoint.X-(Int32)_GlobalTailShiftX,aPoint.Y-(Int32)_GlobalTailShiftY);
                    else
                        temporaryPoint=new Point(aPoint.X-(Int32)_GlobalHeadShiftX,aPoint.Y-(Int32)_GlobalHeadShiftY);
                    // Bounding box of size×size around the centre; size/2 is integer division, so
                    // size 9 offsets by 4.
                    aGraphics.FillEllipse(Brush,temporaryPoint.X-(size/2),temporaryPoint.Y-(size/2),size,size);
                    break;
                case ArrowEndStyle.DiamondArrow: //or
                    // its a signt to have the same drawing again
                case ArrowEndStyle.DiamondArrowTail:
                    // Placing the side vertices at size/√2 on ±45 degrees makes a square diamond
                    // whose far vertex is size away. Example: size 10 at angle 0 gives vertices
                    // aPoint, +(5,5), +(10,0) and +(5,-5). The diamond is drawn from aPoint with
                    // no shift.
                    double size1=size/Math.Sqrt(2);
                    Point[] myPoints2=new Point[4];
                    myPoints2[0]=new Point(aPoint.X,aPoint.Y);

                    x=Math.Round((size1)*Math.Cos((localAngle+45.0)*OneRad));
                    y=Math.Round((size1)*Math.Sin((localAngle+45.0)*OneRad));
                    myPoints2[1]=new Point(aPoint.X+(Int32)x,aPoint.Y+(Int32)y);

                    x=Math.Round(size*Math.Cos(localAngle*OneRad));
                    y=Math.Round(size*Math.Sin(localAngle*OneRad));
                    myPoints2[2]=new Point(aPoint.X+(Int32)x,aPoint.Y+(Int32)y);

                    x=Math.Round((size1)*Math.Cos((localAngle-45.0)*OneRad));
                    y=Math.Round((size1)*Math.Sin((localAngle-45.0)*OneRad));
                    myPoints2[3]=new Point(aPoint.X+(Int32)x,aPoint.Y+(Int32)y);
                    aGraphics.FillPolygon(Brush,myPoints2,FillMode.Alternate);
                    break;
                // No-arrow styles and any unlisted style draw nothing.
                case ArrowEndStyle.NoArrowTail://or
                    // its a signt to have the same drawing again
                case ArrowEndStyle.NoArrow:
                    break;
                default:
                    break;
            }
        }
        #endregion

    }
}
