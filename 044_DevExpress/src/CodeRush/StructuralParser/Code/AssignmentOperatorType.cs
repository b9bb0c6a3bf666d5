namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The operator of an assignment: plain (=) or compound (+=, -=, ...). Several names of the
	/// parts stand for the same operator.
	/// </summary>
	public enum AssignmentOperatorType : byte
	{
		None,
		Assignment,
		PlusEquals,
		MinusEquals,
		StarEquals,
		SlashEquals,
		BackSlashEquals,
		PercentEquals,
		BitAndEquals,
		BitOrEquals,
		XorEquals,
		ShiftLeftEquals,
		ShiftRightEquals,
		ExponentiationAssign,
		ConcatenateAssign,
		AddEventHandler,
		RemoveEventHandler,
		Unknown,
		/// <summary>A remainder assignment apart from ModulusAssign's %=, as property to method names it beside that one; no parser writes it.</summary>
		ModAssign,

		Assign = Assignment,
		/// <summary>The compound assignments under their operators' names (+=, -=, &amp;= in Visual Basic).</summary>
		Add = PlusEquals,
		Subtract = MinusEquals,
		Concatenate = ConcatenateAssign,
		EqualAssign = Assignment,
		EqualAssignment = Assignment,
		Equal = Assignment,
		AddAssign = PlusEquals,
		AddAndAssign = PlusEquals,
		PlusAssign = PlusEquals,
		PlusAssignment = PlusEquals,
		MinusAssign = MinusEquals,
		SubtractAssign = MinusEquals,
		SubtractAndAssign = MinusEquals,
		MultiplyAssign = StarEquals,
		AssignByMultiply = StarEquals,
		MultipleAndAssign = StarEquals,
		DivideAssign = SlashEquals,
		DivideAndAssign = SlashEquals,
		IntegerDivideAssign = BackSlashEquals,
		ModulusAssign = PercentEquals,
		ModuloAndAssign = PercentEquals,
		BitwiseAndAssign = BitAndEquals,
		BitwiseAndAndAssign = BitAndEquals,
		BitwiseOrAssign = BitOrEquals,
		BitwiseOrAndAssign = BitOrEquals,
		BitwiseXOrAssign = XorEquals,
		XORAndAssign = XorEquals,
		BitwiseExclusiveOrAssign = XorEquals,
		LeftShiftAssign = ShiftLeftEquals,
		ShiftLeftAndAssign = ShiftLeftEquals,
		RightShiftAssign = ShiftRightEquals,
		ShiftRightAndAssign = ShiftRightEquals,
		ConcatenationAndAssign = ConcatenateAssign,
		// conditional to if's name for the plain assignment
		Equals = Assignment,
	}
}
