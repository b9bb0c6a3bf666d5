namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The kind of value a primitive (literal) expression holds. Some kinds go by several names
	/// in the parts (Boolean and Bool, Int32 and I4); such names stand for the same value.
	/// </summary>
	public enum PrimitiveType : byte
	{
		None,
		Unknown,
		Null,
		Boolean,
		Char,
		String,
		SByte,
		Byte,
		Int16,
		UInt16,
		Int32,
		UInt32,
		Int64,
		UInt64,
		Single,
		Double,
		Decimal,
		DateTime,
		Object,
		IntPtr,
		Void,
		Any,
		// a literal of an enumeration type (the string format refactoring takes it as text)
		Enum,

		Undefined = Unknown,
		Nothing = Null,
		Bool = Boolean,
		Character = Char,
		SingleChar = Char,
		I1 = SByte,
		UI1 = Byte,
		I2 = Int16,
		UI2 = UInt16,
		I4 = Int32,
		Int = Int32,
		Integer = Int32,
		UI4 = UInt32,
		UInteger = UInt32,
		I8 = Int64,
		UI8 = UInt64,
		R4 = Single,
		Float = Single,
		R8 = Double,
		/// <summary>A string literal, written in quotes (smart constructor's name).</summary>
		QuotedString = String,
	}
}
