/*
 * Collects rectangles that paint handlers have already drawn, then removes them from the view's
 * paint region. The ValidateRectangle and ValidateText overloads only queue rectangles in two
 * lists. ValidateAllAreas must run afterwards to subtract them from PaintRegion in place. Every
 * temporary GDI region is deleted, but PaintRegion itself is never deleted here.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core
{
	public partial class EditorValidateClipRegionEventArgs : BaseEditorPaintEventArgs, DevExpress.ZenmeRix.Platform.Drawing.IClipRegionValidator
	{
		private HRGN _PaintRegion;
		private ArrayList _NoGutterRectangles;
		private ArrayList _FullTextViewRectangles;

		internal EditorValidateClipRegionEventArgs(): base()
		{
		}
		internal EditorValidateClipRegionEventArgs(TextView textView, HRGN paintRegion): base()
		{
			SetValues(textView, paintRegion);
		}
		/// <summary>
		/// Created on first use, so args that nothing validates allocate no list.
		/// </summary>
		private ArrayList NoGutterRectangles
		{
			get
			{
				if(_NoGutterRectangles == null)
					_NoGutterRectangles = new ArrayList();
				return _NoGutterRectangles;
			}
		}
		private ArrayList FullTextViewRectangles
		{
			get
			{
				if(_FullTextViewRectangles == null)
					_FullTextViewRectangles = new ArrayList();
				return _FullTextViewRectangles;
			}
		}
		/// <summary>
		/// Empties the lists rather than dropping them, and forgets the region handle without
		/// deleting it.
		/// </summary>
		protected internal override void ClearValues()
		{
			base.ClearValues();
			if(_NoGutterRectangles!=null)
				_NoGutterRectangles.Clear();
			if(_FullTextViewRectangles!=null)
				_FullTextViewRectangles.Clear();
			_PaintRegion = HRGN.Empty;
		}
		protected internal void SetValues(TextView textView, HRGN paintRegion)
		{
			base.SetValues(textView);
			_PaintRegion = paintRegion;
		}
		internal void ValidateAllAreas()
		{
			HRGN GutterRegion = HRGN.Empty;
			// The gutter is only known for a GDI view; otherwise the gutter region stays
			// HRGN.Empty.
			IGdiTextView Surrogate = this.TextView as IGdiTextView;
			if(Surrogate != null)
			{
				GutterRegion = NativeMethods.CreateRectRgn(Surrogate.GutterRect);
			}
			try
			{
				for(int i = 0; i < NoGutterRectangles.Count; i++)
				{
					Rectangle Item = (Rectangle)NoGutterRectangles[i];
					HRGN ItemRegion = NativeMethods.CreateRectRgn(Item);
					HRGN Temp = HRGN.CreateEmpty();
					try
					{
						// Temp becomes the item minus the gutter, and only that part leaves the
						// paint region, so gutter pixels under a queued rectangle stay in it.
						NativeMethods.CombineRgn(Temp, ItemRegion, GutterRegion, RegionCombineMode.RGN_DIFF);
						NativeMethods.CombineRgn(_PaintRegion, _PaintRegion, Temp, RegionCombineMode.RGN_DIFF);
					}
					finally
					{
						NativeMethods.DeleteObject(Temp);
						NativeMethods.DeleteObject(ItemRegion);
					}
				}
				for(int i = 0; i < FullTextViewRectangles.Count; i++)
				{
					Rectangle Item = (Rectangle)FullTextViewRectangles[i];
					HRGN ItemRegion = NativeMethods.CreateRectRgn(Item);
					try
					{
						// Full-view rectangles are subtracted whole, gutter included.
						NativeMethods.CombineRgn(_PaintRegion, _PaintRegion, ItemRegion, RegionCombineMode.RGN_DIFF);
					}
					finally
					{
						NativeMethods.DeleteObject(ItemRegion);
					}
				}
			}
			finally
			{
				NativeMethods.DeleteObject(GutterRegion);
			}
		}

		#region IClipRegionValidator Members
		/// <summary>
		/// Rectangles from this overload take the gutter-excluding path.
		/// </summary>
		public void ValidateRectangle(Rectangle rect)
		{
			NoGutterRectangles.Add(rect);
		}

		public void ValidateRectangle(DevExpress.ZenmeRix.Platform.Drawing.Rect rect)
		{
			// If the rectangle is empty after Ceiling and conversion, it is not queued.
			Rectangle gdiRect = ConvertToGdiRectangle(rect);
			if (!gdiRect.IsEmpty)
				ValidateRectangle(gdiRect);
		}

		Rectangle ConvertToGdiRectangle(DevExpress.ZenmeRix.Platform.Drawing.Rect rect)
		{
			return rect.Ceiling().ConvertTo<Rectangle>();
		}

		public void ValidateRectangle(Rectangle rect, bool excludeGutter) {
			if (excludeGutter)
				NoGutterRectangles.Add(rect);
			else
				FullTextViewRectangles.Add(rect);
		}

		public void ValidateText(string text, int line, int offset)
		{
			ValidateText(text, line, offset, LineStyle.None);
		}

		public void ValidateText(string text, int line, int offset, LineStyle lineStyle)
		{
			Rectangle Rect;
			IGdiTextView Surrogate = this.TextView as IGdiTextView;
			if (Surrogate != null)
				if (Surrogate.GetTextRectangle(text, line, offset, out Rect))
				{
					switch (lineStyle)
					{
						case LineStyle.None:
						case LineStyle.RoundFrame:
						case LineStyle.WavyUnderline:
						case LineStyle.SolidUnderline:
							// Shrinks the text box by one pixel at the left and top only:
							// (10,20,50,16) becomes (11,21,49,15).
							Rect.X++;
							Rect.Y++;
							Rect.Height--;
							Rect.Width--;
							ValidateRectangle(Rect);

							// A round frame also validates 2-pixel strips along the top and left,
							// each starting one pixel before the shrunk box: here (11,20,49,2) and
							// (10,21,2,15).
							if (lineStyle == LineStyle.RoundFrame)
							{
								ValidateRectangle(new Rectangle(Rect.X, Rect.Y - 1, Rect.Width, 2));
								ValidateRectangle(new Rectangle(Rect.X - 1, Rect.Y, 2, Rect.Height));
							}
							return;
					}

					// Frame validates the box unshrunk. Other styles validate nothing, and so does
					// a failed text-rectangle lookup or a non-GDI view.
					if (lineStyle == LineStyle.Frame)
						ValidateRectangle(Rect);
				}
		}

		#endregion

		public HRGN PaintRegion { get { return _PaintRegion; } }
	}
}
