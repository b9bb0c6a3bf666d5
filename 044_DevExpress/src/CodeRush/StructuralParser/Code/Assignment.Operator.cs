namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Assignment
	{
		/// <summary>The operator token as the parser read it ("=", "+=", ...): its range in the source and its text.</summary>
		public Token Operator { get; set; }

		/// <summary>The assignment's operator (=, +=, ...), as remove redundant assignment names it: AssignmentOperator.</summary>
		public AssignmentOperatorType AssignmentOperatorType
		{
			get { return AssignmentOperator; }
			set { AssignmentOperator = value; }
		}
	}
}
