/*
 * Holds a list of Shape objects and applies operations to all of them together: transforming,
 * moving, drawing, recoloring and computing combined bounds. MoveTo turns absolute positions into
 * relative translations, using the position kept in _LastX and _LastY, which StartPosition reads
 * and sets. The Spread methods give each shape a blended color whose weight depends on its index.
 * Disposing the collection disposes its shapes and empties the list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.CodeRush.PlugInCore{
	public class ShapeCollection : CollectionBase, IDisposable{
		/// <summary>
		/// _LastX and _LastY hold the position from the last MoveTo or StartPosition set, and both
		/// start at 0.
		/// </summary>
		float _LastX;
		float _LastY;
		~ShapeCollection() {
			Dispose(false);  
		}
		/// <summary>
		/// Disposes each shape whose IsDisposed is false, then clears the list.
		/// </summary>
		private void Dispose(bool disposing) {
			for (int i = 0; i < Count; i++) {
				if (!this[i].IsDisposed)
					this[i].Dispose();
			}
			this.Clear();
		}
		public int Add(Shape aShape){
			return InnerList.Add(aShape);
		}
		public void Insert(int index, Shape aShape){
			InnerList.Insert(index, aShape);
		}
		public void Remove(Shape aShape){
			InnerList.Remove(aShape);
		}
		/// <summary>
		/// Scans linearly comparing with == and returns the matching element, or null when none
		/// matches.
		/// </summary>
		public Shape Find(Shape aShape){
			foreach (Shape shape in this){
				if (shape == aShape)
					return shape;
			}
			return null;
		}
		public bool Contains(Shape aShape){
			if (Find(aShape) == null)
				return false;
			else
				return true;
		}
		public void Transform(Matrix matrix){
			foreach (Shape shape in this){
				shape.Transform(matrix);
			}
		}
		/// <summary>
		/// Translates every shape by the difference from the stored position, then stores the new
		/// one; e.g. StartPosition (10,10) then MoveTo(15,8) translates by (5,-2).
		/// </summary>
		public void MoveTo(float x, float y){
			float aXOffset = x - _LastX;
			float aYOffset = y - _LastY;
			_LastX = x;
			_LastY = y;
			using (Matrix matrix = new Matrix()){
				matrix.Translate(aXOffset, aYOffset);
				Transform(matrix);
			}
		}
		public void Draw(Graphics graphics){
			foreach (Shape shape in this){
				shape.Draw(graphics);
			}
		}
		/// <summary>
		/// The first shape seeds all four edges so later shapes can only widen them, giving the
		/// union of all bounds; an empty collection yields (0,0,0,0).
		/// </summary>
		public RectangleF GetBounds(){
			float aTop = 0;
			float aBottom = 0;
			float aLeft = 0;
			float aRight = 0;
			bool firstTime = true;
			foreach (Shape shape in this){
				RectangleF shapeBounds = shape.GetBounds();
				if (firstTime){
					firstTime = false;
					aTop = shapeBounds.Top;
					aBottom = shapeBounds.Bottom;
					aLeft = shapeBounds.Left;
					aRight = shapeBounds.Right;
				}
				else{
					aTop = Math.Min(shapeBounds.Top, aTop);
					aBottom = Math.Max(shapeBounds.Bottom, aBottom);
					aLeft = Math.Min(shapeBounds.Left, aLeft);
					aRight = Math.Max(shapeBounds.Right, aRight);
				}
			}
			return new RectangleF(aLeft, aTop, aRight - aLeft, aBottom - aTop);
		}
		public SizeF GetSize(){
			RectangleF rect = GetBounds();
			return new SizeF(rect.Width, rect.Height);
		}
		public void SetFillColor(Color fillColor){
			foreach (Shape shape in this){
				shape.FillColor = fillColor;
			}
		}
		public void SetBorderColor(Color borderColor){
			foreach (Shape shape in this){
				shape.BorderColor = borderColor;
			}
		}
		/// <summary>
		/// Opacity is clamped to 0..255 because Color.FromArgb rejects alpha values outside that
		/// range.
		/// </summary>
		public void SpreadBorderColor(Color startColor, Color stopColor, int opacity){
			if (opacity < 0)
				opacity = 0;
			else if (opacity > 255)
				opacity = 255;
			byte blend;
			// The blend weight runs from 0 for the first shape to 100 for the last; with three
			// shapes it is 0, 50, 100, and a single shape gets 100.
			for (int i = 0; i < Count; i++){
				if (Count == 1)
					blend = 100;
				else
					blend = (byte)Math.Round((100.0 * i) / (Count - 1));
				this[i].BorderColor = Color.FromArgb(opacity, DevExpress.CodeRush.Core.CodeRush.Color.Blend(stopColor, startColor, blend));
			}
		}
		public void SpreadBorderColor(Color startColor, Color stopColor){
			// Opacity = 255
			SpreadBorderColor(startColor, stopColor, 255);
		}
		public void SpreadFillColor(Color startColor, Color stopColor, int opacity){
			if (opacity < 0)
				opacity = 0;
			else if (opacity > 255)
				opacity = 255;
			byte blend;
			for (int i = 0; i < Count; i++){
				if (Count == 1)
					blend = 100;
				else
					blend = (byte)Math.Round((100.0 * i) / (Count - 1));
				this[i].FillColor = Color.FromArgb(opacity, DevExpress.CodeRush.Core.CodeRush.Color.Blend(stopColor, startColor, blend));
			}
		}
		public void SpreadFillColor(Color startColor, Color stopColor){
			// Opacity = 255
			SpreadFillColor(startColor, stopColor, 255);
		}
		public Shape this[int aIndex]{
			get{return (Shape)InnerList[aIndex];}
		}
		public PointF StartPosition{
			get{return new PointF(_LastX, _LastY);}
			set{
				this._LastX = value.X;
				this._LastY = value.Y;
			}
		}
		#region IDisposable Members
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this); // Take yourself off the Finalization queue 
		}
		#endregion
	}
}
