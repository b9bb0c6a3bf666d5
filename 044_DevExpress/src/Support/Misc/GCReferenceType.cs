namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// How a C++ type reference is managed: None for a native type, GC for a handle (^), NoGC for
	/// a native pointer to a managed type, Box and Pin for boxed and pinned references.
	/// </summary>
	public enum GCReferenceType
	{
		None,
		GC,
		NoGC,
		Box,
		Pin,
		/// <summary>A pointer into a managed object (interior pointer).</summary>
		Interior,

		// The names the C++ parser gives them.
		HandlePointer = Box,
		Ref = GC,
		Dereference = NoGC,
		gcPointer = GC,
		gcReference = NoGC,
		gcBoth = Pin,
		gcInterior = Interior
	}
}
