namespace DevExpress.ZenmeRix.MetaData.Interop {
	/// <summary>
	/// Markers in a custom attribute blob (ECMA-335 II.23.3) that tell how the next value or
	/// named argument is encoded.
	/// </summary>
	internal enum CorSerializationType {
		Type = 0x50,
		TaggedObject = 0x51,
		Field = 0x53,
		Property = 0x54,
		Enum = 0x55
	}
}
