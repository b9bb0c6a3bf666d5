using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An expression an operator makes of its operands: the binary (with type checks and conditional casts) and unary operator expressions.</summary>
	[Serializable]
	public abstract class OperatorExpression : Expression
	{
		/// <summary>Where the operator stands in the file (set by the parser); each kind keeps its own.</summary>
		public abstract SourceRange OperatorRange { get; set; }
	}
}
