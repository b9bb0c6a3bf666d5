namespace DevExpress.CodeRush.Core {
	#region CheckSmartTagAvailabilityAsyncEventHandler Event Arguments
	/// <summary>
	/// With several subscribers, only the last handler's returned flag counts.
	/// </summary>
	public delegate bool CheckSmartTagAvailabilityAsyncEventHandler(object sender, AsyncAvailabilityEventArgs ea);
	#endregion

	/// <summary>
	/// Asks a smart tag provider, off the UI thread, whether it is available; IsAborted asks the
	/// requester whether the answer is still wanted, so a long check can stop early.
	/// </summary>
	public class AsyncAvailabilityEventArgs : System.EventArgs {
		private readonly AsyncAvailabilityCheckAbortedHandler _CheckAborted;

		public AsyncAvailabilityEventArgs(AsyncAvailabilityCheckAbortedHandler checkAborted) {
			_CheckAborted = checkAborted;
		}

		public bool IsAborted {
			get { return _CheckAborted != null && _CheckAborted(); }
		}
	}
}
