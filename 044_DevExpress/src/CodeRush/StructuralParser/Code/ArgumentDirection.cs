namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// How an argument or parameter is passed. RefClearValue is a reference whose value the
	/// callee does not read (an out parameter that is passed by reference).
	/// </summary>
	public enum ArgumentDirection : byte
	{
		In,
		Ref,
		Out,
		ParamArray,
		ArgList,
		RefClearValue,

		Default = In,
		none = In,
		None = In,
		Input = In,
		IN = In,
		InOut = Ref,
		INOUT = Ref,
		ByRef = Ref,
		InputOutputReference = Ref,
		OUT = Out,
		OutputReference = Out,
		PARAMARRAY = ParamArray,
		/// <summary>An out parameter, as the parallel refactorings name it.</summary>
		Output = Out,
	}
}
