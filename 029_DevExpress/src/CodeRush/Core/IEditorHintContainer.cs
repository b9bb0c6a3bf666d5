/*
 * Defines a hint hosted in the editor. It can be shown and closed, and it reports its own bounds,
 * its target and the target's bounds. It also carries an opacity that can be set, settings for
 * cursor tracking, close delay and availability bounds, and an event raised when its location
 * changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core {
	public interface IEditorHintContainer {
		bool ShowHint();

		void CloseHint();

		bool HintIsActive { get; }
		Rectangle HintBounds { get; }
		object HintTarget { get; }
		Rectangle HintTargetBounds { get; }
		double HintOpacity { get; set; }

		bool CursorTrackingEnabled { get; }
		bool HasDelayIntervalBeforeClose { get; }
		int DelayIntervalBeforeClose { get; }
		bool ExtendAvailabilityBoundsToCursor { get; }
		bool ExtendAvailabilityBoundsToTarget { get; }
		event EventHandler HintLocationChanged;
	}
}
