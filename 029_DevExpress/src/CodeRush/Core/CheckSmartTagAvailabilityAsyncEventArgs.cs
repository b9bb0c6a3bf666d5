namespace DevExpress.CodeRush.Core {
	#region CheckSmartTagAvailabilityAsyncEventHandler Event Arguments
	/// <summary>
	/// With several subscribers, only the last handler's returned flag counts.
	/// </summary>
	public delegate bool CheckSmartTagAvailabilityAsyncEventHandler(object sender, AsyncAvailabilityEventArgs ea);
	#endregion
}
