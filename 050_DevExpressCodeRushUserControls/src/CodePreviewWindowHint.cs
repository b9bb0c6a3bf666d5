/*
 * Borderless hint form that shows preview code in a docked CodeView, sizes itself to that code and
 * places itself just above the insertion point in a text view, or at LocationPoint when the
 * insertion point is empty. ShowPreview measures and places the form, gives up if it misses the
 * view's screen bounds, prepares arrow data and then shows the form. The curved arrow to the
 * insertion point is a view adornment. It is rebuilt on VisibleChanged and, through a short
 * one-shot timer, after each LocationChanged, but only while _CanDrawArrow and _HasArrow are set.
 * MakeTransparent and MakeOpaque save and restore opacity, shadow and the arrow flag, and must be
 * used as a pair.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.CodeRush.UserControls
{
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	public class CodePreviewWindowHint : MessageHintBase
	{
		#region Fields
		private DevExpress.CodeRush.Core.TextView _ActiveView;
		private SourcePoint _InsertionPoint;
		private ArrayList   _PreviewCode;
		private Point       _LocationPoint;
		private Color       _CodeColor  = Color.FromArgb(143, 167, 175);

		private Color _HighlightedCodeColor = Color.FromArgb(0, 134, 178);
		private Color _ArrowColor;
		private Color _ShadowColor;
		private Color _WindowBackgroundColor;
		private Pen   _ArrowPen;
		private Pen   _ShadowPen;
		private Point[]  _ArrowPoints;
		private Rectangle _ArrowBounds;
		/// <summary>
		/// Set by InitializeArrow and cleared by MakeTransparent; ActivateArrow adds no adornment
		/// while it is false.
		/// </summary>
		private bool  _CanDrawArrow;
		private bool  _HasArrow = true;
		private System.Windows.Forms.Timer ArrowTimer;
		private string _LanguageID;
		
		private bool _MoveByHalfLineUp;
		private bool _DrawBottom;
		private CodeView CodeView;
		
		/// <summary>
		/// The adornment most recently added to the view; RefreshArrow removes it before a new one
		/// is made.
		/// </summary>
		private DevExpress.ZenmeRix.Adornments.ViewPortAdornment _ArrowAdornment;

		/// <summary>
		/// Holds the values saved by MakeTransparent for MakeOpaque to restore.
		/// </summary>
		private double _Opacity;
		private bool _DrawArrow;
		private bool _HasShadow;

		/// <summary>
		/// Shifts the form 4 pixels left of the insertion point.
		/// </summary>
		private const int INT_HintHorzOffset = -4;

		private const int INT_ArrowRadius = 14;
		#endregion

		#region Constructors
		public CodePreviewWindowHint()
		{
			InitializeHint(CodeRush.TextViews.Active, SourcePoint.Empty, false, false);
		}

		public CodePreviewWindowHint(TextView view, SourcePoint insertionPoint, bool moveByHalfLineUp)
		{
			InitializeHint(view, insertionPoint, moveByHalfLineUp, false);
		}

		public CodePreviewWindowHint(TextView view, SourcePoint insertionPoint, bool moveByHalfLineUp, bool drawBottom)
		{
			InitializeHint(view, insertionPoint, moveByHalfLineUp, drawBottom);
		}
		#endregion

		#region InitializeHint / Related Setup
		private void InitializeFields(TextView view, SourcePoint insertionPoint, bool moveByHalfLineUp, bool drawBottom)
		{
			_ActiveView = view;
			_InsertionPoint = insertionPoint;

			_MoveByHalfLineUp = moveByHalfLineUp;
			_DrawBottom = drawBottom;
		}

		private void InitializeColors()
		{
			_ArrowColor  = Color.FromArgb(84, 122, 180);
			_ShadowColor = Color.FromArgb(44, 0, 0, 0);
			// Reads CodeView, so the CodeView must exist before this call, as InitializeHint
			// ensures.
			_WindowBackgroundColor = CodeView.BackColor;
		}

		private void InitializeTimer()
		{
			ArrowTimer          = new System.Windows.Forms.Timer();
			// A 10 ms delay; LocationChanged restarts it, so a quick series of moves rebuilds the
			// arrow only after the moves stop.
			ArrowTimer.Interval = 10;
			ArrowTimer.Tick    += new EventHandler(ArrowTimer_Tick);
			ArrowTimer.Enabled  = false;
		}

		private void InitializeEvents()
		{
			this.VisibleChanged  += new EventHandler(CodePreviewWindow_VisibleChanged);
			this.Closed          += new EventHandler(CodePreviewWindow_Closed);
			this.LocationChanged += new EventHandler(CodePreviewWindow_LocationChanged);
		}

		private void InitializeHint(TextView view, SourcePoint insertionPoint, bool moveByHalfLineUp, bool drawBottom)
		{
			this.CodeView = new CodeView();
			this.CodeView.Dock = DockStyle.Fill;
			this.CodeView.Parent = this;
			this.CodeView.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.CodeView.BorderColor = Color.FromArgb(128, 128, 128);
			this.Controls.Add(this.CodeView);
			
			InitializeFields(view, insertionPoint, moveByHalfLineUp, drawBottom);
			InitializeColors();
			InitializeEvents();
			InitializeTimer();
			// Runs last because it applies _WindowBackgroundColor, which InitializeColors sets.
			PrepareHint();
		}

		private void PrepareHint()
		{
			this.Font            = CodeRush.VSSettings.Font;
			this.Text            = string.Empty;
			this.ShadowSize      = 3;
			this.HasBorder       = false;
			// The shadow follows the global emphasis setting.
			this.HasShadow       = CodeEmphasisSettings.Instance.DrawShadows;
			this.BackColor       = _WindowBackgroundColor;
		}
		#endregion
	
		#region ActivateArrow / Related Methods(private)
		/// <summary>
		/// Builds the arrow from a tail point 20 pixels above the form's lower-left corner to a tip
		/// 2 pixels left of the insertion point and half a line down, both in screen coordinates.
		/// With a line height of 16, the tip sits 8 pixels below the line top, and MoveByHalfLineUp
		/// moves it back up by 8.
		/// </summary>
		private void ActivateArrow()
		{
			if (_ActiveView == null)
				return;
			if (!_CanDrawArrow || !_HasArrow || !Visible)
				return;
			if (_InsertionPoint.IsEmpty || Location.IsEmpty)
				return;
			Point insertionPoint = _ActiveView.GetPoint(_InsertionPoint);
			Point hintPoint = Location;
			hintPoint.Offset(0, Height);
			hintPoint.Offset(0, -20);
			DevExpress.ZenmeRix.Platform.Drawing.Point arrowTipEditorPosition = DevExpress.ZenmeRix.Platform.Drawing.Point.ConvertFrom(hintPoint);
			DevExpress.ZenmeRix.Platform.Drawing.Point arrowTipScreenPosition = DevExpress.ZenmeRix.Platform.Drawing.Point.ConvertFrom(_ActiveView.ToScreenPoint(insertionPoint));
			arrowTipScreenPosition = arrowTipScreenPosition.Offset(-2, _ActiveView.LineHeight / 2);
			if(_MoveByHalfLineUp)
				arrowTipScreenPosition = arrowTipScreenPosition.Offset(0, -(_ActiveView.LineHeight / 2));
			// A new adornment is made on each call, so callers remove the previous one first, as
			// RefreshArrow does.
			_ArrowAdornment = new CodeArrowAdornment(_ActiveView, arrowTipEditorPosition, arrowTipScreenPosition);
			DevExpress.ZenmeRix.Adornments.AdornmentsHost adornmentsHost = _ActiveView.GetAdornmentsHost();
			adornmentsHost.AddAdornment(_ArrowAdornment);
		}

		private void RemoveArrowAdornment()
		{
			if(_ActiveView == null || _ArrowAdornment == null)
				return;
			DevExpress.ZenmeRix.Adornments.AdornmentsHost adornmentsHost = _ActiveView.GetAdornmentsHost();
			if(adornmentsHost != null)
				adornmentsHost.RemoveAdornment(_ArrowAdornment);
		}

		private void HideArrow()
		{
			RemoveArrowAdornment();
		}
		
		private void RefreshArrow()
		{
			HideArrow();
			ActivateArrow();
		}

		private Pen GetArrowPen()
		{
			System.Drawing.Drawing2D.AdjustableArrowCap cap = new AdjustableArrowCap(3, 4, true);
			Pen pen                   = new Pen(_ArrowColor, 1);
			pen.CustomEndCap          = cap;
			cap.Dispose();
			
			return pen;
		}

		private Pen GetShadowPen()
		{
			AdjustableArrowCap cap = new AdjustableArrowCap(3, 4, true);
			Pen pen                   = new Pen(_ShadowColor, 1);
			pen.CustomEndCap          = cap;
			cap.Dispose();
			
			return pen;
		}

		/// <summary>
		/// Bounding box of the points, grown by 2 pixels on each side. Example: (10,5), (0,20),
		/// (0,30) and (40,50) give Rectangle(-2, 3, 44, 49). It needs a non-empty array.
		/// </summary>
		private Rectangle GetArrowBounds(Point[] points)
		{
			int minX = points[0].X;
			int minY = points[0].Y;
			int maxX = points[0].X;
			int maxY = points[0].Y;
			
			for(int i=0; i < points.Length; i++)
			{
				if(points[i].X < minX)
				{
					minX = points[i].X;
				}
				if(points[i].Y < minY)
				{
					minY = points[i].Y;
				}
				if(points[i].X > maxX)
				{
					maxX = points[i].X;
				}
				if(points[i].Y > maxY)
				{
					maxY = points[i].Y;
				}
			}
			
			return new Rectangle(minX-2, minY-2, maxX-minX+4, maxY-minY+4);
		}

		/// <summary>
		/// Same end points as ActivateArrow, but in the view's client coordinates. Both control
		/// points sit 10 pixels left of the start. With a start Y of 100 and a tip Y of 160,
		/// lengthY is 60, so the control points fall at Y 109 and 145 using integer division.
		/// </summary>
		private Point[] GetArrowPoints(TextView view)
		{
			_ArrowBounds = Rectangle.Empty;
			if(view == null)
				return null;
			
			Point hintPoint = Location;
			hintPoint.Offset(0, Height);
			hintPoint       = view.ToClientPoint(hintPoint);
			hintPoint.Offset(0, -20);
			Point insertionPoint = view.GetPoint(_InsertionPoint);
                        
			insertionPoint.Offset(-2, view.LineHeight/2);
                        
			if(_MoveByHalfLineUp)
				insertionPoint.Offset(0, -(view.LineHeight/2));
		
			int lengthY = (insertionPoint.Y-hintPoint.Y);

			Point control1 = new Point(hintPoint.X-9-1,hintPoint.Y+lengthY/2-lengthY/3-1);
			Point control2 = new Point(hintPoint.X-9-1,hintPoint.Y+lengthY/2+lengthY/4);
			Point[] arrowPoints = new Point[]{hintPoint, control1, control2, insertionPoint};
			return arrowPoints;
		}

		private void InitializeArrow()
		{
			if(_HasArrow)
			{
				if(_ArrowPen != null)
					_ArrowPen.Dispose();
				if(_ShadowPen != null)
					_ShadowPen.Dispose();
				_ArrowPen        = GetArrowPen();
				_ShadowPen       = GetShadowPen();
				_ArrowPoints     = GetArrowPoints(_ActiveView);
				_ArrowBounds     = GetArrowBounds(_ArrowPoints);
				_CanDrawArrow    = true;
			}
		}
		#endregion
	
		#region ShowPreview / Related (GetBestLocation, PrepareContent, etc.)
		/// <summary>
		/// Among the screens that intersect the view, picks the leftmost one; on a tie it keeps the
		/// earlier screen. Returns null if none intersect.
		/// </summary>
		private Screen GetTextViewScreeen(TextView textView)
		{
			Screen screen    = null;
			Rectangle bounds = textView.Bounds;
			bounds           = textView.ToScreenRect(bounds);
			
			foreach(Screen sc in Screen.AllScreens)
			{
				if(sc.Bounds.IntersectsWith(bounds))
				{
					if(screen != null)
					{
						if(screen.Bounds.X <= sc.Bounds.X)
						{
							continue;
						}
					}
					screen = sc;
				}
			}
			
			return screen;
		}
		
		/// <summary>
		/// Puts the form's bottom edge 2 pixels below the insertion point's line top. Example: a
		/// point at screen (300,400) and a height of 50 give (296,352). The result depends on Size,
		/// so callers set Size first.
		/// </summary>
		private Point GetBestLocation()
		{
			if(!_InsertionPoint.IsEmpty)
			{
				Point p = _ActiveView.GetPoint(_InsertionPoint);
				p       = _ActiveView.ToScreenPoint(p);

				p.Offset(INT_HintHorzOffset, 2 - Size.Height);

				if(_MoveByHalfLineUp)
					p.Offset(0, -_ActiveView.LineHeight/2);

				// Moves the form down two lines, for example 32 pixels with a 16-pixel line.
				if(_DrawBottom)
					p.Offset(0, _ActiveView.LineHeight * 2);

				Screen screen = GetTextViewScreeen(_ActiveView);

				if(screen != null)
				{
					// Only the left edge is kept on screen; the other edges are not clamped.
					if(p.X < screen.Bounds.X)
					{
						p.X = screen.Bounds.X;
					}
				}

				return p;
			}
			else
			{
				return _LocationPoint;
			}
		}
		
		/// <summary>
		/// The highlight flags are dropped here, and list items that are not PreviewCode are
		/// skipped.
		/// </summary>
		private string GetFullPreviewText()
		{
			string fullPreview = string.Empty;
			
			if(_PreviewCode == null || _PreviewCode.Count == 0)
			{
				return fullPreview;
			}
			
			for(int i = 0; i < _PreviewCode.Count; i++)
			{
				PreviewCode pc = _PreviewCode[i] as PreviewCode;
				if(pc != null)
				{
					fullPreview += pc.Text;
				}
			}
			
			return fullPreview;
		}


		public Size GetWindowSize()
		{
			string fullPreview = GetFullPreviewText();
			// Loading the text into the CodeView is what makes GetIdealSize measure the current
			// code.
			CodeView.ShowCode(fullPreview, _LanguageID);
			return CodeView.GetIdealSize();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CalculateBounds()
		{
			Size = GetWindowSize();
			Location= GetBestLocation();
		}

		public void ShowPreview()
		{
			if(_ActiveView == null)
				return;
			this.Size = GetWindowSize();
			this.Location     = GetBestLocation();
			Rectangle viewBounds = _ActiveView.ScreenBounds;
			Rectangle bounds  = this.Bounds;
			// When the form misses the view, nothing else runs, and a form that is already visible
			// stays as it is.
			if(!viewBounds.IntersectsWith(bounds))
			{
				return;
			}
			
			InitializeArrow();
			
			// Show raises VisibleChanged, which adds the arrow; if the form is already visible,
			// the arrow follows through LocationChanged and the timer.
			if(!Visible)
				Show();
		}

		public void HidePreview()
		{
			HideArrow();
			// Repaints the view after the arrow adornment is removed.
			if(_ActiveView != null)
				_ActiveView.Invalidate();

			if(Visible)
				Hide();
		}

		/// <summary>
		/// It must follow MakeTransparent; otherwise the saved defaults of zero opacity, no shadow
		/// and no arrow are applied.
		/// </summary>
		public void MakeOpaque()
		{
			Opacity        = _Opacity;
			HasShadow      = _HasShadow;
			_CanDrawArrow  = _DrawArrow;

			if(!_CanDrawArrow)
			{
				RemoveArrowAdornment();
			}
		}

		public void MakeTransparent()
		{
			_DrawArrow     = _CanDrawArrow;
			_HasShadow     = HasShadow;
			_Opacity       = Opacity;
			
			Opacity        = 0;
			HasShadow      = false;
			_CanDrawArrow  = false;
			// With _CanDrawArrow false, the timer's later refreshes do not put the arrow back.
			RemoveArrowAdornment();
		}
		#endregion

		#region Properties
		public ArrayList PreviewCode
		{
			set
			{
				// A null value keeps the previous list.
				if(value == null)
				{
					return;
				}
				
				// A shallow copy, so later additions to the caller's list do not show until the
				// list is set again.
				_PreviewCode = new ArrayList();
				
				for(int i=0; i < value.Count; i++)
				{
					_PreviewCode.Add(value[i]);
				}
			}
		}
		
		public SourcePoint  InsertionPoint
		{
			get { return _InsertionPoint; }
			set { _InsertionPoint = value;}
		}
		
		public Point  LocationPoint
		{
			get { return _LocationPoint; }
			set { _LocationPoint = value;}
		}

		public string   LanguageID
		{
			set { _LanguageID = value; }
		}
		
		public Color    CodeColor
		{
			set { _CodeColor  = value; }
		}
		
		public Color    HighlightedCodeColor
		{
			set { _HighlightedCodeColor  = value; }
		}
		
		public bool CanDrawArrow
		{
			set 
			{
				_CanDrawArrow = value;
			}
		}
		
		public bool HasArrow
		{
			set
			{
				_HasArrow = value;
			}
		}

		public DevExpress.CodeRush.Core.TextView TextView
		{
			get 
			{
				return _ActiveView;
			}
			set
			{
				_ActiveView = value;
			}
		}

		#endregion

		#region Event Handlers
		private void CodePreviewWindow_VisibleChanged(object sender, EventArgs e)
		{
			RefreshArrow();
		}

		private void CodePreviewWindow_Closed(object sender, EventArgs e)
		{
			HideArrow();
		}

		private void CodePreviewWindow_LocationChanged(object sender, EventArgs e)
		{
			ArrowTimer.Enabled = false;
			// Disabling and then starting the timer restarts its countdown instead of letting an
			// earlier tick fire.
			ArrowTimer.Start();
		}

		private void ArrowTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				// Stopped first, so each burst of moves produces one refresh.
				ArrowTimer.Enabled = false;

				if (Visible)
					RefreshArrow();
			}
			catch (Exception ex)
			{
				// Logged rather than thrown out of the timer's message handling.
				Log.SendException(ex);
			}
		}
		#endregion

		#region Overrides

		protected override void OnPaint(PaintEventArgs ea)
		{
			base.OnPaint(ea);
		}
		#endregion
	}
}
