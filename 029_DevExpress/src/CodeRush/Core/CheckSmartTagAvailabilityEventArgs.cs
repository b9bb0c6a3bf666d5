/*
 * Declares a callback that returns a bool answer, given a sender and plain EventArgs.
 */
using System;

namespace DevExpress.CodeRush.Core {
	#region CheckSmartTagAvailabilityEventHandler Event Arguments
	public delegate bool CheckSmartTagAvailabilityEventHandler(object sender, System.EventArgs ea);
	#endregion
}
