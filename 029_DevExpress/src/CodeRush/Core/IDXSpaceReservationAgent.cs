/*
 * Defines an agent that is placed into a reserved rectangle and returns a nullable Rect. It can be
 * hidden, reports focus and mouse-over, and raises Invalidated.
 */
using System;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core {

	public interface IDXSpaceReservationAgent {
		event EventHandler Invalidated;
		void Hide();
		Rect? PositionAndDisplay(Rect reservedRect);
		bool HasFocus { get; }
		bool IsMouseOver { get; }
	}
}
