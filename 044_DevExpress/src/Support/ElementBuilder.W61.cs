namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ElementBuilder
	{
		/// <summary>target op value (=, +=, ...) added to the parent: the target an expression, or the name of the element assigned to.</summary>
		public Assignment AddAssignment(LanguageElement parent, object target, object value, AssignmentOperatorType assignmentOperator)
		{
			Assignment assignment = BuildAssignment(target, value);
			assignment.AssignmentOperator = assignmentOperator;
			return (Assignment)AddNode(parent, assignment);
		}
	}
}
