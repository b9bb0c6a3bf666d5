namespace DevExpress.ZenmeRix.MetaData {
	using DevExpress.ZenmeRix.AssemblyParser;

	/// <summary>
	/// One exception handling clause of a method body (ECMA-335 II.25.4.6). Offsets and lengths
	/// are in bytes of IL; the last value is a class token for a typed clause and the filter's
	/// offset for a filter clause.
	/// </summary>
	public struct ExceptionHandlerData {
		public ExceptionHandlerType Type;
		public uint TryOffset;
		public uint TryLength;
		public uint HandlerOffset;
		public uint HandlerLength;
		public uint ExceptionClassTokenOrFilterOffset;
		/// <summary>
		/// Name of the caught type, filled in when the method's handlers are resolved.
		/// </summary>
		public string ClassName;
	}
}
