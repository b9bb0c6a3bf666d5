namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class Member
	{
		/// <summary>How many members the member's Implements clause names (Visual Basic's Implements IFoo.Bar).</summary>
		public int ImplementsCount { get { return _ImplementsExpressions == null ? 0 : _ImplementsExpressions.Count; } }
		/// <summary>Takes a member's name out of the Implements clause.</summary>
		public void RemoveImplementsExpression(Expression expression)
		{
			if (_ImplementsExpressions != null)
				_ImplementsExpressions.Remove(expression);
		}
	}
}
