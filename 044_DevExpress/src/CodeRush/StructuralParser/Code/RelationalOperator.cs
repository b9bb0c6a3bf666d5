namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The operator of a relational operation; several names of the parts stand for the same operator.</summary>
	public enum RelationalOperator : byte
	{
		None,
		Equality,
		Inequality,
		LessThan,
		LessOrEqual,
		GreaterThan,
		GreaterOrEqual,
		IdentityEquality,
		IdentityInequality,
		ValueEquality,
		ValueInequality,

		Undefined = None,
		Equal = Equality,
		EqualTo = Equality,
		EqualsTo = Equality,
		IsEqualTo = Equality,
		CompareEQ = Equality,
		NotEqual = Inequality,
		NotEquals = Inequality,
		Equals = Equality,
		NotEqualTo = Inequality,
		NotEquality = Inequality,
		Inequal = Inequality,
		Unequal = Inequality,
		LessThanOrEqual = LessOrEqual,
		LessThanOrEqualTo = LessOrEqual,
		LessEqual = LessOrEqual,
		Greater = GreaterThan,
		MoreThan = GreaterThan,
		GreaterThanOrEqual = GreaterOrEqual,
		GreaterEqual = GreaterOrEqual,
		MoreThanOrEqualTo = GreaterOrEqual,
		Same = IdentityEquality,
		Is = IdentityEquality,
	}
}
