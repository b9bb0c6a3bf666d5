using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// Paints a complexity color spectrum with an indicator for the specific complexity passed in.
	/// </summary>
	public class ComplexityPainter {
		const int INT_ArrowWidth = 4;
		const int INT_ArrowBorder = 1;

		Color _BackgroundColor = SystemColors.Window;
		int _MaxComplexity; //Max complexity.
		int _MaxComplexityWithinSet; //Max complexity within the set. 

		#region Internal Functions
		/// <summary>
		/// Draws an arrow on the right side of the spectrum.
		/// </summary>
		/// <param name="graphics">Graphics context.</param>
		/// <param name="arrowX">Arrow Point's X location.</param>
		/// <param name="arrowY">Arrow Point's Y location.</param>
		/// <param name="height">Total Height.</param>
		void DrawWhiteArrow(Graphics graphics, int arrowX, int arrowY, int height) {
			// Each column is one pixel shorter at both ends than the one before it, so the lines
			// narrow into a wedge.
			for (int i = 0; i < INT_ArrowWidth; i++)
				graphics.DrawLine(Pens.White, arrowX + i, (arrowY + i), arrowX + i, (arrowY + height - i));
			// The Point; 
			int arrowPointY = arrowY + (height / 2);
			graphics.DrawLine(Pens.White, arrowX, arrowPointY, arrowX + INT_ArrowWidth - INT_ArrowBorder, arrowPointY);
		}

		/// <summary>
		/// Stops below the complexity position snap back to the stop before them, so lower
		/// complexities show fewer colours. With a MaxComplexity of 100 and a complexity of 50, the
		/// position is 0.5, so 0.35 becomes 0, giving {0, 0, 0.71, 0.87, 1}.
		/// </summary>
		void SetColorBlend(int complexity, ColorBlend colorBlend, LinearGradientBrush complexityBrush) {
			if (colorBlend == null)
				return;
			List<float> positions = new List<float> { 0.0f, 0.35f, 0.71f, 0.87f };
			//Compute complexity position relative to interval [0.0f .. 1.0f]
			float complexityPosition = 1.0f - (float)complexity / (float)_MaxComplexity;

			for (int i = 1; i < positions.Count; i++)
				if (positions[i] < complexityPosition)
					positions[i] = positions[i - 1];

			//The last one indicates the end of the gradient
			positions.Add(1.0f);
			// ColorBlend requires the first position to be 0 and the last to be 1, and as many
			// positions as colours; the five positions here match the five default colours.
			colorBlend.Positions = positions.ToArray();
			//Set the colors used between the positions
			complexityBrush.InterpolationColors = colorBlend;
		}
		#endregion

		#region Interface
		public void PaintComplexity(int complexity, Graphics graphics, Rectangle bounds) {
			ColorBlend colorBlend = new ColorBlend(5);
			colorBlend.Colors = new Color[] {
				Color.FromArgb(222, 0, 0),
				Color.FromArgb(248, 122, 17),
				Color.FromArgb(255, 255, 000),
				Color.FromArgb(15, 185, 255),
				Color.FromArgb(115, 001, 255),
			};
			Color startColor = Color.Red,
				endColor = Color.Blue;
			PaintComplexity(complexity, graphics, bounds, startColor, endColor, colorBlend);
		}
		/// <summary>
		/// A complexity above MaxComplexity is clamped to it and shown with double arrows at the
		/// end of the bar.
		/// </summary>
		public void PaintComplexity(int complexity, Graphics graphics, Rectangle bounds, Color startColor, Color endColor, ColorBlend colorBlend) {
			bool maxedOut = false;
			if (complexity > _MaxComplexity) {
				maxedOut = true;
				complexity = _MaxComplexity;
			}
			//width of painted part of rectangle
			int w = (complexity * bounds.Width) / _MaxComplexityWithinSet;
			// A bar one pixel wide or less is drawn as a single dark line.
			if (w <= 1) {
				//paint background only
				graphics.DrawLine(SystemPens.ControlDark, bounds.X, (bounds.Y + 1), bounds.X, (bounds.Y + bounds.Height - 2));
				return;
			}

			//bounds for the complexity clr goes from 0 to children's sum
			Rectangle complexityClrBounds = new Rectangle(bounds.X, (bounds.Y + 1), w, (bounds.Height - 2));
			//bounds for the background clr from children's sum to all complexity
			Rectangle backgroundClrBounds = new Rectangle((bounds.X + w), bounds.Y, (bounds.Width - w), bounds.Height);
			// The brush spans all of the bounds, not only the painted part, so a colour keeps the
			// same place whatever the width.
			LinearGradientBrush complexityBrush = new LinearGradientBrush(bounds, endColor, startColor, 180.0f);
			SetColorBlend(complexity, colorBlend, complexityBrush);
			graphics.FillRectangle(complexityBrush, complexityClrBounds);

			using (Brush backgroundBrush = new SolidBrush(BackgroundColor))
				graphics.FillRectangle(backgroundBrush, backgroundClrBounds);
			// DrawRectangle draws one pixel beyond the width and height, so these are reduced to
			// keep the border inside the filled area.
			complexityClrBounds.Width--;
			complexityClrBounds.Height--;
			graphics.DrawRectangle(SystemPens.ControlDark, complexityClrBounds);
			complexityBrush.Dispose();
			if (maxedOut) {
				int x = complexityClrBounds.X + complexityClrBounds.Width - INT_ArrowWidth - INT_ArrowBorder;
				int y = complexityClrBounds.Y + 2;
				int height = complexityClrBounds.Height - 4;

				DrawWhiteArrow(graphics, x, y, height);
				// The second arrow is drawn 5 pixels to the left of the first.
				x = x - 5;
				DrawWhiteArrow(graphics, x, y, height);
			}
		}
		#endregion

		#region Properties
		///<summary>
		/// Gets or sets the number which will be used to represent the "Max" complexity.  
		///</summary>
		public int MaxComplexity {
			get
			{
				return _MaxComplexity;
			}
			set
			{
				_MaxComplexity = value;
			}
		}
		///<summary>
		/// Sets the indication of the maximal AC within the set of dependent methods (caller + called). This value will be represented as a max complexity within the complexity spectrum.
		///</summary>
		public int MaxComplexityWithinSet {
			get
			{
				return _MaxComplexityWithinSet;
			}
			set
			{
				_MaxComplexityWithinSet = value;
			}
		}

		/// <summary>
		/// Gets or sets the painter's background color ( the background here is what fills the non-complex area); Defaults to SystemColors.Window.
		/// </summary>
		public Color BackgroundColor {
			get { return _BackgroundColor; }
			set { _BackgroundColor = value; }
		}
		#endregion
	}
}
