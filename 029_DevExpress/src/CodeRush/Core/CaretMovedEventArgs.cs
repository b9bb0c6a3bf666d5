/*
 * Reports a caret move as the old and new positions plus the reason. Internal code can build one
 * instance, refill it through SetValues and reset it through ClearValues, while handlers only
 * read.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	public sealed class CaretMovedEventArgs : EventArgs {
		private CaretPosition _OldPosition;
		private CaretPosition _NewPosition;
		private CaretMovedReason _Reason;
		
		internal CaretMovedEventArgs() {
			ClearValues();
		}
		internal CaretMovedEventArgs(CaretPosition oldPosition, CaretPosition newPosition, CaretMovedReason reason) {
			SetValues(oldPosition, newPosition, reason);
		}
		internal void ClearValues() {
			_OldPosition = null;
			_NewPosition = null;
			_Reason = CaretMovedReason.Unknown;
		}
		internal void SetValues(CaretPosition oldPosition, CaretPosition newPosition, CaretMovedReason reason) {
			_OldPosition = oldPosition;
			_NewPosition = newPosition;
			_Reason = reason;
		}
		public CaretPosition NewPosition { get { return _NewPosition; } }
		public CaretPosition OldPosition { get { return _OldPosition; } }
		public CaretMovedReason Reason { get { return _Reason; } }
		[Obsolete("Use CaretMovedEventArgs.Reason"), EditorBrowsable(EditorBrowsableState.Never)]
		public CaretMovedSource Source {
			// Casts the Reason enum to CaretMovedSource by numeric value, so each reason maps to
			// the source member with the same underlying number.
			get { return (CaretMovedSource)Reason; }
		}
		/// <summary>
		/// Prints a null position as &lt;null&gt;. For example, a cleared instance gives {Old =
		/// &lt;null&gt;, New = &lt;null&gt;, Reason = Unknown}.
		/// </summary>
		public override string ToString() {
			string oldPos;
			if(_OldPosition != null)
				oldPos = _OldPosition.ToString();
			else
				oldPos = "<null>";
			string newPos;
			if(_NewPosition != null)
				newPos = _NewPosition.ToString();
			else
				newPos = "<null>";
			return "{" + string.Format("Old = {0}, New = {1}, Reason = {2}", oldPos, newPos, _Reason) + "}";
		}
	}
}
