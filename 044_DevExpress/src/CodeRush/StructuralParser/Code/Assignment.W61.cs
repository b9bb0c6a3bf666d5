namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Assignment
	{
		/// <summary>The assignment's operator (=, +=, ...), as remove redundant assignment names it: AssignmentOperator.</summary>
		public AssignmentOperatorType AssignmentOperatorType
		{
			get { return AssignmentOperator; }
			set { AssignmentOperator = value; }
		}
	}
}
