/*
 * Event data for hint appearance changes: a null destination marks a broadcast that every receiver
 * handles, and otherwise MustHandleBy accepts only the same destination object, compared by
 * reference.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class HintsAppearanceChangedEventArgs : EventArgs
	{
		public HintsAppearanceChangedEventArgs(HintAppearance appearance, object destination)
		{
			this.Appearance = appearance;
			this.IsBroadcast = destination == null;
			this.Destination = destination;
		}
		public HintAppearance Appearance { get; protected set; }
		public bool IsBroadcast { get; protected set; }
		public object Destination { get; protected set; }
		public bool MustHandleBy(object destination)
		{
			if(this.IsBroadcast)
				return true;
			return this.Destination != null && this.Destination == destination;
		}
	}
}
