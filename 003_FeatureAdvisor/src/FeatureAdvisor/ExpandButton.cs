/*
 * Draws a round, text-less button showing an expand or collapse icon. The clickable region is
 * clipped to an ellipse on every resize, and a gray border appears while the mouse is over it. The
 * two icon bitmaps are static and shared by all instances. In the dark theme they are drawn with
 * their colour channels inverted.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
namespace FeatureAdvisor {
	public partial class ExpandButton : DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton  {
		bool _ReverseIcon;
		/// <summary>
		/// True shows the collapse icon, false the expand icon; each set triggers a repaint.
		/// </summary>
		public bool ReverseIcon {
			get { return _ReverseIcon; }
			set {
				_ReverseIcon = value;
				_BtnExpand = null;
				this.Invalidate();
			}
		}
		/// <summary>
		/// Built lazily by GetBtnExpand and GetBtnCollapse on first paint.
		/// </summary>
		static Bitmap _BtnExpand;
		static Bitmap _BtnCollapse;
		/// <summary>
		/// Pens.Transparent is a shared system pen, so it is never disposed; only pens created on
		/// hover are.
		/// </summary>
		System.Drawing.Pen _BorderPen = Pens.Transparent;
		public ExpandButton() {
			InitializeComponent();
			this.Text = string.Empty;
			ReverseIcon = false;
		}
		static Bitmap GetBtnExpand() {
			if(_BtnExpand == null)
				_BtnExpand = new Bitmap(SharedImages.Images16x16.Images[331]);
			return _BtnExpand;
		}
		static Bitmap GetBtnCollapse() {
			if(_BtnCollapse == null)
				_BtnCollapse = new Bitmap(SharedImages.Images16x16.Images[332]);
			return _BtnCollapse;
		}
		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);
			if (_BorderPen != Pens.Transparent) _BorderPen.Dispose();
			_BorderPen = new System.Drawing.Pen(Color.Gray, 3);
			Invalidate();
		}
		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			if (_BorderPen != Pens.Transparent) _BorderPen.Dispose();
		    _BorderPen = Pens.Transparent;
			Invalidate();
		}
		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			using (GraphicsPath path = new GraphicsPath()) {
			// The region is replaced before the old one is disposed, so the control always has a
			// valid region.
			path.AddEllipse(0, 0, Width, Height);
			System.Drawing.Region oldRegion = Region;
            Region = new System.Drawing.Region(path);
			if (oldRegion != null) oldRegion.Dispose();
			}
		}
		protected override void OnPaint(PaintEventArgs e) {
			using (Brush brush = new SolidBrush(this.Parent.BackColor))
            e.Graphics.FillRegion(brush, this.Region);

			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			e.Graphics.DrawEllipse(_BorderPen, 0, 0, this.Width , this.Height );
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
			Bitmap icon = ReverseIcon ? GetBtnCollapse() : GetBtnExpand();
			if (this.DesignMode || !CodeRush.VSSettings.IsDarkThemeEnabled()) {
                // Centres the icon; a 16×16 icon on a 22×22 button is drawn at (3, 3).
                e.Graphics.DrawImage(icon, new Point((this.Width - icon.Width) / 2, (this.Height - icon.Height) / 2));
			} else {
				// Same inversion as the lamp icon: each RGB channel becomes 1 − value, and alpha
				// is kept.
				System.Drawing.Imaging.ColorMatrix mtx = new System.Drawing.Imaging.ColorMatrix(
					new float[][]{
								 new float[] {-1, 0, 0, 0, 0 },
								 new float[] {0, -1,  0, 0, 0 },
								 new float[] {0, 0, -1,  0, 0 },
								 new float[] {0, 0, 0,  1, 0 },
								 new float[] {1, 1, 1,  0, 1 }});
				System.Drawing.Imaging.ImageAttributes attrs = new System.Drawing.Imaging.ImageAttributes();
				attrs.SetColorMatrix(mtx, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
				e.Graphics.DrawImage(icon, new Rectangle((this.Width - icon.Width) / 2, (this.Height - icon.Height) / 2, this.Width, this.Height),
					0, 0, this.Width, this.Height, GraphicsUnit.Pixel, attrs);
				attrs.Dispose();
			}
        }
	}
}
