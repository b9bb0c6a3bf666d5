/*
 * Paints a panel's background and border in OnPaint as one GDI+ path. The path is a plain
 * rectangle, a rectangle with rounded corners, or a capsule or circle when the radius is too large
 * for four corners. The fill uses the current look-and-feel Control color, and the border uses
 * BorderColor with an alpha taken from BorderTransparency. Appearance setters, resizes and system
 * color changes all repaint, so the path is rebuilt from the current size each time.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraBars;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.XtraEditors;


namespace CR_SmartExpressions.Controls
{
	public class BorderedPanel : ScrollableControl
	{
		Color _BorderColor;
		float _BorderTransparency;
		float _BorderWidth;
		bool _Rounded;
		float _RoundRadius;

		public BorderedPanel()
			: base()
		{
			// User painting, double buffering and painting only in WM_PAINT let OnPaint draw the
			// whole surface itself without flicker.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);

			this._BorderColor = SystemColors.Highlight;
			this._BorderTransparency = 0;
			this._BorderWidth = 1;

			this._Rounded = true;
			this._RoundRadius = 5;

		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath();
			RectangleF rect = new RectangleF(0, 0, Width, Height);

			float halfPenWidth = _BorderWidth / 2.0f;
			//make border more internal
			rect.X += halfPenWidth;
			rect.Y += halfPenWidth;
			// For BorderWidth 1 on a 100x40 panel, the path box becomes (0.5, 0.5) with size
			// 98.5x38.5, which keeps the pen stroke inside the client area.
			rect.Width -= (_BorderWidth + halfPenWidth);
			rect.Height -= (_BorderWidth + halfPenWidth);

			if (!_Rounded || _RoundRadius < 0)
			{
				p.AddRectangle(rect);
			}
			else if (_RoundRadius >= Math.Min(rect.Width, rect.Height) / 2.0f)
			{
				// This branch runs when the radius reaches half the shorter side, so the shape
				// becomes two half circles whose diameter is that side: left and right when wider,
				// top and bottom when taller, and a circle when square. With radius 5 and the
				// 98.5x38.5 box, 5 is below 19.25, so the corner branch runs instead.
				if (rect.Width > rect.Height)
				{
					float d = rect.Height;
					SizeF sz = new SizeF(d, d);
					RectangleF arc = new RectangleF(rect.Location, sz);
					p.AddArc(arc, 90, 180);
					arc.X = rect.Right - d;
					p.AddArc(arc, 270, 180);
				}
				else if (rect.Width < rect.Height)
				{
					float d = rect.Width;
					SizeF sz = new SizeF(d, d);
					RectangleF arc = new RectangleF(rect.Location, sz);
					p.AddArc(arc, 180, 180);
					arc.Y = rect.Bottom - d;
					p.AddArc(arc, 0, 180);
				}
				else
				{
					p.AddEllipse(rect);
				}
			}
			else
			{
				// Four quarter arcs of twice the radius are added clockwise from the top left; the
				// path joins consecutive arcs with straight edges, and CloseFigure adds the last
				// edge.
				float diameter = _RoundRadius * 2.0f;
				SizeF sz = new SizeF(diameter, diameter);
				RectangleF arc = new RectangleF(rect.Location, sz);
				p.AddArc(arc, 180, 90);
				arc.X = rect.Right - diameter;
				p.AddArc(arc, 270, 90);
				arc.Y = rect.Bottom - diameter;
				p.AddArc(arc, 0, 90);
				arc.X = rect.Left;
				p.AddArc(arc, 90, 90);
			}

			p.CloseFigure();

			// Transparency is a percentage turned into alpha: 25 gives 255 minus (int)63.75, which
			// is 192, and 0 gives an opaque 255.
			Color bColor = Color.FromArgb(
				(byte)(255 - (int)((_BorderTransparency / 100.0f) * 255)),
				_BorderColor);

			using (p)
			using (Brush bgBrush = new SolidBrush(LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control)))
			using (Pen pen = new Pen(bColor, _BorderWidth))
			{
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

				// Filling before drawing puts the border stroke on top of the background.
				e.Graphics.FillPath(bgBrush, p);
				e.Graphics.DrawPath(pen, p);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);
			this.Refresh();
		}

		[DefaultValue(typeof(Color), "Highlight")]
		public Color BorderColor
		{
			get
			{
				return _BorderColor;
			}
			set
			{
				if (_BorderColor == value)
					return;

				_BorderColor = value;
				Refresh();
			}
		}

		[DefaultValue(0f)]
		public float BorderTransparency
		{
			get
			{
				return _BorderTransparency;
			}
			set
			{
				if (_BorderTransparency == value)
					return;

				// Values above 100 throw; an equal value has already returned without repainting.
				if (value > 100)
					throw new ArgumentOutOfRangeException("value", value, "BorderTransparency can only be set to a value between 0 and 100");

				_BorderTransparency = value;
				Refresh();
			}
		}

		[DefaultValue(1f)]
		public float BorderWidth
		{
			get
			{
				return _BorderWidth;
			}
			set
			{
				if (_BorderWidth == value)
					return;

				_BorderWidth = value;
				Refresh();
			}
		}

		[DefaultValue(true)]
		public bool Rounded
		{
			get
			{
				return _Rounded;
			}
			set
			{
				if (_Rounded == value)
					return;

				_Rounded = value;
				Refresh();
			}
		}

		[DefaultValue(5f)]
		public float RoundRadius
		{
			get
			{
				return _RoundRadius;
			}
			set
			{
				if (_RoundRadius == value)
					return;

				_RoundRadius = value;
				Refresh();
			}
		}
	}
}
