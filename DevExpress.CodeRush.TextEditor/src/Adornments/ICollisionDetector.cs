using System.Collections.Generic;
using System.Windows;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// Knows where one kind of item (ItemName, as models list it in IReserveSpace.CollidingItems) lies
	/// in a view, so that a layer can move an adornment off it; OnPlaced tells it where an adornment
	/// went (null when it left).
	/// </summary>
	public interface ICollisionDetector {
		string ItemName { get; }
		IEnumerable<Rect> GetOccupiedRects(TextViewAdornment adornment);
		void OnPlaced(TextViewAdornment adornment, Rect? bounds);
	}
}
