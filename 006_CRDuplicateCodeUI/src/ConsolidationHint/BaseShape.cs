/*
 * Abstract base for diagram shapes that caches its measured size: subclasses supply CalculateSize,
 * and GetSize and PrepareToDraw call it only while _needToRecalculateSize is set. Reset and the
 * Name setter raise that flag again, and nothing here clears it, so an override has to clear it
 * itself, as ClassShape's does, or every call measures again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace Refactor_Consolidation.ConsolidationHint {
	public abstract class BaseShape {
		public abstract Size CalculateSize(Graphics graphics);

		public void AddChild(BaseShape child) {
			_children.Add(child);
		}

		string _name;

		[SuppressMessage("Microsoft.Naming", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId="size")]
		protected Size _size;
		readonly List<BaseShape> _children = new List<BaseShape>();
		protected bool _needToRecalculateSize = true;

		public virtual void Offset(int deltaX, int deltaY) {
			Location = new Point(Location.X + deltaX, Location.Y + deltaY);
		}

		protected void PrepareToDraw(Graphics graphics) {
			if(_needToRecalculateSize) 
				_size = CalculateSize(graphics);
		}

		public virtual void Reset() {
			_needToRecalculateSize = true;
		}

		public string Name {
			get { return _name; }
			set {
				Reset(); 
				_name = value;
			}
		}

		public Size GetSize(Graphics graphics) {
			if(_needToRecalculateSize)
				_size = CalculateSize(graphics);
			return _size;
		}

		public virtual Point GetDocumentLocation() {
			return Location;
		}

		public virtual void Draw(Graphics graphics) {
			PrepareToDraw(graphics);
		}

		#region Properties
		public Point Location { get; set; }
		/// <summary>
		/// Returns the cached size without measuring, so it stays at the default empty size until
		/// GetSize, Draw or CalculateSize has run.
		/// </summary>
		public Size LastSize {
			get { return _size; }
		}
		#endregion
	}
}
