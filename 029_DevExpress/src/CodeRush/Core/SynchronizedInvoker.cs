namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Work handed to CodeRush.Synchronization.Invoke to run on the UI thread.
	/// </summary>
	public delegate void SynchronizedInvoker();
}
