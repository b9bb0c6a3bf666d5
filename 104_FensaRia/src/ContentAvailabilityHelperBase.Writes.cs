using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	public partial class ContentAvailabilityHelperBase {
		/// <summary>
		/// True when the parent writes to the target: it is what an assignment assigns, what ++ or
		/// -- change, or an argument passed by ref or out.
		/// </summary>
		protected bool IsWrite(IElement parent, IElement target) {
			IAssignmentStatement assignment = parent as IAssignmentStatement;
			if(assignment != null)
				return assignment.LeftSide == target;
			IAssignmentExpression assignmentExpression = parent as IAssignmentExpression;
			if(assignmentExpression != null)
				return assignmentExpression.LeftSide == target;
			if(parent is IUnaryIncrementExpression || parent is IUnaryDecrementExpression)
				return ((IUnaryOperatorExpression)parent).Expression == target;
			IArgumentDirectionExpression argument = parent as IArgumentDirectionExpression;
			if(argument != null)
				return argument.Direction == ArgumentDirection.Out || argument.Direction == ArgumentDirection.Ref;
			return false;
		}
		/// <summary>
		/// True when the reference is written to where it stands, including an argument that a by-ref
		/// or out parameter takes without a keyword (Visual Basic).
		/// </summary>
		protected bool IsWrittenReference(ScopeResolveResult resolveResult, IElement reference) {
			IElement parent = reference.Parent;
			if(parent == null)
				return false;
			return IsWrite(parent, reference) || IsVBByRefOrOutArgument(resolveResult, reference, parent);
		}
	}
}
