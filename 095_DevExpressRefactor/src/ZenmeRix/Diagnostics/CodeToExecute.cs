namespace DevExpress.ZenmeRix.Diagnostics {
	/// <summary>
	/// A block of code that a log runs under a message (LogObject.Do), so its start, end and any
	/// failure are logged around it.
	/// </summary>
	public delegate void CodeToExecute();
}
