using System;

namespace DevExpress.CodeRush.PlugInCore {
	/// <summary>
	/// Holds information about the selected members.
	/// </summary>
	public class TargetSelectedEventArgs : EventArgs {
		TargetPickerLocation _Location;
		object _State;

		public TargetSelectedEventArgs()
		{
			ClearValues();
		}

		protected internal void SetValues(TargetPickerLocation location, object state)
		{
			// A null location is ignored, leaving the previous location and state in place.
			if ( location == null )
				return;
			_Location = location;
			_State = state;
		}
		protected internal void ClearValues()
		{
			_Location = null;
			_State = null;
		}

		// Properties
		/// <summary>
		/// Gets the target picker location containing information about the selected members.
		/// </summary>
		public TargetPickerLocation Location {
			get { return _Location; }
		}
		/// <summary>
		/// Gets or sets the data identifying the result of target selecting.
		/// </summary>
		public object State {
			// Settable so a listener can report the outcome of the selection back to the caller.
			get { return _State; }
			set { _State = value; }
		}
	}
}
