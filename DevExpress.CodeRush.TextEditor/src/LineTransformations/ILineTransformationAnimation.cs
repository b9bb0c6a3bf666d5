using System;

namespace DevExpress.CodeRush.Foundation.LineTransformations {
	/// <summary>
	/// Space below lines growing or shrinking to a target in steps; the callback of a line runs when
	/// its space is reached. Stop ends it, completing the pending steps at once when asked to.
	/// </summary>
	public interface ILineTransformationAnimation {
		bool IsPending { get; }
		void AddBottomSpaceAnimation(int line, double destinationBottomSpace, Action completedCallback);
		void Start();
		void Stop(bool immediatelyCompletePendingAnimations);
	}
}
