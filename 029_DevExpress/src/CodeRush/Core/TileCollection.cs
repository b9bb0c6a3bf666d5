/*
 * Keeps tiles in insertion order and searches them one by one, returning the first tile whose
 * bounds contain a point or overlap a rectangle, or null if none match.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.CodeRush.Core {
	public class TileCollection : System.Collections.CollectionBase {
		#region Methods

		public int Add(Tile aTile) {
			return InnerList.Add(aTile);
		}
		public void Insert(int index, Tile aTile) {
			InnerList.Insert(index, aTile);
		}
		/// <summary>
		/// The underlying list matches by Equals, so this removes the first tile with equal bounds,
		/// even if it is another instance.
		/// </summary>
		public void Remove(Tile aTile) {
			InnerList.Remove(aTile);
		}
		/// <summary>
		/// Contains excludes the right and bottom edges: bounds (0,0,10,10) contain (9,9) but not
		/// (10,10).
		/// </summary>
		public Tile Find(Point point) {
			foreach (Tile tile in this) {
				if (tile.Bounds.Contains(point))
					return tile;
			}
			return null;
		}
		public Tile GetIntersectedTile(Rectangle bounds) {
			foreach (Tile tile in this) {
				if (bounds.IntersectsWith(tile.Bounds))
					return tile;
			}
			return null;
		}
		public Tile Find(int x, int y) {
			return Find(new Point(x, y));
		}
		#endregion

		#region Public
		public Tile this[int aIndex] {
			get { return (Tile) InnerList[aIndex]; }
		}
		#endregion
	}
}
