namespace CR_References
{
	/// <summary>
	/// A method of no arguments and no result, as the References window posts its handling of the parser's and the
	/// solution's events to its own thread.
	/// </summary>
	public delegate void VoidNoArgs();
}
