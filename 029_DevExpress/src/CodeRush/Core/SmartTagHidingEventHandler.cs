namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The event handler of the SmartTagMenu.OnHiding event.
	/// </summary>
	public delegate void SmartTagHidingEventHandler();
}
